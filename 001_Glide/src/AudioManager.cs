/*
 * Plays sound effects and background music from the XACT engine, wave bank and sound bank loaded
 * in Initialize, which must run before any play call. All music goes through the single music cue:
 * StartMusic plays the current playlist entry. Update pumps the engine each frame and, whenever
 * that cue has stopped, starts the next entry, wrapping to the first, until StopMusic is called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace Glide
{
    class AudioManager : GameComponent, IAudioInterface
    {
        AudioEngine audio;
        WaveBank waves;
        SoundBank sounds;
        Cue music;

        /// <summary>
        /// Playlist cue names, played in this order starting at index 0.
        /// </summary>
        string[] cues;
        int currentTrack;
        bool musicStopped;

        public AudioManager(Game game)
            : base(game)
        {
            cues = new string[] { "track-1", "track-2", "track-3", "track-4", "track-5" };
            currentTrack = 0;
        }

        public override void Initialize()
        {
            audio = new AudioEngine(@".\Content\Sounds\AirHockeyXbox.xgs");
            waves = new WaveBank(audio, @".\Content\Sounds\WaveBankXbox.xwb");
            sounds = new SoundBank(audio, @".\Content\Sounds\SoundBankXbox.xsb");

            base.Initialize();
        }

        public void PlaySound(string soundName)
        {
            sounds.PlayCue(soundName);
        }
        public void PlaySound(string soundName, AudioListener listener, AudioEmitter emitter)
        {
            sounds.PlayCue(soundName, listener, emitter);
        }
        public void StartMusic()
        {
            PlayMusic(cues[currentTrack]);
        }
        public void PlayMusic(string musicName)
        {
            if (music != null)
            {
                music.Dispose();
            }
            musicStopped = false;
            music = sounds.GetCue(musicName);
            music.Play();
        }
        public void PauseMusic()
        {
            // Pause, resume and stop need a cue from StartMusic or PlayMusic first, since music
            // starts out null.
            music.Pause();
        }
        public void ResumeMusic()
        {
            music.Resume();
        }
        public void StopMusic()
        {
            music.Stop(AudioStopOptions.AsAuthored);
            musicStopped = true;
        }

        public override void Update(GameTime gameTime)
        {
            audio.Update();

            // A cue that has ended makes the playlist move on, including one started by PlayMusic;
            // one stopped by StopMusic stays stopped. In trial mode tracks advance only while
            // currentTrack is below 2, so tracks 0, 1 and 2 play once and the music then stays stopped.
            if (music != null && music.IsStopped && !musicStopped)
            {
                if (!Guide.IsTrialMode || currentTrack < 2)
                {
                    currentTrack++;
                    if (currentTrack >= cues.Length)
                    {
                        currentTrack = 0;
                    }

                    StartMusic();
                }
            }

            base.Update(gameTime);
        }

    }
}
