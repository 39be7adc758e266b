/*
 * Loads the XACT engine, wave bank and sound bank on the first call to GetInstance and keeps them
 * in one shared instance. Play starts a fresh cue by name and returns it, so the caller can stop
 * or watch it. Update, which Game1 calls every frame, lets the engine advance.
 */
using System;
using Microsoft.Xna.Framework.Audio;

namespace StickyFingaz.Handlers
{
    public class SoundHandler
    {
        private static SoundHandler instance;

        private AudioEngine engine;
        private WaveBank waveBank;
        private SoundBank soundBank;

        private SoundHandler()
        {
            engine = new AudioEngine("content\\StickyFingaz.xgs");
            waveBank = new WaveBank(engine, "content\\Wave Bank.xwb");
            soundBank = new SoundBank(engine, "content\\Sound Bank.xsb");
        }

        public static SoundHandler GetInstance()
        {
            if (instance == null)
            {
                instance = new SoundHandler();
            }
            return instance;
        }

        public Cue Play(String cueName)
        {
            Cue cue = soundBank.GetCue(cueName);
            cue.Play();
            return cue;
        }

        // Called once a frame
        public void Update()
        {
            engine.Update();
        }
    }
}
