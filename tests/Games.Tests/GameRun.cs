using System;
using System.IO;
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

        public void Dispose()
        {
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("XNA_INPUT", null);
            File.Delete(scriptFile);
        }
    }
}
