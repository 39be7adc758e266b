// Stand-in for XNA Game Studio 3.1, not the framework: the gamers of a network session.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal bool ready, announced;

        internal NetworkGamer(NetworkSession session, byte id, string gamertag, bool isHost, bool isLocal)
        {
            Session = session;
            Id = id;
            Gamertag = gamertag;
            IsHost = isHost;
            IsLocal = isLocal;
        }

        /// <summary>Given by the host, unique in the session (never 0).</summary>
        public byte Id { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsLocal { get; private set; }
        public NetworkSession Session { get; private set; }

        /// <summary>Set by a local gamer; reaches every process of the session.</summary>
        public bool IsReady
        {
            get { return ready; }
            set
            {
                if (!IsLocal)
                    throw new InvalidOperationException("Only a local gamer can change IsReady.");
                ready = value;
                Session.SendReady(this);
            }
        }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        internal readonly Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, byte id, SignedInGamer gamer, bool isHost)
            : base(session, id, gamer.Gamertag, isHost, true)
        {
            SignedInGamer = gamer;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        /// <summary>True while packets delivered by the session's Update wait to be read.</summary>
        public bool IsDataAvailable
        {
            get { return inbox.Count > 0; }
        }

        /// <summary>Sends the writer's bytes to every gamer of the session (this one too) and empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            SendData(data, options, null);
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            byte[] bytes = data.Take();
            if (bytes.Length > 0)
                Session.SendPacket(this, recipient, bytes);
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (inbox.Count == 0)
                throw new InvalidOperationException("No data is available.");
            KeyValuePair<NetworkGamer, byte[]> packet = inbox.Dequeue();
            data.Fill(packet.Value);
            sender = packet.Key;
            return packet.Value.Length;
        }
    }
}
