/*
 * Pairs a level position with the enemy kind to create there; Level builds these from its file.
 */
using Microsoft.Xna.Framework;

namespace StickyFingaz.Level.Enemies
{
    public class EnemySpawnPoint
    {
        public Vector2 Position { get; set; }
        public EnemyType Type { get; set; }

        public EnemySpawnPoint(Vector2 position, EnemyType type)
        {
            Position = position;
            Type = type;
        }
    }
}
