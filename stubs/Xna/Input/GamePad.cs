// Stand-in for XNA Game Studio 3.1, not the framework: controllers, read from the input script (InputScript).
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released, Pressed }

    public enum GamePadDeadZone { IndependentAxes }

    /// <summary>
    /// XNA's Buttons also has flags for the thumbstick directions, among others; the members here
    /// carry XNA's values.
    /// </summary>
    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32,
        LeftStick = 64, RightStick = 128, LeftShoulder = 256, RightShoulder = 512,
        A = 4096, B = 8192, X = 16384, Y = 32768, RightTrigger = 4194304, LeftTrigger = 8388608
    }

    public static class GamePad
    {
        private const float StickDeadZone = 0.24f, TriggerDeadZone = 30f / 255f;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return GetState(playerIndex, GamePadDeadZone.IndependentAxes);
        }

        /// <summary>The script's state of the controller; each stick axis and trigger inside its dead zone reads 0.</summary>
        public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZone)
        {
            GamePadState state = InputScript.Pad(playerIndex);
            if (!state.IsConnected)
                return state;
            Vector2 left = state.ThumbSticks.Left, right = state.ThumbSticks.Right;
            return new GamePadState(new Vector2(Cut(left.X, StickDeadZone), Cut(left.Y, StickDeadZone)),
                new Vector2(Cut(right.X, StickDeadZone), Cut(right.Y, StickDeadZone)),
                Cut(state.Triggers.Left, TriggerDeadZone), Cut(state.Triggers.Right, TriggerDeadZone), state.Buttons.pressed);
        }

        /// <summary>No motors here: true when the controller is connected, as XNA answers.</summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return InputScript.Pad(playerIndex).IsConnected;
        }

        private static float Cut(float value, float deadZone)
        {
            return Math.Abs(value) < deadZone ? 0 : value;
        }
    }

    /// <summary>A controller's state; the default one is a controller that is not connected.</summary>
    public struct GamePadState
    {
        private readonly Buttons pressed;
        private readonly bool connected;

        /// <summary>A connected controller: the buttons held (triggers count as pressed past their dead zone).</summary>
        internal GamePadState(Vector2 leftStick, Vector2 rightStick, float leftTrigger, float rightTrigger, Buttons buttons)
            : this()
        {
            ThumbSticks = new GamePadThumbSticks(leftStick, rightStick);
            Triggers = new GamePadTriggers(leftTrigger, rightTrigger);
            Buttons = new GamePadButtons(buttons & ~(Input.Buttons.LeftTrigger | Input.Buttons.RightTrigger));
            connected = true;
            pressed = Buttons.pressed | (leftTrigger > 0 ? Input.Buttons.LeftTrigger : 0) | (rightTrigger > 0 ? Input.Buttons.RightTrigger : 0);
        }

        public bool IsConnected { get { return connected; } }
        public GamePadThumbSticks ThumbSticks { get; private set; }
        public GamePadTriggers Triggers { get; private set; }
        public GamePadButtons Buttons { get; private set; }

        public bool IsButtonDown(Buttons button)
        {
            return (pressed & button) == button;
        }
    }

    public struct GamePadButtons
    {
        internal readonly Buttons pressed;

        public GamePadButtons(Buttons buttons)
        {
            pressed = buttons;
        }

        /// <summary>
        /// Only A is given here; XNA's GamePadButtons also has B, X, Y, Back, Start, the shoulders
        /// and the stick buttons.
        /// </summary>
        public ButtonState A { get { return (pressed & Buttons.A) != 0 ? ButtonState.Pressed : ButtonState.Released; } }
    }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick)
            : this()
        {
            Left = leftThumbstick;
            Right = rightThumbstick;
        }

        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadTriggers
    {
        public GamePadTriggers(float leftTrigger, float rightTrigger)
            : this()
        {
            Left = leftTrigger;
            Right = rightTrigger;
        }

        public float Left { get; private set; }
        public float Right { get; private set; }
    }
}
