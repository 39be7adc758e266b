/*
 * Shows a loading screen while a BreakerState is built on a worker thread. The constructor loads
 * the room, table, surface and three text models, starts a one-second stopwatch and launches the
 * thread that runs LoadState. Each frame, Update advances the dot count once per elapsed second.
 * Once the loaded flag is set, it loads the new state's content on the game thread, pops this
 * screen and pushes the new state. Draw renders the room and the opaque table, marks the surface
 * in the stencil buffer when one exists, then blends the translucent surface and the current
 * loading text over the scene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;
using System.Threading;

namespace Glide
{
    public class LoadingState : BaseState
    {
        private Camera camera;                          //The camera.
        private Matrix viewMatrix;                      //The viewing transformation.
        private Matrix projMatrix;                      //The projection transformation.
        private TableModel table;                       //The table.
        private Room room;                              //The room.
        private Model surface;                          //The stencil surface.
        private Texture2D surfaceTexture;               //The texture for the surface.
        /// <summary>
        /// Measures the time since the dot count last advanced; Update resets it each time it
        /// reaches one second.
        /// </summary>
        private Stopwatch timer;
        private PlayerIndex player;                     //The initializing player.
        private MenuOption[] loadingText;               //The loading text model.
        /// <summary>
        /// Indexes loadingText and always stays within 0 to 2.
        /// </summary>
        private int textCount;                          //How many dots of the loading screen to draw.
        /// <summary>
        /// Set by the worker thread after breaker is assigned, and read by Update on the game
        /// thread.
        /// </summary>
        private volatile bool loaded;                   //Has it been loaded?
        private BreakerState breaker;                   //The state to load.
        /// <summary>
        /// A loading screen.
        /// </summary>
        /// <param name="newParent">The parent state.</param>
        public LoadingState(StateManager newParent, PlayerIndex newPlayer) : base(newParent)
        {
            player = newPlayer;
            camera = new Camera(new Vector3(-15, 0.0f, 60), Quaternion.CreateFromYawPitchRoll(
                0.0f, MathHelper.PiOver2, 0.0f), true);
            // Built once from the viewport's aspect ratio at construction and shared with the
            // table, which stores it in its effects.
            projMatrix = Matrix.CreatePerspectiveFieldOfView(
            MathHelper.ToRadians(Constants.FIELD_OF_VIEW),
            parent.Game.GraphicsDevice.Viewport.AspectRatio,
            Constants.MIN_VIEWING_DEPTH, Constants.MAX_VIEWING_DEPTH);
            table = new TableModel(asset.LoadModel(AssetManager.ASSET_TABLE), asset.LoadModel(AssetManager.ASSET_RAIL_SCORE),
                asset.LoadModel(AssetManager.ASSET_SHIELD_SMALL), asset.LoadTexture(AssetManager.ASSET_TABLE_TEXTURE),
                asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE), Constants.TABLE_COLOR,
                Constants.RAIL_COLOR, projMatrix);
            surface = asset.LoadModel(AssetManager.ASSET_SURFACE);
            // Same texture index as the surface texture passed to TableModel; it is reused for the
            // translucent surface drawn in Draw.
            surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE);
            room = new Room(asset.LoadModel(AssetManager.ASSET_ROOM), Constants.ROOM_COLOR, Vector3.Zero);
            // Three prebuilt text models, one per dot count, so the animation only switches an
            // index and never renders text again.
            loadingText = new MenuOption[3];
            loadingText[0] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Loading.", false, Color.White),
                Constants.MENU_POSITION[0], asset);
            loadingText[1] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Loading..", false, Color.White),
                Constants.MENU_POSITION[0], asset);
            loadingText[2] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Loading...", false, Color.White),
                Constants.MENU_POSITION[0], asset);
            textCount = 0;
            timer = new Stopwatch();
            timer.Start();
            loaded = false;
            // loaded is cleared before the thread starts, so the flag can only become true after
            // LoadState has run.
            Thread thread = new Thread(new ThreadStart(LoadState));
            thread.Start();
            SetPresence(GamerPresenceMode.CharacterSelect);
        }
        private void LoadState()
        {
            // Only the constructor runs on this thread, and content loading waits for Update on
            // the game thread. breaker is assigned before loaded is set, so Update never sees the
            // flag without the state.
            breaker = new BreakerState(parent, player);
            loaded = true;
        }

        #region DRAWING
        /// <summary>
        /// Draws the grand total of everything in Glide.
        /// </summary>
        public override void Draw()
        {
            parent.GraphicsDevice.Clear(Constants.BACKGROUND_COLOR);
            // Rebuilt every frame from the camera's rotation and its negated position.
            viewMatrix = Matrix.CreateFromQuaternion(camera.getRotation())
                * Matrix.CreateTranslation(-camera.getPosition());
            room.Draw(viewMatrix, projMatrix);
            table.Draw(ref viewMatrix);

            // The stencil steps run only when the device has a depth-stencil buffer with a known
            // format.
            if (graphics.GraphicsDevice.DepthStencilBuffer.Format != DepthFormat.Unknown)
            {

                // Clearing the stencil to 0 lets every pixel pass the Equal test against reference
                // 0 during the first surface pass.
                graphics.GraphicsDevice.Clear(ClearOptions.Stencil,
                    Constants.BACKGROUND_COLOR, 0, 0);

                //Stenciled table

                graphics.GraphicsDevice.RenderState.StencilEnable = true;

                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.None;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 0;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.Equal;
                // Each surface pixel that passes the tests raises its stencil value from 0 to 1,
                // saturating rather than wrapping if drawn twice. After this pass the stencil
                // holds 1 exactly where the surface covers the screen.
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.IncrementSaturation;

                // Depth writes are off for the marking pass, so the surface occludes nothing by
                // depth; they are turned back on right after it.
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

                Matrix[] surfaceTransforms = new Matrix[surface.Bones.Count];
                surface.CopyAbsoluteBoneTransformsTo(surfaceTransforms);
                foreach (ModelMesh mesh in surface.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        effect.World = surfaceTransforms[mesh.ParentBone.Index]
                            * Matrix.CreateTranslation(Vector3.Zero);
                        effect.View = viewMatrix;
                        effect.Projection = projMatrix;
                        effect.DiffuseColor = Constants.TABLE_COLOR;
                    }
                    mesh.Draw();
                }

                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;

                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.Red
                    | ColorWriteChannels.Green
                    | ColorWriteChannels.Blue
                    | ColorWriteChannels.Alpha;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 1;
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.Keep;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.LessEqual;

                /* End stenciling */

                graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                // Standard alpha blending, used by the 0.65-alpha surface and by the text drawn
                // after it.
                graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                graphics.GraphicsDevice.RenderState.StencilEnable = false;
                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }
            // The surface is drawn again, textured and translucent, over the table; this happens
            // whether or not the stencil block ran.
            Matrix[] transforms = new Matrix[surface.Bones.Count];
            surface.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in surface.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index]
                        * Matrix.CreateTranslation(Vector3.Zero);
                    effect.View = viewMatrix;
                    effect.Projection = projMatrix;
                    effect.DiffuseColor = Constants.TABLE_COLOR;
                    effect.SpecularColor = Vector3.One;
                    effect.TextureEnabled = true;
                    effect.Texture = surfaceTexture;
                    // With the blend state above, 65 percent of the surface color mixes with 35
                    // percent of what is already drawn.
                    effect.Alpha = 0.65f;
                }
                mesh.Draw();
            }

            /* Text */
            loadingText[textCount].Draw(viewMatrix, projMatrix, false);

            // Blending is switched off so the next frame's room and table start out opaque.
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }
        #endregion

        #region UPDATING
        /// <summary>
        /// Updates all elements that require it.
        /// </summary>
        /// <param name="gameTime">Time passed since last call.</param>
        public override void Update(GameTime gameTime)
        {
            HandleInput(gameTime);
            // Every 1000 ms the index steps 0, 1, 2 and back to 0, so the text shows one, two,
            // then three dots in turn.
            if (timer.ElapsedMilliseconds >= 1000)
            {
                timer.Reset();
                timer.Start();
                textCount++;
                if (textCount >= 3)
                {
                    textCount = 0;
                }
            }
            if (loaded)
            {
                // Content is loaded on the game thread before the swap, and this screen is popped
                // before the new state is pushed.
                breaker.LoadContent();
                parent.Pop();
                parent.Push(breaker);
            }
        }
        #endregion

        #region HANDLE INPUT
        /// <summary>
        /// Listens to input from the player.
        /// </summary>
        /// <param name="gameTime">Time passed since last call.</param>
        public override void HandleInput(GameTime gameTime)
        {
        }
        #endregion
    }
}
