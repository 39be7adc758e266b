using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;

namespace Glide
{
    // Used to store any hard coded constant variables related to the game.
    public static class Constants
    {
        #region Visual Settings
        // Holds the level for the camera's height when fully zoomed out.
        public static float MAX_ZOOM = 150;

        // Holds the level for the camera's height when fully zoomed in.
        public static float MIN_ZOOM = 20;

        // Specify the amount of height that the sides have compared to the table.
        public static float BASE_PLANE = 0;

        // Specify the amount of height that the mallet has compared to the table.
        public static float MALLET_BIAS = 0.25f;

        // Specify the amount of height that the puck has compared to the table.
        public static float ROUND_PUCK_BIAS = 0.05f;
        #endregion

        #region Camera Settings
        // Normal angular field of view for the camera.
        public static float FIELD_OF_VIEW = 45f;

        // The closest distance an object can be away from the camera before it disapears.
        public static float MIN_VIEWING_DEPTH = 1f;

        // The furthest distance an object can be away from the camera before it disapears. 
        public static float MAX_VIEWING_DEPTH = 2000f;
        #endregion

        #region Preview Game Settings

        // Puck preview position
        public static Vector3 PREVIEW_PUCK_POSITION = new Vector3(-5, 20, 0);

        // Preview game rotation speed
        public static float PREVIEW_ROTATE_SPEED = 0.05f;
        #endregion
        #region Level Limits
        // Hold the maximum level players can reach in trial mode
        public static int TRIAL_LEVEL_LIMIT = 5;
        #endregion

        #region Color Information
        // Holds the background color.
        public static Color BACKGROUND_COLOR = Color.Purple;

        // Names the 4 player colors by index.
        public enum BasicColors { RED, GREEN, BLUE, CYAN };

        // Holds the 4 player colors. RED, GREEN, BLUE, CYAN
        public static Vector3[] PLAYER_COLOR = { new Vector3(1, .2f, .2f), new Vector3(.2f, 1, .2f),
            new Vector3(.2f, .2f, 1), new Vector3(0, 1, 1) };

        // Holds the 4 puck colors.
        public static Vector3[] PUCK_COLOR = { new Vector3(.7f, .7f, .2f), new Vector3(0, 0, 0),
            new Vector3(0, 0, 0), new Vector3(0, 0, 0) };

        // Holds the white color of the table.
        public static Vector3 TABLE_COLOR = new Vector3(1, 1, 1);

        // Color of the rail for the teleporter between lobby and gameplay
        public static Vector3 RAIL_COLOR = new Vector3(0, 0, 0);

        // Set the value of the color for the shields
        public static Vector3 SHIELD_COLOR = new Vector3(.65f, .65f, .65f);

        // Holds the color for the numbers in the score display.
        public static Vector3 SCORE_NUMBER_COLOR = new Vector3(1, 0, 0);

        // Holds the color for the 3d base model for the score display.
        public static Vector3 SCORE_BASE_COLOR = new Vector3(.1f, .1f, .1f);

        // Holds the color for the room walls
        public static Vector3 ROOM_COLOR = new Vector3(1, 1, 1);

        // Holds the colors for the possible block types, plus one more for the "invisible" black
        public static Vector3[] BLOCK_COLOR = {new Vector3(0, 0, 0), new Vector3(.5f, .5f, .5f), new Vector3(.25f, .25f, .25f),new Vector3(1, 1, 1), //White
        new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1), new Vector3(0, 1, 1), new Vector3(1, 0, 1), //Other colors
        new Vector3(1, 1, 0), new Vector3(0, 0, 0)}; //Yellow and Black
        #endregion

        #region Physics Constants
        public static int VIBRATE_PUCK_COUNT = 5;
        public static Vector2 VIBRATE_PUCK_STRENGTH = new Vector2(.75f, .75f);

        // Players gain speed as they win, this is their maximum speed
        public static float PB_MAX_SPEED = 13;

        // Declare the number of times to run all update/physics methods each game tick
        // When lowering this, lower PHYSICS_INCREMENT
        public static int UPDATE_COUNT = 2;

        // Decalre the number of times increase physics calculations should be done each tick
        // When raising this, also raise UPDATE_COUNT
        public static int PHYSICS_INCREMENT = 10;

        // Declare the minimum speed required for particles to be displayed
        public static float MIN_PARTICLE_SPEED = .01f;

        // Declare the stength of the particle calculations
        public static float PARTICLE_MULTIPLIER = 0.25f;

        // Declares the desired physics step interval
        public static float PHYSICS_DELTA = 0.001f;

        // The puck radius.
        public static float PUCK_RADIUS = 1.5625f;

        // The puck mass.
        public static float PUCK_MASS = 0.42f;

        // The puck linear drag.
        public static float PUCK_LINEAR_DRAG = 0.005f;

