/*
 * Draws many copies of one model part with few draw calls by replicating its index data and
 * passing per-instance transforms and colours to a shader as constants. Once the content pipeline
 * has loaded the part, Initialize must be called with the device. It works out how many copies fit
 * in one batch and rebuilds the index buffer so each copy addresses its own block of vertices.
 * Draw then sets device states and shared shader values and issues one indexed draw per slice of
 * up to that many instances.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace Glide
{
    /// <summary>
    /// Manages instancing for a single per-instance model part. A model usually
    /// consists of multiple parts, and if the model needs to be instanced, each
    /// part will need its own InstancedModelPart.
    /// </summary>
    internal class InstancedModelPart
    {
        // This is the maximum number of matrices we are capable of passing
        // workable blend indices + index wraparound :(
        private const int MaxShaderMatrices = 40;

        // These values are used for calculating the offsets into our various
        // types of vertex attributes
        private const int SizeOfVector4 = 4 * sizeof(float);
        private const int SizeOfMatrix = 16 * sizeof(float);


        // Data that we load from our XNB file (specified in the 
        // XNA content pipeline)
        [ContentSerializer]
        int indexCount;
        [ContentSerializer]
        int vertexCount;
        [ContentSerializer]
        int vertexStride;

        [ContentSerializer]
        VertexDeclaration vertexDeclaration;
        [ContentSerializer]
        VertexBuffer vertexBuffer;
        [ContentSerializer]
        IndexBuffer indexBuffer;

        [ContentSerializer(SharedResource = true)]
        Effect effect;


        // Values that we calculate once we've loaded the data
        int maxInstances;

        /// <summary>
        /// Set by SetInstancingTechnique so that the next SetRenderStates selects the effect
        /// technique again by name.
        /// </summary>
        bool techniqueChanged;

        /// <summary>
        /// Staging arrays reused for every slice, so no arrays are allocated per draw. Entries past
        /// the current slice's count keep values from an earlier slice, and the draw call's vertex
        /// and primitive counts leave them out.
        /// </summary>
        Matrix[] tempMatrices = new Matrix[MaxShaderMatrices];
        Vector3[] tempVectors = new Vector3[MaxShaderMatrices];


        // This is only set once the model part is initialized; the index data
        // is replicated at that point.
        GraphicsDevice graphicsDevice;


        /// <summary>
        /// Constructor is invisible to the game code. Instances are created by
        /// InstancedModelProcessor as part of the build process, and are read back
        /// at runtime using InstancedModelReader.
        /// </summary>
        private InstancedModelPart()
        {
        }


        /// <summary>
        /// During Draw, the instancing sample will call SetTechnique to tell the
        /// InstancedModelPart which technique it is supposed to use to display the
        /// model.
        /// </summary>
        internal void SetInstancingTechnique(InstancingTechnique instancingTechnique)
        {
            techniqueChanged = true;
        }


        internal void Initialize(GraphicsDevice device)
        {
            graphicsDevice = device;

            // We can avoid wrapping to more than 65535 vertices
            int amount = 65535 / vertexCount;
            // For a 1000-vertex part, 65535 / 1000 = 65 copies would fit in 16-bit indices, but
            // the shader limit caps this at 40; a 2000-vertex part gives 32.
            this.maxInstances = Math.Min(amount, MaxShaderMatrices);
            // Must come after maxInstances is set, since the replicated buffer is sized from it.
            ReplicateIndexData();
        }

        /// <summary>
        /// Duplicates index data so we can index multiple copies
        /// of our model with the same piece of vertex data. This
        /// code assumes our vertices are being rendered as a trianglelist.
        /// </summary>
        void ReplicateIndexData()
        {
            // Get the indices from our mesh
            ushort[] sourceIndices = new ushort[indexCount];
            indexBuffer.GetData<ushort>(sourceIndices);
            // The original buffer is released once its indices are read, and it is replaced below
            // with the larger one.
            indexBuffer.Dispose();
            // Create a bigger index array 
            ushort[] finalIndices = new ushort[indexCount * maxInstances];

            // Keep track of where we are inserting in the destination array
            int finalIndex = 0;

            // Loop through the new indices, starting at the old ones
            for (int i = 0; i < maxInstances; i++)
            {
                // Calculate the index offset
                int indexOffset = i * vertexCount;
                // Loop through each index:
                for (int j = 0; j < indexCount; j++)
                {
                    // Add our offset value to the original index value
                    finalIndices[finalIndex] = (ushort)(sourceIndices[j] + indexOffset);
                    // Copy i gets the original indices shifted by i * vertexCount: with 24
                    // vertices, index 5 becomes 29 in copy 1 and 53 in copy 2, so each copy points
                    // at its own block of vertices.
                    finalIndex++;
                }
            }

            // generate a new Index Buffer with our ushort[] array to set the size appropriately
            indexBuffer = new IndexBuffer(graphicsDevice, finalIndices.Length * 2, BufferUsage.None, IndexElementSize.SixteenBits);

            // Fill the new indexArray
            indexBuffer.SetData<ushort>(finalIndices);
        }

        /// <summary>
        /// Draws all the instances of the model, using the shared
        /// per model data, plus separate per instance transform.
        /// </summary>
        public void Draw(InstancingTechnique instancingTechnique,
                         ref Matrix[] instanceTransforms,
                         ref Vector3[] instanceColors,
                         ref Matrix view, ref Matrix projection)
        {
            SetRenderStates(instancingTechnique, ref view, ref projection);
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                switch (instancingTechnique)
                {
                    case InstancingTechnique.VFetchInstancing:
                        DrawShaderInstancing(ref instanceTransforms, ref instanceColors);
                        break;
                }

                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// Sets various device render states needed for drawing
        /// the instanced models.
        /// </summary>
        void SetRenderStates(InstancingTechnique instancingTechnique,
                             ref Matrix view, ref Matrix projection)
        {
            // Tell the GPU to read from the model vertex buffer.
            graphicsDevice.VertexDeclaration = vertexDeclaration;

            // Only stream 0 is bound; per-instance data reaches the GPU through effect parameters
            // rather than a vertex stream.
            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, vertexStride);

            // Set an index buffer, so the GPU will know how to assemble our
            // source vertex buffers into triangles.
            graphicsDevice.Indices = indexBuffer;

            if (techniqueChanged)
            {
                String techniqueString = instancingTechnique.ToString();
                // The technique names in the effect must match the enum member names, since the
                // lookup uses ToString.
                effect.CurrentTechnique = effect.Techniques[techniqueString];
                techniqueChanged = false;
            }

            // Set shader variables shared by all instances
            effect.Parameters["View"].SetValue(view);
            effect.Parameters["Projection"].SetValue(projection);
            effect.Parameters["VertexCount"].SetValue(vertexCount);
        }

        /// <summary>
        /// Gets instance parameters using shader constants. Task is
        /// sliced into smaller parts since we can only use limited number of
        /// shader constants per draw call.
        /// </summary>
        void DrawShaderInstancing(ref Matrix[] instanceTransforms,
                                  ref Vector3[] instanceColors)
        {
            // Draw instances in slices
            for (int i = 0; i < instanceTransforms.Length; )
            {
                // With 100 instances and maxInstances of 40, the slices hold 40, 40 and 20
                // instances; i advances by 40 each time, and the loop ends once i reaches 100.
                int targetInstances = instanceTransforms.Length - i;
                if (targetInstances > maxInstances) targetInstances = maxInstances;

                // Copy instanceTransforms and Colors into our temp store.
                Array.Copy(instanceTransforms, i, tempMatrices, 0, targetInstances);
                // instanceColors must have at least as many entries as instanceTransforms, or this
                // copy throws.
                Array.Copy(instanceColors, i, tempVectors, 0, targetInstances);

                // Set shader parameters for this slice of instances
                effect.Parameters["InstanceTransforms"].SetValue(tempMatrices);
                effect.Parameters["InstanceColors"].SetValue(tempVectors);

                // Pushes the new constant values after the pass has begun, so this slice's draw
                // call sees them.
                effect.CommitChanges();

                // Issue a single draw call to draw this slice of instances.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, targetInstances * vertexCount, 0, targetInstances * indexCount / 3);

                i += maxInstances;
            }
        }
    }
}
