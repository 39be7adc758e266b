using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The stand-in keeps one input device and one screen: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Games.Tests
{
    /// <summary>
    /// Plays a game of the parts as a player would: the input script is handed to the stand-in
    /// (XNA_INPUT) before the game is made, the game is stepped with Tick(), and the screen trace
    /// it prints is kept.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter console = Console.Out;
        private readonly string scriptFile = Path.GetTempFileName();

        public GameRun(string script)
        {
            File.WriteAllText(scriptFile, script);
            Environment.SetEnvironmentVariable("XNA_INPUT", scriptFile);
            Console.SetOut(output);
        }

        /// <summary>All that the stand-in printed so far.</summary>
        public string Trace
        {
            get { return output.ToString(); }
        }

        /// <summary>Steps the game the given number of frames.</summary>
        public void Ticks(Microsoft.Xna.Framework.Game game, int frames)
        {
            for (int i = 0; i < frames; i++)
                game.Tick();
        }

        /// <summary>The last screen line printed: "frame N: item, item xK, ...".</summary>
        public string LastFrame
        {
            get { return Trace.Split('\n').Last(line => line.StartsWith("frame ")); }
        }

        /// <summary>Steps the game frame by frame: each line printed, with the frame (counted from fromFrame) that printed it.</summary>
        public List<KeyValuePair<int, string>> Play(Microsoft.Xna.Framework.Game game, int fromFrame, int toFrame)
        {
            List<KeyValuePair<int, string>> lines = new List<KeyValuePair<int, string>>();
            for (int frame = fromFrame; frame <= toFrame; frame++)
            {
                int seen = output.GetStringBuilder().Length;
                game.Tick();
                foreach (string line in output.GetStringBuilder().ToString(seen, output.GetStringBuilder().Length - seen).Split('\n'))
                    if (line.Length > 0)
                        lines.Add(new KeyValuePair<int, string>(frame, line));
            }
            return lines;
        }

        /// <summary>The frames that printed exactly this line.</summary>
        public static int[] FramesOf(List<KeyValuePair<int, string>> lines, string line)
        {
            return lines.Where(l => l.Value == line).Select(l => l.Key).ToArray();
        }

        /// <summary>How many of an item (a regex) a frame line draws: "item xN", "item" or none.</summary>
        public static int Count(string frame, string item)
        {
            return Regex.Matches(frame, "(?:: |, )" + item + "(?: x(\\d+))?(?=,|$)")
                .Cast<Match>().Sum(m => m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 1);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("XNA_INPUT", null);
            File.Delete(scriptFile);
        }
    }
}
