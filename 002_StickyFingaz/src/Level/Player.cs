/*
 * Moves the player by the sum of its registered forces and lets two gamepad cursors throw arms.
 * Each Update polls both cursors, adds an arm when a button goes down, updates the arms and drops
 * dead ones, then integrates velocity with friction. Callers add forces with addForce and remove
 * them with the returned id.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StickyFingaz.Controls;
using StickyFingaz.Handlers;

namespace StickyFingaz.Level
{
    public class Player : GameObject
    {
        // Share of the speed kept from one frame to the next
        private const float Friction = 0.9f;

        private Sprite sprite;
        private Vector2 velocity;

        private Dictionary<int, Vector2> forces;
        /// <summary>
        /// Ids start at 0 and count up, so removeForce with a returned id drops just that force; an
        /// unknown id does nothing.
        /// </summary>
        private int nextForceId;

        // One cursor a controller, and the arms each one made
        private Cursor[] cursors;
        private bool[] wasButtonDown;
        private List<PlayerArm>[] arms;

        public List<PlayerArm>[] Arms
        {
            get { return arms; }
        }

        public Player(Game1 game, Vector2 position, float scale, float rotation)
            : base(game, position, scale, rotation)
        {
            forces = new Dictionary<int, Vector2>();

            Texture2D texture = game.Content.Load<Texture2D>("player");
            sprite = TextSpriteHandler.GetInstance(game).CreateSprite(texture, position);
            // Integer halves: a texture 33 pixels wide gets origin X 16.
            sprite.Origin = new Vector2(texture.Width / 2, texture.Height / 2);
            sprite.Rotation = rotation;
            sprite.Scale = scale;
            sprite.Depth = 0.6f;

            Vector2 center = new Vector2(game.GraphicsDevice.Viewport.Width / 2, game.GraphicsDevice.Viewport.Height / 2);
            cursors = new Cursor[] {
                new GamePadCursor(game, PlayerIndex.One, center, "CursorBlue"),
                new GamePadCursor(game, PlayerIndex.Two, center, "CursorRed") };
            wasButtonDown = new bool[cursors.Length];
            // One list per cursor, at the same index; Level reads them through Arms.
            arms = new List<PlayerArm>[] { new List<PlayerArm>(), new List<PlayerArm>() };
        }

        public int addForce(Vector2 force)
        {
            forces.Add(nextForceId, force);
            return nextForceId++;
        }

        public void removeForce(int id)
        {
            forces.Remove(id);
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < cursors.Length; i++)
            {
                // An arm is added only on the frame a button goes from up to down, so holding it
                // adds just one; the last constructor argument is true for the second cursor only.
                cursors[i].Update(gameTime);

                // a button going down throws an arm at the cursor
                if (cursors[i].IsButtonDown && !wasButtonDown[i])
                    arms[i].Add(new PlayerArm(game, this, cursors[i].Position, i == 1));
                wasButtonDown[i] = cursors[i].IsButtonDown;

                foreach (PlayerArm arm in arms[i])
                {
                    arm.Update(gameTime);
                    if (!arm.isAlive)
                        arm.clear();
                }
                // Removed after the loop, because changing a list inside its own foreach throws.
                arms[i].RemoveAll(arm => !arm.isAlive);
            }

            // the arms' forces pull the player
            Vector2 force = Vector2.Zero;
            foreach (Vector2 f in forces.Values)
                force += f;

            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Velocity is updated before position, and Friction scales it once per Update rather
            // than per second: with no force, the speed after 60 updates is 0.9^60, about 0.0018
            // of the start. From rest, a force of (100, 0) over 0.016 s gives velocity (1.44, 0)
            // and a move of about 0.023.
            velocity = (velocity + force * seconds) * Friction;
            position += velocity * seconds;
            sprite.Position = position;
        }

        public override void Draw(GameTime gameTime) {}
    }
}
