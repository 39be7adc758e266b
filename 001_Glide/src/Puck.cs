using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Factories;

namespace Glide
{
    // This class represents the puck object in the game. The puck is a renderable 3d object
    // backed by a physics body, and has a color specified by some vector 3.
    public class Puck
    {
        // The 3d model object for the puck.
        protected Model model;
        protected IAudioInterface audio;

        // The color of the puck specified by the user.
        protected Vector3 color;

        // An array holding the bone transform info for the various parts of the puck.
        protected Matrix[] transforms;

        public Body physicsBody;
        protected Geom physicsModel;
        protected float bias;
        public bool swapAudio;

        // A basic audio emitter for the puck
        protected AudioEmitter emitter;

        // A basic audio listener for the puck
        protected AudioListener listener;

        public bool glows;
        public Vector3 glowColor;

        public Puck(PhysicsSimulator physics, IAudioInterface newAudio, Model newModel, Vector3 newColor, Vector3 startPosition, float newBias) : 
            this(physics, newAudio, newModel, newColor, startPosition, newBias, true)
        {
        }

        public Puck(PhysicsSimulator physics, IAudioInterface newAudio, Model newModel, Vector3 newColor, Vector3 startPosition, float newBias,
            bool isCircular)
        {
            // Sets the puck objects up with the game and the graphics device.
            audio = newAudio;
            model = newModel;
            color = newColor;
            bias = newBias;
            swapAudio = false;

            // Initializes the audio emitter for the puck. 
            emitter = new AudioEmitter();
            emitter.Up = Vector3.Up;

            // Initialize the audio listener
            listener = new AudioListener();

            glows = false;
            glowColor = Vector3.Zero;

            // Loads the model's transforms to put the puck at the correct position.
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);


            // Create the physics model for the puck
            if (isCircular)
            {
                physicsBody = BodyFactory.Instance.CreateCircleBody(physics, Constants.PUCK_RADIUS, Constants.PUCK_MASS);
                physicsModel = GeomFactory.Instance.CreateCircleGeom(physics, physicsBody, Constants.PUCK_RADIUS, 96);
            }
            else
            {
                physicsBody = BodyFactory.Instance.CreateRectangleBody(physics, Constants.PUCK_RADIUS*2, Constants.PUCK_RADIUS*2, Constants.PUCK_MASS);
                physicsModel = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody, Constants.PUCK_RADIUS*2, Constants.PUCK_RADIUS*2);
            }
            physicsBody.Position = new Vector2(startPosition.X, startPosition.Z);
            physicsBody.LinearDragCoefficient = Constants.PUCK_LINEAR_DRAG;
            physicsBody.RotationalDragCoefficient = Constants.PUCK_ROTATIONAL_DRAG;
            physicsModel.Tag = this;
            physicsModel.RestitutionCoefficient = Constants.PUCK_BOUNCE;
            physicsModel.CollisionCategories = Constants.PUCK_COLLIDER;
            physicsModel.CollidesWith = CollisionCategory.All & ~(Constants.MALLET_RAIL_COLLIDER | Constants.LEFT_ZONE_COLLIDER | Constants.RIGHT_ZONE_COLLIDER);

            // Handle when the puck makes contact with another object
            physicsModel.OnCollision += OnCollision;
        }

        // Draws the puck model by drawing a model for each mesh that the model has.
        public void Draw(Matrix viewMatrix, Matrix projMatrix, bool mirrored)
        {
            foreach (ModelMesh m in model.Meshes)
            {
                // Initialize all the effects for the mesh.
                foreach (Effect e in m.Effects)
                {
                    BasicEffect b = (BasicEffect)e;

                    // Put in the default lighting.
                    b.EnableDefaultLighting();

                    // World is the matrix that holds the model's position and rotation
                    // in the scene.
                    b.World = transforms[m.ParentBone.Index] * 
                        Matrix.CreateFromYawPitchRoll(-1 * physicsBody.Rotation, 0, 0) * 
                        Matrix.CreateTranslation(physicsBody.Position.X, Constants.BASE_PLANE, physicsBody.Position.Y);

                        if (mirrored)
                        {
                            // Flip the world matrix across the table
                            b.World = Matrix.CreateReflection(new Plane(Vector3.UnitY, Constants.BASE_PLANE + bias)) * b.World;
                        }
                        if (glows)
                        {
                            // Set a color to glow
                            b.EmissiveColor = glowColor;
                        }
                        else
                        {
                            b.EmissiveColor = Vector3.Zero;
                        }

                    // The view matrix contains the camera position in different format.
                    b.View = viewMatrix;

                    // Projection matrix contains information about the size of the play field
                    // and the 3d viewing angle.
                    b.Projection = projMatrix;

                    // The color of the model. This is vector based. (x, y, z) = (r, g, b).
                    b.DiffuseColor = color;
                }
                m.Draw();
            }
        }

        // Handle when the puck makes a collision with something else
        private bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Update the emitter's position
            if (!swapAudio)
            {
                emitter.Position = new Vector3(physicsBody.Position.X, Constants.BASE_PLANE + bias, physicsBody.Position.Y);
            }
            else
            {
                emitter.Position = new Vector3(physicsBody.Position.Y, Constants.BASE_PLANE + bias, physicsBody.Position.X);
            }

            // Check if collision is between puck and mallet
            if ((geom1.Tag is Player) || (geom2.Tag is Player))
            {
                audio.PlaySound("puck-mallet", listener, emitter);

                // Cause that player to vibrate
                Player player = (geom1.Tag is Player) ? (Player)geom1.Tag : (Player)geom2.Tag;
                player.Impact();
            }
            else
            {
                audio.PlaySound("puck", listener, emitter);
            }

            return true;
        }

        // Update the listener's position, ad heading
        public void UpdateListener(Vector3 newPosition, Vector3 newUp, Vector3 newHeading)
        {
            listener.Position = newPosition;
            listener.Up = newUp;
            if (!swapAudio)
            {
                listener.Forward = newHeading;
            }
            else
            {
                listener.Forward = new Vector3(newHeading.Z, newHeading.Y, newHeading.X);
            }
            
        }
    }
}
