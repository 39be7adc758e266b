using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Glide
{
    // this enumeration describes the options of connectivity for requests
    public enum NSAvailability { PUBLIC, FRIENDS };
    // this describes the indices of the network session properties ... 7 grants a byte
    public enum NSPropertyIndex { AVAILABILITY, MAX_PLAYERS, PUCK_TYPE, GAME_COUNT, SCORE_LIMIT, GAME_TYPE, SURFACE_TYPE, RESERVED_2 };
    // this describes the option to weight matches to less than or more than 1 point
    public enum NSScoreLimit { SUDDEN_DEATH, WIN_3, WIN_5, WIN_10, FREE_PLAY };
    // this enumerations descrbes the quantity of games to play in a match
    public enum NSGameCount { SINGLE_GAME, BEST_OF_3, BEST_OF_5, BEST_OF_7 };
    // this enumeration described the type of surface to be used for a network game
    public enum NSSurfaceType { NORMAL, GLOW, SAND, WATER };
    // this enumeration describes the shape of the puck
    public enum PuckType { ROUND, SQUARE, DUCK, GLOW_DUCK };
}
