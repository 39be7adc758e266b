/*
 * Contract for input polling that gives both the current and the previous state of each gamepad,
 * the keyboard and the mouse, so a change between frames can be found by comparing them, plus a
 * count of connected controllers.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Glide {
    /// <summary>
    /// Interface for getting key press and gamepad inputs 
    ///  from the console and PC
    /// </summary>
    public interface IInputInterface {
        GamePadState GetCurrentGamePadState(PlayerIndex index);
        GamePadState GetLastGamePadState(PlayerIndex index);
        KeyboardState GetCurrentKeyboardState();
        KeyboardState GetLastKeyboardState();
        MouseState GetCurrentMouseState();
        MouseState GetLastMouseState();
        int ConnectedControllers();
    }
}
