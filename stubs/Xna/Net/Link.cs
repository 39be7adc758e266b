// Stand-in for XNA Game Studio 3.1, not the framework: one loopback TCP connection of the network service
// (length-prefixed messages; a background thread hands each one received to the session).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Microsoft.Xna.Framework.Net
{
    internal sealed class Link
    {
        private readonly TcpClient client;
        private readonly BinaryReader reader;
        private readonly BinaryWriter writer;

        public Link(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            client.SendTimeout = 2000;
            NetworkStream stream = client.GetStream();
            reader = new BinaryReader(stream);
            writer = new BinaryWriter(stream);
        }

        /// <summary>Connects to a port of 127.0.0.1, or returns null.</summary>
        public static Link Connect(int port, int timeoutMilliseconds)
        {
            TcpClient client = new TcpClient(AddressFamily.InterNetwork);
            try
            {
                if (client.ConnectAsync(IPAddress.Loopback, port).Wait(timeoutMilliseconds) && client.Connected)
                    return new Link(client);
            }
            catch (Exception)
            {
            }
            client.Close();
            return null;
        }

        public void Send(byte[] message)
        {
            try
            {
                lock (writer)
                {
                    writer.Write(message.Length);
                    writer.Write(message);
                    writer.Flush();
                }
            }
            catch (Exception)
            {
                Close();
            }
        }

        /// <summary>The next message, or null when the connection closed, failed or timed out.</summary>
        public byte[] Receive(int timeoutMilliseconds)
        {
            try
            {
                client.ReceiveTimeout = timeoutMilliseconds;
                int length = reader.ReadInt32();
                if (length < 1 || length > (1 << 24))
                    return null;
                byte[] message = reader.ReadBytes(length);
                return message.Length == length ? message : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Hands every message to received on a background thread, then calls closed.</summary>
        public void Start(Action<Link, byte[]> received, Action<Link> closed)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    byte[] message;
                    while ((message = Receive(0)) != null)
                        received(this, message);
                }
                catch (Exception)
                {
                }
                Close();
                closed(this);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Close()
        {
            client.Close();
        }
    }
}