        // The puck rotational drag.
        public static float PUCK_ROTATIONAL_DRAG = 0.5f;

        // The puck bounce coefficient
        public static float PUCK_BOUNCE = 1f;

        // The length of the goal zone blocks.
        public static float BLOCK_LENGTH = 2f;

        // The overall width of the goal zone blocks.
        public static float BLOCK_WIDTH = 4.5f;

        // The table width.
        public static float TABLE_WIDTH = 45;

        // The table length.
        public static float TABLE_LENGTH = 90;

        // The table friction.
        public static float TABLE_FRICTION = 0.1f;

        // The table bounce coefficient.
        public static float TABLE_BOUNCE = 0.6f;

        // Radius of the mallet.
        public static float MALLET_RADIUS = 2.03125f;

        // The mallet mass.
        public static float MALLET_MASS = 1.7f;

        // The mallet linear drag.
        public static float MALLET_LINEAR_DRAG = 0.75f;

        // Moving magnitude of the mallet.
        public static float MALLET_MULTIPLIER = 50f;

        // Moving magnitude of the mallet with the trigger pulled.
        public static float TRIGGER_MULTIPLIER = 25f;

        // Collider category for the puck
        public static CollisionCategory PUCK_COLLIDER = CollisionCategory.Cat1;

        // Collider category for the goal zones
        public static CollisionCategory LEFT_ZONE_COLLIDER = CollisionCategory.Cat5;
        public static CollisionCategory RIGHT_ZONE_COLLIDER = CollisionCategory.Cat6;

        // Collider category for the table rails
        public static CollisionCategory PUCK_RAIL_COLLIDER = CollisionCategory.Cat3;
        public static CollisionCategory MALLET_RAIL_COLLIDER = CollisionCategory.Cat4;

        // Collider category for the blocks
        public static CollisionCategory BLOCK_COLLIDER = CollisionCategory.Cat7;

        // Collider category for the long side walls
        public static CollisionCategory PADDLE_FLOOR_COLLIDER = CollisionCategory.Cat2;

        // What the side walls stop: puck and mallets
        public static CollisionCategory PADDLE_FLOOR_COLLIDES = CollisionCategory.All;

        // What the end rails and goal lanes stop: the puck only
        public static CollisionCategory PUCK_RAIL_COLLIDES = PUCK_COLLIDER;

        // What the mallet rails stop: the mallets only
        public static CollisionCategory MALLET_RAIL_COLLIDES = LEFT_ZONE_COLLIDER | RIGHT_ZONE_COLLIDER;

        // What each centre zone holds back: the mallet on its side
        public static CollisionCategory LEFT_ZONE_COLLIDES = LEFT_ZONE_COLLIDER;
        public static CollisionCategory RIGHT_ZONE_COLLIDES = RIGHT_ZONE_COLLIDER;

        #endregion
        #region Input Settings

        // Amount of time before a menu selection will repeat at normal speed
        public static int REPEAT_DELAY = 250;

        #endregion

        #region Player Settings
        // Declares the maximum number of players (one per controller)
        public static int MAX_PLAYERS = 4;

        // Names the avatar animations by their preset number
        public enum AvatarMotion { IDLE_ONE, GOAL, WIN, LOSE };
        #endregion

        #region Player Positions
        // Declares the positions of the controller players
        public static Vector3[] PLAYER_POSITION = {new Vector3(-10, 0, 10), new Vector3(-20, 0, 0), new Vector3(-10, 0, -10), 
                                                      new Vector3(10, 0, 10), new Vector3(20, 0, 0), new Vector3(10, 0, -10)};
        #endregion

        #region Misc.
        // Declare the default joystick deadzone
        public static float DEAD_ZONE = 0.25f;

        // Puck starting positions
        public static Vector3 PUCK_LEFT_START = new Vector3(-6.5625f, 0, 0);
        public static Vector3 PUCK_RIGHT_START = new Vector3(6.5625f, 0, 0);

        // Menu text sizes in pixels
        public static int MENU_TITLE_WIDTH = 512;
        public static int MENU_TITLE_HEIGHT = 128;
        public static int MENU_OPTION_WIDTH = 512;
        public static int MENU_OPTION_HEIGHT = 128;

        // Menu title scale
        public static float MENU_TITLE_SIZE = 1.0f;

        // Menu option scale
        public static float MENU_OPTION_SIZE = 0.74f;

        // Gamertag scale
        public static float MENU_GAMERTAG_SIZE = 0.7f;

        // Menu cursor positions
        public static float CURSOR_X = -38;
        
