/*
 * Base for game entities, adding a position, scale, rotation and a typed Game1 reference on top of
 * DrawableGameComponent. Subclasses must supply Draw and Update.
 */
using StickyFingaz.Handlers;
using Microsoft.Xna.Framework;

namespace StickyFingaz.Level
{
    public abstract class GameObject : DrawableGameComponent
    {
        protected Game1 game;

        protected Vector2 position;
        protected float scale;
        protected float rotation;

        public abstract void Draw(GameTime gameTime);
        public abstract void Update(GameTime gameTime);

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Game1 Game
        {
            get { return game; }
            set { game = value; }
        }

        /// <summary>
        /// The same game object is passed to the base component and kept here typed as Game1, so
        /// subclasses can reach members of Game1.
        /// </summary>
        public GameObject(Game1 game, Vector2 position_, float scale_, float rotation_)
            : base(game)
        {
            this.game = game;
            this.position = position_;
            this.scale = scale_;
            this.rotation = rotation_;
        }
    }
}
