// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): the graphics enums the games use
// (Blend also with the members the particle settings files name).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// These enums leave out many of XNA's members (Blend, for one, has no DestinationAlpha here).
    /// </summary>
    public enum Blend { Zero = 1, One, SourceAlpha = 5, InverseSourceAlpha }
    public enum BlendFunction { Add = 1 }
    [Flags] public enum BufferUsage { None = 0, WriteOnly = 8, Points = 64 }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
    [Flags] public enum ColorWriteChannels { None = 0, Red = 1, Green = 2, Blue = 4, Alpha = 8, All = 15 }
    public enum CompareFunction { Less = 2, Equal, LessEqual, Greater, Always = 8 }
    public enum CullMode { CullClockwiseFace = 2, CullCounterClockwiseFace }
    public enum DepthFormat { Unknown = -1, Depth24Stencil8 = 48 }
    public enum IndexElementSize { SixteenBits }
    public enum MultiSampleType { }
    public enum PrimitiveType { PointList = 1, TriangleList = 4 }
    public enum SaveStateMode { None, SaveState }
    public enum SetDataOptions { None = 0, NoOverwrite = 0x1000 }
    public enum SpriteBlendMode { AlphaBlend = 1 }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1 }
    public enum SpriteSortMode { Deferred, FrontToBack = 4 }
    public enum StencilOperation { Keep = 1, IncrementSaturation = 4, Increment = 7 }
    public enum SurfaceFormat { Color = 1 }
    public enum TextureUsage { None }
    public enum VertexElementFormat { Single = 0, Vector3 = 2, Color = 4 }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position = 0, Normal = 3, TextureCoordinate = 5, Color = 10 }
}
