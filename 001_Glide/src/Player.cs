/*
 * Wraps one mallet: a circular body in the Farseer simulation plus a MalletModel that is drawn
 * wherever that body has moved. Every constructor funnels into the main one, which places the body
 * at a fixed start point and assigns collision categories by table side. Impact starts gamepad
 * rumble and sets a countdown that Update lowers once per call, so Update must run every frame for
 * the rumble to end. An index of -1 marks a player with no gamepad, and both vibration calls then
 * do nothing.
 */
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
    internal class Player
    {
        private MalletModel mallet = null;
        public Body physicsBody = null;
        private Geom physicsModel = null;
        /// <summary>
        /// Start point in the 2D physics plane, kept so ResetPosition can return the body to it.
        /// </summary>
        private Vector2 position;
        /// <summary>
        /// Update calls left before the rumble is switched off; zero means no rumble is running.
        /// </summary>
        public int vibCount = 0;
        /// <summary>
        /// Gamepad player index, or -1 when no controller is tied to this player.
        /// </summary>
        public int index;
        public LocalNetworkGamer gamer;
        public Side side;
        public byte id;

        // Default constructor            
        public Player(PhysicsSimulator physics, Model newModel, Vector3 newColor, Position startPosition, byte newID, LocalNetworkGamer newGamer, Side newSide)
            : this(physics, newModel, newColor, startPosition, newID, (int)newGamer.SignedInGamer.PlayerIndex, newGamer, newSide)
        {
        }

        // Default constructor, but with specific player index given (useful for two player local)
        public Player(PhysicsSimulator physics, Model newModel, Vector3 newColor, Position startPosition, byte newID, int newIndex, Side newSide)
            : this(physics, newModel, newColor, startPosition, newID, newIndex, null, newSide)
        {
        }

        // Default constructor for AI
        public Player(PhysicsSimulator physics, Model newModel, Vector3 newColor, Position startPosition, byte newID, Side newSide)
            : this(physics, newModel, newColor, startPosition, newID, -1, null, newSide)
        {
        }
        
        // The main constructor
        public Player(PhysicsSimulator physics, Model newModel, Vector3 newColor, Position startPosition, byte newID, int newIndex, LocalNetworkGamer newGamer, Side newSide)
        {
            mallet = new MalletModel(newModel, newColor);
            // The table lies in the 3D X/Z plane while physics runs in 2D, so world Z becomes
            // physics Y.
            position = new Vector2(Constants.PLAYER_POSITION[(int)startPosition].X, Constants.PLAYER_POSITION[(int)startPosition].Z);

            gamer = newGamer;
            side = newSide;
            id = newID;
            index = newIndex;

            physicsBody = BodyFactory.Instance.CreateCircleBody(physics, Constants.MALLET_RADIUS, Constants.MALLET_MASS);
            physicsBody.Position = position;
            physicsBody.LinearDragCoefficient = Constants.MALLET_LINEAR_DRAG;
            // The circle geometry is approximated as a 96-edge polygon with the same radius as the
            // body.
            physicsModel = GeomFactory.Instance.CreateCircleGeom(physics, physicsBody, Constants.MALLET_RADIUS, 96);
            // Lets code that holds only the Geom reach this Player through its Tag.
            physicsModel.Tag = this;

            // Set up the colliders based on left/right side
            if(side == Side.LEFT)
            {
                physicsModel.CollisionCategories = Constants.LEFT_ZONE_COLLIDER;
                // The left mallet goes into the left-zone category and is excluded from colliding
                // with the puck-rail and right-zone categories; the else branch mirrors this for
                // the right side.
                physicsModel.CollidesWith = CollisionCategory.All & ~Constants.PUCK_RAIL_COLLIDER & ~Constants.RIGHT_ZONE_COLLIDER;
            } 
            else
            {
                physicsModel.CollisionCategories = Constants.RIGHT_ZONE_COLLIDER;
                physicsModel.CollidesWith = CollisionCategory.All & ~Constants.PUCK_RAIL_COLLIDER & ~Constants.LEFT_ZONE_COLLIDER;
            }
        }

        public void Draw(Matrix viewMatrix, Matrix projMatrix, bool mirrored)
        {
            mallet.position.X = physicsBody.Position.X;
            mallet.position.Y = Constants.BASE_PLANE;
            // Physics Y maps back to world Z, and the mallet always sits at the fixed table
            // height.
            mallet.position.Z = physicsBody.Position.Y;

            mallet.Draw(viewMatrix, projMatrix, mirrored);
        }

        public void Impact()
        {
            if (index != -1)
            {
                GamePad.SetVibration((PlayerIndex)index, Constants.VIBRATE_PUCK_STRENGTH.X, Constants.VIBRATE_PUCK_STRENGTH.Y);
                // Starts the countdown that Update uses to switch this rumble off again.
                vibCount = Constants.VIBRATE_PUCK_COUNT;
            }
        }

        public void Update()
        {
            if (vibCount > 0)
            {
                // If VIBRATE_PUCK_COUNT were 10, the rumble would stop on the tenth Update after
                // Impact.
                vibCount--;

                // Stop vibration when it reaches 0
                if (vibCount == 0)
                {
                    StopVibration();
                }
            }
        }
        
        public void StopVibration()
        {
            if (index != -1)
            {
                GamePad.SetVibration((PlayerIndex)index, 0, 0);
            }
        }

        public void ResetPosition()
        {
            physicsBody.Position = position;
        }
    }
}
