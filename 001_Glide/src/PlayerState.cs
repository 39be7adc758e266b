/*
 * Bundles one player's controller index, color, side and position in a struct, so assigning it
 * copies all four fields rather than sharing them.
 */
using Microsoft.Xna.Framework;

namespace Glide
{
    // Holds a player's controller, color, side and position.
    public struct PlayerState
    {
        public PlayerIndex index;
        public Vector3 color;
        public Side side;
        public Position position;

        public PlayerState(PlayerIndex newIndex, Vector3 newColor, Side newSide, Position newPosition)
        {
            index = newIndex;
            color = newColor;
            side = newSide;
            position = newPosition;
        }
    }
}