        // Menu positions
        public static Vector3 MENU_TITLE_POSITION = new Vector3(-21.5f, 0, -15);
        public static Vector3 INSTRUCTION_POSITION = new Vector3(-21.5f, .02f, 0);
        public static Vector3 QUIT_POSITION = new Vector3(-13.5f, .02f, 20.75f);
        public static Vector3 READY_POSITION = new Vector3(17.5f, .02f, 20.75f);
        public static Vector3 PLAYER_QUIT_POSITION = new Vector3(-13.5f, .02f, 20.75f);
        public static Vector3 PLAYER_READY_POSITION = new Vector3(-13.5f, .02f, 16.75f);
        public static Vector3 PLAYER_LEAVE_POSITION = new Vector3(5.5f, .02f, 20.75f);
        public static Vector3 PLAYER_JOIN_POSITION = new Vector3(5.5f, .02f, 16.75f);
        public static Vector3 PUCK_RESET_POSITION = new Vector3(12.5f, .02f, 20);
        public static Vector3 WATER_OFFSET = new Vector3(0, .05f, 0);

        // Menu position of buttons player can choose from
        public static Vector3[] MENU_POSITION = { new Vector3(-21.5f, .02f, -10), new Vector3(-21.5f, .02f, -5), 
                                                    new Vector3(-21.5f, .02f, 0),  new Vector3(-21.5f, .02f, 5), 
                                                    new Vector3(-21.5f, .02f, 10), new Vector3(-21.5f, .02f, 15) };

        // Position where each player's loadout appears
        public static Vector3[] LOBBY_POSITION = { new Vector3(-21.5f, 0, -15), new Vector3(-21.5f, 0, -5), 
                                                     new Vector3(-21.5f, 0, 5), new Vector3(-21.5f, 0, 15) };

        // Position where each player displays their name
        public static Vector3[] LOBBY_GAMERTAG_LEFT = { new Vector3(-21.5f, .2f, -10), new Vector3(-21.5f, .2f, 0), 
                                                     new Vector3(-21.5f, .2f, 10), new Vector3(-21.5f, .2f, 20) }; 

        public static Vector3[] LOBBY_GAMERTAG_RIGHT = { new Vector3(21.5f, .2f, -10), new Vector3(21.5f, .2f, 0), 
                                                         new Vector3(21.5f, .2f, 10), new Vector3(21.5f, .2f, 20) };

        // Position where the score is displayed
        public static Vector3[] SCORE_POSITION = { new Vector3(-1.6f, 21.68f, -18), new Vector3(-3.4f, 21.68f, -18), 
                                                     new Vector3(3.4f, 21.68f, -18), new Vector3(1.6f, 21.68f, -18) };

        // Positions where the time and other stats are displayed
        public static Vector3[] PB_SCORE_POSITION = { new Vector3(-42, 0, -10.1f), new Vector3(-42, 0, -11.9f), new Vector3(-42, 0, -13.7f),
                                                      new Vector3(-42, 0, -15.5f), new Vector3(-42, 0, -17.3f), new Vector3(-42, 0, -19.1f),
                                                    new Vector3(-42, 0, -20.9f)};
        public static Vector3[] PB_LEVEL_POSITION = { new Vector3(-42, 0, 20.9f), new Vector3(-42, 0, 19.1f), new Vector3(-42, 0, 17.3f),
                                                      new Vector3(-42, 0, 15.5f), new Vector3(-42, 0, 13.7f), new Vector3(-42, 0, 11.9f),
                                                    new Vector3(-42, 0, 10.1f)};

        public static Vector3[] PB_PAUSE_POSITION = { new Vector3(-22, 0, 3.6f), new Vector3(-22, 0, 1.8f), new Vector3(-22, 0, 0),
                                                    new Vector3(-22, 0, -1.8f), new Vector3(-22, 0, -3.6f)};

        // Positions where players get a preview of the game they chose
        public static Vector3[] PREVIEW_GAMES = { new Vector3(-6, 5, 10), new Vector3(-3.5f, 5, 11.25f),
                                                    new Vector3(-6, 5, 12.5f), new Vector3(-3.5f, 5, 13.75f),
                                                    new Vector3(-6, 5, 15), new Vector3(-3.5f, 5, 16.25f),
                                                    new Vector3(-6, 5, 17.5f) };
        public static Vector3[] PREVIEW_SCORE = { new Vector3(1, 5, 9.5f), new Vector3(3.5f, 5, 9.5f), 
                                                    new Vector3(1, 5, 11.5f), new Vector3(3.5f, 5, 11.5f),
                                                    new Vector3(1, 5, 13.5f), new Vector3(3.5f, 5, 13.5f),
                                                    new Vector3(1, 5, 15.5f), new Vector3(3.5f, 5, 15.5f),
                                                    new Vector3(1, 5, 17.5f), new Vector3(3.5f, 5, 17.5f)};
        #endregion

        #region Difficulty Settings

        // The possible set timer lengths
        public static int[] TIMER_LENGTH = { 4000, 3000, 3000, 3000 };

        #endregion
    }
}
