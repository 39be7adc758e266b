// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels and plays nothing): videos and their player.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal Video(string name)
        {
            Name = name;
        }

        /// <summary>The asset name; the blank frames a player gives are named after it.</summary>
        internal string Name { get; private set; }
    }

    public sealed class VideoPlayer
    {
        private Video video;
        private Texture2D frame;

        public bool IsMuted { get; set; }

        public void Play(Video video)
        {
            if (video == null)
                throw new ArgumentNullException("video");
            if (video != this.video)
                frame = new Texture2D(null, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color) { Name = video.Name };
            this.video = video;
        }

        /// <summary>A blank frame named after the video.</summary>
        public Texture2D GetTexture()
        {
            if (video == null)
                throw new InvalidOperationException("No video has been played.");
            return frame;
        }
    }
}
