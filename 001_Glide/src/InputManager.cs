/*
 * Polls four gamepads, the keyboard and the mouse once per game update, and keeps both the newest
 * snapshot and the one from the update before it, so callers can compare the two to detect presses
 * and releases. Update has to run before the getters in a frame, because they only return stored
 * snapshots and never read hardware. On the first Update the "last" fields still hold default
 * states. Gamepads are read with independent-axes dead zones, and the controller count is taken
 * from the current pad snapshots.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Glide
{
    class InputManager : GameComponent, IInputInterface
    {
        private GamePadState lastPadState1, lastPadState2, lastPadState3, lastPadState4;
        private GamePadState currentPadState1, currentPadState2, currentPadState3, currentPadState4;
        private KeyboardState lastKeyboardState;
        private KeyboardState currentKeyboardState;
        private MouseState lastMouseState;
        private MouseState currentMouseState;

        public InputManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // Get current and last gamepad states
            lastPadState1 = currentPadState1;
            lastPadState2 = currentPadState2;
            lastPadState3 = currentPadState3;
            lastPadState4 = currentPadState4;
            lastKeyboardState = currentKeyboardState;
            lastMouseState = currentMouseState;
            // The copies above must come before these reads. Reading first would leave last and
            // current equal, and no button change would ever be seen.
            currentPadState1 = GamePad.GetState(PlayerIndex.One, GamePadDeadZone.IndependentAxes);
            currentPadState2 = GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.IndependentAxes);
            currentPadState3 = GamePad.GetState(PlayerIndex.Three, GamePadDeadZone.IndependentAxes);
            currentPadState4 = GamePad.GetState(PlayerIndex.Four, GamePadDeadZone.IndependentAxes);
            currentKeyboardState = Keyboard.GetState();
            currentMouseState = Mouse.GetState();

            base.Update(gameTime);
        }

        /// <summary>
        /// Any index other than Two, Three or Four, including One, falls to the default branch and
        /// gets player one's state; GetLastGamePadState maps indices the same way.
        /// </summary>
        public GamePadState GetCurrentGamePadState(PlayerIndex index)
        {
            switch (index)
            {
                case PlayerIndex.Two:
                    return currentPadState2;
                case PlayerIndex.Three:
                    return currentPadState3;
                case PlayerIndex.Four:
                    return currentPadState4;
                default:
                    return currentPadState1;
            }
        }

        public GamePadState GetLastGamePadState(PlayerIndex index)
        {
            switch (index)
            {
                case PlayerIndex.Two:
                    return lastPadState2;
                case PlayerIndex.Three:
                    return lastPadState3;
                case PlayerIndex.Four:
                    return lastPadState4;
                default:
                    return lastPadState1;
            }
        }

        public KeyboardState GetCurrentKeyboardState()
        {
            return currentKeyboardState;
        }

        public KeyboardState GetLastKeyboardState()
        {
            return lastKeyboardState;
        }

        public MouseState GetCurrentMouseState()
        {
            return currentMouseState;
        }

        public MouseState GetLastMouseState()
        {
            return lastMouseState;
        }

        /// <summary>
        /// Counts from the snapshots taken at the most recent Update, giving 0 to 4. A pad plugged
        /// in since then is not counted until the next Update.
        /// </summary>
        public int ConnectedControllers()
        {
            int count = 0;
            if (currentPadState1.IsConnected) count++;
            if (currentPadState2.IsConnected) count++;
            if (currentPadState3.IsConnected) count++;
            if (currentPadState4.IsConnected) count++;
            return count;
        }
    }
}
