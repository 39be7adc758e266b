// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): resources and textures. A Texture2D
// keeps real pixels (0xAARRGGBB) for GetData/SetData; a render target's texture keeps what was drawn into it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        /// <summary>Asset name, set by ContentManager.</summary>
        public string Name { get; set; }
        public GraphicsDevice GraphicsDevice { get; internal set; }

        /// <summary>
        /// This releases nothing and keeps no disposed flag, unlike XNA, which frees the resource
        /// and reports IsDisposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public abstract class Texture : GraphicsResource
    {
    }

    public class Texture2D : Texture
    {
        private readonly uint[] pixels;

        /// <summary>For a render target's texture: the trace items drawn into it.</summary>
        internal string Drawn;

        /// <summary>
        /// numberLevels, usage and format are ignored, giving one level of four-byte pixels, where
        /// XNA keeps the requested mip levels and the format's own pixel size.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : this(graphicsDevice, width, height, new uint[width * height])
        {
        }

        internal Texture2D(GraphicsDevice graphicsDevice, int width, int height, uint[] argb)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentOutOfRangeException("width", "A texture needs a positive size.");
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            pixels = argb;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void GetData<T>(T[] data) where T : struct
        {
            GetData(data, 0, data.Length);
        }

        public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            if (data is Color[])
            {
                Color[] colors = (Color[])(object)data;
                Check(elementCount, pixels.Length);
                for (int i = 0; i < elementCount; i++)
                {
                    uint p = pixels[i];
                    colors[startIndex + i] = new Color((byte)(p >> 16), (byte)(p >> 8), (byte)p, (byte)(p >> 24));
                }
                return;
            }
            Span<byte> target = MemoryMarshal.AsBytes(data.AsSpan(startIndex, elementCount));
            Span<byte> source = MemoryMarshal.AsBytes(pixels.AsSpan());
            Check(target.Length, source.Length);
            source.Slice(0, target.Length).CopyTo(target);
        }

        public void SetData<T>(T[] data) where T : struct
        {
            SetData(data, 0, data.Length, SetDataOptions.None);
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
            if (data is Color[])
            {
                Color[] colors = (Color[])(object)data;
                Check(elementCount, pixels.Length);
                for (int i = 0; i < elementCount; i++)
                {
                    Color c = colors[startIndex + i];
                    pixels[i] = (uint)c.A << 24 | (uint)c.R << 16 | (uint)c.G << 8 | c.B;
                }
                return;
            }
            ReadOnlySpan<byte> source = MemoryMarshal.AsBytes(data.AsSpan(startIndex, elementCount));
            Span<byte> target = MemoryMarshal.AsBytes(pixels.AsSpan());
            Check(source.Length, target.Length);
            source.CopyTo(target);
        }

        private static void Check(int wanted, int available)
        {
            if (wanted > available)
                throw new ArgumentException("The array is larger than the texture's data.");
        }
    }

    public class TextureCube : Texture
    {
        internal TextureCube(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }
    }

    public abstract class RenderTarget : GraphicsResource
    {
        public int Width { get; protected set; }
        public int Height { get; protected set; }
    }

    public class RenderTarget2D : RenderTarget
    {
        private readonly Texture2D texture;
        internal readonly List<string> Drawn = new List<string>();

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality)
        {
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            // Drawing into the target never touches these pixels, which start as transparent
            // black; in XNA the resolved texture holds the rendered image.
            texture = new Texture2D(graphicsDevice, width, height, 1, TextureUsage.None, format);
        }

        /// <summary>The target's texture; it reads as what was drawn into the target before it was unset.</summary>
        public Texture2D GetTexture()
        {
            return texture;
        }

        internal void Resolve()
        {
            texture.Drawn = Drawn.Count > 0 ? string.Join(" ", Drawn) : null;
        }
    }
}
