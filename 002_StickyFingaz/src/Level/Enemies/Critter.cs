/*
 * An enemy made of a physics circle of radius 32 and a centred sprite. Each Update copies the
 * body's position to the enemy and its sprite, so the physics alone moves what is drawn. Remove
 * takes the geometry and the body out of the simulator and the sprite out of the handler.
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StickyFingaz.Handlers;

namespace StickyFingaz.Level.Enemies
{
    // A round enemy drawn with the texture named after its type
    public class Critter : Enemy
    {
        private PhysicsSimulator simulator;
        private Sprite sprite;

        public Critter(Game1 game, EnemySpawnPoint spawnPoint, PhysicsSimulator simulator)
            : base(game, spawnPoint, spawnPoint.Position, spawnPoint.Type)
        {
            this.simulator = simulator;

            physicsBody = BodyFactory.Instance.CreateCircleBody(simulator, 32, 1);
            physicsBody.Position = position;
            // Drag slows the body whenever no force drives it.
            physicsBody.LinearDragCoefficient = 2;
            // Sixteen points along the edge stand in for the circle in collisions.
            physicsGeometry = GeomFactory.Instance.CreateCircleGeom(simulator, physicsBody, 32, 16);

            // The texture's asset name is the enemy type in lower case.
            Texture2D texture = game.Content.Load<Texture2D>(type.ToString().ToLower());
            sprite = TextSpriteHandler.GetInstance(game).CreateSprite(texture, position);
            sprite.Origin = new Vector2(texture.Width / 2, texture.Height / 2);
            sprite.Depth = 0.4f;
        }

        public override void Remove()
        {
            simulator.Remove(physicsGeometry);
            simulator.Remove(physicsBody);
            TextSpriteHandler.GetInstance(game).RemoveSprite(sprite);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            position = physicsBody.Position;
            sprite.Position = position;
        }
    }
}
