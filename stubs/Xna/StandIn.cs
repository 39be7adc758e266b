// Stand-in for XNA Game Studio 3.1, not the framework: the plumbing its other files share.
// Paths the games pass are turned into this machine's paths, and the screen trace is printed
// in place of pixels (README, "The XNA stand-in").
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Xna.Framework
{
    internal static class StandIn
    {
        private static readonly List<string> frameItems = new List<string>();
        private static string lastFrame = "";

        /// <summary>The program's folder, where the build copies its content.</summary>
        public static string Root
        {
            get { return AppContext.BaseDirectory; }
        }

        /// <summary>A setting: the environment variable of that name, or null.</summary>
        public static string Setting(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// Turns a Windows path of the files (backslashes, a leading ".\") into a path of this
        /// machine, relative to the program's folder; each part that does not exist as written
        /// is matched without regard to case, as on Windows.
        /// </summary>
        public static string ResolvePath(string path)
        {
            string[] parts = path.Replace('\\', '/').Split('/');
            string result = Path.IsPathRooted(path.Replace('\\', '/')) ? "/" : Root;
            foreach (string part in parts)
            {
                if (part.Length == 0 || part == ".")
                    continue;
                string next = Path.Combine(result, part);
                if (!File.Exists(next) && !Directory.Exists(next) && Directory.Exists(result))
                {
                    foreach (string entry in Directory.EnumerateFileSystemEntries(result))
                    {
                        if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase))
                        {
                            next = entry;
                            break;
                        }
                    }
                }
                result = next;
            }
            return result;
        }

        /// <summary>Forgets the frames seen, for a new game.</summary>
        public static void Reset()
        {
            frameItems.Clear();
            lastFrame = "";
        }

        /// <summary>Adds what was drawn to the frame being drawn.</summary>
        public static void Draw(string item)
        {
            frameItems.Add(item);
        }

        /// <summary>Prints a line at once: "sound NAME", "message TITLE: TEXT", "exit".</summary>
        public static void Print(string line)
        {
            Console.Out.WriteLine(line);
            Console.Out.Flush();
        }

        /// <summary>
        /// Ends a frame: prints "frame N: ..." with what was drawn, in order, an item repeated in
        /// a row counted, when it differs from the frame before.
        /// </summary>
        public static void EndFrame(long frameNumber)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < frameItems.Count; )
            {
                int run = 1;
                while (i + run < frameItems.Count && frameItems[i + run] == frameItems[i])
                    run++;
                if (text.Length > 0)
                    text.Append(", ");
                text.Append(frameItems[i]);
                if (run > 1)
                    text.Append(" x").Append(run);
                i += run;
            }
            frameItems.Clear();
            string frame = text.ToString();
            if (frame != lastFrame)
            {
                lastFrame = frame;
                Print("frame " + frameNumber + ": " + frame);
            }
        }
    }
}
