/*
 * A model drawn many times in one go: the content pipeline fills its parts, Initialize prepares
 * each part for the device with the vertex-fetch technique, and DrawInstances draws every part once
 * for all the given transforms and colours.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Glide
{
    public class InstancedModel
    {
        // Read from the XNB file built by the content pipeline.
        [ContentSerializer]
        List<InstancedModelPart> modelParts;

        /// <summary>
        /// Instances are only read back by the content loader.
        /// </summary>
        private InstancedModel()
        {
        }

        public void Initialize(GraphicsDevice device)
        {
            foreach (InstancedModelPart part in modelParts)
            {
                part.Initialize(device);
                part.SetInstancingTechnique(InstancingTechnique.VFetchInstancing);
            }
        }

        public void DrawInstances(ref Matrix[] instanceTransforms, ref Vector3[] instanceColors,
                                  ref Matrix view, ref Matrix projection)
        {
            foreach (InstancedModelPart part in modelParts)
            {
                part.Draw(InstancingTechnique.VFetchInstancing, ref instanceTransforms, ref instanceColors,
                    ref view, ref projection);
            }
        }
    }
}
