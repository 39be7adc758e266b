/*
 * Draws one mallet model in a fixed color at a movable position. The three Draw overloads give a
 * plain draw, a draw dimmed or brightened by a glow factor, and a draw with an extra transform.
 * Bone transforms are copied once at construction. Every call sets world, view, projection,
 * lighting, color and a 0.65 alpha on each BasicEffect before drawing the mesh, and the first two
 * can also draw a mirror image.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Glide
{
    public class MalletModel
    {

        Model model;
        /// <summary>
        /// Absolute bone transforms indexed by bone, filled once in the constructor and reused by
        /// every draw.
        /// </summary>
        Matrix[] transforms;
        Vector3 color;

        /// <summary>
        /// World offset applied last in every overload; callers move the mallet by setting it
        /// before Draw.
        /// </summary>
        public Vector3 position;

        public MalletModel(Model newModel, Vector3 newColor)
        {
            model = newModel;
            color = newColor;
            position = Vector3.Zero;

            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
        }

        public void Draw(Matrix viewMatrix, Matrix projMatrix, bool mirrored)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // The bone transform comes first and the translation to position last, since
                    // XNA multiplies row vectors left to right.
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateTranslation(position);

                    if (mirrored)
                    {
                        // Placing the reflection on the left applies it to local mesh coordinates
                        // before the bone and translation. The plane has Vector3.UnitY as its
                        // normal and BASE_PLANE + MALLET_BIAS as its distance.
                        effect.World = Matrix.CreateReflection(new Plane(Vector3.UnitY,
                            Constants.BASE_PLANE + Constants.MALLET_BIAS)) * effect.World;
                    }

                    effect.View = viewMatrix;
                    effect.Projection = projMatrix;
                    effect.DiffuseColor = color;
                    // An alpha of 0.65 makes the mallet partly see-through whenever alpha blending
                    // is on.
                    effect.Alpha = 0.65f;
                }
                mesh.Draw();
            }
        }
        public void Draw(Matrix viewMatrix, Matrix projMatrix, float glow, bool mirrored)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateTranslation(position);

                    if (mirrored)
                    {
                        effect.World = Matrix.CreateReflection(new Plane(Vector3.UnitY, 
                            Constants.BASE_PLANE + Constants.MALLET_BIAS)) * effect.World;
                    }

                    effect.View = viewMatrix;
                    effect.Projection = projMatrix;
                    // Glow scales each color channel, so 0.5 halves the tint and 0 leaves no
                    // diffuse color.
                    effect.DiffuseColor = color * glow;
                    effect.Alpha = 0.65f;
                }
                mesh.Draw();
            }
        }
        public void Draw(Matrix transMatrix, Matrix viewMatrix, Matrix projMatrix)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // The extra transform acts on the local mesh before the bone and translation;
                    // this overload never mirrors.
                    effect.World = transMatrix * transforms[mesh.ParentBone.Index] *
                        Matrix.CreateTranslation(position);

                    effect.View = viewMatrix;
                    effect.Projection = projMatrix;
                    effect.DiffuseColor = color;
                    effect.Alpha = 0.65f;
                }
                mesh.Draw();
            }
        }
    }
}
