using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using FarseerGames.FarseerPhysics.Dynamics;

namespace Glide {
    // this enumeration describes how a game is hosted or joined
    public enum GameType { LOCAL, LIVE, LIVE_FIND, LINK, LINK_FIND, INVITED };
}
