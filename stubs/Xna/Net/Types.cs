// Stand-in for XNA Game Studio 3.1, not the framework: the network service's small types (enums, event data, properties, errors).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch }

    public enum NetworkSessionState { Lobby, Playing, Ended }

    public enum NetworkSessionEndReason { HostEndedSession = 1, Disconnected = 3 }

    public enum NetworkSessionJoinError { SessionNotFound, SessionNotJoinable, SessionFull }

    [Flags]
    public enum SendDataOptions { InOrder = 2, ReliableInOrder = 3 }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GameStartedEventArgs : EventArgs
    {
    }

    public class GameEndedEventArgs : EventArgs
    {
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason) { EndReason = endReason; }
        public NetworkSessionEndReason EndReason { get; private set; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        public InviteAcceptedEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>Eight integer slots a host describes its session with; null = not set.</summary>
    public class NetworkSessionProperties : Collection<int?>
    {
        public NetworkSessionProperties() : base(new List<int?>(new int?[8])) { }
    }

    public class AvailableNetworkSession
    {
        internal int Port;
        internal NetworkSessionType Type;
        internal SignedInGamer[] LocalGamers;

        public string HostGamertag { get; internal set; }
        public int OpenPublicGamerSlots { get; internal set; }
        public NetworkSessionProperties SessionProperties { get; internal set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }

        /// <summary>
        /// Dispose does nothing in this stub and the class has no IsDisposed, whereas XNA's
        /// collection releases its resources when disposed and reports it through IsDisposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message) { }
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(string message, NetworkSessionJoinError joinError) : base(message) { JoinError = joinError; }
        public NetworkSessionJoinError JoinError { get; private set; }
    }
}
