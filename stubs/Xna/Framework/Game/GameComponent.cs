// Stand-in for XNA Game Studio 3.1, not the framework: game components and their collection.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IUpdateable
    {
        void Update(GameTime gameTime);
    }

    public interface IDrawable
    {
        void Draw(GameTime gameTime);
    }

    public class GameComponent : IGameComponent, IUpdateable, IDisposable
    {
        public GameComponent(Game game)
        {
            Game = game;
        }

        public Game Game { get; private set; }

        public virtual void Initialize() { }

        public virtual void Update(GameTime gameTime) { }

        /// <summary>As in XNA, a disposed component leaves the game's components.</summary>
        public void Dispose()
        {
            Game.Components.Remove(this);
        }
    }

    /// <summary>A component that draws; as in XNA, its Initialize loads its content.</summary>
    public class DrawableGameComponent : GameComponent, IDrawable
    {
        public DrawableGameComponent(Game game)
            : base(game) { }

        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        public override void Initialize()
        {
            base.Initialize();
            LoadContent();
        }

        public virtual void Draw(GameTime gameTime) { }

        protected virtual void LoadContent() { }
    }

    /// <summary>The game's components; the game initializes one added after its own initialization.</summary>
    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        internal Action<IGameComponent> Added;

        protected override void InsertItem(int index, IGameComponent item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (Contains(item))
                throw new ArgumentException("The component is already in the collection.");
            base.InsertItem(index, item);
            if (Added != null)
                Added(item);
        }
    }
}
