// Stand-in for XNA Game Studio 3.1, not the framework: avatars (no description is valid; nothing is drawn).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarAnimationPreset { }

    public struct AvatarExpression
    {
    }

    /// <summary>The avatar service is not here, so no description is valid.</summary>
    public class AvatarDescription
    {
        private readonly byte[] description;

        public AvatarDescription(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            description = (byte[])data.Clone();
        }

        public byte[] Description
        {
            get { return (byte[])description.Clone(); }
        }

        public bool IsValid
        {
            get { return false; }
        }
    }

    public class AvatarRenderer
    {
        public const int BoneCount = 71;

        public AvatarRenderer(AvatarDescription avatarDescription) : this(avatarDescription, true) { }

        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
            World = View = Projection = Matrix.Identity;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        /// <summary>Draws nothing: an avatar that is not valid is not shown.</summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }

    /// <summary>Runs its clock (looping over its length); every bone keeps the identity transform.</summary>
    public class AvatarAnimation
    {
        private static readonly TimeSpan length = TimeSpan.FromSeconds(2);
        private readonly ReadOnlyCollection<Matrix> bones;

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            Matrix[] identity = new Matrix[AvatarRenderer.BoneCount];
            for (int i = 0; i < identity.Length; i++)
                identity[i] = Matrix.Identity;
            bones = new ReadOnlyCollection<Matrix>(identity);
        }

        public TimeSpan CurrentPosition { get; set; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get { return bones; } }
        public AvatarExpression Expression { get { return new AvatarExpression(); } }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = CurrentPosition + elapsedAnimationTime;
            CurrentPosition = !loop ? (position > length ? length : position)
                : TimeSpan.FromTicks(position.Ticks % length.Ticks);
        }
    }
}
