/*
 * Runs a single-player block-breaking round on an air-hockey table. The constructor builds the
 * physics simulator, mallet, puck, table, a fixed pool of blocks and the digit displays, then
 * loads level 0. Each frame Update reads the pad through HandleInput, steps the physics several
 * times and keeps the puck moving at least at the level speed. Blocks report hits through
 * ScoreResponse, and the table reports goals through GoalScored, which either advances the level
 * or costs a life. Score, level and lives are kept both as integers and as per-digit fields that
 * Draw passes to the displays, along with stencil-masked reflections and the pause or quit
 * options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace Glide
{
    public class BreakerState : BaseState
    {
        // Fields.
        private IParticleInterface particle;
        private Camera camera;  // Game camera.
        /// <summary>
        /// Rebuilt at the start of every Draw from the camera, then shared with the particle system
        /// and every draw call in that frame.
        /// </summary>
        private Matrix viewMatrix;
        /// <summary>
        /// Computed once in the constructor from the viewport aspect ratio and handed to the table
        /// and every display at construction.
        /// </summary>
        private Matrix projMatrix;  // Projection matrix.
        private Player player;  // Player mallet.
        private Puck puck;      // Game puck.
        private Table table;    // Game table.
        private Room room;      // Game room.
        private PhysicsSimulator physics;   // Physics wrapper.
        /// <summary>
        /// Drawn twice per frame: first to mark the stencil where reflections may appear, then as a
        /// translucent overlay on top of them.
        /// </summary>
        private Model surface;
        private Texture2D surfaceTexture1;
        private Texture2D surfaceTexture2;
        /// <summary>
        /// Toggled by clicking the left stick; true selects surfaceTexture2 with no specular
        /// highlight, false selects surfaceTexture1 with full specular.
        /// </summary>
        private bool swapTexture;
        /// <summary>
        /// score1a to score1g hold the decimal digits of score, ones in score1a up to millions in
        /// score1g, so only the lowest seven digits are ever shown.
        /// </summary>
        private int score1a;
        private int score1b;
        private int score1c;
        private int score1d;
        private int score1e;
        private int score1f;
        private int score1g;
        /// <summary>
        /// level1a and level1b are the ones and tens of the displayed level; level1d and level1e
        /// are the ones and tens of lives.
        /// </summary>
        private int level1a;
        private int level1b;
        private int level1d;
        private int level1e;
        /// <summary>
        /// One display per score digit, placed at PB_SCORE_POSITION[0] to [6] in the same
        /// ones-first order as the digit fields.
        /// </summary>
        private ScoreDisplay scoreDisplay1a;
        private ScoreDisplay scoreDisplay1b;
        private ScoreDisplay scoreDisplay1c;
        private ScoreDisplay scoreDisplay1d;
        private ScoreDisplay scoreDisplay1e;
        private ScoreDisplay scoreDisplay1f;
        private ScoreDisplay scoreDisplay1g;
        /// <summary>
        /// Displays a and b show the level digits with a letter in c; d and e show the lives digits
        /// with a letter in f, or three letters once the game is over.
        /// </summary>
        private ScoreDisplay levelDisplay1a;
        private ScoreDisplay levelDisplay1b;
        private ScoreDisplay levelDisplay1c;
        private ScoreDisplay levelDisplay1d;
        private ScoreDisplay levelDisplay1e;
        private ScoreDisplay levelDisplay1f;
        /// <summary>
        /// Spell out a word letter by letter while the game is paused.
        /// </summary>
        private ScoreDisplay pauseDisplay1a;
        private ScoreDisplay pauseDisplay1b;
        private ScoreDisplay pauseDisplay1c;
        private ScoreDisplay pauseDisplay1d;
        private ScoreDisplay pauseDisplay1e;
        /// <summary>
        /// Draws every live block in a single instanced call per pass.
        /// </summary>
        private InstancedModel blockModel;
        /// <summary>
        /// Start as null; Draw resizes them to blockList.Count every frame and reuses them for the
        /// mirrored pass.
        /// </summary>
        private Matrix[] blockTransforms;
        private Vector3[] blockColors;
        /// <summary>
        /// Fixed pool of MAX_BLOCKS blocks created once; changing levels only changes each block's
        /// type.
        /// </summary>
        private Block[] blocks;
        /// <summary>
        /// Holds only the current level's blocks whose type was not NONE at load time; the same
        /// list is handed to every Block.
        /// </summary>
        private List<Block> blockList;
        /// <summary>
        /// Counts every level started and is never wrapped; the level table is indexed with
        /// currentLevel % levels.Length.
        /// </summary>
        private int currentLevel;
        private int score;
        /// <summary>
        /// Starts at 5; a goal on the right side while it is already 0 ends the game.
        /// </summary>
        private int lives;
        private bool gameOver;
        private bool paused;
        private PlayerIndex currentPlayer;
        /// <summary>
        /// Minimum puck speed for the current level, set by LoadLevel.
        /// </summary>
        private float speed;
        /// <summary>
        /// Fixed top-down view from (0, 70, 0), so the quit and resume options stay in place
        /// whatever the camera does.
        /// </summary>
        private Matrix borderView;
        private MenuOption quitText;
        private MenuOption quitIcon;
        private MenuOption pauseText;
        private MenuOption pauseIcon;
        /// <summary>
        /// lastTime records when the puck last moved onto X &gt;= PUCK_RADIUS, and outOfRange
        /// records that it is still there.
        /// </summary>
        private double lastTime;
        private bool outOfRange;
        /// <summary>
        /// Small velocity nudge toward negative X, added after the puck has stayed on the positive
        /// side for 30 seconds.
        /// </summary>
        private static Vector2 puckAdj = new Vector2(-0.001f, 0);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="newParent">Reference to parent state.</param>
        public BreakerState(StateManager newParent, PlayerIndex newPlayer)
            : base(newParent)
        {
            // Fetch the ParticleInterface.
            particle = (IParticleInterface)parent.Game.Services.GetService(typeof(IParticleInterface));

            // Initialize the ParticleInterface.
            particle.LoadSettings(asset.LoadEffect(AssetManager.ASSET_PARTICLE_EFFECT), asset.LoadParticle(AssetManager.ASSET_BLOCK_PARTICLE_SETTINGS), asset.LoadTexture(AssetManager.ASSET_BLOCK_PARTICLE_TEXTURE));

            // Initialize fields.
            camera = new Camera(new Vector3(0, -10, 110),
                Quaternion.CreateFromAxisAngle(Vector3.Up, (float)(Math.PI / 2)) *
                Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)(Math.PI / 4)), true);
            // Must be built before the table and displays below, since they take it as a
            // constructor argument.
            projMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(Constants.FIELD_OF_VIEW),
                parent.Game.GraphicsDevice.Viewport.AspectRatio,
                Constants.MIN_VIEWING_DEPTH, Constants.MAX_VIEWING_DEPTH);
            speed = 0.0f;

            // Setup the physics objects.
            physics = new PhysicsSimulator();
            // Sweep-and-prune broad phase, so the simulator only tests pairs whose bounds overlap.
            physics.BroadPhaseCollider = new SweepAndPruneCollider(physics);
            currentPlayer = newPlayer;
            player = new Player(physics, asset.LoadModel(AssetManager.ASSET_MALLET), Constants.PLAYER_COLOR[0],
                Position.LEFT_MIDDLE, 0, (int)currentPlayer, Side.LEFT);
            // Starts at PUCK_LEFT_START, the same point LoadLevel and GoalScored put it back to.
            puck = new Puck(physics, audio, asset.LoadModel(AssetManager.ASSET_PUCK_ROUND), Constants.PUCK_COLOR[0],
                Constants.PUCK_LEFT_START, Constants.ROUND_PUCK_BIAS, true);
            puck.swapAudio = true;
            // Sets the puck's audio listener from the camera's starting position, up vector and
            // heading.
            puck.UpdateListener(camera.getPosition(), camera.getUp(), camera.getHeading());
            outOfRange = false;
            lastTime = 0;
            swapTexture = true;

            // Create the table.
            borderView = Matrix.CreateLookAt(new Vector3(0, 70, 0), new Vector3(0, 0, 0), new Vector3(0, 0, -1));
            // Goals come back into this class through the GoalScored delegate passed here.
            table = new Table(physics, asset.LoadModel(AssetManager.ASSET_TABLE), asset.LoadModel(AssetManager.ASSET_RAIL_NO_SCORE), asset.LoadModel(AssetManager.ASSET_SHIELD_SMALL),
                asset.LoadTexture(AssetManager.ASSET_TABLE_TEXTURE), asset.LoadTexture(AssetManager.ASSET_SURFACE_BLACK),
                Constants.TABLE_COLOR, Constants.RAIL_COLOR, new GoalResponse(GoalScored), projMatrix);
            surface = asset.LoadModel(AssetManager.ASSET_SURFACE);
            surfaceTexture1 = asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE);
            surfaceTexture2 = asset.LoadTexture(AssetManager.ASSET_SURFACE_BLACK);

            // Create the room.
            room = new Room(asset.LoadModel(AssetManager.ASSET_ROOM), Constants.ROOM_COLOR, Vector3.Zero);

            // Create the option icons.
            quitIcon = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_QUIT), Constants.QUIT_POSITION, asset);
            pauseIcon = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_START), Constants.READY_POSITION, asset);
            
            // Create the blocks.
            blockModel = asset.LoadInstancedModel(AssetManager.ASSET_BLOCK);
            // The list must exist before the blocks are built, because each Block receives a
            // reference to it.
            blockList = new List<Block>();
            blocks = new Block[LevelManager.MAX_BLOCKS];
            for (int i = 0; i < LevelManager.MAX_BLOCKS; i++)
            {
                // Every block starts with type NONE at its fixed position; LoadLevel gives it a
                // real type.
                blocks[i] = new Block(physics, audio, BlockType.NONE, LevelManager.PB_BLOCK_POSITION[i], blockList,
                    new BlockScore(ScoreResponse));
            }

            // Initialize the game variables.
            currentLevel = 0;
            score = 0;
            score1a = 0;
            score1b = 0;
            score1c = 0;
            score1d = 0;
            score1e = 0;
            score1f = 0;
            score1g = 0;
            level1a = 0;
            level1b = 0;
            level1d = 0;
            level1e = 0;
            // With 5 lives the constructor's last lines give level1d = 5 and level1e = 0.
            lives = 5;
            gameOver = false;
            paused = false;
            scoreDisplay1a = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_SCORE_POSITION[0],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            scoreDisplay1b = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_SCORE_POSITION[1],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            scoreDisplay1c = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_SCORE_POSITION[2],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            scoreDisplay1d = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_SCORE_POSITION[3],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            scoreDisplay1e = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_SCORE_POSITION[4],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            scoreDisplay1f = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_SCORE_POSITION[5],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            scoreDisplay1g = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_SCORE_POSITION[6],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            levelDisplay1a = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_LEVEL_POSITION[0],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            levelDisplay1b = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_LEVEL_POSITION[1],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            levelDisplay1c = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_LEVEL_POSITION[2],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            levelDisplay1d = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_LEVEL_POSITION[4],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            levelDisplay1e = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_LEVEL_POSITION[5],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            levelDisplay1f = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_LEVEL_POSITION[6],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            pauseDisplay1a = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_PAUSE_POSITION[0],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            pauseDisplay1b = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_PAUSE_POSITION[1],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            pauseDisplay1c = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_PAUSE_POSITION[2],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            pauseDisplay1d = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_PAUSE_POSITION[3],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            pauseDisplay1e = new ScoreDisplay(asset.LoadModel(AssetManager.ASSET_SCORE), Constants.PB_PAUSE_POSITION[4],
                Constants.SCORE_NUMBER_COLOR, Matrix.CreateFromYawPitchRoll(-(float)(Math.PI / 2), -(float)(Math.PI / 2), 0), projMatrix);
            // Must run after the player, puck and block pool exist, because it resets their
            // positions and block types.
            LoadLevel(currentLevel);

            level1d = lives % 10;
            level1e = (lives / 10) % 10;
        }

        /// <summary>
        /// Called when the top screen is exited for a new screen to appear.
        /// </summary>
        public override void Stop()
        {
            // Pausing on leaving means play does not continue unseen; the player resumes with
            // Start. After game over the state is left as it is.
            if (!gameOver)
            {
                paused = true;
            }
        }

        /// <summary>
        /// Loads new content.
        /// </summary>
        public void LoadContent()
        {
            // Draw uses quitText and pauseText whenever the game is paused or over, so this must
            // run before that first happens.
            quitText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE,
                "Quit", true, Color.White), Constants.QUIT_POSITION, asset);
            pauseText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE,
                "  Resume", true, Color.White), Constants.READY_POSITION, asset);
        }

        /// <summary>
        /// Adds score when "point" (or block) is hit.
        /// </summary>
        private void ScoreResponse(Block reference)
        {
            // The glow is placed at the block's physics position, with physics X and Y mapped onto
            // world X and Z at height 0.
            AddScore(LevelManager.BLOCK_SCORE);
            particle.UpdateGlow(5, 10,
                new Vector3(reference.physicsBody.Position.X, 0, reference.physicsBody.Position.Y),
                Constants.BLOCK_LENGTH / 2, Constants.BLOCK_WIDTH / 2);
        }

        /// <summary>
        /// Adds points, refreshes the score digits and grants a life each time the score crosses a
        /// multiple of EXTRA_LIFE.
        /// </summary>
        private void AddScore(int amount)
        {
            int oldScore = score;
            score += amount;
            // Example: score 1,234,567 gives score1a = 7, score1b = 6 and so on up to score1g = 1.
            score1a = score % 10;
            score1b = (score / 10) % 10;
            score1c = (score / 100) % 10;
            score1d = (score / 1000) % 10;
            score1e = (score / 10000) % 10;
            score1f = (score / 100000) % 10;
            score1g = (score / 1000000) % 10;
            // Integer division counts thresholds passed; if EXTRA_LIFE were 1000, going from 950
            // to 1050 gives 0 < 1 and one extra life. A single add that crosses two thresholds
            // still grants only one.
            if (oldScore / LevelManager.EXTRA_LIFE < score / LevelManager.EXTRA_LIFE)
            {
                lives++;
                level1d = lives % 10;
                level1e = (lives / 10) % 10;
            }
        }

        private void LoadLevel(int newLevel)
        {
            SetPresence(GamerPresenceMode.Level, currentLevel);
            // In trial mode the purchase menu is pushed over this state, but the level below it
            // still loads.
            if (Guide.IsTrialMode && newLevel >= Constants.TRIAL_LEVEL_LIMIT)
            {
                parent.Push(new PurchaseMenuState(parent, this));
            }
            if (blockList != null)
            {
                // Cleared so that only the blocks of the level being loaded are added back.
                blockList.Clear();
            }
            // Uses the unwrapped currentLevel, so speed keeps rising across repeats of the level
            // table until capped; level index 4 gives 2.0 + 4 × 0.075 = 2.3.
            speed = 2.0f + (currentLevel * 0.075f);
            if (speed > Constants.PB_MAX_SPEED)
            {
                speed = Constants.PB_MAX_SPEED;
            }
            // Dynamics are cleared before moving the bodies, so no velocity carries over into the
            // new level.
            player.physicsBody.ResetDynamics();
            player.physicsBody.Position = new Vector2(Constants.PLAYER_POSITION[1].X, Constants.PLAYER_POSITION[1].Z);
            puck.physicsBody.ResetDynamics();
            puck.physicsBody.Position = new Vector2(Constants.PUCK_LEFT_START.X, Constants.PUCK_LEFT_START.Z);
            // newLevel must be a valid index; GoalScored wraps it and the constructor passes 0.
            Level level = LevelManager.levels[newLevel];
            for (int i = 0; i < LevelManager.MAX_BLOCKS; i++)
            {
                // Blocks set to NONE stay in the pool but are left out of blockList, so they are
                // neither drawn nor counted.
                blocks[i].SetType(level.types[i]);
                if (blocks[i].type != BlockType.NONE)
                {
                    blockList.Add(blocks[i]);
                }
            }

            // Show current level.
            int displayLevel = currentLevel + 1;
            // Example: currentLevel 11 shows level 12, so level1a = 2 and level1b = 1; only two
            // digits are shown.
            level1a = displayLevel % 10;
            level1b = (displayLevel / 10) % 10;
        }

        /// <summary>
        /// Called when goal is scored.
        /// </summary>
        /// <param name="sideScored">Which side was scored on.</param>
        public void GoalScored(Side sideScored)
        {
            audio.PlaySound("goal");
            // Both sides reset the puck and mallet before the side-specific handling below.
            puck.physicsBody.ResetDynamics();
            player.physicsBody.ResetDynamics();
            puck.physicsBody.Position = new Vector2(Constants.PUCK_LEFT_START.X, Constants.PUCK_LEFT_START.Z);
            player.ResetPosition();
            switch (sideScored)
            {
                case Side.LEFT:
                    // The bonus is given only if every block left in blockList now has type NONE;
                    // an empty list also counts.
                    bool bonus = true;
                    foreach (Block block in blockList)
                    {
                        if (block.type != BlockType.NONE)
                        {
                            bonus = false;
                            break;
                        }
                    }
                    if (bonus)
                    {
                        // The bonus belongs to the level just finished, looked up with the same
                        // wrap used for loading.
                        AddScore(LevelManager.levels[currentLevel % LevelManager.levels.Length].bonus);
                    }
                    // A left-side goal always advances the level, bonus or not; with three levels,
                    // currentLevel 2 becomes 3 and index 0 is loaded while level 4 is shown.
                    currentLevel++;
                    LoadLevel(currentLevel % LevelManager.levels.Length);
                    break;
                case Side.RIGHT:
                    // The game ends on the goal that arrives when lives is already 0, so five
                    // starting lives allow five lost goals before the sixth ends it.
                    if (lives == 0)
                    {
                        gameOver = true;
                        break;
                    }
                    // Remove a life.
                    lives--;
                    level1d = lives % 10;
                    level1e = (lives / 10) % 10;
                    break;
            }
        }

        /// <summary>
        /// Draws game.
        /// </summary>
        public override void Draw()
        {
            parent.GraphicsDevice.Clear(Constants.BACKGROUND_COLOR);

            // Calculate viewing matrix.
            viewMatrix = Matrix.CreateFromQuaternion(camera.getRotation()) *
                Matrix.CreateTranslation(-camera.getPosition());

            // The particle system renders with the same matrices as the scene.
            particle.SetCamera(viewMatrix, projMatrix);

            // Draw room and table.
            room.Draw(viewMatrix, projMatrix);
            table.Draw(ref viewMatrix);
            scoreDisplay1a.Draw(ref viewMatrix, score1a);
            scoreDisplay1b.Draw(ref viewMatrix, score1b);
            scoreDisplay1c.Draw(ref viewMatrix, score1c);
            scoreDisplay1d.Draw(ref viewMatrix, score1d);
            scoreDisplay1e.Draw(ref viewMatrix, score1e);
            scoreDisplay1f.Draw(ref viewMatrix, score1f);
            scoreDisplay1g.Draw(ref viewMatrix, score1g);
            // While playing, the lives digits are shown beside a letter; after game over the three
            // positions show letters instead.
            if (!gameOver)
            {
                levelDisplay1d.Draw(ref viewMatrix, level1d);
                levelDisplay1e.Draw(ref viewMatrix, level1e);
                levelDisplay1f.Draw(ref viewMatrix, 'P');
            }
            else
            {
                levelDisplay1d.Draw(ref viewMatrix, 'E');
                levelDisplay1e.Draw(ref viewMatrix, 'Y');
                levelDisplay1f.Draw(ref viewMatrix, 'B');
            }
            levelDisplay1a.Draw(ref viewMatrix, level1a);
            levelDisplay1b.Draw(ref viewMatrix, level1b);
            levelDisplay1c.Draw(ref viewMatrix, 'L');
            // The mallet and puck are hidden while paused or after game over; while paused the
            // pause letters are drawn instead.
            if (!paused)
            {
                if (!gameOver)
                {
                    player.Draw(viewMatrix, projMatrix, false);
                }
                if (!gameOver)
                {
                    puck.Draw(viewMatrix, projMatrix, false);
                }
            }
            else
            {
                pauseDisplay1a.Draw(ref viewMatrix, 'E');
                pauseDisplay1b.Draw(ref viewMatrix, 'S');
                pauseDisplay1c.Draw(ref viewMatrix, 'U');
                pauseDisplay1d.Draw(ref viewMatrix, 'A');
                pauseDisplay1e.Draw(ref viewMatrix, 'P');
            }

            // Draw blocks.
            Array.Resize<Matrix>(ref blockTransforms, blockList.Count);
            Array.Resize<Vector3>(ref blockColors, blockList.Count);
            for (int i = 0; i < blockList.Count; i++)
            {
                blockTransforms[i] = blockList[i].worldMatrix;
                blockColors[i] = blockList[i].color;
            }
            // All live blocks are drawn in one instanced call with their world matrices and
            // colours.
            blockModel.DrawInstances(ref blockTransforms, ref blockColors, ref viewMatrix, ref projMatrix);
            
            // Prepare stencil.
            if (graphics.GraphicsDevice.DepthStencilBuffer.Format != DepthFormat.Unknown)
            {
                // Clears the stencil to 0, so the Equal test against reference 0 below passes
                // everywhere at first.
                graphics.GraphicsDevice.Clear(ClearOptions.Stencil, Constants.BACKGROUND_COLOR, 0, 0);
                graphics.GraphicsDevice.RenderState.StencilEnable = true;
                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.None;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 0;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.Equal;
                // Each surface pixel drawn raises its stencil value to 1, marking where
                // reflections may appear. Depth writes are turned off so the surface does not hide
                // the reflections drawn next.
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.IncrementSaturation;
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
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

                // Draw reflections.
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.All;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 1;
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.Keep;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.LessEqual;
                graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                // Culling is switched to clockwise faces for the mirrored draws and set back to
                // counter-clockwise at the end of this block.
                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
                if (!gameOver && !paused)
                {
                    player.Draw(viewMatrix, projMatrix, true);
                }
                if (!gameOver && !paused)
                {
                    puck.Draw(viewMatrix, projMatrix, true);
                }

                // Draw blocks.
                for (int i = 0; i < blockList.Count; i++)
                {
                    // Only the transforms change for the mirrored pass; blockColors still lines up
                    // because blockList has the same order.
                    blockTransforms[i] = blockList[i].mirrorMatrix;
                }
                blockModel.DrawInstances(ref blockTransforms, ref blockColors, ref viewMatrix, ref projMatrix);

                // Turn stencil off.
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                graphics.GraphicsDevice.RenderState.StencilEnable = false;
                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }

            // Draw low opacity surface.
            Matrix[] surfaceTransforms1 = new Matrix[surface.Bones.Count];
            surface.CopyAbsoluteBoneTransformsTo(surfaceTransforms1);
            foreach (ModelMesh mesh in surface.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = surfaceTransforms1[mesh.ParentBone.Index] * Matrix.CreateTranslation(Vector3.Zero);
                    effect.View = viewMatrix;
                    effect.Projection = projMatrix;
                    effect.DiffuseColor = Constants.TABLE_COLOR;
                    effect.TextureEnabled = true;
                    if (swapTexture)
                    {
                        effect.SpecularColor = Vector3.Zero;
                        effect.Texture = surfaceTexture2;
                    }
                    else
                    {
                        effect.SpecularColor = Vector3.One;
                        effect.Texture = surfaceTexture1;
                    }
                    effect.Alpha = 0.65f;
                }
                mesh.Draw();
            }

            // Depth testing is switched off so the options are never hidden by the scene; Resume
            // is offered only while paused, not after game over.
            if (paused || gameOver)
            {
                graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
                quitText.Draw(borderView, projMatrix, false);
                quitIcon.Draw(borderView, projMatrix, 1f);
                if (!gameOver)
                {
                    pauseText.Draw(borderView, projMatrix, false);
                    pauseIcon.Draw(borderView, projMatrix, 1f);
                }
                graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            }

            particle.Draw();
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// Updates game.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Input is read even while paused or after game over, so Start and Back keep working.
            HandleInput(gameTime);
            player.Update();
            for (int i = 0; i < LevelManager.MAX_BLOCKS; i++)
            {
                // TotalGameTime.Milliseconds is only the 0 to 999 millisecond part of the total
                // time, not the total elapsed time.
                blocks[i].currentTime = gameTime.TotalGameTime.Milliseconds;
            }
            // Physics and puck speed are frozen while paused or after game over.
            if (!paused && !gameOver)
            {
                // The timer starts on the first frame the puck reaches X >= PUCK_RADIUS and is
                // cleared as soon as it goes back below.
                if (puck.physicsBody.Position.X >= Constants.PUCK_RADIUS)
                {
                    if (!outOfRange)
                    {
                        lastTime = gameTime.TotalGameTime.TotalMilliseconds;
                        outOfRange = true;
                    }
                }
                else
                {
                    outOfRange = false;
                }
                // The simulator runs PHYSICS_INCREMENT substeps per frame, each stepped by the
                // frame's elapsed milliseconds times PHYSICS_DELTA.
                for (int i = 0; i < Constants.PHYSICS_INCREMENT; i++)
                {
                    physics.Update(gameTime.ElapsedGameTime.Milliseconds * Constants.PHYSICS_DELTA);

                    // Update puck's speed.
                    Vector2 v = puck.physicsBody.LinearVelocity;
                    v.Normalize();
                    v *= speed;
                    // Only speeds the puck up: velocity (1, 0) at speed 2.3 becomes (2.3, 0),
                    // while (3, 4), length 5, is left alone. A resting puck normalizes to NaN
                    // components, so the comparison fails and nothing changes.
                    if (v.Length() > puck.physicsBody.LinearVelocity.Length())
                    {
                        puck.physicsBody.LinearVelocity = v;
                    }
                    if (outOfRange)
                    {
                        // After 30 seconds on that side, every substep replaces the velocity with
                        // the level-speed direction plus the small negative-X nudge.
                        if (gameTime.TotalGameTime.TotalMilliseconds - lastTime >= 30000)
                        {
                            puck.physicsBody.LinearVelocity = v + puckAdj;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles input from game pads, etc.
        /// </summary>
        /// <param name="gameTime">GameTime object.</param>
        public override void HandleInput(GameTime gameTime)
        {
            // Get current states.
            currentGamepadState[0] = input.GetCurrentGamePadState(currentPlayer);
            // Comparing the current and previous states detects buttons pressed on this frame
            // only.
            lastGamepadState[0] = input.GetLastGamePadState(currentPlayer);

            // Check if surface texture should be changed.
            if (currentGamepadState[0].IsButtonDown(Buttons.LeftStick) && !lastGamepadState[0].IsButtonDown(Buttons.LeftStick))
            {
                swapTexture = !swapTexture;
            }

            if(!paused && !gameOver)
            {
                // Stick Y drives physics X and stick X drives physics Y. A full right trigger adds
                // TRIGGER_MULTIPLIER to MALLET_MULTIPLIER, and a full left trigger subtracts it.
                player.physicsBody.ApplyForce(new Vector2(currentGamepadState[0].ThumbSticks.Left.Y,
                    currentGamepadState[0].ThumbSticks.Left.X) * (Constants.MALLET_MULTIPLIER +
                    currentGamepadState[0].Triggers.Right * Constants.TRIGGER_MULTIPLIER -
                    currentGamepadState[0].Triggers.Left * Constants.TRIGGER_MULTIPLIER));
            }
            else if (currentGamepadState[0].IsButtonDown(Buttons.Back) &&
                     !lastGamepadState[0].IsButtonDown(Buttons.Back))
            {
                // Back only works while paused or after game over, because it is the else branch
                // of the mallet control. It stops vibration and sets menu presence before popping
                // this state.
                player.StopVibration();
                SetPresence(GamerPresenceMode.AtMenu);
                parent.Pop();
            }
            if (currentGamepadState[0].IsButtonDown(Buttons.Start) &&
                !lastGamepadState[0].IsButtonDown(Buttons.Start))
            {
                // Start toggles pause, but never after game over, so the quit option stays shown.
                if (!gameOver)
                {
                    paused = !paused;
                }
            }
            if (currentGamepadState[0].IsButtonDown(Buttons.RightStick) &&
                !lastGamepadState[0].IsButtonDown(Buttons.RightStick))
            {
                camera.reset();
            }
            // Holding a shoulder moves the camera 5 units per frame; the left shoulder wins when
            // both are held.
            if (currentGamepadState[0].IsButtonDown(Buttons.LeftShoulder))
            {
                camera.moveIn(5f);
            }
            else if (currentGamepadState[0].IsButtonDown(Buttons.RightShoulder))
            {
                camera.moveOut(5f);
            }
            // Right stick Y turns the camera by 0.1 per full deflection each frame.
            camera.rotate(currentGamepadState[0].ThumbSticks.Right.Y * 0.1f,
                          0, 0);
        }
    }
}
