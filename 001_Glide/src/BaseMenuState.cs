/*
 * Base class for menu screens, built on a 3D table scene with a mallet as the selection cursor.
 * The constructor loads the camera, projection, table, cursor, room and a glass surface, then
 * calls the virtual CreateMenu and puts the cursor beside the first option. Draw renders the room,
 * table and cursor, then uses the stencil buffer to draw a second cursor pass only where the
 * surface covers the screen, then blends the translucent surface and the menu items over it.
 * Update only forwards to HandleInput. HandleInput polls four gamepads and sends at most one
 * cancel, move or select per call to virtual hooks that derived menus override. currentMenu is
 * shared by those hooks, by the cursor position and by Draw's highlight, and the menuRepeat
 * stopwatch paces repeated moves while a direction is held.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace Glide
{
    public abstract class BaseMenuState : BaseState
    {
        protected Camera camera;

        /// <summary>
        /// Rebuilt from the camera at the start of every Draw, then passed to every model drawn
        /// that frame.
        /// </summary>
        protected Matrix viewMatrix;
        /// <summary>
        /// Built once in the constructor from the viewport's aspect ratio at that time and never
        /// recomputed here.
        /// </summary>
        protected Matrix projMatrix;

        protected TableModel    table;
        protected MalletModel   cursor;
        protected MenuOption    menuTitle;
        /// <summary>
        /// Rows drawn by Draw and stepped through by MenuUp and MenuDown; currentMenu indexes into
        /// this array.
        /// </summary>
        protected MenuOption[]  menuOption;
        protected Room          room;
        protected Model         surface;

        protected Texture2D  surfaceTexture;       

        /// <summary>
        /// Index of the highlighted row. MenuUp and MenuDown keep it within 0 to menuOption.Length
        /// - 1 by wrapping.
        /// </summary>
        protected int currentMenu;

        /// <summary>
        /// Time since the last move. While a direction is held, a further move is allowed only once
        /// this reaches REPEAT_DELAY.
        /// </summary>
        protected Stopwatch menuRepeat;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="newParent">State manager reponsible for updating the scene</param>
        public BaseMenuState(StateManager newParent) : base(newParent)
        {
            // basic camera set up
            camera = new Camera(new Vector3(-15.0f, 0.0f, 60.0f),
                                Quaternion.CreateFromYawPitchRoll(0.0f, (float)Math.PI/2.0f, 0.0f),
                                true);
            // Must be built before the TableModel below, because the table takes projMatrix as a
            // constructor argument.
            projMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(Constants.FIELD_OF_VIEW),
                                                          parent.Game.GraphicsDevice.Viewport.AspectRatio,
                                                          Constants.MIN_VIEWING_DEPTH, Constants.MAX_VIEWING_DEPTH);

            // The cursor is tinted with the first player colour.
            cursor = new MalletModel(asset.LoadModel(AssetManager.ASSET_MALLET),
                                     Constants.PLAYER_COLOR[0]);            

            table = new TableModel(asset.LoadModel(AssetManager.ASSET_TABLE),
                                   asset.LoadModel(AssetManager.ASSET_RAIL_SCORE),
                                   asset.LoadModel(AssetManager.ASSET_SHIELD_SMALL),
                                   asset.LoadTexture(AssetManager.ASSET_TABLE_TEXTURE),
                                   asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE),
                                   Constants.TABLE_COLOR, Constants.RAIL_COLOR, projMatrix);

            // The model and texture below are drawn twice by Draw: once to mark the stencil and
            // once as the visible glass.
            surface = asset.LoadModel(AssetManager.ASSET_SURFACE);

            surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE);
            
            room = new Room(asset.LoadModel(AssetManager.ASSET_ROOM),
                            Constants.ROOM_COLOR,
                            Vector3.Zero);
                        
            // Runs from the base constructor, so a derived override runs before the derived
            // constructor's body. Only field initializers of the derived class have taken effect
            // at that point.
            CreateMenu();
            
            // move the cursor next to the menu
            cursor.position.X = Constants.CURSOR_X;
            // Handles an empty array or a null first slot by leaving the cursor's Z unchanged.
            // CreateMenu must still assign menuOption, because .Length is read here.
            if (menuOption.Length > 0 && menuOption[0] != null)
            {
                cursor.position.Z = menuOption[0].position.Z;
            }

            currentMenu = 0;
            // The stopwatch is created but not started, so ElapsedMilliseconds stays 0. With a
            // positive REPEAT_DELAY, the first move therefore needs a fresh D-pad press or the
            // stick crossing the dead zone, not just a held direction.
            menuRepeat = new Stopwatch();
        }


        /// <summary>
        /// Is the cursor used by this menu.
        /// </summary>
        /// <returns>Returns true if the cursor is in use</returns>
        protected virtual bool ShowCursor()
        {
            // Default is true. An override returning false hides both the cursor and its
            // stencil-clipped second pass in Draw.
            return true;
        }
        /// <summary>
        /// Overwritten by derived class to create the menu structure
        /// </summary>
        protected virtual void CreateMenu()
        {
            // The title and every option use the same menu model and an empty text surface of
            // fixed size. Derived classes override this to supply their own rows.
            menuTitle   = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                                         text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, null, true, Color.White),
                                         Constants.MENU_TITLE_POSITION,
                                         asset);

            // Six rows, each at the matching MENU_POSITION entry. MenuUp and MenuDown wrap over
            // whatever length a derived override gives this array.
            menuOption = new MenuOption[6];
            menuOption[0] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                                        text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, null, true, Color.White),
                                        Constants.MENU_POSITION[0],
                                        asset);

            menuOption[1] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                                        text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, null, true, Color.White),
                                        Constants.MENU_POSITION[1],
                                        asset);

            menuOption[2] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                                        text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, null, true, Color.White),
                                        Constants.MENU_POSITION[2],
                                        asset);

            menuOption[3] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                                        text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, null, true, Color.White),
                                        Constants.MENU_POSITION[3],
                                        asset);

            menuOption[4] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                                        text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, null, true, Color.White),
                                        Constants.MENU_POSITION[4],
                                        asset);

            menuOption[5] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                                        text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, null, true, Color.White),
                                        Constants.MENU_POSITION[5],
                                        asset);
        }

        /// <summary>
        /// Renders the empty scene and menu options.
        /// </summary>
        public override void Draw()
        {
            parent.GraphicsDevice.Clear(Constants.BACKGROUND_COLOR);

            // An orbit camera builds the view directly from its rotation and negated position;
            // otherwise a look-at view is built from position, heading and up.
            if (camera.isOrbit)
            {
                viewMatrix = Matrix.CreateFromQuaternion(camera.getRotation()) *
                             Matrix.CreateTranslation(-camera.getPosition());
            }
            else
            {
                viewMatrix = Matrix.CreateLookAt(camera.getPosition(),
                                                 camera.getPosition() + camera.getHeading(),
                                                 camera.getUp());
            }           

            // draw the room    
            room.Draw(viewMatrix, projMatrix);

            // draw the table
            table.Draw(ref viewMatrix);

            // draw the mallet
            if (ShowCursor())
            {
                // The false flag marks the normal pass; the same cursor is drawn again with true
                // inside the stencil block.
                cursor.Draw(viewMatrix, projMatrix, false);
            }

            // check if the depth buffer is supported
            if (graphics.GraphicsDevice.DepthStencilBuffer.Format != DepthFormat.Unknown)
            {
                // clear just the stencil buffer
                graphics.GraphicsDevice.Clear(ClearOptions.Stencil, Constants.BACKGROUND_COLOR,
                                              0.0f, 0);

                // make sure the stencil is enabled
                graphics.GraphicsDevice.RenderState.StencilEnable       = true;
                // Colour writes and depth writes are off, so the surface draw below changes only
                // the stencil. The stencil was just cleared to 0, so each surface pixel that
                // passes the depth test matches the reference 0 and is incremented to 1.
                graphics.GraphicsDevice.RenderState.ColorWriteChannels  = ColorWriteChannels.None;
                graphics.GraphicsDevice.RenderState.ReferenceStencil    = 0;
                graphics.GraphicsDevice.RenderState.StencilFunction     = CompareFunction.Equal;
                graphics.GraphicsDevice.RenderState.StencilPass         = StencilOperation.IncrementSaturation;
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

                // The World below multiplies the bone transform by a translation of Vector3.Zero,
                // which is the identity matrix, so each mesh ends up at its bone's absolute
                // transform.
                Matrix[] modelTransforms = new Matrix[surface.Bones.Count];
                surface.CopyAbsoluteBoneTransformsTo(modelTransforms);
                foreach (ModelMesh mesh in surface.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Texture and Alpha are not reset in this pass, so from the second frame
                        // on they still hold the glass settings set below. Colour writes are off
                        // here, so those settings do not show.
                        effect.EnableDefaultLighting();
                        effect.World = modelTransforms[mesh.ParentBone.Index] *
                            Matrix.CreateTranslation(Vector3.Zero);
                        effect.View = viewMatrix;
                        effect.Projection = projMatrix;
                        effect.DiffuseColor = Constants.TABLE_COLOR;
                    }

                    mesh.Draw();
                }

                // reset the states for drawing
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable  = true;
                graphics.GraphicsDevice.RenderState.ColorWriteChannels     = ColorWriteChannels.All;
                // With reference 1 and LessEqual, a pixel passes only where 1 is less than or
                // equal to the stored value. That means only the pixels the surface marked in the
                // pass above.
                graphics.GraphicsDevice.RenderState.ReferenceStencil        = 1;
                graphics.GraphicsDevice.RenderState.StencilPass             = StencilOperation.Keep;
                graphics.GraphicsDevice.RenderState.StencilFunction         = CompareFunction.LessEqual;
                // These blend factors take effect only once AlphaBlendEnable is set at 208, so the
                // cursor pass below is drawn unblended and the glass drawn after it is blended.
                graphics.GraphicsDevice.RenderState.SourceBlend             = Blend.SourceAlpha;
                graphics.GraphicsDevice.RenderState.DestinationBlend        = Blend.InverseSourceAlpha;
                // Clockwise culling is used only for the cursor draw below. It is set back to
                // counter-clockwise at 210 together with turning the stencil test off.
                graphics.GraphicsDevice.RenderState.CullMode                = CullMode.CullClockwiseFace;

                // draw the mallet for reflection
                if (ShowCursor())
                {
                    // The true flag selects the cursor's second pass, which the stencil clips to
                    // the marked surface area.
                    cursor.Draw(viewMatrix, projMatrix, true);
                }

                // From here on, drawing blends over the frame already drawn. If the depth-stencil
                // format is Unknown, this whole block is skipped and this method never turns
                // blending on before the glass is drawn.
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable        = true;
                graphics.GraphicsDevice.RenderState.StencilEnable           = false;
                graphics.GraphicsDevice.RenderState.CullMode                = CullMode.CullCounterClockwiseFace;
            }

            // draw the glass plane
            {
                // This is the visible glass pass: textured, lit with white specular and drawn at
                // alpha 0.65. With SourceAlpha and InverseSourceAlpha, each covered pixel becomes
                // 0.65 × glass + 0.35 × what was already drawn, so the clipped cursor pass shows
                // through faintly.
                Matrix[] modelTransforms = new Matrix[surface.Bones.Count];
                surface.CopyAbsoluteBoneTransformsTo(modelTransforms);
                foreach (ModelMesh mesh in surface.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        effect.World = modelTransforms[mesh.ParentBone.Index] *
                            Matrix.CreateTranslation(Vector3.Zero);
                        effect.View = viewMatrix;
                        effect.Projection = projMatrix;
                        effect.DiffuseColor = Constants.TABLE_COLOR;
                        effect.SpecularColor = Vector3.One;
                        effect.TextureEnabled = true;
                        effect.Texture = surfaceTexture;
                        effect.Alpha = 0.65f;
                    }
                    mesh.Draw();
                }

                // The title is drawn last with the options, over the glass, with its own float
                // argument of 1.0.
                menuTitle.Draw(viewMatrix, projMatrix, 1.0f);
                for (int i = 0; i < menuOption.Length; i++)
                {
                    // Only the row at currentMenu gets the true flag; every other row is drawn
                    // with false.
                    if (i == currentMenu)
                    {
                        menuOption[i].Draw(viewMatrix, projMatrix, true);
                    }
                    else
                    {
                        menuOption[i].Draw(viewMatrix, projMatrix, false);
                    }
                }
                // Turns blending off so whatever draws next starts opaque.
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable    = false;
            }

        }

        // will be overwritten in derived class
        public override void Update(GameTime gameTime)
        {
            // Overrides typically add their own logic and should keep calling HandleInput, or menu
            // input stops.
            HandleInput(gameTime);
        }

        /// <summary>
        /// Control how input is handled by the scene.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public override void HandleInput(GameTime gameTime)
        {
            // gamepad controls
            currentGamepadState[0] = input.GetCurrentGamePadState(PlayerIndex.One);
            // Both current and last states come from the input service. A press counts only on the
            // frame it goes from up to down, which the loops below test by comparing the two.
            currentGamepadState[1] = input.GetCurrentGamePadState(PlayerIndex.Two);
            currentGamepadState[2] = input.GetCurrentGamePadState(PlayerIndex.Three);
            currentGamepadState[3] = input.GetCurrentGamePadState(PlayerIndex.Four);

            lastGamepadState[0] = input.GetLastGamePadState(PlayerIndex.One);
            lastGamepadState[1] = input.GetLastGamePadState(PlayerIndex.Two);
            lastGamepadState[2] = input.GetLastGamePadState(PlayerIndex.Three);
            lastGamepadState[3] = input.GetLastGamePadState(PlayerIndex.Four);

            // Cancel is checked on all four pads before any navigation or selection. If any pad
            // presses Back or B this frame, moves and selections from every pad are ignored.
            for (int i = 0; i < 4; ++i)
            {
                if (    ( currentGamepadState[i].IsButtonDown(Buttons.Back) &&
                         !lastGamepadState[i].IsButtonDown(Buttons.Back)) ||
                        ( currentGamepadState[i].IsButtonDown(Buttons.B) &&
                         !lastGamepadState[i].IsButtonDown(Buttons.B)))
                {
                    audio.PlaySound("puck-mallet");
                    // MenuCancel's default pops this state, so nothing more should touch the state
                    // after it; the return ensures that.
                    MenuCancel();
                    return; // prevent other actions
                }
            }

            // Pads are scanned in index order and directions in the order down, up, left, right.
            // The first match returns, so at most one move happens per call and a lower-numbered
            // pad wins a tie.
            for (int i = 0; i < 4; ++i)
            {
                // A downward move fires in three cases: stick below -DEAD_ZONE or D-pad down held
                // while the stopwatch has reached REPEAT_DELAY; a fresh D-pad-down press; or the
                // stick just crossing below -DEAD_ZONE. Because a fire restarts the stopwatch,
                // holding for three times REPEAT_DELAY gives the first step plus about three
                // repeats, paced by frames.
                if( ( ( currentGamepadState[i].ThumbSticks.Left.Y < -Constants.DEAD_ZONE ||
                        currentGamepadState[i].IsButtonDown(Buttons.DPadDown)) &&
                        menuRepeat.ElapsedMilliseconds >= Constants.REPEAT_DELAY) ||
                      ( currentGamepadState[i].IsButtonDown(Buttons.DPadDown) &&
                       !lastGamepadState[i].IsButtonDown(Buttons.DPadDown)) ||
                      ( currentGamepadState[i].ThumbSticks.Left.Y < -Constants.DEAD_ZONE &&
                        lastGamepadState[i].ThumbSticks.Left.Y >= -Constants.DEAD_ZONE))
                {
                    audio.PlaySound("puck");
                    // Reset and Start restart the shared stopwatch, which also paces the other
                    // directions and the other pads.
                    menuRepeat.Reset();
                    menuRepeat.Start();
                    MenuDown();
                    return; // prevent other actions
                }

                // Mirror of the downward test with the stick above DEAD_ZONE. The last-state test
                // uses <= so that a stick already past the dead zone on the previous frame does
                // not count as a new crossing.
                if( ( ( currentGamepadState[i].ThumbSticks.Left.Y > Constants.DEAD_ZONE ||
                        currentGamepadState[i].IsButtonDown(Buttons.DPadUp)) &&
                        menuRepeat.ElapsedMilliseconds >= Constants.REPEAT_DELAY) ||
                      ( currentGamepadState[i].IsButtonDown(Buttons.DPadUp) &&
                       !lastGamepadState[i].IsButtonDown(Buttons.DPadUp)) ||
                      ( currentGamepadState[i].ThumbSticks.Left.Y > Constants.DEAD_ZONE &&
                        lastGamepadState[i].ThumbSticks.Left.Y <= Constants.DEAD_ZONE))
                {
                    audio.PlaySound("puck");
                    menuRepeat.Reset();
                    menuRepeat.Start();
                    MenuUp();
                    return; // prevent other actions
                }

                // Left and right change the value of the current row through MenuLeft and
                // MenuRight rather than moving the cursor. They use the same held, pressed or
                // crossed rules on the stick's X axis.
                if (((currentGamepadState[i].ThumbSticks.Left.X < -Constants.DEAD_ZONE ||
                      currentGamepadState[i].IsButtonDown(Buttons.DPadLeft)) &&
                      menuRepeat.ElapsedMilliseconds >= Constants.REPEAT_DELAY) ||
                     ( currentGamepadState[i].IsButtonDown(Buttons.DPadLeft) &&
                      !lastGamepadState[i].IsButtonDown(Buttons.DPadLeft)) ||
                     ( currentGamepadState[i].ThumbSticks.Left.X < -Constants.DEAD_ZONE &&
                       lastGamepadState[i].ThumbSticks.Left.X >= -Constants.DEAD_ZONE))
                {
                    audio.PlaySound("puck");
                    menuRepeat.Reset();
                    menuRepeat.Start();
                    MenuLeft();
                    return; // prevent other actions
                }

                if (((currentGamepadState[i].ThumbSticks.Left.X > Constants.DEAD_ZONE ||
                      currentGamepadState[i].IsButtonDown(Buttons.DPadRight)) &&
                      menuRepeat.ElapsedMilliseconds >= Constants.REPEAT_DELAY) ||
                     ( currentGamepadState[i].IsButtonDown(Buttons.DPadRight) &&
                      !lastGamepadState[i].IsButtonDown(Buttons.DPadRight)) ||
                     ( currentGamepadState[i].ThumbSticks.Left.X > Constants.DEAD_ZONE &&
                       lastGamepadState[i].ThumbSticks.Left.X <= Constants.DEAD_ZONE))
                {
                    audio.PlaySound("puck");
                    menuRepeat.Reset();
                    menuRepeat.Start();
                    MenuRight();
                    return; // prevent other actions
                }
            }

            // Reached only when no pad cancelled or moved this call. A fresh press of A or Start
            // selects the row.
            for( int i = 0; i < 4; ++i)
            {
                if (     (currentGamepadState[i].IsButtonDown(Buttons.A) &&
                         !lastGamepadState[i].IsButtonDown(Buttons.A)) ||
                         (currentGamepadState[i].IsButtonDown(Buttons.Start) &&
                         !lastGamepadState[i].IsButtonDown(Buttons.Start)))
                {
                    audio.PlaySound("goal");
                    // Loop index 0 to 3 maps to PlayerIndex One to Four, so the hook knows which
                    // controller confirmed.
                    MenuSelected((PlayerIndex)i);
                    return; // prevent other actions
                }
            }
        }

        /// <summary>
        /// Called when a menu item is selected.
        /// </summary>
        /// <param name="player">Identifies the user</param>
        protected virtual void MenuSelected(PlayerIndex player)
        {
        }

        /// <summary>
        /// Moves the menu down by one item, or wraps to the top.
        /// </summary>
        protected virtual void MenuDown()
        {
            // Wraps past the end. With six rows, index 5 becomes 6 and is reset to 0. The cursor's
            // Z then snaps to that row's Z, while X stays at CURSOR_X.
            currentMenu += 1;
            if (currentMenu >= menuOption.Length)
            {
                currentMenu = 0;
            }
            cursor.position.Z = menuOption[currentMenu].position.Z;
        }
        /// <summary>
        /// Moves the menu up by one item, or wraps to the bottom.
        /// </summary>
        protected virtual void MenuUp()
        {
            // Wraps below zero. From index 0 it becomes -1 and is reset to Length - 1, which is 5
            // for six rows.
            currentMenu  -= 1;
            if (currentMenu < 0)
            {
                currentMenu = menuOption.Length - 1;
            }

            cursor.position.Z = menuOption[currentMenu].position.Z;
        }

        /// <summary>
        /// Moves the menu up by a page, or wraps to the bottom.
        /// </summary>
        protected virtual void MenuPageUp()
        {}

        /// <summary>
        /// Moves the menu down by a page, or wraps to the top.
        /// </summary>
        protected virtual void MenuPageDown()
        {}

        /// <summary>
        /// Moves the value of the current menu item back by one.
        /// </summary>
        protected virtual void MenuLeft()
        {
            // Delegates to the row's own Prev, so the row decides how its value steps back or
            // wraps. currentMenu and the cursor do not change.
            menuOption[currentMenu].Prev();
        }
        
        /// <summary>
        /// Moves the value of the current menu item forward by one.
        /// </summary>
        protected virtual void MenuRight()
        {
            // Same as MenuLeft but forward through Next.
            menuOption[currentMenu].Next();
        }

        /// <summary>
        /// Called when the player cancels the current menu.
        /// </summary>
        protected virtual void MenuCancel()
        {
            // Presence is set to AtMenu for every signed-in gamer before this state is popped, so
            // whatever state is uncovered starts with that presence unless it sets its own.
            SetPresence(GamerPresenceMode.AtMenu);
            parent.Pop();
        }        
    }
}
