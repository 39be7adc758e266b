/*
 * Runs one networked air-hockey match over an XNA NetworkSession. The constructor builds the
 * table, puck, score digits, overlays and avatar animations, then subscribes to session events,
 * and NSGamerJoined adds a mallet Player and avatar slot for each gamer. Update then runs a
 * Stopwatch-driven TimerState machine, reads packets, exchanges MOVE, GAME and SCORE messages,
 * pumps the session and steps physics, and Draw renders the scene, stencil shadows, surface and
 * overlays. The host drives play by applying every mallet force and broadcasting snapshots and
 * goals, while clients send their forces and overwrite local state from what the host sends. The
 * state pops itself when the game or session ends or the session has been disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using FarseerGames.FarseerPhysics;


namespace Glide
{
	/// <summary>
	/// A state that represents a network session
	/// </summary>
	public class GameState : BaseState
	{
		//Session object
        NetworkSession session;
		//Networking objects
        PacketWriter packetWriter;
        /// <summary>
        /// Both packet objects are shared by every message this state sends and reads, so each
        /// outgoing message is written in full immediately before its SendData call, and each
        /// incoming packet is read completely from the same reader.
        /// </summary>
        PacketReader packetReader;
        //View and projection matrices
        Camera camera;
        /// <summary>
        /// Rebuilt at the start of every Draw from the camera's current rotation and position.
        /// </summary>
        Matrix viewMatrix;
        /// <summary>
        /// Fixed at construction from the viewport aspect ratio and shared with the table, score
        /// displays, avatar renderers and overlay draws.
        /// </summary>
        Matrix projMatrix;
		//Game objects
        Player[] players;
        /// <summary>
        /// Index of the next free slot in players; it rises by one per join, so slots, mallet
        /// colors and the avatar arrays all follow join order.
        /// </summary>
        int playerCount;
        Puck puck;
        Table table;
        Room room;
		//Physics
        PhysicsSimulator physics;
		//Rendering objects
        Model surface;
        /// <summary>
        /// Drawn in place of the plain surface only for the WATER type, with every mesh part
        /// switched to surfaceEffect in the constructor.
        /// </summary>
        Model waterSurface;
        /// <summary>
        /// Chosen in the constructor by surface type and applied to the plain surface's BasicEffect
        /// in Draw.
        /// </summary>
        Texture2D surfaceTexture;
		//particles
        IParticleInterface particle;
		//Scoring
        int leftPlayerCount;
        /// <summary>
        /// Per-side join counts; their sum is what the Y-button puck reset and the presence mode
        /// use to detect a single player.
        /// </summary>
        int rightPlayerCount;
        /// <summary>
        /// Zero disables either limit: with gameLimit 0 no match winner is declared, and with
        /// scoreLimit 0 a game never ends on goals.
        /// </summary>
        int gameLimit;
        int scoreLimit;
        /// <summary>
        /// Scores are kept as decimal digits: score1a and score1b are the left side's ones and
        /// tens, score2a and score2b the right side's, so each side counts 0 to 99 and wraps to 00.
        /// </summary>
        int score1a;
        int score1b;
        int score2a;
        int score2b;
        /// <summary>
        /// Games won during this match; they are never cleared inside this state and feed the match
        /// check and the match tally text.
        /// </summary>
        int gameWinsLeft;
        int gameWinsRight;
        /// <summary>
        /// Each display draws one digit at SCORE_POSITION[0] to [3], paired in Draw with score1a,
        /// score1b, score2a and score2b.
        /// </summary>
        ScoreDisplay scoreDisplay1a;
        ScoreDisplay scoreDisplay1b;
        ScoreDisplay scoreDisplay2a;
        ScoreDisplay scoreDisplay2b;
        //Timer
        Stopwatch timer;
        /// <summary>
        /// Selects the overlay message, the avatar animation, whether mallet forces are applied
        /// (only in STOPPED) and which timeout branch Update runs; TIMER_LENGTH is indexed by its
        /// integer value.
        /// </summary>
        TimerState timerState;
        //Display
        MenuOption displayText1;
        /// <summary>
        /// Second overlay line; set to emptyText whenever only one line is shown.
        /// </summary>
        MenuOption displayText2;
        /// <summary>
        /// One shared blank option reused whenever an overlay line should show nothing.
        /// </summary>
        MenuOption emptyText;
        MenuOption displayBorder;
        /// <summary>
        /// Last side that scored; because GameWon and MatchWon follow the goal that set it, it is
        /// also the winner when Draw shows win and lose animations.
        /// </summary>
        Side scoringSide;
        /// <summary>
        /// Fixed top-down view from (0,70,0) with -Z as up, so overlays keep their layout whatever
        /// the game camera does.
        /// </summary>
        Matrix borderView;
        MenuOption quitText;
        MenuOption quitIcon;
        MenuOption resetText;
        MenuOption resetIcon;
        //score tracking
        int lastScored;
        /// <summary>
        /// Whole seconds of game time at the latest Update; the host stamps SCORE packets with it,
        /// and a client treats a packet whose stamp equals lastScored as a repeat and ignores it.
        /// </summary>
        int currentTime;
        //Surface
        NSSurfaceType surfaceType;
        /// <summary>
        /// The water shader, shared by every mesh part of waterSurface; Update writes gTimer into
        /// it each frame and Draw sets its transforms per mesh.
        /// </summary>
        Effect surfaceEffect;
        //Avatars
        AvatarDescription[] avatarDesc;
        /// <summary>
        /// World placement per player slot, fixed at join from the side and the per-side join
        /// order.
        /// </summary>
        Matrix[] avatarWorld;
        /// <summary>
        /// Null until an avatar description is known: local gamers get one at join, remote gamers
        /// when their AVATAR packet arrives; Draw skips null slots.
        /// </summary>
        AvatarRenderer[] avatarRenderer;
		//avatar player animations
        AvatarAnimation avatarIdle;
        /// <summary>
        /// One instance of each animation is shared by all avatars and advanced once per Update, so
        /// every avatar in the same pose moves in step.
        /// </summary>
        AvatarAnimation avatarGoal;
        AvatarAnimation avatarWin;
        AvatarAnimation avatarLose;
		//client force tracking
        List<Movement> forces;
        //Host update counter
        int update;
        /// <summary>
        /// Per slot, the last mallet velocity received in a GAME packet; a client re-applies it as
        /// a force on frames without a snapshot.
        /// </summary>
        Vector2[] lastLinV;
        /// <summary>
        /// Scratch HalfVector2 that packs a Vector2 into one uint of two 16-bit floats and back,
        /// trading precision for packet size on positions and velocities.
        /// </summary>
        HalfVector2 packedVector;
        /// <summary>
        /// State constructor for the networked game
        /// </summary>
        /// <param name="newParent">manager that controls this state</param>
        /// <param name="newSession">the session that is being used</param>
        /// <param name="puckType">the style of puck being used</param>
        /// <param name="newSurface">the style of table surface being used</param>
        /// <param name="newGameLimit">number of games needed to win the match, 0 for no limit</param>
        /// <param name="newScoreLimit">number of goals needed to win a game, 0 for no limit</param>
        public GameState(StateManager newParent, NetworkSession newSession, PuckType puckType, NSSurfaceType newSurface, int newGameLimit, int newScoreLimit) : base(newParent)
        {
            //Set local graphics data from parameters
            surfaceType = newSurface;
            // The particle system comes from the game's service container; only the SAND and WATER
            // types load spray settings into it.
            particle = (IParticleInterface)parent.Game.Services.GetService(typeof(IParticleInterface));
            // NORMAL and WATER both load the white texture; for WATER the visible surface is drawn
            // with waterSurface and its own shader instead.
            switch (surfaceType)
            {
                case NSSurfaceType.NORMAL:
                    surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE);
                    break;
                case NSSurfaceType.GLOW:
                    surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_BLACK);
                    break;
                case NSSurfaceType.SAND:
                    surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_SAND);
                    particle.LoadSettings(asset.LoadEffect(AssetManager.ASSET_PARTICLE_EFFECT), asset.LoadParticle(AssetManager.ASSET_SAND_PARTICLE_SETTINGS)
                            , asset.LoadTexture(AssetManager.ASSET_SAND_PARTICLE_TEXTURE));
                    break;
                case NSSurfaceType.WATER:
                    surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE);
                    particle.LoadSettings(asset.LoadEffect(AssetManager.ASSET_PARTICLE_EFFECT), asset.LoadParticle(AssetManager.ASSET_WATER_PARTICLE_SETTINGS)
                            , asset.LoadTexture(AssetManager.ASSET_WATER_PARTICLE_TEXTURE));
                    break;
            }
            //Initialize viewing structures and physics engine structure
            camera = new Camera(new Vector3(0, 10, 110), Quaternion.CreateFromYawPitchRoll(0,MathHelper.Pi / 4,0),true);
            projMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(Constants.FIELD_OF_VIEW), parent.Game.GraphicsDevice.Viewport.AspectRatio, Constants.MIN_VIEWING_DEPTH, Constants.MAX_VIEWING_DEPTH);
            physics = new PhysicsSimulator();
            //Player ticker initialization
            players = new Player[Constants.MAX_PLAYERS];
            //score tracking
            lastScored = -1;
            currentTime = 0;
            playerCount = 0;
            leftPlayerCount = 0;
            rightPlayerCount = 0;
            //Set up networking tools
            packetWriter = new PacketWriter();
            packetReader = new PacketReader();
            //keep updating while inactive
            this.updateWhileInactive = true;
            //forces list
            forces = new List<Movement>();
            update = 0;
            //initial values for lastLinV
            lastLinV = new Vector2[Constants.MAX_PLAYERS];
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                lastLinV[i] = Vector2.Zero;
            }
            packedVector = new HalfVector2();
            // Only the host's table gets GoalScored as its callback; clients pass null and learn
            // of goals only through SCORE packets read in Update.
            GoalResponse gResponse;
            //responder for goals
            if (newSession.IsHost)
            {
                gResponse = new GoalResponse(GoalScored);
            }
            else
            {
                gResponse = null;
            }
			//Build scene based on user selected puck
            switch (puckType)
            {
			//normal round puck
                case PuckType.ROUND:
                    // The round puck is the only one built with ROUND_PUCK_BIAS; the other types
                    // pass 0. Tables differ only by shield model: the small shield for round and
                    // square pucks, the large one for both duck pucks.
                    puck = new Puck(physics, audio, asset.LoadModel(AssetManager.ASSET_PUCK_ROUND),
						Constants.PUCK_COLOR[(int)Constants.BasicColors.BLUE], Vector3.Zero,
						Constants.ROUND_PUCK_BIAS, true);
                    table = new Table( physics, asset.LoadModel(AssetManager.ASSET_TABLE),
                        asset.LoadModel(AssetManager.ASSET_RAIL_SCORE), asset.LoadModel(AssetManager.ASSET_SHIELD_SMALL)
						, asset.LoadTexture(AssetManager.ASSET_TABLE_TEXTURE), asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE),
                        Constants.TABLE_COLOR, Constants.RAIL_COLOR, gResponse, projMatrix);
                    break;
			//square puck
                case PuckType.SQUARE:
                    puck = new Puck(physics, audio, asset.LoadModel(AssetManager.ASSET_PUCK_SQUARE),  
						Constants.PUCK_COLOR[(int)Constants.BasicColors.BLUE], Vector3.Zero
						, 0, false);

                    table = new Table(physics, asset.LoadModel(AssetManager.ASSET_TABLE),
                        asset.LoadModel(AssetManager.ASSET_RAIL_SCORE), asset.LoadModel(AssetManager.ASSET_SHIELD_SMALL)
						, asset.LoadTexture(AssetManager.ASSET_TABLE_TEXTURE), asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE),
                        Constants.TABLE_COLOR, Constants.RAIL_COLOR, gResponse, projMatrix);
                    break;
			//normal round rubber duck puck
                case PuckType.DUCK:
                    puck = new Puck(physics, audio, asset.LoadModel(AssetManager.ASSET_PUCK_DUCK),
						Constants.PUCK_COLOR[(int)Constants.BasicColors.BLUE], Vector3.Zero
                        , 0, true);

                    table = new Table(physics, asset.LoadModel(AssetManager.ASSET_TABLE),
                        asset.LoadModel(AssetManager.ASSET_RAIL_SCORE), asset.LoadModel(AssetManager.ASSET_SHIELD_LARGE)
						, asset.LoadTexture(AssetManager.ASSET_TABLE_TEXTURE), asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE),
                        Constants.TABLE_COLOR, Constants.RAIL_COLOR, gResponse, projMatrix);
                    break;
			//rubber glowing duck puck
                case PuckType.GLOW_DUCK:
                    puck = new Puck(physics, audio, asset.LoadModel(AssetManager.ASSET_PUCK_GLOW_DUCK),
						Constants.PUCK_COLOR[(int)Constants.BasicColors.BLUE], Vector3.Zero
                        , 0, true);
                    // The glowing duck's glow color is (0, 1, 0), the pure green channel.
                    puck.glows = true;
                    puck.glowColor = Vector3.UnitY;

                    table = new Table(physics, asset.LoadModel(AssetManager.ASSET_TABLE),
                        asset.LoadModel(AssetManager.ASSET_RAIL_SCORE), asset.LoadModel(AssetManager.ASSET_SHIELD_LARGE)
						, asset.LoadTexture(AssetManager.ASSET_TABLE_TEXTURE), asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE),
                        Constants.TABLE_COLOR, Constants.RAIL_COLOR, gResponse, projMatrix);
                    break;
            }
            // Places the puck's audio listener at the camera's starting pose.
            puck.UpdateListener(camera.getPosition(), camera.getUp(), camera.getHeading());
            surface = asset.LoadModel(AssetManager.ASSET_SURFACE);
            waterSurface = asset.LoadModel(AssetManager.ASSET_WATER_SURFACE);
            surfaceEffect = asset.LoadEffect(AssetManager.ASSET_WATER_EFFECT);
            // Environment cube and wave normal textures are set once here; the shader only needs
            // its timer and transforms updated afterward.
            surfaceEffect.Parameters["gEnvTexture"].SetValue(asset.LoadTextureCube(AssetManager.ASSET_WATER_MAP));
            surfaceEffect.Parameters["NormalTexture"].SetValue(asset.LoadTexture(AssetManager.ASSET_WATER_WAVES));
            //set effect for the wave
            foreach (ModelMesh mesh in waterSurface.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Replacing every mesh part's effect means waterSurface draws through
                    // surfaceEffect, which is why Draw iterates its effects as Effect rather than
                    // BasicEffect.
                    meshPart.Effect = surfaceEffect;
                }
            }
            //Initialize room
            room = new Room(asset.LoadModel(AssetManager.ASSET_ROOM), Constants.ROOM_COLOR, Vector3.Zero);
            //Initialize scoreboard and scorekeeping
            gameLimit = newGameLimit;
            scoreLimit = newScoreLimit;
            // Four single-digit displays: 1a and 1b are the left side's ones and tens, 2a and 2b
            // the right side's.
            scoreDisplay1a = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.SCORE_POSITION[0],
                Constants.SCORE_NUMBER_COLOR, Matrix.Identity, projMatrix);
            scoreDisplay1b = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.SCORE_POSITION[1],
                Constants.SCORE_NUMBER_COLOR, Matrix.Identity, projMatrix);
            scoreDisplay2a = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.SCORE_POSITION[2],
                        Constants.SCORE_NUMBER_COLOR, Matrix.Identity, projMatrix);
            scoreDisplay2b = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.SCORE_POSITION[3],
                        Constants.SCORE_NUMBER_COLOR, Matrix.Identity, projMatrix);
            score1a = 0;
            score1b = 0;
            score2a = 0;
            score2b = 0;
            gameWinsLeft = 0;
            gameWinsRight = 0;
            //Reset scoring side
            scoringSide = Side.LEFT;
            //Menu display
            borderView = Matrix.CreateLookAt(new Vector3(0, 70, 0), new Vector3(0, 0, 0), new Vector3(0, 0, -1));
            displayBorder = new MenuOption(asset.LoadModel(AssetManager.ASSET_BORDER),
                asset.LoadTexture(AssetManager.ASSET_BORDER_TEXTURE), Vector3.Zero, asset);
            quitText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU)
				, text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Quit", true, Color.White)
				, Constants.QUIT_POSITION, asset);
            quitIcon = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_QUIT)
				, Constants.QUIT_POSITION, asset);
            resetText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "     Reset Puck",
                            true, Color.White), Constants.READY_POSITION, asset);
            resetIcon = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_RESET)
				, Constants.READY_POSITION, asset);
            // A blank option created once so both overlay lines can point at it without building
            // new text each time.
            emptyText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "", true, Color.White)
                    , new Vector3(0f, 0f, 0f), asset);
            displayText1 = emptyText;
            displayText2 = emptyText;
            //Set initial timer to game start
            timerState = TimerState.GAME_START;
            timer = new Stopwatch();
            //Start the timing
            timer.Start();
            //avatar animations
            avatarIdle = new AvatarAnimation((AvatarAnimationPreset)(int)Constants.AvatarMotion.IDLE_ONE);
            avatarGoal = new AvatarAnimation((AvatarAnimationPreset)(int)Constants.AvatarMotion.GOAL);
            avatarWin = new AvatarAnimation((AvatarAnimationPreset)(int)Constants.AvatarMotion.WIN);
            avatarLose = new AvatarAnimation((AvatarAnimationPreset)(int)Constants.AvatarMotion.LOSE);
            //Initialize avatar information
            avatarDesc = new AvatarDescription[Constants.MAX_PLAYERS];
            avatarRenderer = new AvatarRenderer[Constants.MAX_PLAYERS];
            avatarWorld = new Matrix[Constants.MAX_PLAYERS];
            //Setup network hooks
            session = newSession;
            session.GamerJoined += new EventHandler<GamerJoinedEventArgs>(NSGamerJoined);
            session.GamerLeft += new EventHandler<GamerLeftEventArgs>(NSGamerLeft);
            session.GameStarted += new EventHandler<GameStartedEventArgs>(NSGameStarted);
            session.GameEnded += new EventHandler<GameEndedEventArgs>(NSGameEnded);
            session.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(NSSessionEnded);
        }
        /// <summary>
        /// Ends the session when the state is stopped
        /// </summary>
        public override void Stop()
        {
			//End the session if it hasn't been already
			if(session != null)
				session.Dispose();

        }

        #region Netsession Event Handlers

		/// <summary>
		/// Event that performs pop operation on state manager if the session ends
		/// </summary>
		/// <param name="sender">the object generating the event</param>
		/// <param name="e">event information</param>
        private void NSSessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            // Every present player's rumble is stopped before the state is removed so no
            // controller is left vibrating.
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                if (players[i] != null)
                {
                    players[i].StopVibration();
                }
            }
            // Removes this state from the manager once the session itself has ended.
            parent.Pop();
        }
        /// <summary>
        /// Event handler that calls pop on the state manager when the game ends
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NSGameEnded(object sender, GameEndedEventArgs e)
        {
            //stop vibration when the session ends
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                if (players[i] != null)
                {
                    players[i].StopVibration();
                }
            }
			//detach network event handlers
			session.GamerJoined -= new EventHandler<GamerJoinedEventArgs>(NSGamerJoined);
			// Detaching with new delegate instances works because delegates compare equal by
			// target and method, so each handler added in the constructor is removed before the
			// pop.
			session.GamerLeft -= new EventHandler<GamerLeftEventArgs>(NSGamerLeft);
			session.GameStarted -= new EventHandler<GameStartedEventArgs>(NSGameStarted);
			session.GameEnded -= new EventHandler<GameEndedEventArgs>(NSGameEnded);
			session.SessionEnded -= new EventHandler<NetworkSessionEndedEventArgs>(NSSessionEnded);

            // Leaves the match when the game ends, for instance after the host calls EndGame
            // following a departure or a finished match.
            parent.Pop();
        }

        /// <summary>
        /// Event handler that is used to start a network game
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NSGameStarted(object sender, GameStartedEventArgs e)
        {
        }
        /// <summary>
        /// When any gamer leaves, the host ends the game for the whole session; a client takes no
        /// action here.
        /// </summary>
        private void NSGamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (session != null)
            {
                if (session.IsHost)
                {
                    session.EndGame();
                }
            }

        }
        /// <summary>
        /// Event handler that is used to pass a gamer tag to an already existing avatar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NSGamerJoined(object sender, GamerJoinedEventArgs e)
        {
            Side side;
            Position position;
            // The joining gamer's Tag must already hold a MalletModel; a negative X places the
            // gamer on the left side, anything else on the right. The Tag is later replaced with
            // the new Player, which AVATAR handling depends on.
            Matrix world;
			//Set the side and position based on where a player has been signed in left to right
            if ((e.Gamer.Tag as MalletModel).position.X < 0)
            {
                side = Side.LEFT;
                leftPlayerCount++;
                // The running left count picks the slot: first middle, second bottom, third top,
                // and any later join reuses middle. The avatar world is scale 40 (.40f * 100), a
                // 180-degree yaw, then a translation; the *100/100 factors cancel, so the first
                // left player stands at (-30, -31, -75).
                switch (leftPlayerCount)
                {
                    case 1:
                        position = Position.LEFT_MIDDLE;
                        world = Matrix.CreateScale(.40f * 100) * Matrix.CreateRotationY(MathHelper.ToRadians(180))
                            * Matrix.CreateTranslation(-30f * 100 / 100, -31 * 100 / 100, -75f * 100 / 100);
                        break;
                    case 2:
                        position = Position.LEFT_BOTTOM;
                        world = Matrix.CreateScale(.40f * 100) * Matrix.CreateRotationY(MathHelper.ToRadians(180))
                            * Matrix.CreateTranslation(-45f * 100 / 100, -31 * 100 / 100, -50f * 100 / 100);
                        break;
                    case 3:
                        position = Position.LEFT_TOP;
                        world = Matrix.CreateScale(.40f * 100) * Matrix.CreateRotationY(MathHelper.ToRadians(180))
                            * Matrix.CreateTranslation(-15f * 100 / 100, -31 * 100 / 100, -50f * 100 / 100);
                        break;
                    default:
                        position = Position.LEFT_MIDDLE;
                        world = Matrix.CreateScale(.40f * 100) * Matrix.CreateRotationY(MathHelper.ToRadians(180))
                            * Matrix.CreateTranslation(-30f * 100 / 100, -31 * 100 / 100, -75f * 100 / 100);
                        break;
                } 
            }
            else
            {
                side = Side.RIGHT;
                rightPlayerCount++;
                // Mirrors the left side with positive X offsets, so the second right player stands
                // at (45, -31, -50).
                switch (rightPlayerCount)
                {
                    case 1:
                        position = Position.RIGHT_MIDDLE;
                        world = Matrix.CreateScale(.40f * 100) * Matrix.CreateRotationY(MathHelper.ToRadians(180))
                            * Matrix.CreateTranslation(30f * 100 / 100, -31 * 100 / 100, -75f * 100 / 100);
                        break;
                    case 2:
                        position = Position.RIGHT_BOTTOM;
                        world = Matrix.CreateScale(.40f * 100) * Matrix.CreateRotationY(MathHelper.ToRadians(180))
                            * Matrix.CreateTranslation(45f * 100 / 100, -31 * 100 / 100, -50f * 100 / 100);
                        break;
                    case 3:
                        position = Position.RIGHT_TOP;
                        world = Matrix.CreateScale(.40f * 100) * Matrix.CreateRotationY(MathHelper.ToRadians(180))
                            * Matrix.CreateTranslation(15f * 100 / 100, -31 * 100 / 100, -50f * 100 / 100);
                        break;
                    default:
                        position = Position.RIGHT_MIDDLE;
                        world = Matrix.CreateScale(.40f * 100) * Matrix.CreateRotationY(MathHelper.ToRadians(180))
                            * Matrix.CreateTranslation(30f * 100 / 100, -31 * 100 / 100, -75f * 100 / 100);
                        break;
                }
            }

			//Check to see if it is a local player and assign only that player based on input
            if (e.Gamer.IsLocal)
            {
                // Local gamers also pass their LocalNetworkGamer to the Player, while remote ones
                // get only the id; the mallet color is picked by join order.
                players[playerCount] = new Player(physics, asset.LoadModel(AssetManager.ASSET_MALLET),
						Constants.PLAYER_COLOR[playerCount], position, e.Gamer.Id, (LocalNetworkGamer)e.Gamer, side);
            }
            else
            {
                players[playerCount] = new Player(physics, asset.LoadModel(AssetManager.ASSET_MALLET),
						Constants.PLAYER_COLOR[playerCount], position, e.Gamer.Id, side);
            }
            // From here on the Tag identifies this gamer's Player, which is how incoming AVATAR
            // packets find the right slot.
            e.Gamer.Tag = players[playerCount];

            // Stored for every joiner so a remote avatar can be placed later when its description
            // arrives.
            avatarWorld[playerCount] = world;
            if (e.Gamer.IsLocal)
            {
                // Only local gamers have their avatar available here, found by matching the
                // gamertag against the signed-in gamers; remote avatars arrive later by packet.
                for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
                {
                    if (e.Gamer.Gamertag == SignedInGamer.SignedInGamers[i].Gamertag)
                    {
                        avatarDesc[playerCount] = SignedInGamer.SignedInGamers[i].Avatar;
                        if (avatarDesc[playerCount] != null && avatarDesc[playerCount].IsValid)
                        {
                            // AVATAR layout is the type byte, an int length and then the raw
                            // description bytes, sent reliably and in order; the receiver reads
                            // the length first to know how many bytes follow.
                            packetWriter.Write((byte)NetInfoType.AVATAR);
                            packetWriter.Write(avatarDesc[playerCount].Description.Length);
                            packetWriter.Write(avatarDesc[playerCount].Description);
                            ((LocalNetworkGamer)e.Gamer).SendData(packetWriter, SendDataOptions.ReliableInOrder);
                        }
                        avatarRenderer[playerCount] = new AvatarRenderer(avatarDesc[playerCount], true);
                       
                        avatarRenderer[playerCount].World = avatarWorld[playerCount];
                        avatarRenderer[playerCount].Projection = projMatrix;
                        break;
                    }
                }     
            }
            // Advanced only after every per-slot array has been filled at the current index.
            playerCount++;

			//Set singleplayer presence if only one person
            if (leftPlayerCount + rightPlayerCount > 1)
            {
                // More than one player in total sets Multiplayer presence; a single player shows
                // Transition.
                SetPresence(GamerPresenceMode.Multiplayer);
            }
            else
            {
                SetPresence(GamerPresenceMode.Transition);
            }
        }
        #endregion
		/// <summary>
		/// Function that is called when a goal is scored
		/// </summary>
		/// <param name="sideScored">Side that gets points</param>
		public void GoalScored(Side sideScored)
		{
			//Pass score on the network
			if(session.IsHost)
			{
				// SCORE layout is the type byte, true for left or false for right, then the
				// whole-second stamp. A client applying it calls this method too, but the IsHost
				// check keeps it from resending.
				packetWriter.Write((byte) NetInfoType.SCORE);
				if(sideScored == Side.LEFT)
					packetWriter.Write(true);
				else
					packetWriter.Write(false);
				packetWriter.Write(currentTime);
				((LocalNetworkGamer) session.Host).SendData(packetWriter,SendDataOptions.ReliableInOrder);
			}
			//Goal scored
            audio.PlaySound("goal");
		        // Set before any win check so Draw's goal, win and lose animations pick the right
		        // avatars.
		        scoringSide = sideScored;
				// Puck and mallets are stopped so nothing keeps moving through the goal pause.
				puck.physicsBody.ResetDynamics();
		        for (int i = 0; i < playerCount; i++)
		        {
		            players[i].physicsBody.ResetDynamics();
		        }
				if(sideScored == Side.LEFT)
				{
					// Carry example: at 09 a goal makes score1a 10, so score1b becomes 1 and
					// score1a 0, shown as 10; at 99 the tens digit also reaches 10 and wraps, so
					// the display reads 00.
					score1a +=1;
					//score on left side just increment last digit
					if(score1a >= 10)//check for tens increment
					{
						score1b +=1;
						score1a = 0;
						if(score1b >= 10)//check for 100's increment
						{
							score1b = 0;
						}
					}
				    // The limit compares the combined digits; with scoreLimit 7 a goal taking the
				    // score from 06 to 07 calls GameWon instead of showing Goal!.
				    if (scoreLimit > 0)
				    {
				        if (score1b * 10 + score1a >= scoreLimit)
				        {
				            GameWon(Side.LEFT);
				        }
				        else
				        {
				            displayText1 =
				                new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Goal!", true,
				                        Color.Green), new Vector3(0.0f, 0, 0.2f), asset);
				            displayText2 = emptyText;
                            // In a local session with a single local gamer the puck restarts at
                            // the center; otherwise a left goal puts it at PUCK_RIGHT_START.
                            if (session.SessionType == NetworkSessionType.Local && session.LocalGamers.Count == 1)
                            {
                                puck.physicsBody.Position = new Vector2(0, 0);
                            }
                            else
                            {
                                puck.physicsBody.Position = new Vector2(Constants.PUCK_RIGHT_START.X, Constants.PUCK_RIGHT_START.Z);
                            }
				            // After an earlier Reset the stopwatch is stopped at zero, so Start
				            // times the goal pause from zero; GOAL_SCORED freezes mallet input
				            // until it expires.
				            timer.Start();
				            timerState = TimerState.GOAL_SCORED;
				        }
				    }
				    else
				    {
				        // Same as the non-winning branch above, used when no score limit is set.
				        displayText1 =
				            new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Goal!", true,
				                    Color.Green), new Vector3(0.0f, 0, 0.2f), asset);
				        displayText2 = emptyText;
                        if (session.SessionType == NetworkSessionType.Local && session.LocalGamers.Count == 1)
                        {
                            puck.physicsBody.Position = new Vector2(0, 0);
                        }
                        else
                        {
                            puck.physicsBody.Position = new Vector2(Constants.PUCK_RIGHT_START.X, Constants.PUCK_RIGHT_START.Z);
                        }
				        timer.Start();
				        timerState = TimerState.GOAL_SCORED;
				    }
				}
				else
				{
					// Right-side carry; the tens wrap check sits outside the carry block but can
					// only trigger right after a carry, so it counts the same way as the left
					// side.
					score2a +=1;
					//score on right side just increment last digit
					if(score2a >= 10)//check for tens increment
					{
						score2b +=1;
						score2a = 0;
					}
					if(score2b >= 10)//check for 100's increment
					{
						score2b = 0;
					}
				    if (scoreLimit > 0)
				    {
				        // With a score limit, reaching it on the combined right digits ends the
				        // game for the right side.
				        if (score2b * 10 + score2a >= scoreLimit)
				        {
				            GameWon(Side.RIGHT);
				        }
				        else
				        {
				            displayText1 =
				                new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Goal!", true,
				                        Color.Green), new Vector3(0.0f, 0, 0.2f), asset);
				            displayText2 = emptyText;
                            if (session.SessionType == NetworkSessionType.Local && session.LocalGamers.Count == 1)
                            {
                                puck.physicsBody.Position = new Vector2(0, 0);
                            }
                            else
                            {
                                // After a right-side goal the puck restarts at PUCK_LEFT_START, or
                                // at the center in solo local play.
                                puck.physicsBody.Position = new Vector2(Constants.PUCK_LEFT_START.X, Constants.PUCK_LEFT_START.Z);
                            }
				            timer.Start();
				            timerState = TimerState.GOAL_SCORED;
				        }
				    }
				    else
				    {
				        displayText1 =
				            new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Goal!", true, Color.Green),
				                new Vector3(0.0f, 0, 0.2f), asset);
				        displayText2 = emptyText;
                        if (session.SessionType == NetworkSessionType.Local && session.LocalGamers.Count == 1)
                        {
                            puck.physicsBody.Position = new Vector2(0, 0);
                        }
                        else
                        {
                            puck.physicsBody.Position = new Vector2(Constants.PUCK_LEFT_START.X, Constants.PUCK_LEFT_START.Z);
                        }
				        timer.Start();
				        timerState = TimerState.GOAL_SCORED;
				    }
				}
        
            // Mallets go back to their start positions after every goal, including one that wins
            // the game.
            for (int i = 0; i < playerCount; i++)
            {
                players[i].ResetPosition();
            }
		}
		/// <summary>
		/// Function that performs operations if a single game of the match is won
		/// </summary>
		/// <param name="sideWon">the winning side</param>
		private void GameWon(Side sideWon)
		{
			//Game won
		    switch (sideWon)
		    {
		        case Side.LEFT:
		            // The second line shows the final score as digits, tens then ones for each
		            // side, so 7 to 5 reads "07 - 05".
		            gameWinsLeft +=1;
		            displayText1 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				        	text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Left Side Wins", true, Color.Green),
				        	new Vector3(0.0f, 0, -1.4f), asset);
		            displayText2 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				        	text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE,score1b+""+score1a +" - "+score2b+""+score2a,true,
                        Color.Green), new Vector3(0.0f, 0, 1.8f), asset);
		            break;
		        case Side.RIGHT:
		            gameWinsRight +=1;
		            displayText1 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				        	text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Right Side Wins", true, Color.Green),
				        	new Vector3(0.0f, 0, -1.4f), asset);
		            displayText2 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				        	text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE,score1b+""+score1a +" - "+score2b+""+score2a,true, Color.Green)
				        	, new Vector3(0.0f, 0, 1.8f), asset);
                    break;
		    }
            // The puck is centered and GAME_END starts; when it times out Update decides between a
            // match result and a fresh game.
            puck.physicsBody.Position = new Vector2(0, 0);
            timer.Start();
            timerState = TimerState.GAME_END;
		}
		/// <summary>
		/// Function that performs operations if the entire match is won
		/// </summary>
		/// <param name="sideWon">the winning side</param>
		private void MatchWon(Side sideWon)
		{
            // Shows the winner and the games tally, for example "2 - 1", using the counts GameWon
            // has already incremented.
            switch (sideWon)
            {
                case Side.LEFT:
                    displayText1 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				    	text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Match Win: Left" ,true, Color.Green),
				    	new Vector3(0.0f, 0, -1.4f), asset);
                    displayText2 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				    		text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, gameWinsLeft + " - " + gameWinsRight, true,
				            Color.Green), new Vector3(0.0f, 0, 1.8f), asset);
                    break;
                case Side.RIGHT:
                    displayText1 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
					    	text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Match Win: Right", true, Color.Green)
					    	, new Vector3(0.0f, 0, -1.4f), asset);
                    displayText2 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				    		text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, gameWinsLeft + " - " + gameWinsRight, true,
				            Color.Green), new Vector3(0.0f, 0, 1.8f), asset);
                    break;
            }
            // MATCH_END runs its timer; when it expires the host ends the session's game.
            timer.Start();
            timerState = TimerState.MATCH_END;
		}
        #region BaseState Operations
		/// <summary>
		/// DrawFunction for the state
		/// </summary>
        public override void Draw()
        {
            // Each frame begins from a cleared background, then draws room, table, score digits,
            // avatars, mallets and puck.
            parent.GraphicsDevice.Clear(Constants.BACKGROUND_COLOR);
            #region render code
            // The view is the camera rotation followed by a translation by the negated camera
            // position.
            viewMatrix = Matrix.CreateFromQuaternion(camera.getRotation()) * Matrix.CreateTranslation(-camera.getPosition());

            // The particle system needs this frame's matrices before its Draw at the end of this
            // method.
            particle.SetCamera(viewMatrix, projMatrix);
            room.Draw(viewMatrix, projMatrix);
            table.Draw(ref viewMatrix);
            // Each display renders the single digit passed to it.
            scoreDisplay1a.Draw(ref viewMatrix, score1a);
            scoreDisplay1b.Draw(ref viewMatrix, score1b);
            scoreDisplay2a.Draw(ref viewMatrix, score2a);
            scoreDisplay2b.Draw(ref viewMatrix, score2b);
			//Render avatars
			for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                // A renderer exists only for slots whose avatar is known. In GAME_END and
                // MATCH_END players on scoringSide play the win animation and the rest lose; in
                // GOAL_SCORED the scoring side celebrates and the rest idle; any other phase
                // idles.
                if (avatarRenderer[i] != null)
                {
                    avatarRenderer[i].View = viewMatrix;
                    switch (timerState)
                    {
                        case TimerState.GAME_END:
                            if (scoringSide == players[i].side)
                            {
                                avatarRenderer[i].Draw(avatarWin.BoneTransforms, avatarWin.Expression);
                            }
                            else
                            {
                                avatarRenderer[i].Draw(avatarLose.BoneTransforms, avatarLose.Expression);
                            }
                            break;
                        case TimerState.GOAL_SCORED:
                            //goal scored
                            if (scoringSide == players[i].side)
                            {
                                avatarRenderer[i].Draw(avatarGoal.BoneTransforms, avatarGoal.Expression);
                            }
                            else
                            {
                                avatarRenderer[i].Draw(avatarIdle.BoneTransforms, avatarIdle.Expression);
                            }
                            break;
                        case TimerState.MATCH_END:
                            //match over
                            if (scoringSide == players[i].side)
                            {
                                avatarRenderer[i].Draw(avatarWin.BoneTransforms, avatarWin.Expression);
                            }
                            else
                            {
                                avatarRenderer[i].Draw(avatarLose.BoneTransforms, avatarLose.Expression);
                            }
                            break;
                        default:
                            avatarRenderer[i].Draw(avatarIdle.BoneTransforms, avatarIdle.Expression);
                            break;
                    } 
                }
            }
			//Render mallets
            for (int i = 0; i < playerCount; i++)
            {
                // First pass draws mallets and puck normally; the shadow pass below draws them
                // again with the shadow flag set.
                players[i].Draw(viewMatrix, projMatrix, false);
            }
            puck.Draw(viewMatrix, projMatrix, false);
			//Draw shadows
            if (graphics.GraphicsDevice.DepthStencilBuffer.Format != DepthFormat.Unknown)
			{
                // Shadows need a stencil buffer, so this block runs only when a depth-stencil
                // format exists. The stencil is cleared to 0, then the surface is drawn with color
                // and depth writes off, where Equal against 0 with IncrementSaturation marks each
                // covered pixel as 1 without changing the image.
                graphics.GraphicsDevice.Clear(ClearOptions.Stencil
					, Constants.BACKGROUND_COLOR, 0, 0);
                graphics.GraphicsDevice.RenderState.StencilEnable = true;
                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.None;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 0;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.Equal;
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.IncrementSaturation;
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
				// Surface bone transforms; the zero translation leaves them unchanged.
				Matrix[] surfaceTransforms = new Matrix[surface.Bones.Count];
                surface.CopyAbsoluteBoneTransformsTo(surfaceTransforms);
				foreach (ModelMesh mesh in surface.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        effect.World = surfaceTransforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Vector3.Zero);
                        effect.View = viewMatrix;
                        effect.Projection = projMatrix;
                        effect.DiffuseColor = Constants.TABLE_COLOR;
                    }
                    mesh.Draw();
                }	
				
	          
                // With reference 1 and LessEqual a pixel passes only where 1 is at most its
                // stencil value, that is, on pixels marked by the surface, so shadows cannot spill
                // off the table. Culling is switched to clockwise for the shadow draws and
                // restored after.
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.All;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 1;
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.Keep;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.LessEqual;

                graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
                for (int i = 0; i < playerCount; i++)
                {
                    players[i].Draw(viewMatrix, projMatrix, true);
                }
                puck.Draw(viewMatrix, projMatrix, true);
                // Alpha blending is switched on after the shadow draws and stays on for the
                // translucent surface and overlays, until it is switched off at the end of Draw.
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;

                // Stencil testing and counter-clockwise culling are restored so later drawing is
                // unaffected.
                graphics.GraphicsDevice.RenderState.StencilEnable = false;
                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }
            #endregion
            #region shader code
			//Render table surface
            if (surfaceType != NSSurfaceType.WATER)
            {
                // Every effect on the plain surface model is iterated as a BasicEffect. NORMAL is
                // lit with white specular at alpha .65, GLOW is lit without specular at .65, and
                // SAND is unlit and opaque.
                Matrix[] surfaceTransforms = new Matrix[surface.Bones.Count];
                surface.CopyAbsoluteBoneTransformsTo(surfaceTransforms);
                foreach (ModelMesh mesh in surface.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        effect.World = surfaceTransforms[mesh.ParentBone.Index] *
                            Matrix.CreateTranslation(Vector3.Zero);
                        effect.View = viewMatrix;
                        effect.Projection = projMatrix;
                        effect.DiffuseColor = Constants.TABLE_COLOR;
                        effect.SpecularColor = new Vector3(1, 1, 1);
                        effect.TextureEnabled = true;
                        effect.Texture = surfaceTexture;
                        switch (surfaceType)
                        {
                            case NSSurfaceType.NORMAL:
                                effect.SpecularColor = new Vector3(1, 1, 1);
                                effect.LightingEnabled = true;
                                effect.Alpha = .65f;
                                break;
                            case NSSurfaceType.GLOW:
                                effect.SpecularColor = new Vector3(0, 0, 0);
                                effect.LightingEnabled = true;
                                effect.Alpha = .65f;
                                break;
                            case NSSurfaceType.SAND:
                                effect.SpecularColor = new Vector3(0, 0, 0);
                                effect.LightingEnabled = false;
                                effect.Alpha = 1.0f;
                                break;
                            case NSSurfaceType.WATER:
                                break;
                        }
                    }
                    mesh.Draw();
                }
            }
            else
            {
				//Render water surface
                Matrix[] surfaceTransforms = new Matrix[waterSurface.Bones.Count];
                // Water uses its own shader: world offset by WATER_OFFSET, its inverse transpose
                // for normals, the combined world-view-projection, the inverse view and a fixed
                // alpha of .65, all written to the shared effect before each mesh draws.
                waterSurface.CopyAbsoluteBoneTransformsTo(surfaceTransforms);
                foreach (ModelMesh mesh in waterSurface.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["gWorldXf"].SetValue(
						surfaceTransforms[mesh.ParentBone.Index]*Matrix.CreateTranslation(Constants.WATER_OFFSET)); //world
                        effect.Parameters["gWorldITXf"].SetValue
						(Matrix.Transpose(Matrix.Invert(surfaceTransforms[mesh.ParentBone.Index]*Matrix.CreateTranslation(Constants.WATER_OFFSET)))); //world inverse transpose
                        effect.Parameters["gWvpXf"].SetValue(surfaceTransforms[mesh.ParentBone.Index]*Matrix.CreateTranslation(Constants.WATER_OFFSET) * viewMatrix * projMatrix); //wvp
                        effect.Parameters["gViewIXf"].SetValue(Matrix.Invert(viewMatrix)); //viewIXf
                        effect.Parameters["Alpha"].SetValue(.65f);
                    }
                    mesh.Draw();
                } 
            }
            #endregion
            #region 2d code
            // Depth testing is off for the overlays so they draw over the scene, and it is turned
            // back on afterward.
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
            // The border and message lines appear only while a timed phase is running.
            if (timerState != TimerState.STOPPED)
            {
                displayBorder.Draw(borderView, projMatrix, 1.0f);
                displayText1.Draw(borderView, projMatrix, 1.0f);
                displayText2.Draw(borderView, projMatrix, 1.0f);
            }
            // Quit and reset hints are shown only in a local session with one local gamer.
            if (session.SessionType == NetworkSessionType.Local && session.LocalGamers.Count == 1)
            {
                quitText.Draw(borderView, projMatrix, false);
                quitIcon.Draw(borderView, projMatrix, 1.0f);
                resetText.Draw(borderView, projMatrix, false);
                resetIcon.Draw(borderView, projMatrix, 1.0f);
            }
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            #endregion
            #region  particle code
            // Particles draw last, over everything else, and blending is switched off so the next
            // frame starts without it.
            particle.Draw();
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            #endregion
        }
		/// <summary>
		/// Update code for the state
		/// </summary>
		/// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
 
            // Real elapsed time drives the water shader's wave animation, even when the surface is
            // not water.
            surfaceEffect.Parameters["gTimer"].SetValue((float)gameTime.TotalRealTime.TotalSeconds);

            // All four shared animations advance looping each frame, whichever one Draw ends up
            // using.
            avatarIdle.Update(gameTime.ElapsedGameTime, true);
            avatarGoal.Update(gameTime.ElapsedGameTime, true);
            avatarWin.Update(gameTime.ElapsedGameTime, true);
            avatarLose.Update(gameTime.ElapsedGameTime, true);
            //update players
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                // Every present player updates before the phase logic, packets and physics.
                if (players[i] != null)
                {
                    players[i].Update();
                }
            }
            //Update local networking input
            currentTime = (int)gameTime.TotalGameTime.TotalSeconds;
            // Each timed phase runs until the stopwatch reaches TIMER_LENGTH[(int)timerState]
            // milliseconds; then Reset stops it at zero and play resumes in STOPPED unless the
            // branch starts another phase.
            switch(timerState)
            {
				//Game start
				case TimerState.GAME_START:
				{
					// While the countdown runs, both lines are rebuilt every frame. For a 3000 ms
					// length, 1.4 s elapsed gives 3 - 1 = 2, shown as "in 2".
					if(timer.ElapsedMilliseconds >= Constants.TIMER_LENGTH[(int) timerState])
					{
						timer.Reset();
                        timerState = TimerState.STOPPED;
					}
					else
					{
						displayText1 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				        	text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Game Starts", true, Color.Green)
							, new Vector3(0.0f, 0, -1.4f), asset);
						displayText2 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
				        	text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "in "+(Constants.TIMER_LENGTH[(int)TimerState.GAME_START]/1000-
                        timer.Elapsed.Seconds),true, Color.Green), new Vector3(0.0f, 0, 1.8f), asset);
					}
					break;
				}
				case TimerState.GAME_END:
				{
					// After a game result: with a game limit, the left side is checked first, then
					// the right, and reaching the limit shows the match result; otherwise every
					// digit is cleared, the puck is centered and a new start countdown begins.
					// With gameLimit 2 and wins 2 to 1, MatchWon(Side.LEFT) runs.
					if(timer.ElapsedMilliseconds >= Constants.TIMER_LENGTH[(int) timerState])
					{
						timer.Reset();
                        timerState = TimerState.STOPPED;
					    if (gameLimit > 0)
					    {
					        if (gameWinsLeft >= gameLimit)
					        {
					            MatchWon(Side.LEFT);
					        }
					        else if (gameWinsRight >= gameLimit)
					        {
					            MatchWon(Side.RIGHT);
					        }
					        else
					        {
					            score1a = 0;
					            score1b = 0;
					            score2a = 0;
					            score2b = 0;
					            puck.physicsBody.Position = new Vector2(0, 0);
					            timer.Start();
					            timerState = TimerState.GAME_START;
					        }
					    }
					    else
					    {
					        score1a = 0;
					        score1b = 0;
					        score2a = 0;
					        score2b = 0;
					        puck.physicsBody.Position = new Vector2(0, 0);
					        timer.Start();
					        timerState = TimerState.GAME_START;
					    }
					}
					break;
				}
				case TimerState.MATCH_END:
				{
					// After the match result has been shown, only the host ends the session's
					// game; clients simply stop the timer.
					if(timer.ElapsedMilliseconds >= Constants.TIMER_LENGTH[(int) timerState])
					{
						timer.Reset();
                        timerState = TimerState.STOPPED;
                        if (session != null)
                        {
                            if (session.IsHost)
                            {
                                session.EndGame();
                            }
                        }
					}
					break;
				}
				case TimerState.GOAL_SCORED:
				{
					// The goal pause just times out back to STOPPED, which lets mallet forces
					// apply again.
					if(timer.ElapsedMilliseconds >= Constants.TIMER_LENGTH[(int) timerState])
					{
						timer.Reset();
                        timerState = TimerState.STOPPED;
					}
					break;
				}
                case TimerState.STOPPED:
                    break;
            }

            //Check to see if updated from network on client side
            bool updatedPosition = false;
            // Input is handled before packets for each local gamer. HandleInput disposes the
            // session on Back, so the IsDisposed check right after it stops rumble, pops the state
            // and returns before anything else touches the session.
            foreach (LocalNetworkGamer lGamer in session.LocalGamers)
            {
                //send input to physics engine  
                HandleInput(gameTime, lGamer);
                //Check if session has ended
                if (session.IsDisposed)
                {
                    for (int i = 0; i < Constants.MAX_PLAYERS; i++)
                    {
                        if (players[i] != null)
                        {
                            players[i].StopVibration();
                        }
                    }
                    parent.Pop();
                    return;
                }
                #region packet update handling
                // Every pending packet is drained each frame. ReceiveData refills the shared
                // reader and reports the sender, and packets from local gamers are skipped.
                while (lGamer.IsDataAvailable)
                {
                    NetworkGamer remoteGamer;
					//Read the data sent by the network into the packet reader
                    lGamer.ReceiveData(packetReader, out remoteGamer);
					//Ignore data sent by local gamers
                    if (!remoteGamer.IsLocal)
                    {
                        // The first byte of every packet is its NetInfoType, which sets the layout
                        // of the rest.
                        NetInfoType infoType = (NetInfoType)packetReader.ReadByte();
                        switch (infoType)
                        {
							//Status info
                            case NetInfoType.STATUS:
                            {
                                // STATUS and LOBBY packets are read and their values discarded
                                // here.
                                packetReader.ReadBoolean();
                                break;
                            }
							//Scoring info
                            case NetInfoType.SCORE:
                            {
                                // The whole-second stamp is compared with lastScored, so the same
                                // goal arriving twice is applied only once.
                                bool left = packetReader.ReadBoolean();
                                if (left)
                                {
                                    int timeScoredL = packetReader.ReadInt32();
                                    if (timeScoredL != lastScored)
                                    {
                                        lastScored = timeScoredL;
                                        GoalScored(Side.LEFT);
                                    }
                                }
                                else
                                {
                                    int timeScoredR = packetReader.ReadInt32();
                                    if (timeScoredR != lastScored)
                                    {
                                        lastScored = timeScoredR;
                                        GoalScored(Side.RIGHT);
                                    }
                                }
                                break;
                            }
							//Lobby info
                            case NetInfoType.LOBBY:
                            {
                                packetReader.ReadByte();
                                packetReader.ReadVector3();
                                packetReader.ReadBoolean();
                                break;
                            }
							//Player movement info
                            case NetInfoType.MOVE:
                            {
                                // Every entry is read even on a client so the reader stays
                                // aligned. Only the host applies the force, to the mallet with the
                                // matching id, and only in STOPPED, the same freeze local input
                                // obeys.
                                byte numberOfForces = packetReader.ReadByte();
                                for (int n = 0; n < numberOfForces; n++)
                                {
                                    byte idToBeMoved = packetReader.ReadByte();
                                    packedVector.PackedValue = packetReader.ReadUInt32();
                                    if (lGamer.IsHost)
                                    {
                                        for (int pl = 0; pl < Constants.MAX_PLAYERS; pl++)
                                        {
                                            if (players[pl] != null && players[pl].id == idToBeMoved)
                                            {
                                                if(timerState == TimerState.STOPPED)
                                                    players[pl].physicsBody.ApplyForce(packedVector.ToVector2());
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                            }
							//Game info
                            case NetInfoType.GAME:
                            {
                                // A GAME snapshot overwrites the puck and then reads exactly
                                // MAX_PLAYERS mallet entries, matching the host's writer below;
                                // the flag turns off the client's velocity replay for this frame.
                                updatedPosition = true;
								//Unpacking data
                                packedVector.PackedValue = packetReader.ReadUInt32();
                                puck.physicsBody.Position = packedVector.ToVector2();
                                puck.physicsBody.Rotation = packetReader.ReadSingle();
                                packedVector.PackedValue = packetReader.ReadUInt32();
                                puck.physicsBody.LinearVelocity = packedVector.ToVector2();
                                puck.physicsBody.AngularVelocity = packetReader.ReadSingle();
                                for (int lp = 0; lp < Constants.MAX_PLAYERS; lp++)
                                {
                                    // Each entry is matched by id to a local slot, and the
                                    // received velocity is kept in lastLinV for frames without a
                                    // snapshot.
                                    byte rMalletId = packetReader.ReadByte();
                                    bool rMalletFound = false;
                                    for (int rp = 0; rp < Constants.MAX_PLAYERS; rp++)
                                    {
                                        if (players[rp] != null && players[rp].id == rMalletId)
                                        {
                                            packedVector.PackedValue = packetReader.ReadUInt32();
                                            players[rp].physicsBody.Position = packedVector.ToVector2();
                                            packedVector.PackedValue = packetReader.ReadUInt32();
                                            players[rp].physicsBody.LinearVelocity = packedVector.ToVector2();
                                            lastLinV[rp] = players[rp].physicsBody.LinearVelocity;
                                            rMalletFound = true;
                                            break;
                                        }
                                    }
                                    //An empty slot or an unknown mallet still carries its two packed values
                                    if (!rMalletFound)
                                    {
                                        packetReader.ReadUInt32();
                                        packetReader.ReadUInt32();
                                    }
                                }
                                break;   
                            }
							//Avatar info
                            case NetInfoType.AVATAR:
								break;
						}
                        //After Packet has been read we need to perform additional operations
                        if (infoType == NetInfoType.AVATAR)
                        {
                            // The length is read first and rejected when negative or larger than
                            // the bytes left, in which case the loop moves on to the next packet
                            // without building an avatar.
                            int length = packetReader.ReadInt32();
                            Player remotePlayer = remoteGamer.Tag as Player;
                            if (length < 0 || length > packetReader.Length - packetReader.Position)
                            {
                                continue;
                            }
                            // The sender's Tag, set to its Player at join, locates the slot; the
                            // description bytes become an avatar drawn at that slot's placement.
                            for (int p = 0; p < Constants.MAX_PLAYERS; p++)
                            {
                                if (players[p] != null && remotePlayer == players[p])
                                {
                                    byte[] bytes = new byte[length];
                                    for (int i = 0; i < length; i++)
                                    {
                                        bytes[i] = packetReader.ReadByte();
                                    }
                                    avatarDesc[p] = new AvatarDescription(bytes);
                                    avatarRenderer[p] = new AvatarRenderer(avatarDesc[p]);
                                    avatarRenderer[p].World = avatarWorld[p];
                                    avatarRenderer[p].Projection = projMatrix;
                                    break;
                                }
                            }
                        }
                    }
                }//Packet Update loop end
                #endregion
            }//Local netGamer loop end
            //Apply force within latency tolerance
            if(session.IsHost == false && updatedPosition == false)
            {
                // A client that got no snapshot this frame pushes each mallet with its last
                // received velocity as a force, keeping mallets moving between snapshots.
                for (int pl = 0; pl < Constants.MAX_PLAYERS; pl++)
                {
                    if (players[pl] != null)
                    {
                        players[pl].physicsBody.ApplyForce(lastLinV[pl]);
                    }
                }
            }
            #region network update code
            #region host update logic
            // The check sends when update was 0 and then increments it; reaching UPDATE_COUNT
            // resets it. With an UPDATE_COUNT of 3 a snapshot goes out every third frame, sent in
            // order without reliability, so a lost one is replaced by the next.
            if (session.IsHost)
            {
				//update counts frames up to UPDATE_COUNT so the state is not
				//sent every frame
                if (update++ == 0)
                {
                    packetWriter.Write((byte)NetInfoType.GAME);
                    // Positions and velocities travel as packed half floats; rotation and angular
                    // velocity are written as full floats.
                    packedVector = new HalfVector2(puck.physicsBody.Position);
                    packetWriter.Write(packedVector.PackedValue);
                    packetWriter.Write(puck.physicsBody.Rotation);
                    packedVector = new HalfVector2(puck.physicsBody.LinearVelocity);
                    packetWriter.Write(packedVector.PackedValue);
                    packetWriter.Write(puck.physicsBody.AngularVelocity);
                    for (int pl = 0; pl < Constants.MAX_PLAYERS; pl++)
                    {
                        if (players[pl] != null)
                        {
                            // Each slot writes an id and two packed values; an empty slot writes
                            // byte 0 and two zeros so every entry has the same shape and the
                            // client can read a fixed MAX_PLAYERS entries.
                            packetWriter.Write(players[pl].id);
                            packedVector = new HalfVector2(players[pl].physicsBody.Position);
                            packetWriter.Write(packedVector.PackedValue);
                            packedVector = new HalfVector2(players[pl].physicsBody.LinearVelocity);
                            packetWriter.Write(packedVector.PackedValue);
                        }
                        else
                        {
                            packetWriter.Write((byte)0);
                            packetWriter.Write((uint)0);
                            packetWriter.Write((uint)0);
                        }
                    }
                    ((LocalNetworkGamer)session.Host).SendData(packetWriter, SendDataOptions.InOrder);
                }
                if (update >= Constants.UPDATE_COUNT)
                {
                    update = 0;
                } 
            }
            #endregion
                #region client update logic
            else
            {
                // A client sends MOVE every frame, even with a count of 0. HandleInput adds at
                // most one force per local gamer per frame and the list is cleared after sending,
                // so the count fits a byte. Each entry carries its gamer id, so sending everything
                // from the first local gamer is enough.
                packetWriter.Write((byte)NetInfoType.MOVE);
                packetWriter.Write((byte)forces.Count);
                for (int i = 0; i < forces.Count; i++)
                {
                    packetWriter.Write(forces[i].id);
                    packedVector = new HalfVector2(forces[i].force);
                    packetWriter.Write(packedVector.PackedValue);
                }
                forces.Clear();
                session.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder);
            }
            #endregion
            // The session is pumped only while undisposed. If the update throws, an error box is
            // shown unless the Guide is already up, a failure to show it is ignored, rumble is
            // stopped and the session is disposed.
            if (!session.IsDisposed)
            {
                try
                {
                    session.Update();
                }
                catch (Exception e)
                {
                    if (!Guide.IsVisible)
                    {
                        try
                        {
                            Guide.BeginShowMessageBox("Error",
                                "The current network session has failed due to a known XNA bug."
                                + " Please create or join a new network game:" + e.Message, new string[] { "Ok" },
                                0, MessageBoxIcon.Error, null, null);
                        }
                        catch
                        {
                        }
                    }
                    if (session != null)
                    {
                        for (int i = 0; i < Constants.MAX_PLAYERS; i++)
                        {
                            if (players[i] != null)
                            {
                                players[i].StopVibration();
                            }
                        }
                        session.Dispose();
                    }
                }
            }
            #endregion
            #region physics code
            // Physics runs PHYSICS_INCREMENT steps per frame, each scaled by
            // ElapsedGameTime.Milliseconds times PHYSICS_DELTA. Milliseconds is only the 0 to 999
            // component, which equals the frame length for frames under a second, so a 16 ms frame
            // passes 16 * PHYSICS_DELTA to each step.
            for (int i = 0; i < Constants.PHYSICS_INCREMENT; i++)
            {
                physics.Update(gameTime.ElapsedGameTime.Milliseconds * Constants.PHYSICS_DELTA);
            }
            #endregion
            
            #region particle update
            // Sprays appear only on sand and water. The threshold is compared with the squared
            // speed, and the particle count is the squared speed times PARTICLE_MULTIPLIER
            // truncated, so velocity (3, 4) gives 25 * PARTICLE_MULTIPLIER.
            if (surfaceType == NSSurfaceType.SAND || surfaceType == NSSurfaceType.WATER)
            {
                for (int i = 0; i < Constants.MAX_PLAYERS; i++)
                {
                    if (players[i] != null)
                    {
                        if (players[i].physicsBody.LinearVelocity.LengthSquared() >= Constants.MIN_PARTICLE_SPEED)
                            particle.UpdateSpray((int) (players[i].physicsBody.LinearVelocity.LengthSquared() *
                                                        Constants.PARTICLE_MULTIPLIER), Constants.MALLET_RADIUS, 
                                                        players[i].physicsBody.Position);
                    }
                }
                if (puck.physicsBody.LinearVelocity.LengthSquared() >= Constants.MIN_PARTICLE_SPEED)
                    particle.UpdateSpray((int) (puck.physicsBody.LinearVelocity.LengthSquared()*Constants.PARTICLE_MULTIPLIER), Constants.PUCK_RADIUS, puck.physicsBody.Position);
            }
            #endregion
        }
        /// <summary>
        /// Left empty because input is per gamer: Update calls the overload below once for each
        /// local gamer.
        /// </summary>
        public override void HandleInput(GameTime gameTime)
        {
            
        }
        #endregion
        #region gamepad input
        public void HandleInput(GameTime gameTime, LocalNetworkGamer gamer)
        {
            // No input is taken for a null gamer or while the game window is not active, so Back,
            // Y and forces are all ignored then.
            if (gamer == null || !this.parent.Game.IsActive) return;

            // Slot 0 of the base-state pad arrays is refilled for each gamer in turn, read through
            // that gamer's PlayerIndex.
            currentGamepadState[0] = input.GetCurrentGamePadState(gamer.SignedInGamer.PlayerIndex);
            lastGamepadState[0] = input.GetLastGamePadState(gamer.SignedInGamer.PlayerIndex);

            //Back press to leave the session
            if (currentGamepadState[0].IsButtonDown(Buttons.Back) && lastGamepadState[0].IsButtonDown(Buttons.Back) == false)
            {
                // Back counts only on the frame it goes down. Rumble is stopped and the session
                // disposed, and the IsDisposed check in Update then pops the state.
                for (int i = 0; i < Constants.MAX_PLAYERS; i++)
                {
                    if (players[i] != null)
                    {
                        players[i].StopVibration();
                    }
                }
                if (session != null)
                {
                    session.Dispose();
                }
                return;
            }

            //Y resets puck if playing alone
            if (leftPlayerCount + rightPlayerCount == 1 && currentGamepadState[0].IsButtonDown(Buttons.Y) && lastGamepadState[0].IsButtonDown(Buttons.Y) == false)
            {
                // Only with exactly one player in the session, Y stops the puck and puts it back
                // at the center.
                puck.physicsBody.ResetDynamics();
                puck.physicsBody.Position = new Vector2(0, 0);
            }

            for (int i = 0; i < players.Length; i++)
            {
                // Finds the mallet owned by this gamer; forces apply only in STOPPED, so mallets
                // stay still through countdowns and result messages.
                if (players[i] != null && gamer.Id == players[i].id && timerState == TimerState.STOPPED)
                {
                    if (session.IsHost)
                    {

                        // The stick Y is negated to map onto the table plane, so stick (0.5, 1.0)
                        // pushes along (0.5, -1.0). The scale is MALLET_MULTIPLIER plus the right
                        // trigger times TRIGGER_MULTIPLIER minus the left trigger times the same
                        // amount, so a full right trigger adds one TRIGGER_MULTIPLIER.
                        players[i].physicsBody.ApplyForce(new Vector2(currentGamepadState[0].ThumbSticks.Left.X,
                            -currentGamepadState[0].ThumbSticks.Left.Y) *
                                                          (Constants.MALLET_MULTIPLIER + currentGamepadState[0].Triggers.Right*
                                                           Constants.TRIGGER_MULTIPLIER - currentGamepadState[0].Triggers.Left*
                                                           Constants.TRIGGER_MULTIPLIER));
                    }
                    //It is a client, queue the force to send to the host
                    else
                    {
                        // A client only queues the same force with its gamer id; Update sends the
                        // queue to the host as a MOVE packet.
                        forces.Add(new Movement(gamer.Id, new Vector2(currentGamepadState[0].ThumbSticks.Left.X,
                            -currentGamepadState[0].ThumbSticks.Left.Y) *
                                                          (Constants.MALLET_MULTIPLIER + currentGamepadState[0].Triggers.Right*
                                                           Constants.TRIGGER_MULTIPLIER - currentGamepadState[0].Triggers.Left*
                                                           Constants.TRIGGER_MULTIPLIER)));
                    }
                    // Each gamer owns one mallet, so the search stops at the first match.
                    break;
                }
            }

            //Camera controls for single player
            if (session.LocalGamers.Count == 1)
            {
                // Camera controls exist only when the session has one local gamer: a right-stick
                // click resets the view and the shoulder buttons zoom by 5 units per frame while
                // held.
                if (currentGamepadState[0].IsButtonDown(Buttons.RightStick) && lastGamepadState[0].IsButtonDown(Buttons.RightStick) == false)
                {
                    camera.reset();
                }

                if (currentGamepadState[0].IsButtonDown(Buttons.LeftShoulder))
                {
                    camera.moveIn(5.0f);
                }
                else if (currentGamepadState[0].IsButtonDown(Buttons.RightShoulder))
                {
                    camera.moveOut(5.0f);
                }
                // The right stick's Y tilts the camera by 0.1 per unit every frame, so holding it
                // fully keeps rotating at a steady rate.
                camera.rotate(currentGamepadState[0].ThumbSticks.Right.Y * 0.1f, 0.0f, 0.0f);
            }
        }//end function
        #endregion
    }
}
