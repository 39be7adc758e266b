/*
 * Base of each game screen: Game1 calls Enter with the state that came before it (null for the
 * first), then Update and Draw each frame, and Leave on unload.
 */
using Microsoft.Xna.Framework;

namespace StickyFingaz.GameStates
{
    public abstract class GameState
    {
        protected Game1 game;

        public GameState(Game1 game)
        {
            this.game = game;
        }

        public abstract void Enter(GameState previousState);
        public abstract void Leave();
        public abstract void Draw(GameTime gameTime);
        public abstract void Update(GameTime gameTime);
    }
}
