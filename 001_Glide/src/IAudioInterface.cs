/*
 * Contract for audio: play a named sound, optionally placed by an XNA listener and emitter, and
 * start or stop the music.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Glide {
    /// <summary>
    /// Interface for playing sounds from
    ///  the one sound library on the disk
    /// </summary>
    public interface IAudioInterface {
        void PlaySound(string soundName);
        void PlaySound(string soundName, AudioListener listener, AudioEmitter emitter);
        void StartMusic();
        void StopMusic();
    }
}
