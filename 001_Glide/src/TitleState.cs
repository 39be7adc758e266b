/*
 * Runs the title screen. It draws the room and table under a translucent surface, fades a set of
 * instruction images in and out, then plays a logo video before moving on to the main menu. One
 * stopwatch drives it all: Update moves fadeState through fade-in, hold and fade-out each time a
 * second passes, and Draw reads the same elapsed time to set the image opacity. When the image
 * selection comes back to index 0, both logo videos start, and four seconds later MainMenuState is
 * pushed. Selecting or cancelling pushes it at once.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Glide
{
    public class TitleState : BaseMenuState
    {
        /// <summary>
        /// Times the current fade step. Update restarts it every second until the logo shows, then
        /// lets it run on to time the four-second logo.
        /// </summary>
        private System.Diagnostics.Stopwatch timer;
        /// <summary>
        /// 0 fades the image in, 1 holds it fully visible, and 2 fades it out. Draw turns this
        /// value plus the timer into an opacity.
        /// </summary>
        int fadeState;

        /// <summary>
        /// Colour video for the logo. The video in alpha is its mask, and both are started together
        /// so their frames line up.
        /// </summary>
        Video logo;
        VideoPlayer logoPlayer;

        Video alpha;
        VideoPlayer alphaPlayer;

        /// <summary>
        /// Once set in Update it is never cleared, so image cycling stops for good and Draw shows
        /// video frames instead.
        /// </summary>
        bool showLogo;

        public TitleState(StateManager newParent)
            : base(newParent)
        {
            showLogo = false;
            currentMenu = -1;

            fadeState = 0;

            // Started here, so the first fade-in counts from construction rather than from the
            // first Update.
            timer = new System.Diagnostics.Stopwatch();
            timer.Start();

            SetPresence(GamerPresenceMode.AtMenu);
        }

        #region Functions
        // Create the menu
        protected override void CreateMenu()
        {
            // Videos and players are created here rather than in the constructor because they are
            // only needed once the logo starts.
            logo = asset.LoadVideo(AssetManager.ASSET_LOGO);
            alpha = asset.LoadVideo(AssetManager.ASSET_LOGO_ALPHA);

            logoPlayer = new VideoPlayer();
            logoPlayer.IsMuted = true;

            alphaPlayer = new VideoPlayer();
            alphaPlayer.IsMuted = true;
            
            menuTitle = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Glide", true, Color.White),
                Constants.MENU_TITLE_POSITION, asset);

            menuOption = new MenuOption[2];

            // Holds the two instruction pages that Update steps through with Next. The selection
            // returning to 0 ends the sequence.
            menuOption[0] = new MenuOption(asset.LoadModel(AssetManager.ASSET_INSTRUCTIONS),
                new Texture2D[] { asset.LoadTexture(AssetManager.ASSET_TITLE),
                                  asset.LoadTexture(AssetManager.ASSET_FARSEER)
                                },
                Constants.INSTRUCTION_POSITION, asset);

            // The empty text texture is only a starting value. Draw overwrites Texture and mask
            // with the current video frames while the logo shows.
            menuOption[1] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "", true, Color.White),
                Constants.INSTRUCTION_POSITION, asset);

            menuOption[1].isKeyed = true;
            
        }

        protected override bool ShowCursor()
        {
            // Returning false skips both cursor draws in Draw for this state.
            return false;
        }
        #endregion

        #region Draw
        public override void Draw()
        {
            parent.GraphicsDevice.Clear(Constants.BACKGROUND_COLOR);
            
            // Orbit cameras build the view from rotation and negated position. Otherwise it looks
            // from the position along the heading.
            if (camera.isOrbit)
            {
                viewMatrix = Matrix.CreateFromQuaternion(camera.getRotation()) * Matrix.CreateTranslation(-camera.getPosition());
            }
            else
            {
                viewMatrix = Matrix.CreateLookAt(camera.getPosition(), camera.getPosition() + camera.getHeading(), camera.getUp());
            }

            // Draw simulation
            room.Draw(viewMatrix, projMatrix);

            table.Draw(ref viewMatrix);

            if (ShowCursor())
            {
                cursor.Draw(viewMatrix, projMatrix, false);
            }

            // The stencil pass runs only when the device has a depth-stencil buffer. Without one,
            // this state's rendering goes straight to the textured surface.
            if (graphics.GraphicsDevice.DepthStencilBuffer.Format != DepthFormat.Unknown)
            {
                // clear stencil to default 0 value
                graphics.GraphicsDevice.Clear(ClearOptions.Stencil, Constants.BACKGROUND_COLOR, 0, 0);

                // Setup the stencil operation for writing only where it touches the cursor
                graphics.GraphicsDevice.RenderState.StencilEnable = true;
                // Colour and depth writes are turned off, so this draw of the surface can change
                // only the stencil buffer.
                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.None;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 0;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.Less;
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.Increment;
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

                // Apply color mask
                Matrix[] boneMatricies = new Matrix[surface.Bones.Count];
                surface.CopyAbsoluteBoneTransformsTo(boneMatricies);

                foreach (ModelMesh mesh in surface.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();

                        // Multiplying by a zero translation leaves the bone transform unchanged,
                        // so the surface stays at its model origin.
                        effect.World = boneMatricies[mesh.ParentBone.Index] * Matrix.CreateTranslation(Vector3.Zero);
                        effect.View = viewMatrix;
                        effect.Projection = projMatrix;

                        effect.DiffuseColor = Constants.TABLE_COLOR;
                    }

                    mesh.Draw();
                }

                // Draw the cursor
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.All;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 1;
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.Keep;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.LessEqual;

                graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
                if (ShowCursor())
                {
                    cursor.Draw(viewMatrix, projMatrix, true);
                }
                // Turns blending on, using the source-alpha factors set above, so the 0.65-alpha
                // surface drawn below comes out translucent.
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;

                graphics.GraphicsDevice.RenderState.StencilEnable = false;

                // Stencil is switched off and culling is reset to counter-clockwise, so later
                // draws are not clipped by this pass.
                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }
            
            {
                // Draws the visible surface, textured and with specular on, at alpha 0.65 so the
                // room and table show through it.
                Matrix[] boneMatricies = new Matrix[surface.Bones.Count];
                surface.CopyAbsoluteBoneTransformsTo(boneMatricies);

                foreach (ModelMesh mesh in surface.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();

                        effect.World = boneMatricies[mesh.ParentBone.Index] * Matrix.CreateTranslation(Vector3.Zero);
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

                if (showLogo)
                {
                    // Fetches fresh frames from both players on every draw, keeping colour and
                    // mask in step as the videos play.
                    menuOption[1].Texture = logoPlayer.GetTexture();
                    menuOption[1].mask = alphaPlayer.GetTexture();

                    menuOption[1].Draw(viewMatrix, projMatrix, Vector3.One);
                }
                else
                {
                    // With 250 ms elapsed, state 0 draws at 0.25 opacity and state 2 at 0.75.
                    // State 1, or any other value, draws fully opaque.
                    switch (fadeState)
                    {
                        case 0:
                            menuOption[0].Draw(viewMatrix, projMatrix, (float)timer.ElapsedMilliseconds / 1000.0f);
                            break;
                        case 2:
                            menuOption[0].Draw(viewMatrix, projMatrix, 1 - (float)timer.ElapsedMilliseconds / 1000.0f);
                            break;

                        default:
                            menuOption[0].Draw(viewMatrix, projMatrix, 1.0f);
                            break;
                    }
                }

                // Turns blending off again so the next frame's opaque room and table draws are not
                // blended.
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            }
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            // The stopwatch restarts after each full second, so one page takes three seconds: one
            // to fade in, one to hold and one to fade out.
            if (!showLogo && timer.ElapsedMilliseconds >= 1000)
            {
                timer.Reset();
                timer.Start();

                switch (fadeState)
                {
                    case 0:
                        fadeState++;
                        break;
                    case 1:
                        fadeState++;
                        break;

                    case 2:
                        fadeState = 0;

                        // Once the fade-out ends, the next page is chosen. If the selection comes
                        // back to 0, every page has been shown, so the videos start and showLogo
                        // stops this branch.
                        menuOption[0].Next();
                        if (menuOption[0].Selected() == 0)
                        {
                            logoPlayer.Play(logo);
                            alphaPlayer.Play(alpha);

                            showLogo = true;
                        }
                        break;
                }
            }
            else if (showLogo && timer.ElapsedMilliseconds >= 4000)
            {
                timer.Stop();
                parent.Push(new MainMenuState(parent));
            }

            base.Update(gameTime);
        }
        #endregion

        #region Button Events
        /// <summary>
        /// Select and cancel both skip the remaining sequence and go straight to the main menu.
        /// </summary>
        protected override void MenuSelected(PlayerIndex newPlayer)
        {
            parent.Push(new MainMenuState(parent));
        }

        /// <summary>
        /// The title screen has no options to move between, so direction input does nothing.
        /// </summary>
        protected override void MenuLeft()
        {
        }

        protected override void MenuCancel()
        {
            parent.Push(new MainMenuState(parent));
        }

        protected override void MenuRight()
        {
        }

        protected override void MenuUp()
        {
        }

        protected override void MenuDown()
        {
        }
        #endregion
    }
}
