// Stand-in for XNA Game Studio 3.1, not the framework: the input script that plays the controllers,
// keyboard and mouse. The setting XNA_INPUT names a file (or "-" for standard input); each line is a
// frame count and the inputs held for those frames: "5 A", "20 2:LeftThumb=0,-1 RightTrigger=1",
// "1 Key.W Key.Space", "1 MouseLeft Mouse=400,300", "1 invite"; "N:" picks the controller (default 1),
// a line without a count lasts one frame, "#" starts a comment. Controller One is always connected,
// another one when the script names it. Without the setting nothing is pressed, and it never ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.Xna.Framework.Input
{
    internal static class InputScript
    {
        private static readonly GamePadState[] pads = new GamePadState[4];
        private static readonly bool[] connected = new bool[4];
        private static TextReader reader;
        private static int framesLeft, lineNumber, mouseX, mouseY;
        private static bool lineInvite;

        /// <summary>True once every frame of the script has been played.</summary>
        public static bool Ended { get; private set; }

        /// <summary>True on the first frame of a line holding the word "invite".</summary>
        public static bool Invite { get; private set; }

        public static KeyboardState Keyboard { get; private set; }
        public static MouseState Mouse { get; private set; }

        public static GamePadState Pad(PlayerIndex index)
        {
            return pads[(int)index];
        }

        /// <summary>Starts the script named by XNA_INPUT, with nothing pressed.</summary>
        public static void Load()
        {
            string setting = StandIn.Setting("XNA_INPUT");
            string text = setting == null || setting == "-" ? "" : File.ReadAllText(setting);
            reader = setting == null ? null : setting == "-" ? Console.In : new StringReader(text);
            Array.Clear(connected, 0, 4);
            // Controller One reads as connected on every frame, even with no script or one that
            // never names it, unlike XNA, where a controller reads as connected only while one is
            // plugged in.
            connected[0] = true;
            foreach (string line in text.Split('\n'))
                foreach (string token in line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                    if (token.Length > 2 && token[1] == ':' && token[0] >= '1' && token[0] <= '4')
                        connected[token[0] - '1'] = true;
            framesLeft = lineNumber = mouseX = mouseY = 0;
            Ended = Invite = lineInvite = false;
            Hold(new List<string>());
        }

        /// <summary>Moves to the next frame: the inputs of the script's next frame are held.</summary>
        public static void Advance()
        {
            Invite = false;
            if (reader == null || Ended)
                return;
            while (framesLeft == 0)
            {
                string line = reader.ReadLine();
                if (line == null)
                {
                    Ended = true;
                    Hold(new List<string>());
                    return;
                }
                lineNumber++;
                List<string> tokens = new List<string>(line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                if (tokens.Count == 0)
                    continue;
                int count;
                if (int.TryParse(tokens[0], NumberStyles.None, CultureInfo.InvariantCulture, out count))
                    tokens.RemoveAt(0);
                else
                    count = 1;
                if (count == 0)
                    continue;
                framesLeft = count;
                lineInvite = tokens.RemoveAll(t => t.Equals("invite", StringComparison.OrdinalIgnoreCase)) > 0;
                Hold(tokens);
            }
            framesLeft--;
            Invite = lineInvite;
            lineInvite = false;
        }

        private static void Hold(List<string> tokens)
        {
            Buttons[] buttons = new Buttons[4];
            Vector2[] left = new Vector2[4], right = new Vector2[4];
            float[] leftTrigger = new float[4], rightTrigger = new float[4];
            List<Keys> keys = new List<Keys>();
            ButtonState mouseLeft = ButtonState.Released;
            foreach (string token in tokens)
            {
                string name = token, value = null;
                int equals = token.IndexOf('=');
                if (equals >= 0)
                {
                    name = token.Substring(0, equals);
                    value = token.Substring(equals + 1);
                }
                Keys key;
                if (name.StartsWith("Key.", StringComparison.OrdinalIgnoreCase) && value == null
                    && Enum.TryParse(name.Substring(4), true, out key) && Enum.IsDefined(typeof(Keys), key))
                {
                    keys.Add(key);
                    continue;
                }
                switch (name.ToLowerInvariant())
                {
                    case "mouseleft": mouseLeft = ButtonState.Pressed; continue;
                    case "mouse":
                        float[] at = Numbers(token, value, 2);
                        mouseX = (int)at[0];
                        mouseY = (int)at[1];
                        continue;
                }
                int pad = 0;
                if (name.Length > 2 && name[1] == ':' && name[0] >= '1' && name[0] <= '4')
                {
                    pad = name[0] - '1';
                    name = name.Substring(2);
                }
                connected[pad] = true;
                Buttons button;
                switch (name.ToLowerInvariant())
                {
                    case "leftthumb": left[pad] = Stick(token, value); break;
                    case "rightthumb": right[pad] = Stick(token, value); break;
                    case "lefttrigger": leftTrigger[pad] = Trigger(token, value); break;
                    case "righttrigger": rightTrigger[pad] = Trigger(token, value); break;
                    default:
                        if (value != null || !Enum.TryParse(name, true, out button) || !Enum.IsDefined(typeof(Buttons), button))
                            throw Error(token);
                        buttons[pad] |= button;
                        break;
                }
            }
            for (int i = 0; i < 4; i++)
                pads[i] = connected[i] ? new GamePadState(left[i], right[i], leftTrigger[i], rightTrigger[i], buttons[i]) : new GamePadState();
            Keyboard = new KeyboardState(keys.ToArray());
            Mouse = new MouseState(mouseX, mouseY, mouseLeft);
        }

        private static Vector2 Stick(string token, string value)
        {
            float[] xy = Numbers(token, value, 2);
            return new Vector2(Math.Max(-1, Math.Min(1, xy[0])), Math.Max(-1, Math.Min(1, xy[1])));
        }

        private static float Trigger(string token, string value)
        {
            return value == null ? 1 : Math.Max(0, Math.Min(1, Numbers(token, value, 1)[0]));
        }

        private static float[] Numbers(string token, string value, int count)
        {
            string[] parts = (value ?? "").Split(',');
            float[] numbers = new float[count];
            if (parts.Length != count)
                throw Error(token);
            for (int i = 0; i < count; i++)
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
                    throw Error(token);
            return numbers;
        }

        private static FormatException Error(string token)
        {
            return new FormatException("XNA_INPUT line " + lineNumber + ": unknown input \"" + token + "\"");
        }
    }
}
