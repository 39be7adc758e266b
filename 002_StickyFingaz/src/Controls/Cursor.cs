/*
 * Abstract base for an on-screen pointer that holds a position, a button-down flag and a sprite.
 * Each Update copies the position and the inherited rotation onto the sprite, which the sprite
 * system draws, so Draw is empty.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using StickyFingaz.Level;
using StickyFingaz.Handlers;

namespace StickyFingaz.Controls
{
    public abstract class Cursor : GameObject
    {
        // Position
        protected Vector2 position;

        protected bool isButtonDown;
        public bool IsButtonDown
        {
            get { return isButtonDown; }
        }

        protected Sprite sprite;
        public Sprite Sprite
        {
            get { return sprite; }
            set { sprite = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Cursor(Game1 game)
            : base(game, Vector2.Zero, 1.0f, 0.0f)
        { }

        /// <summary>
        /// The sprite must be assigned before the first Update, because it is dereferenced without
        /// a check.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            sprite.Position = position;
            sprite.Rotation = rotation;
        }

        public override void Draw(GameTime gameTime) {}
    }
}
