/*
 * Runs StickyFingaz through one GameState at a time. LoadContent creates the main state and enters
 * it, and each Update runs the state and then the shared sound engine. Each Draw clears to black
 * and draws the state before the shared sprite and text handler, and UnloadContent leaves the
 * state. The class also holds the current level and one Random for the whole game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StickyFingaz.GameStates;
using StickyFingaz.Handlers;

namespace StickyFingaz
{
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;

        private GameState currentState;
        private Level.Level currentLevel;
        private Random random;

        public Level.Level CurrentLevel
        {
            get { return currentLevel; }
            set { currentLevel = value; }
        }

        public Random Random
        {
            get { return random; }
        }

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "content";
            random = new Random();
        }

        protected override void LoadContent()
        {
            currentState = new MainGameState(this);
            // Null marks that no state came before this one.
            currentState.Enter(null);
        }

        protected override void UnloadContent()
        {
            currentState.Leave();
        }

        protected override void Update(GameTime gameTime)
        {
            currentState.Update(gameTime);
            SoundHandler.GetInstance().Update();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            currentState.Draw(gameTime);
            TextSpriteHandler.GetInstance(this).Draw(gameTime);

            base.Draw(gameTime);
        }
    }
}
