/*
 * Draws a single seven-segment character, either a digit or a capital letter, from a model whose
 * meshes are named segA to segG. The constructor sets lighting, projection and the emissive and
 * diffuse color once for every effect, so each Draw only sets world and view on the meshes it
 * lights. Each segment is lit by matching the mesh name against the characters that leave it dark
 * or, for a few segments, the characters that light it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Glide
{
    class ScoreDisplay
    {
        private Model model;
        private Matrix[] transforms;

        /// <summary>
        /// Orientation applied between the bone transform and the move to position.
        /// </summary>
        private Matrix rotation;

        private Vector3 color;

        public Vector3 position;

        public ScoreDisplay(Model newModel, Vector3 newPosition, Vector3 newColor, 
            Matrix newRotation, Matrix newProj)
        {
            model = newModel;

            color = newColor;
            position = newPosition;

            rotation = newRotation;

            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.Projection = newProj;
                    effect.EmissiveColor = color;
                    effect.DiffuseColor = color;              
                }
            }
        }

        /// <summary>
        /// A mesh is skipped unless its line of the condition holds. For 8 every line holds and all
        /// seven segments draw, while 1 lights only segC and segF. Numbers outside 0 to 9 are not
        /// rejected: 12 lights every segment except segE.
        /// </summary>
        public void Draw(ref Matrix viewMatrix, int number)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                if (!((mesh.Name.Equals("segA") && number != 1 && number != 4) ||
                    (mesh.Name.Equals("segB") && number != 1 && number != 2 && number != 3 && number != 7) ||
                    (mesh.Name.Equals("segC") && number != 5 && number != 6) ||
                    (mesh.Name.Equals("segD") && number != 0 && number != 1 && number != 7) ||
                    (mesh.Name.Equals("segE") && (number == 0 || number == 2 || number == 6 || number == 8)) ||
                    (mesh.Name.Equals("segF") && number != 2) ||
                    (mesh.Name.Equals("segG") && number != 1 && number != 4 && number != 7)))
                {
                    continue;
                }
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = transforms[mesh.ParentBone.Index] * rotation *
                        Matrix.CreateTranslation(position);

                    effect.View = viewMatrix;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Unlike the digit overload, this one draws inside the condition instead of skipping. For
        /// 'A', every segment but segG is lit. Characters that are not capital letters, such as a
        /// space, pass the filter; a space lights every segment except segC.
        /// </summary>
        public void Draw(ref Matrix viewMatrix, char letter)
        {
            // lower-case letters and letters the segment model cannot show are not drawn
            if (Char.IsLower(letter) || letter == 'K' || letter == 'M' || letter == 'T' || letter == 'V' ||
                letter == 'W' || letter == 'X' || letter == 'Z')
            {
                return;
            }

            foreach (ModelMesh mesh in model.Meshes)
            {
                if((mesh.Name.Equals("segA") && letter != 'H' && letter != 'I' && letter != 'J' && letter != 'L'
                    && letter != 'N' && letter != 'R' && letter != 'U' && letter != 'Y') ||
                    (mesh.Name.Equals("segB") && letter != 'J' && letter != 'N' && letter != 'R') ||
                    (mesh.Name.Equals("segC") && (letter == 'A' || letter == 'B' || letter == 'D' || letter == 'H' ||
                        letter == 'J' || letter == 'O' || letter == 'P' || letter == 'Q' || letter == 'U' || letter == 'Y')) ||
                    (mesh.Name.Equals("segD") && letter != 'C' && letter != 'D' && letter != 'I' && letter != 'J' &&
                        letter != 'L' && letter != 'O' && letter != 'U') ||
                    (mesh.Name.Equals("segE") && letter != 'Q' && letter != 'S' && letter != 'Y') ||
                    (mesh.Name.Equals("segF") && letter != 'C' && letter != 'E' && letter != 'F' && letter != 'I' &&
                        letter != 'L' && letter != 'P' && letter != 'R') ||
                    (mesh.Name.Equals("segG") && letter != 'A' && letter != 'F' && letter != 'H' && letter != 'I' &&
                        letter != 'N' && letter != 'P' && letter != 'Q' && letter != 'R' && letter != 'Y'))
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] * rotation *
                            Matrix.CreateTranslation(position);

                        effect.View = viewMatrix;
                    }
                    mesh.Draw();
                }
            }
        }
    }
}
