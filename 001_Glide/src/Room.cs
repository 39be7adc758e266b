/*
 * Holds a room model with a colour and a fixed position, and draws every mesh through its
 * BasicEffects. Bone transforms are copied once in the constructor. Draw then combines each mesh's
 * bone transform with the room's translation before it sets the view, projection and lighting
 * colours.
 */
using System;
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
    public class Room
    {
        public Model model = null;
        Vector3 color = new Vector3();

        // Here we define the standard set of transformations to draw the model
        Vector3 position = new Vector3();
        Matrix[] transforms;

        public Room(Model newModel, Vector3 newColor, Vector3 startPosition)
        {
            model = newModel;
            color = newColor;
            position = startPosition;
            // One slot per bone, so each mesh can look up its absolute transform by its parent
            // bone index.
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
        }

        public void Draw(Matrix viewMatrix, Matrix projMatrix)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Every effect is cast to BasicEffect, so the model must be built with BasicEffect
                // materials or the cast throws.
                foreach (Effect basicEffect in mesh.Effects)
                {
                    // Define the standard transformations
                    ((BasicEffect)basicEffect).World = transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(position);

                    ((BasicEffect)basicEffect).View = viewMatrix;
                    ((BasicEffect)basicEffect).Projection = projMatrix;

                    // Define our own transformations!
                    ((BasicEffect)basicEffect).DiffuseColor = color; // "mix" the texture color with this color, all colors (255,255,255) will be just plain
                    ((BasicEffect)basicEffect).AmbientLightColor = Vector3.One; // applies a little bit of the specified color to every object in scene.
                }

                // Draw each piece
                mesh.Draw();
            }
        }
    }
}
