// Stand-in for XNA Game Studio 3.1, not the framework: keyboard and mouse, read from the input script (InputScript).
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Only five keys exist here; XNA's Keys lists every key, and these five have the same values
    /// there.
    /// </summary>
    public enum Keys { Space = 32, A = 65, D = 68, S = 83, W = 87 }

    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            return InputScript.Keyboard;
        }
    }

    public struct KeyboardState
    {
        private readonly Keys[] pressed;

        internal KeyboardState(Keys[] keys)
        {
            pressed = keys;
        }

        public bool IsKeyDown(Keys key)
        {
            return pressed != null && Array.IndexOf(pressed, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }
    }

    public static class Mouse
    {
        public static MouseState GetState()
        {
            return InputScript.Mouse;
        }
    }

    public struct MouseState
    {
        internal MouseState(int x, int y, ButtonState leftButton)
            : this()
        {
            X = x;
            Y = y;
            LeftButton = leftButton;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public ButtonState LeftButton { get; private set; }
    }
}
