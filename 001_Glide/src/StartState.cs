/*
 * The opening state. Each frame it draws the room, the table, and a translucent textured table
 * surface from a fixed camera. It moves on to TitleState after 100 ms, or sooner if any listed
 * button on any of the four gamepads is down. When the device has a depth-stencil format, Draw
 * first marks the surface footprint in the stencil buffer without drawing colour. It then sets up
 * blending, and after that the surface is drawn again textured at 0.65 alpha. Blending is turned
 * off at the end of Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Diagnostics;

namespace Glide
{
    public class StartState : BaseState
    {
        private Camera camera;
        private Matrix viewMatrix;
        private Matrix projMatrix;
        private TableModel table;
        private Room room;
        private Model surface;
        private Texture2D surfaceTexture;
        private Stopwatch timer;

        public StartState(StateManager newParent)
            : base(newParent)
        {
            // A fixed camera at (-15, 0, 60), pitched by a quarter turn (π/2).
            camera = new Camera(new Vector3(-15, 0, 60), 
                Quaternion.CreateFromYawPitchRoll(0, (float)(Math.PI / 2.0d), 0), true);
            // The projection uses the viewport's aspect ratio and is also handed to the table
            // below.
            projMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(Constants.FIELD_OF_VIEW),
                parent.Game.GraphicsDevice.Viewport.AspectRatio, Constants.MIN_VIEWING_DEPTH, Constants.MAX_VIEWING_DEPTH);
            table = new TableModel(asset.LoadModel(AssetManager.ASSET_TABLE), asset.LoadModel(AssetManager.ASSET_RAIL_SCORE), asset.LoadModel(AssetManager.ASSET_SHIELD_SMALL), asset.LoadTexture(AssetManager.ASSET_TABLE_TEXTURE), asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE),
                Constants.TABLE_COLOR, Constants.RAIL_COLOR, projMatrix);
            surface = asset.LoadModel(AssetManager.ASSET_SURFACE);
            surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE);
            room = new Room(asset.LoadModel(AssetManager.ASSET_ROOM), Constants.ROOM_COLOR, Vector3.Zero);
            timer = new Stopwatch();
            timer.Start();
            SetPresence(GamerPresenceMode.AtMenu);
        }

        public override void Draw()
        {
            // clear the backbuffer
            parent.GraphicsDevice.Clear(Constants.BACKGROUND_COLOR);

            // The view is rebuilt every frame from the camera's current rotation and the negated
            // position.
            viewMatrix = Matrix.CreateFromQuaternion(camera.getRotation()) * 
                Matrix.CreateTranslation(-camera.getPosition());

            // draw the room
            room.Draw(viewMatrix, projMatrix);
            
            // render the table
            table.Draw(ref viewMatrix);

            // now tell the depth stencil to turn "on" (preventing reflection outside the table)
            if (graphics.GraphicsDevice.DepthStencilBuffer.Format != DepthFormat.Unknown)
            {
                // Clears only the stencil, to 0, and leaves the colour and depth already drawn.
                graphics.GraphicsDevice.Clear(ClearOptions.Stencil, Constants.BACKGROUND_COLOR, 0, 0);
                graphics.GraphicsDevice.RenderState.StencilEnable = true;

                // With colour and depth writes off, this pass changes only the stencil. After the
                // clear, Equal against reference 0 passes for every surface pixel.
                // IncrementSaturation then raises each covered pixel to at least 1 and stops at
                // the buffer's maximum.
                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.None;
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 0;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.Equal;
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.IncrementSaturation;
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

                // draw table surface to prepare for stencil operation
                Matrix[] tableTransforms = new Matrix[surface.Bones.Count];
                // Bone transforms are copied fresh into a new array on every frame.
                surface.CopyAbsoluteBoneTransformsTo(tableTransforms);

                foreach (ModelMesh mesh in surface.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        // A translation by Vector3.Zero is the identity, so the bone transforms
                        // alone place the surface.
                        effect.World = tableTransforms[mesh.ParentBone.Index] *
                            Matrix.CreateTranslation(Vector3.Zero);
                        effect.View = viewMatrix;
                        effect.Projection = projMatrix;
                        effect.DiffuseColor = Constants.TABLE_COLOR;
               
                    }

                    mesh.Draw();
                }

                // now set stencil buffer to only allow writing where color values are BG color
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                // Colour writes are turned back on for the visible pass.
                graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.Red | ColorWriteChannels.Green | 
                    ColorWriteChannels.Blue | ColorWriteChannels.Alpha;
                // With reference 1 and LessEqual, the test passes only where the stored value is
                // at least 1, meaning pixels the surface marked. Keep leaves those marks
                // unchanged.
                graphics.GraphicsDevice.RenderState.ReferenceStencil = 1;
                graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.Keep;
                graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.LessEqual;
                // Standard alpha blending gives result = source·alpha + destination·(1 − alpha).
                // With the later 0.65 alpha, the surface contributes 65% and what lies beneath
                // contributes 35%.
                graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                // CullMode is assigned twice, and the later value, culling counter-clockwise
                // faces, is the one in effect.
                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                graphics.GraphicsDevice.RenderState.StencilEnable = false;
                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }

            // draw table surface one more time, enable blending so darks will show through surface texture
            Matrix[] tableTransforms2 = new Matrix[surface.Bones.Count];
            // Second surface pass: textured, with white specular and 0.65 alpha. Blending for it
            // comes from the state set in the stencil branch, which runs only when a depth-stencil
            // format exists.
            surface.CopyAbsoluteBoneTransformsTo(tableTransforms2);

            foreach (ModelMesh mesh in surface.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = tableTransforms2[mesh.ParentBone.Index] *
                    Matrix.CreateTranslation(Vector3.Zero);
                    effect.View = viewMatrix;
                    effect.Projection = projMatrix;
                    effect.DiffuseColor = Constants.TABLE_COLOR;
                    effect.SpecularColor = Vector3.One;
                    effect.TextureEnabled = true;
                    effect.Texture = surfaceTexture;
                    effect.Alpha = .65f;
                }

                mesh.Draw();
            }
            // Blending is switched off so whatever draws next starts opaque.
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// HandleInput runs first and may already push TitleState. Its timer.Reset is what stops
        /// the check below from pushing a second one in the same update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            HandleInput(gameTime);

            // switch to next state
            if (timer.ElapsedMilliseconds >= 100)
            {
                // Stop freezes the elapsed time at 100 ms or more.
                timer.Stop();
                parent.Push(new TitleState(parent));
            }
        }

        public override void HandleInput(GameTime gameTime)
        {
            // Copies the input manager's snapshots into the state's arrays, with slot i holding
            // player i+1.
            currentGamepadState[0] = input.GetCurrentGamePadState(PlayerIndex.One);
            currentGamepadState[1] = input.GetCurrentGamePadState(PlayerIndex.Two);
            currentGamepadState[2] = input.GetCurrentGamePadState(PlayerIndex.Three);
            currentGamepadState[3] = input.GetCurrentGamePadState(PlayerIndex.Four);
            lastGamepadState[0] = input.GetLastGamePadState(PlayerIndex.One);
            lastGamepadState[1] = input.GetLastGamePadState(PlayerIndex.Two);
            lastGamepadState[2] = input.GetLastGamePadState(PlayerIndex.Three);
            lastGamepadState[3] = input.GetLastGamePadState(PlayerIndex.Four);

            // press any button to continue
            for (int i = 0; i < 4; i++)
            {
                // Tests for held buttons, not new presses. A listed button already down when this
                // state starts moves on at the first update.
                if (currentGamepadState[i].IsButtonDown(Buttons.A) ||
                    currentGamepadState[i].IsButtonDown(Buttons.B) ||
                    currentGamepadState[i].IsButtonDown(Buttons.Back) ||
                    currentGamepadState[i].IsButtonDown(Buttons.LeftShoulder) ||
                    currentGamepadState[i].IsButtonDown(Buttons.LeftStick) ||
                    currentGamepadState[i].IsButtonDown(Buttons.LeftTrigger) ||
                    currentGamepadState[i].IsButtonDown(Buttons.RightShoulder) ||
                    currentGamepadState[i].IsButtonDown(Buttons.RightStick) ||
                    currentGamepadState[i].IsButtonDown(Buttons.RightTrigger) ||
                    currentGamepadState[i].IsButtonDown(Buttons.Start) ||
                    currentGamepadState[i].IsButtonDown(Buttons.X) ||
                    currentGamepadState[i].IsButtonDown(Buttons.Y))
                {
                    // Reset zeroes the stopwatch and stops it, so Update's 100 ms check sees 0
                    // from here on. The return ends the loop after the first push.
                    timer.Reset();
                    parent.Push(new TitleState(parent));
                    return;
                }
            }
        }
    }
}
