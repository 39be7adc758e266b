/*
 * Draws a model at a public position, which starts at the origin, in one fixed diffuse colour at
 * 0.65 alpha with default lighting. Bone transforms are cached once when the object is built.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Glide
{
    public class PuckModel
    {
        private Model model;
        private Matrix[] transforms;
        public Vector3 position;
        private Vector3 color;

        public PuckModel(Model newModel, Vector3 newColor)
        {
            model = newModel;
            color = newColor;
            position = Vector3.Zero;
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
        }

        public void Draw(Matrix transMatrix, Matrix viewMatrix, Matrix projMatrix)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                // The foreach casts each effect to BasicEffect. A model with any other effect type
                // throws InvalidCastException here.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // Row-vector order: transMatrix is applied first in model space, then the bone
                    // transform, then the move to position. A rotation passed in therefore turns
                    // the model about its own origin.
                    effect.World = transMatrix * transforms[mesh.ParentBone.Index] *
                        Matrix.CreateTranslation(position);
                    effect.View = viewMatrix;
                    effect.Projection = projMatrix;
                    effect.DiffuseColor = color;
                    // The 0.65 alpha only shows through when the caller has alpha blending
                    // enabled.
                    effect.Alpha = .65f;
                }

                mesh.Draw();
            }
        }
    }
}
