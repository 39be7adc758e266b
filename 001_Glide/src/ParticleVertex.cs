/*
 * Defines the per-vertex layout for point sprite particles: a position, a velocity, a color of
 * random values and a time. These are packed into a 32-byte vertex, and its element table tells
 * the graphics device where each field sits.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Glide
{
    /// <summary>
    /// Custom vertex structure for drawing point sprite particles. Point sprites
    /// are graphics primitives which expand into quads on the graphics hardware.
    /// This is considerably more efficient that using log an indexed quad list,
    /// because it reduces the amount of work the CPU has to do, and also reduces
    /// the amount of data that needs to be sent to the graphics card.
    /// </summary>
    struct ParticleVertex
    {
        /// <summary>
        /// Field order must match the offsets in VertexElements: Position at 0, Velocity at 12,
        /// Random at 24 and Time at 28. That makes 12 + 12 + 4 + 4 = 32 bytes, which equals
        /// SizeInBytes.
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// Velocity is exposed to the shader under the Normal usage, and Time under
        /// TextureCoordinate 0.
        /// </summary>
        public Vector3 Velocity;
        public Color Random;
        public float Time;


        // Describe the layout of this vertex structure.
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3,
                              VertexElementMethod.Default, VertexElementUsage.Position, 0),

            new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector3,
                              VertexElementMethod.Default, VertexElementUsage.Normal, 0),

            new VertexElement(0, sizeof(float) * 6, VertexElementFormat.Color,
                              VertexElementMethod.Default, VertexElementUsage.Color, 0),

            new VertexElement(0, sizeof(float) * 6 + 4, VertexElementFormat.Single,
                              VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
        };


        // Describe the size of this vertex structure.
        public const int SizeInBytes = sizeof(float) * 7 + sizeof(int);
    }
}
