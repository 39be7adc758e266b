/*
 * Builds the table's static collision layout in the physics simulator and hands drawing to a
 * TableModel. Twelve rectangles form two paddle floors, four corner rails, two goal-lane rails,
 * two centre rails and two goal zones, each given a collision category and mask from Constants so
 * it only collides with what its mask allows. Only the two goal-lane rails get a collision
 * handler, which reports a side through the GoalResponse passed to the constructor. Draw forwards
 * the view matrix to the TableModel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace Glide {
    // callback that tells the game controller which side of the table a goal was scored on
    public delegate void GoalResponse(Side sideScored);

    /// <summary>
    /// This class handles both the table and collision of table
    /// </summary>
    class Table {
        /// <summary>
        /// Does the rendering; Table keeps no drawing state of its own.
        /// </summary>
        private TableModel table;

        /// <summary>
        /// Index order matters: OnCollision identifies goals by the geoms in slots 6 and 7.
        /// </summary>
        public Body[] physicsBody;
        /// <summary>
        /// Each geom sits at the same index as the body it is attached to.
        /// </summary>
        private Geom[] physicsModel;

        // goal response lets the game controller know who scored a goal on the table
        private GoalResponse goalResponse;

        /// <summary>
        /// Physics table construction
        /// </summary>
        public Table(PhysicsSimulator physics,
                Model newTableModel, Model newRailModel, Model newShieldModel,
                    Texture2D newTable, Texture2D newSurface, Vector3 newTableColor, Vector3 newRailColor,
                GoalResponse newGoalResponse, Matrix newProjection) {

            // create the table and rendering components
            table = new TableModel(newTableModel, newRailModel, newShieldModel, newTable, newSurface,
                newTableColor, newRailColor, newProjection);

            // create storage for the physics bodies on the table
            physicsBody = new Body[12];
            physicsModel = new Geom[12];

            // create list of physics bodies
            physicsBody[0] = BodyFactory.Instance.CreateRectangleBody(physics, 120, 10, 1);
            // The third argument is mass 1; all bodies are made static below, so mass never moves
            // them.
            physicsBody[1] = BodyFactory.Instance.CreateRectangleBody(physics, 120, 10, 1);
            physicsBody[2] = BodyFactory.Instance.CreateRectangleBody(physics, 10, 25, 1);
            physicsBody[3] = BodyFactory.Instance.CreateRectangleBody(physics, 10, 25, 1);
            physicsBody[4] = BodyFactory.Instance.CreateRectangleBody(physics, 10, 25, 1);
            physicsBody[5] = BodyFactory.Instance.CreateRectangleBody(physics, 10, 25, 1);
            physicsBody[6] = BodyFactory.Instance.CreateRectangleBody(physics, 10, 35, 1);
            physicsBody[7] = BodyFactory.Instance.CreateRectangleBody(physics, 10, 35, 1);
            physicsBody[8] = BodyFactory.Instance.CreateRectangleBody(physics, 10, 65, 1);
            physicsBody[9] = BodyFactory.Instance.CreateRectangleBody(physics, 10, 65, 1);
            physicsBody[10] = BodyFactory.Instance.CreateRectangleBody(physics, 10, 65, 1);
            physicsBody[11] = BodyFactory.Instance.CreateRectangleBody(physics, 10, 65, 1);

            // create models to attach to each body
            physicsModel[0] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[0], 120, 10);
            physicsModel[1] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[1], 120, 10);
            physicsModel[2] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[2], 10, 25);
            physicsModel[3] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[3], 10, 25);
            physicsModel[4] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[4], 10, 25);
            physicsModel[5] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[5], 10, 25);
            physicsModel[6] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[6], 10, 35);
            physicsModel[7] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[7], 10, 35);
            physicsModel[8] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[8], 10, 65);
            physicsModel[9] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[9], 10, 65);
            physicsModel[10] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[10], 10, 65);
            physicsModel[11] = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody[11], 10, 65);

            // position the physics bodies (paddle floor)
            physicsBody[0].Position = new Vector2(0, -27.5f);
            // The 120 by 10 floors are centred on x 0 and span y 22.5 to 32.5 and -32.5 to -22.5.
            physicsBody[1].Position = new Vector2(0, 27.5f);

            // position the physics bodies (normal rails)
            physicsBody[2].Position = new Vector2(50f, 19.5f);
            // Each 10 by 25 rail at x ±50, y ±19.5 covers x 45 to 55 and y 7 to 32 on its side,
            // leaving y -7 to 7 open at each end.
            physicsBody[3].Position = new Vector2(50f, -19.5f);
            physicsBody[4].Position = new Vector2(-50f, 19.5f);
            physicsBody[5].Position = new Vector2(-50f, -19.5f);

            // position the physics bodies (goal rails)
            physicsBody[6].Position = new Vector2(50f + Constants.PUCK_RADIUS, 0);
            // The 10 by 35 goal-lane rails span y -17.5 to 17.5 and sit PUCK_RADIUS further out
            // than x ±50.
            physicsBody[7].Position = new Vector2(-50f - Constants.PUCK_RADIUS, 0);
            
            // position the physics bodies ( center rail)
            physicsBody[8].Position = new Vector2(50f, 0.0f);
            // The 10 by 65 centre rails at x ±50 span y -32.5 to 32.5, overlapping the corner
            // rails but using the mallet rail category.
            physicsBody[9].Position = new Vector2(-50f, 0.0f);

            // position the physics bodies ( goal zone)
            physicsBody[10].Position = new Vector2(5, 0.0f);
            // The 10 by 65 zones sit at x 5 and -5, 10 units apart around the middle.
            physicsBody[11].Position = new Vector2(-5, 0.0f);

            // alter the collision categories for each model (paddle floor)
            physicsModel[0].CollisionCategories = Constants.PADDLE_FLOOR_COLLIDER;
            physicsModel[1].CollisionCategories = Constants.PADDLE_FLOOR_COLLIDER;

            // normal rails
            physicsModel[2].CollisionCategories = Constants.PUCK_RAIL_COLLIDER;
            physicsModel[3].CollisionCategories = Constants.PUCK_RAIL_COLLIDER;
            physicsModel[4].CollisionCategories = Constants.PUCK_RAIL_COLLIDER;
            physicsModel[5].CollisionCategories = Constants.PUCK_RAIL_COLLIDER;

            // goal lane rails
            physicsModel[6].CollisionCategories = Constants.PUCK_RAIL_COLLIDER;
            physicsModel[7].CollisionCategories = Constants.PUCK_RAIL_COLLIDER;

            // center rails
            physicsModel[8].CollisionCategories = Constants.MALLET_RAIL_COLLIDER;
            physicsModel[9].CollisionCategories = Constants.MALLET_RAIL_COLLIDER;

            // goal zone
            physicsModel[10].CollisionCategories = Constants.LEFT_ZONE_COLLIDER;
            // Body 10, at x 5, gets the left zone category and body 11, at x -5, the right one.
            physicsModel[11].CollisionCategories = Constants.RIGHT_ZONE_COLLIDER;

            // alter the collision for each model (paddle floor)
            physicsModel[0].CollidesWith = Constants.PADDLE_FLOOR_COLLIDES;
            physicsModel[1].CollidesWith = Constants.PADDLE_FLOOR_COLLIDES;

            // normal rails
            physicsModel[2].CollidesWith = Constants.PUCK_RAIL_COLLIDES;
            physicsModel[3].CollidesWith = Constants.PUCK_RAIL_COLLIDES;
            physicsModel[4].CollidesWith = Constants.PUCK_RAIL_COLLIDES;
            physicsModel[5].CollidesWith = Constants.PUCK_RAIL_COLLIDES;

            // goal lane rails
            physicsModel[6].CollidesWith = Constants.PUCK_RAIL_COLLIDES;
            physicsModel[7].CollidesWith = Constants.PUCK_RAIL_COLLIDES;

            // center rails
            physicsModel[8].CollidesWith = Constants.MALLET_RAIL_COLLIDES;
            physicsModel[9].CollidesWith = Constants.MALLET_RAIL_COLLIDES;

            // goal zone
            physicsModel[10].CollidesWith = Constants.LEFT_ZONE_COLLIDES;
            physicsModel[11].CollidesWith = Constants.RIGHT_ZONE_COLLIDES;

            // add collision boxes in goal into goal response class
            physicsModel[6].OnCollision += OnCollision;
            // Only slots 6 and 7 get a handler; any geom their masks let them collide with
            // triggers a goal report.
            physicsModel[7].OnCollision += OnCollision;

            // Stored after the handlers are hooked, but no simulator step runs inside the
            // constructor, so it is set before any collision can arrive.
            goalResponse = newGoalResponse;

            // set the global parameters for each collidable
            for (int i = 0; i < 12; ++i) {
                // to make all the objects static
                physicsBody[i].IsStatic = true;
                // Every body is static and shares the same table friction and bounce.
                physicsModel[i].FrictionCoefficient = Constants.TABLE_FRICTION;
                physicsModel[i].RestitutionCoefficient = Constants.TABLE_BOUNCE;
            }
        }

        /// <summary>
        /// Callback delegate for goal regions on the table
        /// </summary>
        private bool OnCollision(Geom geom1, Geom geom2, ContactList contactList) {
            // if the left goal is scored on, the right side scores and visa versa
            // this is a call to the GameController
            if (geom1 == physicsModel[6] || geom2 == physicsModel[6]) {
                // Slot 6, at positive x, reports Side.LEFT; a null callback is skipped.
                if (goalResponse != null) {
                    goalResponse(Side.LEFT);
                }
            }
            else if (geom1 == physicsModel[7] || geom2 == physicsModel[7]) {
                if (goalResponse != null) {
                    // Slot 7, at negative x, reports Side.RIGHT.
                    goalResponse(Side.RIGHT);
                }
            }
            // Returning true for every contact leaves the collision to be resolved normally.
            return true;
        } // OnCollision

        /// <summary>
        /// Passed by ref to avoid copying the matrix; TableModel receives the same reference.
        /// </summary>
        public void Draw(ref Matrix viewMatrix) {
            table.Draw(ref viewMatrix);
        }

    } // Table
}
