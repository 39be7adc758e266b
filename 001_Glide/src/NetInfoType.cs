using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Glide
{
    // this enumeration describes the type of game info passed between peers
    public enum NetInfoType { LOBBY, GAME, AVATAR, STATUS, MOVE, SCORE };
}
