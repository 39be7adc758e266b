// Stand-in for XNA Game Studio 3.1, not the framework: the sign-in service (profiles from the setting XNA_GAMERS).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode
    {
        AtMenu, CharacterSelect, Exiting, InGameStore, Instructions, Level, Multiplayer, SinglePlayer,
        StoryMode, Transition, WaitingForPlayers, WatchingCredits
    }

    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public abstract class Gamer
    {
        private static string signedInSetting;
        private static SignedInGamerCollection signedIn;

        public string Gamertag { get; internal set; }
        public object Tag { get; set; }

        /// <summary>
        /// The profiles named by XNA_GAMERS (comma separated, on controllers One, Two, ... in order;
        /// default Player1 on One); the same objects while the setting stays the same.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get
            {
                // Unlike XNA, whose list follows real profile sign-in, this stub builds it from
                // the setting. Each comma-separated name is trimmed, empty names are skipped and
                // at most four are kept. Fresh objects, with any Tag lost, are made whenever the
                // setting's text changes.
                string setting = StandIn.Setting("XNA_GAMERS") ?? "Player1";
                if (signedIn == null || setting != signedInSetting)
                {
                    List<SignedInGamer> list = new List<SignedInGamer>();
                    foreach (string tag in setting.Split(','))
                        if (tag.Trim().Length > 0 && list.Count < 4)
                            list.Add(new SignedInGamer(tag.Trim(), (PlayerIndex)list.Count));
                    signedInSetting = setting;
                    signedIn = new SignedInGamerCollection(list);
                }
                return signedIn;
            }
        }

        public override string ToString()
        {
            return Gamertag;
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex index)
        {
            Gamertag = gamertag;
            PlayerIndex = index;
            Presence = new GamerPresence();
            Avatar = new AvatarDescription(new byte[0]);
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPresence Presence { get; private set; }
        public AvatarDescription Avatar { get; private set; }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> list) : base(list) { }
    }

    public sealed class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> list) : base(list) { }

        /// <summary>The profile signed in on that controller, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }
    }
}
