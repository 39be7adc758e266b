// Stand-in for XNA Game Studio 3.1, not the framework: sound effects (loaded by ContentManager),
// their instances, and the 3D listener and emitter. Playing prints "sound NAME" (the asset name).
namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffect
    {
        private readonly string name;

        /// <summary>For ContentManager: a sound effect named after its asset.</summary>
        internal SoundEffect(string name)
        {
            this.name = name;
        }

        public SoundEffectInstance Play(float volume, float pitch, float pan, bool loop)
        {
            StandIn.Print("sound " + name);
            return new SoundEffectInstance();
        }
    }

    public sealed class SoundEffectInstance
    {
        internal SoundEffectInstance() { }

        public void Stop() { }
    }

    public class AudioListener
    {
        public AudioListener()
        {
            Forward = Vector3.Forward;
            Up = Vector3.Up;
        }

        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
    }

    public class AudioEmitter
    {
        public AudioEmitter()
        {
            Up = Vector3.Up;
        }

        public Vector3 Position { get; set; }
        public Vector3 Up { get; set; }
    }
}
