// Stand-in for XNA Game Studio 3.1, not the framework: the network service. Local sessions live in the
// process; SystemLink and PlayerMatch sessions join processes of this machine over loopback TCP only
// (the host listens on the first free port of XNA_NET_PORT, default 31500, to +7; clients talk to the
// host, which relays). Everything received queues and takes effect, raising its event, in Update().
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSession : IDisposable
    {
        private const byte Query = 1, Info = 2, JoinRequest = 3, Welcome = 4, Joined = 5, Left = 6, Ready = 7,
            State = 8, Data = 9, End = 10;
        private const int PortCount = 8;

        /// <summary>A gamer as the host knows it, with the connection of its process (null: the host's).</summary>
        private sealed class Entry
        {
            public byte Id;
            public string Gamertag;
            public bool Ready, Host;
            public Link Owner;
        }

        private readonly object sync = new object();
        private readonly Queue<byte[]> incoming = new Queue<byte[]>();
        private readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        private readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        private readonly List<Entry> roster = new List<Entry>();
        private readonly List<Link> links = new List<Link>();
        private readonly int maxGamers, privateGamerSlots;
        private NetworkSessionState state;
        private TcpListener listener;
        private Link hostLink;
        private EventHandler<GamerJoinedEventArgs> gamerJoined;

        private NetworkSession(NetworkSessionType type, bool isHost, int maxGamers, int privateGamerSlots,
            NetworkSessionProperties properties)
        {
            SessionType = type;
            IsHost = isHost;
            this.maxGamers = maxGamers;
            this.privateGamerSlots = privateGamerSlots;
            SessionProperties = properties ?? new NetworkSessionProperties();
            AllGamers = new GamerCollection<NetworkGamer>(allGamers);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
        }

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        /// <summary>Adding a handler raises it at once for each gamer already announced in the session.</summary>
        public event EventHandler<GamerJoinedEventArgs> GamerJoined
        {
            add
            {
                gamerJoined += value;
                foreach (NetworkGamer gamer in allGamers.ToArray())
                    if (gamer.announced)
                        value(this, new GamerJoinedEventArgs(gamer));
            }
            remove { gamerJoined -= value; }
        }

        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public NetworkSessionType SessionType { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsDisposed { get; private set; }
        public NetworkSessionProperties SessionProperties { get; private set; }
        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }

        public NetworkSessionState SessionState
        {
            get { return state; }
        }

        public NetworkGamer Host
        {
            get { return allGamers.Find(g => g.IsHost); }
        }

        public bool IsEveryoneReady
        {
            get { return allGamers.Count > 0 && allGamers.TrueForAll(g => g.ready); }
        }

        internal static void RaiseInviteAccepted(SignedInGamer gamer)
        {
            EventHandler<InviteAcceptedEventArgs> handler = InviteAccepted;
            if (handler != null)
                handler(null, new InviteAcceptedEventArgs(gamer));
        }

        internal static void ForgetInviteHandlers()
        {
            InviteAccepted = null;
        }

        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>(localGamers);
            // Only checks that the gamers fit, unlike XNA, which also rejects a maxGamers outside
            // 2 to 31.
            if (gamers.Count == 0 || gamers.Count > maxGamers || privateGamerSlots < 0 || privateGamerSlots > maxGamers)
                throw new ArgumentOutOfRangeException("localGamers", "The gamers do not fit the session.");
            NetworkSession session = new NetworkSession(sessionType, true, maxGamers, privateGamerSlots, sessionProperties);
            lock (session.sync)
            {
                foreach (SignedInGamer gamer in gamers)
                {
                    Entry entry = new Entry { Id = session.FreeId(), Gamertag = gamer.Gamertag, Host = session.roster.Count == 0 };
                    session.roster.Add(entry);
                    LocalNetworkGamer local = new LocalNetworkGamer(session, entry.Id, gamer, entry.Host);
                    session.allGamers.Add(local);
                    session.localGamers.Add(local);
                    session.Broadcast(JoinedMessage(entry), null);
                }
            }
            if (sessionType != NetworkSessionType.Local)
                session.Listen();
            return session;
        }

        /// <summary>Asks every port of the range for a session of that type in its lobby.</summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType,
            IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            SignedInGamer[] gamers = new List<SignedInGamer>(localGamers).ToArray();
            for (int port = FirstPort(); port < FirstPort() + PortCount && sessionType != NetworkSessionType.Local; port++)
            {
                Link link = Link.Connect(port, 250);
                if (link == null)
                    continue;
                link.Send(Message(Query, (byte)sessionType));
                byte[] reply = link.Receive(1000);
                link.Close();
                try
                {
                    BinaryReader info = new BinaryReader(new MemoryStream(reply));
                    if (info.ReadByte() != Info || !info.ReadBoolean())
                        continue;
                    AvailableNetworkSession available = new AvailableNetworkSession
                    {
                        Port = port, Type = sessionType, LocalGamers = gamers, HostGamertag = info.ReadString(),
                        OpenPublicGamerSlots = info.ReadInt32(), SessionProperties = ReadProperties(info)
                    };
                    bool matches = true;
                    for (int i = 0; searchProperties != null && i < searchProperties.Count; i++)
                        matches &= searchProperties[i] == null || searchProperties[i] == available.SessionProperties[i];
                    if (matches)
                        found.Add(available);
                }
                catch (Exception)
                {
                }
            }
            return new AvailableNetworkSessionCollection(found);
        }

        /// <summary>Joins with the gamers given to Find; throws NetworkSessionJoinException when that fails.</summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            Link link = Link.Connect(availableSession.Port, 1000);
            if (link == null)
                throw new NetworkSessionJoinException("The session was not found.", NetworkSessionJoinError.SessionNotFound);
            List<object> request = new List<object> { (byte)availableSession.Type, (byte)availableSession.LocalGamers.Length };
            foreach (SignedInGamer gamer in availableSession.LocalGamers)
                request.Add(gamer.Gamertag);
            link.Send(Message(JoinRequest, request.ToArray()));
            byte[] reply = link.Receive(5000);
            try
            {
                BinaryReader welcome = new BinaryReader(new MemoryStream(reply));
                if (welcome.ReadByte() != Welcome)
                    throw new IOException();
                byte error = welcome.ReadByte();
                if (error != 0)
                    throw new NetworkSessionJoinException("The session could not be joined: " + (NetworkSessionJoinError)(error - 1) + ".",
                        (NetworkSessionJoinError)(error - 1));
                NetworkSession session = new NetworkSession(availableSession.Type, false, welcome.ReadInt32(),
                    welcome.ReadInt32(), ReadProperties(welcome));
                session.state = (NetworkSessionState)welcome.ReadByte();
                int mine = 0;
                for (int count = welcome.ReadByte(); count > 0; count--)
                {
                    Entry entry = new Entry { Id = welcome.ReadByte(), Gamertag = welcome.ReadString(), Ready = welcome.ReadBoolean(), Host = welcome.ReadBoolean() };
                    NetworkGamer gamer;
                    if (welcome.ReadBoolean())
                    {
                        LocalNetworkGamer local = new LocalNetworkGamer(session, entry.Id, availableSession.LocalGamers[mine++], false);
                        session.localGamers.Add(local);
                        gamer = local;
                    }
                    else
                        gamer = new NetworkGamer(session, entry.Id, entry.Gamertag, entry.Host, false);
                    gamer.ready = entry.Ready;
                    session.allGamers.Add(gamer);
                    session.incoming.Enqueue(JoinedMessage(entry));
                }
                session.hostLink = link;
                link.Start(session.Receive, session.Closed);
                return session;
            }
            catch (NetworkSessionJoinException)
            {
                link.Close();
                throw;
            }
            catch (Exception)
            {
                link.Close();
                throw new NetworkSessionJoinException("The session was not found.", NetworkSessionJoinError.SessionNotFound);
            }
        }

        /// <summary>An invite of the input script is to the first player match hosted on this machine.</summary>
        public static NetworkSession JoinInvited(IEnumerable<SignedInGamer> localGamers)
        {
            AvailableNetworkSessionCollection found = Find(NetworkSessionType.PlayerMatch, localGamers, null);
            if (found.Count == 0)
                throw new NetworkSessionJoinException("The session of the invitation was not found.", NetworkSessionJoinError.SessionNotFound);
            return Join(found[0]);
        }

        public void StartGame()
        {
            ChangeState(NetworkSessionState.Lobby, NetworkSessionState.Playing);
        }

        /// <summary>Back to the lobby; every gamer's ready flag is cleared.</summary>
        public void EndGame()
        {
            ChangeState(NetworkSessionState.Playing, NetworkSessionState.Lobby);
        }

        public void ResetReady()
        {
            RequireHost();
            lock (sync)
            {
                foreach (NetworkGamer gamer in allGamers)
                    gamer.ready = false;
                foreach (Entry entry in roster)
                {
                    entry.Ready = false;
                    Broadcast(Message(Ready, entry.Id, false), null);
                }
            }
        }

        /// <summary>Applies what arrived since the last call, raising the events in order.</summary>
        public void Update()
        {
            List<byte[]> messages;
            lock (sync)
            {
                messages = new List<byte[]>(incoming);
                incoming.Clear();
            }
            foreach (byte[] message in messages)
            {
                if (IsDisposed)
                    return;
                Apply(new BinaryReader(new MemoryStream(message)));
            }
        }

        /// <summary>Leaves the session; a host's leaving ends it for every process.</summary>
        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            lock (sync)
            {
                // There is no host migration here, so the session ends for everyone; XNA can pass
                // the host role to another gamer when AllowHostMigration is set, a property this
                // stub lacks.
                if (listener != null)
                {
                    listener.Stop();
                    foreach (Link link in links)
                    {
                        link.Send(Message(End, (byte)NetworkSessionEndReason.HostEndedSession));
                        link.Close();
                    }
                    links.Clear();
                }
                if (hostLink != null)
                    hostLink.Close();
            }
        }

        internal void SendReady(NetworkGamer gamer)
        {
            byte[] message = Message(Ready, gamer.Id, gamer.ready);
            if (IsHost)
            {
                lock (sync)
                {
                    roster.Find(e => e.Id == gamer.Id).Ready = gamer.ready;
                    Broadcast(message, null);
                }
            }
            else if (state != NetworkSessionState.Ended)
                hostLink.Send(message);
        }

        /// <summary>
        /// Packets go over TCP or the local queue, so they arrive in order and are not dropped
        /// while the connections hold, whatever SendDataOptions was given; in XNA, unreliable
        /// packets can be lost or reordered.
        /// </summary>
        internal void SendPacket(NetworkGamer sender, NetworkGamer recipient, byte[] data)
        {
            byte[] message = Message(Data, sender.Id, recipient == null ? (byte)0 : recipient.Id, data);
            if (IsHost)
            {
                lock (sync)
                    Route(message, null);
                return;
            }
            if (recipient == null || recipient.IsLocal)
                lock (sync)
                    incoming.Enqueue(message);
            if ((recipient == null || !recipient.IsLocal) && state != NetworkSessionState.Ended)
                hostLink.Send(message);
        }

        private void ChangeState(NetworkSessionState from, NetworkSessionState to)
        {
            RequireHost();
            lock (sync)
            {
                if (state != from)
                    return;
                state = to;
                if (to == NetworkSessionState.Lobby)
                {
                    foreach (NetworkGamer gamer in allGamers)
                        gamer.ready = false;
                    foreach (Entry entry in roster)
                        entry.Ready = false;
                }
                Broadcast(Message(State, (byte)to), null);
            }
        }

        private void RequireHost()
        {
            if (!IsHost)
                throw new InvalidOperationException("Only the host can do this.");
        }

        private void Apply(BinaryReader message)
        {
            byte kind = message.ReadByte();
            if (kind == Joined)
            {
                byte id = message.ReadByte();
                string gamertag = message.ReadString();
                bool ready = message.ReadBoolean(), host = message.ReadBoolean();
                NetworkGamer gamer = FindGamer(id);
                if (gamer == null)
                {
                    gamer = new NetworkGamer(this, id, gamertag, host, false);
                    gamer.ready = ready;
                    allGamers.Add(gamer);
                }
                if (!gamer.announced)
                {
                    gamer.announced = true;
                    Raise(gamerJoined, new GamerJoinedEventArgs(gamer));
                }
            }
            else if (kind == Left)
            {
                NetworkGamer gamer = FindGamer(message.ReadByte());
                if (gamer != null)
                {
                    allGamers.Remove(gamer);
                    Raise(GamerLeft, new GamerLeftEventArgs(gamer));
                }
            }
            else if (kind == Ready)
            {
                NetworkGamer gamer = FindGamer(message.ReadByte());
                if (gamer != null)
                    gamer.ready = message.ReadBoolean();
            }
            else if (kind == State)
            {
                NetworkSessionState to = (NetworkSessionState)message.ReadByte();
                if (!IsHost)
                {
                    state = to;
                    if (to == NetworkSessionState.Lobby)
                        allGamers.ForEach(g => g.ready = false);
                }
                if (to == NetworkSessionState.Playing)
                    Raise(GameStarted, new GameStartedEventArgs());
                else
                    Raise(GameEnded, new GameEndedEventArgs());
            }
            else if (kind == Data)
            {
                NetworkGamer sender = FindGamer(message.ReadByte());
                byte recipient = message.ReadByte();
                byte[] data = message.ReadBytes(message.ReadInt32());
                foreach (LocalNetworkGamer local in localGamers)
                    if (sender != null && (recipient == 0 || recipient == local.Id))
                        local.inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, data));
            }
            else if (kind == End && state != NetworkSessionState.Ended)
            {
                state = NetworkSessionState.Ended;
                Raise(SessionEnded, new NetworkSessionEndedEventArgs((NetworkSessionEndReason)message.ReadByte()));
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
                handler(this, args);
        }

        private NetworkGamer FindGamer(byte id)
        {
            return allGamers.Find(g => g.Id == id);
        }

        // ---- the host's side of the connections (under sync) ----

        private static int FirstPort()
        {
            int port;
            return int.TryParse(StandIn.Setting("XNA_NET_PORT"), out port) ? port : 31500;
        }

        private void Listen()
        {
            for (int port = FirstPort(); port < FirstPort() + PortCount; port++)
            {
                TcpListener candidate = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    candidate.Start();
                }
                catch (SocketException)
                {
                    continue;
                }
                listener = candidate;
                Thread accept = new Thread(() =>
                {
                    try
                    {
                        while (true)
                            new Link(candidate.AcceptTcpClient()).Start(Receive, Closed);
                    }
                    catch (Exception)
                    {
                    }
                });
                accept.IsBackground = true;
                accept.Start();
                return;
            }
            throw new NetworkException("No free port from " + FirstPort() + " to " + (FirstPort() + PortCount - 1) + ".");
        }

        private byte FreeId()
        {
            byte id = 1;
            while (roster.Exists(e => e.Id == id))
                id++;
            return id;
        }

        private int OpenPublicGamerSlots()
        {
            int publicUsed = Math.Max(0, roster.Count - privateGamerSlots);
            return Math.Max(0, Math.Min(maxGamers - roster.Count, maxGamers - privateGamerSlots - publicUsed));
        }

        /// <summary>Sends to every connection but the one excluded, and queues for this process.</summary>
        private void Broadcast(byte[] message, Link except)
        {
            foreach (Link link in links)
                if (link != except)
                    link.Send(message);
            incoming.Enqueue(message);
        }

        private void Route(byte[] message, Link from)
        {
            byte recipient = message[2];
            if (recipient == 0)
            {
                Broadcast(message, from);
                return;
            }
            Entry entry = roster.Find(e => e.Id == recipient);
            if (entry != null && entry.Owner == null)
                incoming.Enqueue(message);
            else if (entry != null && entry.Owner != from)
                entry.Owner.Send(message);
        }

        /// <summary>A message that arrived on a background thread.</summary>
        private void Receive(Link link, byte[] message)
        {
            lock (sync)
            {
                if (IsDisposed)
                    return;
                if (!IsHost)
                {
                    incoming.Enqueue(message);
                    return;
                }
                BinaryReader reader = new BinaryReader(new MemoryStream(message));
                byte kind = reader.ReadByte();
                if (kind == Query)
                {
                    bool open = reader.ReadByte() == (byte)SessionType && state == NetworkSessionState.Lobby;
                    link.Send(Message(Info, open, roster[0].Gamertag, OpenPublicGamerSlots(), SessionProperties));
                    link.Close();
                }
                else if (kind == JoinRequest)
                    Admit(link, reader);
                else if (kind == Ready && links.Contains(link))
                {
                    byte id = reader.ReadByte();
                    Entry entry = roster.Find(e => e.Id == id && e.Owner == link);
                    if (entry != null)
                    {
                        entry.Ready = reader.ReadBoolean();
                        Broadcast(message, null);
                    }
                }
                else if (kind == Data && links.Contains(link))
                    Route(message, link);
            }
        }

        private void Admit(Link link, BinaryReader request)
        {
            bool sameType = request.ReadByte() == (byte)SessionType;
            int count = request.ReadByte();
            // A session in play is never joinable here; XNA admits gamers to one in progress when
            // its AllowJoinInProgress is set, a property this stub lacks.
            NetworkSessionJoinError? error = !sameType ? NetworkSessionJoinError.SessionNotFound
                : state != NetworkSessionState.Lobby ? NetworkSessionJoinError.SessionNotJoinable
                : count > OpenPublicGamerSlots() ? NetworkSessionJoinError.SessionFull : (NetworkSessionJoinError?)null;
            if (error != null)
            {
                link.Send(Message(Welcome, (byte)((int)error + 1)));
                link.Close();
                return;
            }
            List<Entry> added = new List<Entry>();
            for (int i = 0; i < count; i++)
            {
                Entry entry = new Entry { Id = FreeId(), Gamertag = request.ReadString(), Owner = link };
                roster.Add(entry);
                added.Add(entry);
            }
            List<object> welcome = new List<object> { (byte)0, maxGamers, privateGamerSlots, SessionProperties, (byte)state, (byte)roster.Count };
            foreach (Entry entry in roster)
                welcome.AddRange(new object[] { entry.Id, entry.Gamertag, entry.Ready, entry.Host, entry.Owner == link });
            link.Send(Message(Welcome, welcome.ToArray()));
            links.Add(link);
            foreach (Entry entry in added)
                Broadcast(JoinedMessage(entry), link);
        }

        /// <summary>A connection closed: on the host its gamers leave; on a client the session ends.</summary>
        private void Closed(Link link)
        {
            lock (sync)
            {
                if (IsDisposed)
                    return;
                if (!IsHost)
                {
                    incoming.Enqueue(Message(End, (byte)NetworkSessionEndReason.Disconnected));
                    return;
                }
                if (!links.Remove(link))
                    return;
                foreach (Entry entry in roster.FindAll(e => e.Owner == link))
                {
                    roster.Remove(entry);
                    Broadcast(Message(Left, entry.Id), null);
                }
            }
        }

        // ---- messages: a kind byte, then the parts ----

        private static byte[] JoinedMessage(Entry entry)
        {
            return Message(Joined, entry.Id, entry.Gamertag, entry.Ready, entry.Host);
        }

        private static byte[] Message(byte kind, params object[] parts)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(kind);
            foreach (object part in parts)
            {
                if (part is byte) writer.Write((byte)part);
                else if (part is bool) writer.Write((bool)part);
                else if (part is int) writer.Write((int)part);
                else if (part is string) writer.Write((string)part);
                else if (part is byte[])
                {
                    writer.Write(((byte[])part).Length);
                    writer.Write((byte[])part);
                }
                else
                    foreach (int? value in (NetworkSessionProperties)part)
                    {
                        writer.Write(value.HasValue);
                        writer.Write(value ?? 0);
                    }
            }
            return stream.ToArray();
        }

        private static NetworkSessionProperties ReadProperties(BinaryReader reader)
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            for (int i = 0; i < properties.Count; i++)
            {
                bool has = reader.ReadBoolean();
                int value = reader.ReadInt32();
                properties[i] = has ? value : (int?)null;
            }
            return properties;
        }
    }
}
