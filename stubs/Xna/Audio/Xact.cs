// Stand-in for XNA Game Studio 3.1, not the framework: the XACT engine, wave and sound banks and cues.
// There is no sound device: the files must exist, the sound bank placeholder (.xsb) lists its cue names
// one a line, and a cue that starts prints "sound NAME"; it plays until it is stopped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored, Immediate }

    public class AudioEngine
    {
        public AudioEngine(string settingsFile)
        {
            Find(settingsFile);
        }

        public void Update() { }

        /// <summary>This machine's path of a file the game names; throws when there is none.</summary>
        internal static string Find(string path)
        {
            string file = StandIn.ResolvePath(path);
            if (!File.Exists(file))
                throw new FileNotFoundException("Audio file not found: " + path, file);
            return file;
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            if (audioEngine == null)
                throw new ArgumentNullException("audioEngine");
            AudioEngine.Find(nonStreamingWaveBankFilename);
        }
    }

    public class SoundBank
    {
        private readonly HashSet<string> cueNames;

        public SoundBank(AudioEngine audioEngine, string filename)
        {
            if (audioEngine == null)
                throw new ArgumentNullException("audioEngine");
            cueNames = new HashSet<string>(File.ReadAllLines(AudioEngine.Find(filename)).Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        /// <summary>A new cue, not yet playing; an unknown name throws.</summary>
        public Cue GetCue(string name)
        {
            if (name == null || !cueNames.Contains(name))
                throw new ArgumentException("The sound bank has no cue named \"" + name + "\".");
            return new Cue(name);
        }

        public void PlayCue(string name)
        {
            GetCue(name).Play();
        }

        public void PlayCue(string name, AudioListener listener, AudioEmitter emitter)
        {
            GetCue(name).Play();
        }
    }

    public sealed class Cue : IDisposable
    {
        private enum CueState { Prepared, Playing, Paused, Stopped }

        private readonly string name;
        private CueState state;

        internal Cue(string name)
        {
            this.name = name;
        }

        public bool IsStopped { get { return state == CueState.Stopped; } }

        /// <summary>Starts the cue; as in XACT a cue plays once: playing it again throws.</summary>
        public void Play()
        {
            if (state != CueState.Prepared)
                throw new InvalidOperationException("The cue \"" + name + "\" has already been played.");
            state = CueState.Playing;
            StandIn.Print("sound " + name);
        }

        public void Pause()
        {
            if (state == CueState.Playing)
                state = CueState.Paused;
        }

        public void Resume()
        {
            if (state == CueState.Paused)
                state = CueState.Playing;
        }

        public void Stop(AudioStopOptions options)
        {
            state = CueState.Stopped;
        }

        /// <summary>Releases the cue; one still playing stops.</summary>
        public void Dispose()
        {
            state = CueState.Stopped;
        }
    }
}
