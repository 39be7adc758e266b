// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): vertex and index buffers keep real bytes.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer : GraphicsResource
    {
        private readonly byte[] bytes;

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
            GraphicsDevice = graphicsDevice;
            bytes = new byte[sizeInBytes];
        }

        public void SetData<T>(T[] data) where T : struct
        {
            SetData(0, data, 0, data.Length, Unsafe.SizeOf<T>(), SetDataOptions.None);
        }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride, SetDataOptions options) where T : struct
        {
            BufferData.Write(bytes, offsetInBytes, data, startIndex, elementCount, vertexStride);
        }
    }

    public class DynamicVertexBuffer : VertexBuffer
    {
        public DynamicVertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
            : base(graphicsDevice, sizeInBytes, usage)
        {
        }

        /// <summary>No device is ever lost here.</summary>
        public bool IsContentLost { get { return false; } }
    }

    public class IndexBuffer : GraphicsResource
    {
        private readonly byte[] bytes;

        /// <summary>
        /// The usage and element size are stored nowhere here, though the real IndexBuffer reports
        /// both. GetData and SetData copy raw bytes of whatever type they are given.
        /// </summary>
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize)
        {
            GraphicsDevice = graphicsDevice;
            bytes = new byte[sizeInBytes];
        }

        public void GetData<T>(T[] data) where T : struct
        {
            Span<byte> target = MemoryMarshal.AsBytes(data.AsSpan());
            if (target.Length > bytes.Length)
                throw new ArgumentException("The array is larger than the index buffer.");
            bytes.AsSpan(0, target.Length).CopyTo(target);
        }

        public void SetData<T>(T[] data) where T : struct
        {
            BufferData.Write(bytes, 0, data, 0, data.Length, Unsafe.SizeOf<T>());
        }
    }

    public class VertexDeclaration : GraphicsResource
    {
        /// <summary>
        /// The elements are checked for null and then dropped, while the real declaration keeps
        /// them for GetVertexElements.
        /// </summary>
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");
            GraphicsDevice = graphicsDevice;
        }
    }

    /// <summary>Nothing reads a layout here: no shader runs.</summary>
    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
            VertexElementUsage elementUsage, byte usageIndex)
        {
        }
    }

    internal static class BufferData
    {
        public static void Write<T>(byte[] bytes, int offsetInBytes, T[] data, int startIndex, int elementCount, int stride) where T : struct
        {
            if (data == null)
                throw new ArgumentNullException("data");
            int size = Unsafe.SizeOf<T>();
            if (stride < size || offsetInBytes + (elementCount - 1) * stride + size > bytes.Length)
                throw new ArgumentOutOfRangeException("elementCount", "The data does not fit the buffer.");
            for (int i = 0; i < elementCount; i++)
                MemoryMarshal.AsBytes(data.AsSpan(startIndex + i, 1)).CopyTo(bytes.AsSpan(offsetInBytes + i * stride));
        }
    }
}
