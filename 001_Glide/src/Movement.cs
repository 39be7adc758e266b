/*
 * Pairs a one-byte movement ID with a two-component force value in a single small value type.
 */
using Microsoft.Xna.Framework;

namespace Glide
{
    public struct Movement
    {
        public byte id;             //The ID of the movement - MOVE is 0, ROTATE is 1.
        public Vector2 force;       //How many degrees to move.

        public Movement(byte newID, Vector2 newForce)
        {
            id = newID;
            force = newForce;
        }
    }
}
