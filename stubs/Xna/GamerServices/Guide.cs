// Stand-in for XNA Game Studio 3.1, not the framework: the Guide (marketplace that sells nothing, message boxes that print).
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { Error = 1, Warning }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException(string message) : base(message) { }
    }

    public static class Guide
    {
        private static bool simulateTrialMode = true;

        /// <summary>Starts true: the marketplace answers unpaid. Only a test sets it false.</summary>
        public static bool SimulateTrialMode
        {
            get { return simulateTrialMode; }
            set { simulateTrialMode = value; }
        }

        public static bool IsTrialMode
        {
            get { return simulateTrialMode; }
        }

        /// <summary>Boxes close at once, so the Guide is never seen open.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>Sells nothing: the game stays a trial. No profile on that controller: no privilege.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null)
                throw new GamerPrivilegeException("No profile is signed in on controller " + player + ".");
            StandIn.Print("message Marketplace: " + gamer.Gamertag + " bought nothing; the game stays a trial");
        }

        /// <summary>Signs nobody in.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            StandIn.Print("message Sign In: nobody signed in");
        }

        /// <summary>Prints "message TITLE: TEXT"; the box closes at once with its default button.</summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            StandIn.Print("message " + title + ": " + text);
            MessageBoxResult result = new MessageBoxResult(state);
            if (callback != null)
                callback(result);
            return result;
        }

        private sealed class MessageBoxResult : IAsyncResult
        {
            public MessageBoxResult(object state)
            {
                AsyncState = state;
            }

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    /// <summary>
    /// Runs the stand-in's services for one game: the input script's "invite" accepts an invite for the
    /// first profile. A new one forgets the invite handlers of an earlier game of the process.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
            NetworkSession.ForgetInviteHandlers();
        }

        public override void Update(GameTime gameTime)
        {
            if (InputScript.Invite && Gamer.SignedInGamers.Count > 0)
                NetworkSession.RaiseInviteAccepted(Gamer.SignedInGamers[0]);
            base.Update(gameTime);
        }
    }
}
