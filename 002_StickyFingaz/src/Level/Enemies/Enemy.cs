/*
 * Abstract base for physics-driven enemies. It stores a type, a spawn point and a force, and each
 * Update replaces the physics body's accumulated force with that stored force. physicsBody is
 * never assigned here, so it must be set before the first Update.
 */
using System;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework.Graphics;
using StickyFingaz.Handlers;
using Microsoft.Xna.Framework;

namespace StickyFingaz.Level.Enemies
{
    public abstract class Enemy : GameObject
    {
        protected EnemyType type;
        protected Body physicsBody;
        protected Geom physicsGeometry;
        protected EnemySpawnPoint spawnPoint;

        protected Vector2 force;

        public Vector2 Force
        {
            get { return force; }
            set { force = value; }
        }

        public EnemyType Type
        {
            get { return type; }
            set { type = value; }
        }

        public Enemy(Game1 game, EnemySpawnPoint spawnPoint, Vector2 position, EnemyType type)
            : base(game, position, 1.0f, 0.0f)
        {
            this.type = type;

            this.spawnPoint = spawnPoint;
        }

        public virtual void Remove() {}

        /// <summary>
        /// A hit means this enemy's position lies within 64 units of the given point, the boundary
        /// included.
        /// </summary>
        public bool IsHit(Vector2 position, bool isLeftPlayer)
        {
            return (this.position - position).Length() <= 64;
        }

        public virtual void SetScale(Vector2 value) {}

        public override void Draw(GameTime gameTime) {}

        public override void Update(GameTime gameTime)
        {
            // The force is cleared and then reapplied every frame, so the stored force acts as a
            // constant push until it is changed, and a zero force leaves the body with none.
            physicsBody.ClearForce();
            if (force != Vector2.Zero) {
                physicsBody.ApplyForce(ref force);
            }
        }
    }
}
