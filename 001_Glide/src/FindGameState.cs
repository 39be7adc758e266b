/*
 * Lists the network games found for the chosen session type, lets the player move a cursor through
 * them, and joins the selected one. Update runs one blocking search through RetrieveGames, whose
 * results fill a five-row scrolling window of host gamertags. HandleInput moves the selection and
 * calls UpdatePreview, which reads the highlighted session's puck, surface, score limit and game
 * count; confirming joins that session and replaces this state with a LobbyState. Draw renders the
 * room, the table, the preview pieces, a stencil-masked cursor, the session's table surface and
 * the menu. The window indices minMenu, maxMenu and currentMenu are shared by all of these paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Glide
{
    /// <summary>
    /// A state of the parent StateManager. It removes itself with Pop when the player backs out or
    /// no gamer is signed in, and after a successful join it pops itself and pushes a LobbyState.
    /// </summary>
    public class FindGameState : BaseState
    {
        private Camera camera;
        /// <summary>
        /// Rebuilt from the camera at the start of every Draw, while projMatrix is fixed once in
        /// the constructor from the viewport's aspect ratio.
        /// </summary>
        private Matrix viewMatrix;
        private Matrix projMatrix;
        /// <summary>
        /// A constant 45-degree yaw applied to the preview puck before its spin, so the puck is
        /// always turned at that angle.
        /// </summary>
        private Matrix rotMatrix;

        private TableModel table;
        private MalletModel cursor;
        /// <summary>
        /// Seven mallets and ten pucks are the largest counts UpdatePreview can set (best of 7, win
        /// 10), so the Draw loops bounded by gameCount and scoreCount stay inside these arrays.
        /// </summary>
        private MalletModel[] gameModels;
        private PuckModel[] scoreModels;

        /// <summary>
        /// Five reusable rows. Row k shows session minMenu + k, and its texture is replaced
        /// whenever the window scrolls or a search finishes.
        /// </summary>
        private MenuOption[] menuOption;
        private MenuOption menuTitle;
        private MenuOption previewText;

        private Room room;
        private Model surface;
        private Model waterSurface;

        private Model puckRound;
        private Model puckSquare;
        private Model puckDuck;
        private Model puckGlowDuck;
        private Model currentPuck;

        /// <summary>
        /// Indexed by the integer value of NSSurfaceType in the alpha pass, so the order of these
        /// entries must line up with that enum's values.
        /// </summary>
        private Texture2D[] surfaceTexture;

        /// <summary>
        /// Timer for held-direction repeat. It is never started here, so its elapsed time stays 0
        /// and the first move always needs a fresh press, which then starts it.
        /// </summary>
        private Stopwatch menuRepeat;

        /// <summary>
        /// Result of NetworkSession.Find, null until a search succeeds. It is disposed before every
        /// Pop and before a replacement search, and every use checks it for null and for a zero
        /// count before indexing.
        /// </summary>
        private AvailableNetworkSessionCollection sessions;

        /// <summary>
        /// currentMenu is an absolute index into sessions; minMenu..maxMenu is the inclusive range
        /// of session indices shown in the five rows, so maxMenu - minMenu is at most 4. Both
        /// bounds stay -1 until a search returns at least one game.
        /// </summary>
        private int minMenu;
        private int maxMenu;
        private int currentMenu;

        private PuckType currentPuckType;
        private NSSurfaceType surfaceType;
        /// <summary>
        /// Spin angle of the preview puck in radians, advanced each Update and wrapped back to 0 at
        /// 2π.
        /// </summary>
        private float rotation;

        /// <summary>
        /// Number of game mallets and score pucks the preview draws for the highlighted session.
        /// Both stay 0 until UpdatePreview runs, so nothing is previewed before a game is found.
        /// </summary>
        private int gameCount;
        private int scoreCount;

        private NetworkSessionType sessionType;
        private List<SignedInGamer> gamers;

        /// <summary>
        /// Stops Update from starting a second search while RetrieveGames is running; RetrieveGames
        /// clears it when it finishes.
        /// </summary>
        private bool searching;

        private Effect surfaceEffect;

        public FindGameState(StateManager newParent, NetworkSessionType newSessionType, List<SignedInGamer> newGamers)
            : base(newParent)
        {
            searching = false;

            sessionType = newSessionType;

            gamers = newGamers;

            surfaceType = NSSurfaceType.NORMAL;

            // Orbit mode is on, so Draw builds the view from this camera's rotation quaternion and
            // position instead of from a look-at.
            camera = new Camera(new Vector3(-15, 0, 60), Quaternion.CreateFromYawPitchRoll(0, (float)Math.PI / 2, 0), true);

            projMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(Constants.FIELD_OF_VIEW),
                parent.Game.GraphicsDevice.Viewport.AspectRatio,
                Constants.MIN_VIEWING_DEPTH,
                Constants.MAX_VIEWING_DEPTH);

            // The cursor is a mallet in the first player colour; its X is fixed below and only its
            // Z follows the selected row.
            cursor = new MalletModel(asset.LoadModel(AssetManager.ASSET_MALLET), Constants.PLAYER_COLOR[0]);

            gameModels = new MalletModel[7];
            // Each preview mallet gets its fixed spot from PREVIEW_GAMES; Draw shows only the
            // first gameCount of them.
            for (int i = 0; i < 7; i++)
            {
                gameModels[i] = new MalletModel(asset.LoadModel(AssetManager.ASSET_MALLET), Constants.PLAYER_COLOR[0]);
                gameModels[i].position = Constants.PREVIEW_GAMES[i];
            }

            scoreModels = new PuckModel[10];
            // Each preview puck gets its fixed spot from PREVIEW_SCORE; Draw shows only the first
            // scoreCount of them.
            for (int i = 0; i < 10; i++)
            {
                scoreModels[i] = new PuckModel(asset.LoadModel(AssetManager.ASSET_PUCK_ROUND), Constants.PUCK_COLOR[0]);
                scoreModels[i].position = Constants.PREVIEW_SCORE[i];
            }

            table = new TableModel(asset.LoadModel(AssetManager.ASSET_TABLE), asset.LoadModel(AssetManager.ASSET_RAIL_SCORE), asset.LoadModel(AssetManager.ASSET_SHIELD_SMALL),
                asset.LoadTexture(AssetManager.ASSET_TABLE_TEXTURE), asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE), Constants.TABLE_COLOR, Constants.RAIL_COLOR, projMatrix);
            surface = asset.LoadModel(AssetManager.ASSET_SURFACE);

            surfaceTexture = new Texture2D[4];
            surfaceTexture[0] = asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE);
            surfaceTexture[1] = asset.LoadTexture(AssetManager.ASSET_SURFACE_BLACK);
            surfaceTexture[2] = asset.LoadTexture(AssetManager.ASSET_SURFACE_SAND);
            // The alpha pass never looks up a texture for WATER, because that case draws
            // waterSurface with its own shader instead.
            surfaceTexture[3] = asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE);

            // water effect
            waterSurface = asset.LoadModel(AssetManager.ASSET_WATER_SURFACE);
            // The water shader gets its cube map and wave normal map once here; its matrices are
            // set in Draw and its timer in Update.
            surfaceEffect = asset.LoadEffect(AssetManager.ASSET_WATER_EFFECT);
            surfaceEffect.Parameters["gEnvTexture"].SetValue(asset.LoadTextureCube(AssetManager.ASSET_WATER_MAP));
            surfaceEffect.Parameters["NormalTexture"].SetValue(asset.LoadTexture(AssetManager.ASSET_WATER_WAVES));
            // Replacing every mesh part's effect makes mesh.Effects yield the water shader, which
            // is how Draw reaches its parameters through the model.
            foreach (ModelMesh mesh in waterSurface.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = surfaceEffect;
                }
            }

            room = new Room(asset.LoadModel(AssetManager.ASSET_ROOM), Constants.ROOM_COLOR, Vector3.Zero);

            // game items
            puckRound = asset.LoadModel(AssetManager.ASSET_PUCK_ROUND);
            puckSquare = asset.LoadModel(AssetManager.ASSET_PUCK_SQUARE);
            puckDuck = asset.LoadModel(AssetManager.ASSET_PUCK_DUCK);
            puckGlowDuck = asset.LoadModel(AssetManager.ASSET_PUCK_GLOW_DUCK);
            // No puck is drawn until UpdatePreview picks a model for a found session.
            currentPuck = null;
            currentPuckType = PuckType.ROUND;
            rotMatrix = Matrix.CreateFromYawPitchRoll(MathHelper.Pi / 4, 0, 0);
            rotation = 0;

            gameCount = 0;
            scoreCount = 0;

            // The title depends only on the session type, and the same test picks the session type
            // passed to Find in RetrieveGames.
            if (sessionType == NetworkSessionType.PlayerMatch)
            {
                menuTitle = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                    text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Live Game", true, Color.Green),
                    Constants.MENU_POSITION[0],
                    asset);
            }
            else
            {
                menuTitle = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                    text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Link Game", true, Color.Green),
                    Constants.MENU_POSITION[0],
                    asset);
            }
            // Row 0 starts as "Searching..." and is the only row Draw shows while minMenu is -1;
            // rows 1 to 4 get textures only once sessions fill them.
            menuOption = new MenuOption[5];
            menuOption[0] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Searching...", true, Color.White),
                Constants.MENU_POSITION[1],
                asset);
            menuOption[1] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                Constants.MENU_POSITION[2],
                asset);
            menuOption[2] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                Constants.MENU_POSITION[3],
                asset);
            menuOption[3] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                Constants.MENU_POSITION[4],
                asset);
            menuOption[4] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                Constants.MENU_POSITION[5],
                asset);

            // Label over the preview pieces, drawn only while gameCount or scoreCount is above
            // zero.
            previewText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, 0.5f, "Games  Score", true, Color.White),
                    new Vector3(-1.3f, 5, 8),
                    asset);

            cursor.position.X = Constants.CURSOR_X;
            // The cursor starts on row 0, but Draw only shows it once sessions holds at least one
            // game.
            cursor.position.Z = menuOption[0].position.Z;

            currentMenu = 0;
            // -1 tells Draw that no list of games exists yet.
            minMenu = -1;
            maxMenu = -1;

            menuRepeat = new Stopwatch();

            SetPresence(GamerPresenceMode.WaitingForPlayers);
        }

        public override void Draw()
        {
            parent.GraphicsDevice.Clear(Constants.BACKGROUND_COLOR);

            // Orbit cameras multiply the rotation by a translation to the negated camera position;
            // other cameras look along their heading from their position.
            if (camera.isOrbit)
            {
                viewMatrix = Matrix.CreateFromQuaternion(camera.getRotation()) * Matrix.CreateTranslation(-camera.getPosition());
            }
            else
            {
                viewMatrix = Matrix.CreateLookAt(camera.getPosition(), camera.getPosition() + camera.getHeading(), camera.getUp());
            }

            room.Draw(viewMatrix, projMatrix);
            table.Draw(ref viewMatrix);
            // The cursor is drawn twice: here with the flag false, and again inside the stencil
            // block with the flag true.
            if (sessions != null && sessions.Count > 0)
            {
                cursor.Draw(viewMatrix, projMatrix, false);
            }
            for (int i = 0; i < gameCount; i++)
            {
                // Game markers are drawn at half scale tilted -90° about X and score markers at
                // half scale tilted -60°, each passed to the model's own Draw.
                gameModels[i].Draw(Matrix.CreateScale(0.5f) * Matrix.CreateRotationX(-(float)Math.PI / 2), viewMatrix, projMatrix);
            }
            for (int i = 0; i < scoreCount; i++)
            {
                scoreModels[i].Draw(Matrix.CreateScale(0.5f) * Matrix.CreateRotationX(-(float)Math.PI / 3), viewMatrix, projMatrix);
            }

            if (currentPuck != null)
            {
                // Absolute bone transforms place each mesh relative to the model root before the
                // preview's own world transform is applied.
                Matrix[] transforms = new Matrix[currentPuck.Bones.Count];
                currentPuck.CopyAbsoluteBoneTransformsTo(transforms);

                foreach (ModelMesh mesh in currentPuck.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        // Both duck shapes are shifted one unit down along Y before the bone
                        // transform. The world order is that offset, the bone, the fixed 45° yaw,
                        // the spin about X by rotation, then the move to PREVIEW_PUCK_POSITION.
                        if (currentPuckType == PuckType.DUCK)
                        {
                            effect.World = Matrix.CreateTranslation(0, -1, 0) * transforms[mesh.ParentBone.Index] * rotMatrix * Matrix.CreateFromYawPitchRoll(0, rotation, 0) * Matrix.CreateTranslation(Constants.PREVIEW_PUCK_POSITION);
                        }
                        else if (currentPuckType == PuckType.GLOW_DUCK)
                        {
                            effect.World = Matrix.CreateTranslation(0, -1, 0) * transforms[mesh.ParentBone.Index] * rotMatrix * Matrix.CreateFromYawPitchRoll(0, rotation, 0) * Matrix.CreateTranslation(Constants.PREVIEW_PUCK_POSITION);
                            // Vector3.UnitY as a colour is (0, 1, 0), a full green glow.
                            effect.EmissiveColor = Vector3.UnitY;
                        }
                        else
                        {
                            effect.World = transforms[mesh.ParentBone.Index] * rotMatrix * Matrix.CreateFromYawPitchRoll(0, rotation, 0) * Matrix.CreateTranslation(Constants.PREVIEW_PUCK_POSITION);
                        }
                        effect.View = viewMatrix;
                        effect.Projection = projMatrix;
                        effect.DiffuseColor = Constants.PUCK_COLOR[0];
                    }

                    mesh.Draw();
                }
            }

            // draw table top stencil
            if (graphics.GraphicsDevice.DepthStencilBuffer.Format != DepthFormat.Unknown)
            {
                // Stencil is cleared to 0. With reference 0, Equal and IncrementSaturation, each
                // covered pixel becomes 1, while colour and depth writes are off, so the surface
                // leaves no visible or depth trace.
                graphics.GraphicsDevice.Clear(ClearOptions.Stencil, Constants.BACKGROUND_COLOR, 0, 0);
                graphics.GraphicsDevice.RenderState.StencilEnable = true;
                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.None;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 0;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.Equal;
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

                // Reference 1 with LessEqual passes only where 1 <= the stored value, that is on
                // the pixels marked above; Keep leaves that mask unchanged.
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.All;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 1;
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.Keep;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.LessEqual;

                graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                // Clockwise faces are culled for the masked cursor draw, and counterclockwise
                // culling is set back after it.
                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;

                if (sessions != null && sessions.Count > 0)
                {
                    cursor.Draw(viewMatrix, projMatrix, true);
                }
                // Alpha blending is switched on inside this branch with the blend factors set
                // above, and it stays on for the translucent surface pass. The end of Draw turns
                // it off again.
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                graphics.GraphicsDevice.RenderState.StencilEnable = false;
                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }

            // alpha pass
            if (surfaceType != NSSurfaceType.WATER)
            {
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
                        effect.SpecularColor = Vector3.One;
                        effect.TextureEnabled = true;
                        // The texture index is the enum's integer value.
                        effect.Texture = surfaceTexture[(int)surfaceType];
                        // NORMAL keeps white specular at 0.65 alpha, GLOW drops specular at the
                        // same alpha, and SAND is unlit and opaque. Any other value keeps the
                        // specular set above and whatever Alpha and LightingEnabled that effect
                        // last had.
                        switch (surfaceType)
                        {
                            case NSSurfaceType.NORMAL:
                                effect.SpecularColor = Vector3.One;
                                effect.LightingEnabled = true;
                                effect.Alpha = 0.65f;
                                break;
                            case NSSurfaceType.GLOW:
                                effect.SpecularColor = Vector3.Zero;
                                effect.LightingEnabled = true;
                                effect.Alpha = 0.65f;
                                break;
                            case NSSurfaceType.SAND:
                                effect.SpecularColor = Vector3.Zero;
                                effect.LightingEnabled = false;
                                effect.Alpha = 1.0f;
                                break;
                        }
                    }

                    mesh.Draw();
                }
            }
            else
            {
                // The water shader takes world, inverse-transpose world, world-view-projection and
                // inverse view matrices; the first three include WATER_OFFSET so the water sits
                // apart from the table model.
                Matrix[] surfaceTransforms = new Matrix[waterSurface.Bones.Count];
                waterSurface.CopyAbsoluteBoneTransformsTo(surfaceTransforms);

                foreach (ModelMesh mesh in waterSurface.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["gWorldXf"].SetValue(surfaceTransforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Constants.WATER_OFFSET));
                        effect.Parameters["gWorldITXf"].SetValue(Matrix.Transpose(Matrix.Invert(surfaceTransforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Constants.WATER_OFFSET))));
                        effect.Parameters["gWvpXf"].SetValue(surfaceTransforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Constants.WATER_OFFSET) * viewMatrix * projMatrix);
                        effect.Parameters["gViewIXf"].SetValue(Matrix.Invert(viewMatrix));
                        effect.Parameters["Alpha"].SetValue(0.65f);
                    }

                    mesh.Draw();
                }
            }

            // Depth testing is off so the menu quads draw over the scene; depth testing is
            // switched back on and blending off at the end, ready for the next frame's opaque
            // drawing.
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
            menuTitle.Draw(viewMatrix, projMatrix, 1.0f);
            // While minMenu is -1 only row 0 shows, reading "Searching..." or "No games".
            if (minMenu == -1)
            {
                menuOption[0].Draw(viewMatrix, projMatrix, false);
            }
            else
            {
                // Sessions map to rows by i - minMenu. Example: minMenu 3, maxMenu 7 and
                // currentMenu 5 draw sessions 3 to 7 in rows 0 to 4, with row 2 highlighted.
                for (int i = minMenu; i <= maxMenu; i++)
                {
                    if (i == currentMenu)
                    {
                        menuOption[i - minMenu].Draw(viewMatrix, projMatrix, true);
                    }
                    else
                    {
                        menuOption[i - minMenu].Draw(viewMatrix, projMatrix, false);
                    }
                }
            }

            if (gameCount > 0 || scoreCount > 0)
            {
                previewText.Draw(viewMatrix, projMatrix, false);
            }
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        public override void Update(GameTime gameTime)
        {
            // The water timer advances every frame, even while another surface is shown.
            surfaceEffect.Parameters["gTimer"].SetValue((float)gameTime.TotalRealTime.TotalSeconds);

            // The step is fixed per Update and not scaled by elapsed time, so spin speed follows
            // the update rate.
            rotation += Constants.PREVIEW_ROTATE_SPEED;
            if (rotation >= MathHelper.TwoPi)
            {
                rotation = 0;
            }

            HandleInput(gameTime);
            // The first Update without a result runs the search, and because NetworkSession.Find
            // blocks, that frame waits for it. An empty result leaves sessions non-null, so no
            // further search runs; an InvalidOperationException leaves it null, so the next Update
            // tries again.
            if (sessions == null && !searching)
            {
                searching = true;
                RetrieveGames();
            }
        }

        public override void HandleInput(GameTime gameTime)
        {
            // Current and previous states of all four pads are read so that each action can test
            // for a fresh press (down now, up last frame). Any of the four pads can drive the
            // menu.
            currentGamepadState[0] = input.GetCurrentGamePadState(PlayerIndex.One);
            currentGamepadState[1] = input.GetCurrentGamePadState(PlayerIndex.Two);
            currentGamepadState[2] = input.GetCurrentGamePadState(PlayerIndex.Three);
            currentGamepadState[3] = input.GetCurrentGamePadState(PlayerIndex.Four);
            lastGamepadState[0] = input.GetLastGamePadState(PlayerIndex.One);
            lastGamepadState[1] = input.GetLastGamePadState(PlayerIndex.Two);
            lastGamepadState[2] = input.GetLastGamePadState(PlayerIndex.Three);
            lastGamepadState[3] = input.GetLastGamePadState(PlayerIndex.Four);

            // With no signed-in gamer, the else branch disposes the found sessions and pops this
            // state at once.
            if (SignedInGamer.SignedInGamers.Count > 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    
                    if ((currentGamepadState[i].IsButtonDown(Buttons.B) && !lastGamepadState[i].IsButtonDown(Buttons.B)) ||
                        (currentGamepadState[i].IsButtonDown(Buttons.Back) && !lastGamepadState[i].IsButtonDown(Buttons.Back)))
                    {
                        if (sessions != null)
                        {
                            sessions.Dispose();
                        }
                        parent.Pop();
                    }

                    // moving through the menu is delayed when holding the directional button
                    // down, repeating the delay isn't necessary but makes it easier to move around the menu

                    // moving down through the list of games
                    if (((currentGamepadState[i].ThumbSticks.Left.Y < -Constants.DEAD_ZONE
                            || currentGamepadState[i].IsButtonDown(Buttons.DPadDown))
                            && menuRepeat.ElapsedMilliseconds >= Constants.REPEAT_DELAY)
                            || (currentGamepadState[i].IsButtonDown(Buttons.DPadDown) && !lastGamepadState[i].IsButtonDown(Buttons.DPadDown))
                            || (currentGamepadState[i].ThumbSticks.Left.Y < -Constants.DEAD_ZONE
                            && lastGamepadState[i].ThumbSticks.Left.Y >= -Constants.DEAD_ZONE))
                    {
                        // The timer restarts on every move, even with no sessions, so the next
                        // repeat waits a full delay.
                        menuRepeat.Reset();
                        menuRepeat.Start();
                        if (sessions != null && sessions.Count > 0)
                        {
                            currentMenu++;
                            // Past the last session the selection wraps to the first, and the
                            // window resets to 0..min(count - 1, 4). Example with 8 sessions: from
                            // current 4 in window 0..4, down gives 5 and scrolls the window to
                            // 1..5; from 7, down wraps to 0 with window 0..4.
                            if (currentMenu >= sessions.Count)
                            {
                                currentMenu = 0;
                                minMenu = currentMenu;
                                maxMenu = sessions.Count - 1;
                                if (maxMenu >= 5)
                                {
                                    maxMenu = 4;
                                }
                            }

                            // When the selection passes the bottom row, the window scrolls down by
                            // one.
                            if (currentMenu > maxMenu)
                            {
                                minMenu++;
                                maxMenu++;
                            }
                            // Every visible row is retextured, because scrolling changes the
                            // session shown in each row.
                            for (int j = minMenu; j <= maxMenu; j++)
                            {
                                menuOption[j - minMenu].Texture = text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_GAMERTAG_SIZE, sessions[j].HostGamertag, true, Color.White);
                            }
                            // The cursor moves to the selected row's Z and the preview is
                            // refreshed for the new session.
                            cursor.position.Z = menuOption[currentMenu - minMenu].position.Z;
                            UpdatePreview();
                        }
                    }

                    // moving up through the list of games
                    else if (((currentGamepadState[i].ThumbSticks.Left.Y > Constants.DEAD_ZONE
                            || currentGamepadState[i].IsButtonDown(Buttons.DPadUp))
                            && menuRepeat.ElapsedMilliseconds >= Constants.REPEAT_DELAY)
                            || (currentGamepadState[i].IsButtonDown(Buttons.DPadUp) && !lastGamepadState[i].IsButtonDown(Buttons.DPadUp))
                            || (currentGamepadState[i].ThumbSticks.Left.Y > Constants.DEAD_ZONE
                            && lastGamepadState[i].ThumbSticks.Left.Y <= Constants.DEAD_ZONE))
                    {
                        menuRepeat.Reset();
                        menuRepeat.Start();
                        if (sessions != null && sessions.Count > 0)
                        {
                            currentMenu--;
                            // Above the first session the selection wraps to the last, which is
                            // put at the bottom of a full window where possible. With 8 sessions,
                            // up from 0 gives current 7 and window 3..7; with 3 sessions the start
                            // clamps to 0, giving window 0..2.
                            if (currentMenu < 0)
                            {
                                currentMenu = sessions.Count - 1;
                                maxMenu = currentMenu;
                                minMenu = currentMenu - 4;
                                if (minMenu < 0)
                                {
                                    minMenu = 0;
                                }
                            }

                            // When the selection passes the top row, the window scrolls up by one.
                            if (currentMenu < minMenu)
                            {
                                minMenu--;
                                maxMenu--;
                            }

                            for (int j = minMenu; j <= maxMenu; j++)
                            {
                                menuOption[j - minMenu].Texture = text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_GAMERTAG_SIZE, sessions[j].HostGamertag, true, Color.White);
                            }
                            cursor.position.Z = menuOption[currentMenu - minMenu].position.Z;
                            UpdatePreview();
                        }
                    }

                    // skip up in the list of games
                    else if ((currentGamepadState[i].IsButtonDown(Buttons.LeftTrigger) && (menuRepeat.ElapsedMilliseconds >= Constants.REPEAT_DELAY))
                        || (currentGamepadState[i].IsButtonDown(Buttons.LeftTrigger) && !lastGamepadState[i].IsButtonDown(Buttons.LeftTrigger)))
                    {
                        menuRepeat.Reset();
                        menuRepeat.Start();
                        if (sessions != null && sessions.Count > 0)
                        {
                            // The first press jumps to the top visible row without scrolling. A
                            // press while already there pages up five and rebuilds the window from
                            // that point. Example with 12 sessions, window 5..9 and current 5:
                            // current becomes 0 and the window 0..4.
                            if (currentMenu != minMenu)
                            {
                                currentMenu = minMenu;
                            }
                            else
                            {
                                currentMenu -= 5;
                                if (currentMenu < 0)
                                {
                                    currentMenu = 0;
                                }
                                minMenu = currentMenu;
                                maxMenu = currentMenu + 4;
                                if (maxMenu >= sessions.Count)
                                {
                                    maxMenu = sessions.Count - 1;
                                }
                                for (int j = minMenu; j <= maxMenu; j++)
                                {
                                    menuOption[j - minMenu].Texture = text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_GAMERTAG_SIZE, sessions[j].HostGamertag, true, Color.White);
                                }
                            }
                            cursor.position.Z = menuOption[currentMenu - minMenu].position.Z;
                            UpdatePreview();
                        }
                    }

                    // skip down in the list of games
                    else if ((currentGamepadState[i].IsButtonDown(Buttons.RightTrigger) && (menuRepeat.ElapsedMilliseconds >= Constants.REPEAT_DELAY))
                        || (currentGamepadState[i].IsButtonDown(Buttons.RightTrigger) && !lastGamepadState[i].IsButtonDown(Buttons.RightTrigger)))
                    {
                        menuRepeat.Reset();
                        menuRepeat.Start();
                        if (sessions != null && sessions.Count > 0)
                        {
                            // Works like the left trigger in the other direction: jump to the
                            // bottom row, then page down five with the window ending at the
                            // selection. Example with 12 sessions, window 0..4 and current 4:
                            // current 9, window 5..9; again: 14 clamps to 11, window 7..11.
                            if (currentMenu != maxMenu)
                            {
                                currentMenu = maxMenu;
                            }
                            else
                            {
                                currentMenu += 5;
                                if (currentMenu >= sessions.Count)
                                {
                                    currentMenu = sessions.Count - 1;
                                }
                                maxMenu = currentMenu;
                                minMenu = currentMenu - 4;
                                if (minMenu < 0)
                                {
                                    minMenu = 0;
                                }
                                for (int j = minMenu; j <= maxMenu; j++)
                                {
                                    menuOption[j - minMenu].Texture = text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_GAMERTAG_SIZE, sessions[j].HostGamertag, true, Color.White);
                                }
                            }
                            cursor.position.Z = menuOption[currentMenu - minMenu].position.Z;
                            UpdatePreview();
                        }
                    }

                    // select the game
                    if ((currentGamepadState[i].IsButtonDown(Buttons.A) && !lastGamepadState[i].IsButtonDown(Buttons.A))
                            || (currentGamepadState[i].IsButtonDown(Buttons.Start) && !lastGamepadState[i].IsButtonDown(Buttons.Start)))
                    {
                        if (sessions != null && sessions.Count > 0)
                        {
                            // A join is tried only if the session has at least as many open public
                            // slots as there are gamers signed in on this console.
                            if (sessions[currentMenu].OpenPublicGamerSlots >= SignedInGamer.SignedInGamers.Count)
                            {
                                try
                                {
                                    // Join blocks until the session is joined or throws. Any
                                    // exception goes to the catch below and leaves this screen and
                                    // sessions as they were.
                                    NetworkSession networkSession = NetworkSession.Join(sessions[currentMenu]);
                                    // These locals hide the fields of the same names, so the
                                    // preview counts are left untouched.
                                    int scoreLimit = 0;
                                    int gameCount = 0;
                                    // The score limit becomes the number of points passed on, with
                                    // FREE_PLAY as 0.
                                    switch ((NSScoreLimit)networkSession.SessionProperties[(int)NSPropertyIndex.SCORE_LIMIT])
                                    {
                                        case NSScoreLimit.SUDDEN_DEATH:
                                            scoreLimit = 1;
                                            break;
                                        case NSScoreLimit.WIN_3:
                                            scoreLimit = 3;
                                            break;
                                        case NSScoreLimit.WIN_5:
                                            scoreLimit = 5;
                                            break;
                                        case NSScoreLimit.WIN_10:
                                            scoreLimit = 10;
                                            break;
                                        case NSScoreLimit.FREE_PLAY:
                                            scoreLimit = 0;
                                            break;
                                    }
                                    // Unlike the preview, the lobby gets the majority of each
                                    // series: best of 3 gives 2, best of 5 gives 3, best of 7
                                    // gives 4. An unlisted value leaves 0.
                                    switch ((NSGameCount)networkSession.SessionProperties[(int)NSPropertyIndex.GAME_COUNT])
                                    {
                                        case NSGameCount.SINGLE_GAME:
                                            gameCount = 1;
                                            break;
                                        case NSGameCount.BEST_OF_3:
                                            gameCount = 2;
                                            break;
                                        case NSGameCount.BEST_OF_5:
                                            gameCount = 3;
                                            break;
                                        case NSGameCount.BEST_OF_7:
                                            gameCount = 4;
                                            break;
                                    }

                                    // The found list is disposed before leaving, while the joined
                                    // NetworkSession is handed on to LobbyState.
                                    sessions.Dispose();
                                    parent.Pop();
                                    parent.Push(new LobbyState(parent,
                                        networkSession,
                                        (PuckType)networkSession.SessionProperties[(int)NSPropertyIndex.PUCK_TYPE].Value,
                                        (NSSurfaceType)networkSession.SessionProperties[(int)NSPropertyIndex.SURFACE_TYPE].Value,
                                        gameCount,
                                        scoreLimit));

                                }
                                catch (Exception e)
                                {
                                    // The IsVisible check keeps a message box from being requested
                                    // while the guide is already open, and the empty catch drops
                                    // any failure to show one.
                                    if (!Guide.IsVisible)
                                    {
                                        try
                                        {
                                            Guide.BeginShowMessageBox("Error",
                                                "Could not join session: it may be full or closed. " + e.Message,
                                                new string[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
                                        }
                                        catch { }
                                    }
                                }
                            }
                            else
                            {
                                if (!Guide.IsVisible)
                                {
                                    try
                                    {
                                        Guide.BeginShowMessageBox("Error",
                                            "Could not join session: it may be full or closed.",
                                            new string[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
                                    }
                                    catch { }
                                }

                            }
                        }
                    }
                }
            }
            else
            {
                if (sessions != null)
                {
                    sessions.Dispose();
                }
                parent.Pop();
                return;
            }
        }

        /// <summary>
        /// Reads the highlighted session's properties, so currentMenu must index sessions. Sets the
        /// preview puck model, the surface type and the counts of score pucks and game mallets that
        /// Draw shows; an enum value not listed keeps the previous choice.
        /// </summary>
        private void UpdatePreview()
        {
            currentPuckType = (PuckType)sessions[currentMenu].SessionProperties[(int)NSPropertyIndex.PUCK_TYPE].Value;
            surfaceType = (NSSurfaceType)sessions[currentMenu].SessionProperties[(int)NSPropertyIndex.SURFACE_TYPE].Value;
            switch (currentPuckType)
            {
                case PuckType.ROUND:
                    currentPuck = puckRound;
                    break;
                case PuckType.SQUARE:
                    currentPuck = puckSquare;
                    break;
                case PuckType.DUCK:
                    currentPuck = puckDuck;
                    break;
                case PuckType.GLOW_DUCK:
                    currentPuck = puckGlowDuck;
                    break;
            }

            // FREE_PLAY shows no score pucks and one mallet and returns before the game count is
            // read. Otherwise the full series length is shown, so best of 5 draws five mallets.
            switch ((NSScoreLimit)sessions[currentMenu].SessionProperties[(int)NSPropertyIndex.SCORE_LIMIT])
            {
                case NSScoreLimit.SUDDEN_DEATH:
                    scoreCount = 1;
                    break;
                case NSScoreLimit.WIN_3:
                    scoreCount = 3;
                    break;
                case NSScoreLimit.WIN_5:
                    scoreCount = 5;
                    break;
                case NSScoreLimit.WIN_10:
                    scoreCount = 10;
                    break;
                case NSScoreLimit.FREE_PLAY:
                    scoreCount = 0;
                    gameCount = 1;
                    return;
            }
            switch ((NSGameCount)sessions[currentMenu].SessionProperties[(int)NSPropertyIndex.GAME_COUNT])
            {
                case NSGameCount.SINGLE_GAME:
                    gameCount = 1;
                    break;
                case NSGameCount.BEST_OF_3:
                    gameCount = 3;
                    break;
                case NSGameCount.BEST_OF_5:
                    gameCount = 5;
                    break;
                case NSGameCount.BEST_OF_7:
                    gameCount = 7;
                    break;
            }
        }

        /// <summary>
        /// Runs one synchronous search for this screen's session type with the given local gamers,
        /// then fills up to five rows and sets the window. Update calls it only while sessions is
        /// null.
        /// </summary>
        private void RetrieveGames()
        {
            try
            {
                // Any previous collection is released before the reference is replaced.
                if (sessions != null)
                {
                    sessions.Dispose();
                }
                if (sessionType == NetworkSessionType.PlayerMatch)
                {
                    sessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, gamers, null);
                }
                else
                {
                    sessions = NetworkSession.Find(NetworkSessionType.SystemLink, gamers, null);
                }
                // Example: 7 sessions give showCount 5 and window 0..4. The selection stays on row
                // 0 because currentMenu is still 0, and the preview shows session 0.
                if (sessions.Count > 0)
                {
                    int showCount = sessions.Count;
                    if (showCount > 5)
                    {
                        showCount = 5;
                    }
                    for (int i = 0; i < showCount; i++)
                    {
                        menuOption[i].Texture = text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_GAMERTAG_SIZE, sessions[i].HostGamertag, true, Color.White);
                    }
                    minMenu = 0;
                    maxMenu = showCount - 1;
                    UpdatePreview();
                }
                else
                {
                    // With no games, row 0 reads "No games" and minMenu stays -1, so Draw shows
                    // only that row and no cursor.
                    menuOption[0].Texture = text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_GAMERTAG_SIZE, "No games", true, Color.White);
                }
            }
            catch (InvalidOperationException e)
            {
                // A failed search leaves sessions null, so the next Update searches again; the
                // IsVisible check stops this from opening a new box while one is already shown.
                if (!Guide.IsVisible)
                {
                    try
                    {
                        Guide.BeginShowMessageBox("Error",
                            "Invalid operation: " + e.Message,
                            new string[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
                    }
                    catch { }
                }
            }
            catch (GamerPrivilegeException)
            {
                // A privilege failure shows the sign-in message, then releases any list and leaves
                // the screen.
                if (!Guide.IsVisible)
                {
                    try
                    {
                        Guide.BeginShowMessageBox("Error",
                            "There must be at least one Xbox Live profile signed in to play a network multiplayer game. All other profiles must be signed out.",
                            new string[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
                    }
                    catch { }
                }
                if (sessions != null)
                {
                    sessions.Dispose();
                }
                parent.Pop();
            }
            // Cleared once either outcome above is handled, so Update decides on a retry from
            // sessions alone.
            searching = false;
        }
    }
}
