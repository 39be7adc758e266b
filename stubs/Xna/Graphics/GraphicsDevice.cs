// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): the device, its states and the draw calls.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        /// <summary>
        /// The back buffer is fixed at 800x600, whereas XNA sizes it from the presentation
        /// parameters and window, which carry no size here.
        /// </summary>
        private const int BackBufferWidth = 800, BackBufferHeight = 600;
        private readonly RenderTarget[] targets = new RenderTarget[4];

        internal GraphicsDevice()
        {
            PresentationParameters = new PresentationParameters();
            Viewport = new Viewport { Width = BackBufferWidth, Height = BackBufferHeight };
            DepthStencilBuffer = new DepthStencilBuffer(DepthFormat.Depth24Stencil8);
            RenderState = new RenderState();
            Vertices = new VertexStreamCollection();
            GraphicsTrace.Reset();
        }

        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; private set; }
        public DepthStencilBuffer DepthStencilBuffer { get; private set; }
        public RenderState RenderState { get; private set; }
        public VertexStreamCollection Vertices { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }

        public void Clear(Color color)
        {
            Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, color, 1, 0);
        }

        /// <summary>
        /// Only a cleared target is recorded, by emptying its trace; the colour, depth and stencil
        /// values are ignored.
        /// </summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
            if ((options & ClearOptions.Target) != 0)
                GraphicsTrace.ClearTarget();
        }

        public RenderTarget GetRenderTarget(int renderTargetIndex)
        {
            return targets[renderTargetIndex];
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            if (renderTargetIndex != 0)
            {
                targets[renderTargetIndex] = renderTarget;
                return;
            }
            GraphicsTrace.SetTarget(renderTarget);
            targets[0] = renderTarget;
            Viewport = renderTarget == null
                ? new Viewport { Width = BackBufferWidth, Height = BackBufferHeight }
                : new Viewport { Width = renderTarget.Width, Height = renderTarget.Height };
        }

        /// <summary>
        /// Nothing is drawn, and all arguments are ignored: the draw is traced by stream 0's buffer
        /// alone.
        /// </summary>
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            GraphicsTrace.Primitives(Vertices[0].VertexBuffer);
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
            if (Indices == null)
                throw new InvalidOperationException("An index buffer must be set before DrawIndexedPrimitives.");
            GraphicsTrace.Primitives(Vertices[0].VertexBuffer);
        }
    }

    public struct Viewport
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public float AspectRatio
        {
            get { return Height == 0 ? 0 : (float)Width / Height; }
        }
    }

    public class PresentationParameters
    {
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
    }

    public class DepthStencilBuffer
    {
        internal DepthStencilBuffer(DepthFormat format)
        {
            Format = format;
        }

        public DepthFormat Format { get; private set; }
    }

    /// <summary>
    /// No draw reads these states in the stub; they are only stored, not applied as in XNA.
    /// </summary>
    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; } = BlendFunction.Add;
        public CompareFunction AlphaFunction { get; set; } = CompareFunction.Always;
        public bool AlphaTestEnable { get; set; }
        public ColorWriteChannels ColorWriteChannels { get; set; } = ColorWriteChannels.All;
        public CullMode CullMode { get; set; } = CullMode.CullCounterClockwiseFace;
        public bool DepthBufferEnable { get; set; } = true;
        public bool DepthBufferWriteEnable { get; set; } = true;
        public Blend DestinationBlend { get; set; } = Blend.Zero;
        public float PointSizeMax { get; set; } = 64;
        public bool PointSpriteEnable { get; set; }
        public int ReferenceAlpha { get; set; }
        public int ReferenceStencil { get; set; }
        public Blend SourceBlend { get; set; } = Blend.One;
        public bool StencilEnable { get; set; }
        public CompareFunction StencilFunction { get; set; } = CompareFunction.Always;
        public StencilOperation StencilPass { get; set; } = StencilOperation.Keep;
    }

    public class VertexStreamCollection
    {
        private readonly VertexStream[] streams = { new VertexStream(), new VertexStream(), new VertexStream(), new VertexStream() };

        public VertexStream this[int index]
        {
            get { return streams[index]; }
        }
    }

    public class VertexStream
    {
        internal VertexBuffer VertexBuffer { get; private set; }

        /// <summary>
        /// The offset and stride are ignored; only the buffer is kept for naming draws in the
        /// trace.
        /// </summary>
        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            VertexBuffer = vb;
        }
    }
}
