/*
 * Loads one sprite font during Initialize and renders strings into new textures on demand.
 * CreateText needs Initialize to have run first, since the font is loaded there. Each call creates
 * its own render target and SpriteBatch and draws the text into the target. It then puts back the
 * render target that was set before and returns the target's texture.
 */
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
    class TextManager : GameComponent, ITextInterface
    {
        SpriteFont font;

        public TextManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            // Loaded through the game's content manager, relative to its content root.
            font = Game.Content.Load<SpriteFont>(@".\Fonts\font");

            base.Initialize();
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {

            base.Update(gameTime);
        }

        /// <summary>
        /// When centered, the origin is half the measured text size, placed at the target's centre.
        /// For a 256×64 target and text measuring 100×20, origin (50,10) lands at (128,32), and
        /// scaling about that origin keeps the text centred. Otherwise the text starts at x = 0 and
        /// is centred only vertically.
        /// </summary>
        public Texture2D CreateText(int width, int height, float scale, string text, 
            bool centered, Color color)
        {
            RenderTarget2D textTarget;
            RenderTarget oldTarget;
            SpriteBatch spriteBatch;
            
            textTarget = new RenderTarget2D(Game.GraphicsDevice, width, height, 1,
                        SurfaceFormat.Color, Game.GraphicsDevice.PresentationParameters.MultiSampleType,
                        Game.GraphicsDevice.PresentationParameters.MultiSampleQuality);
            // The current target is saved so it can be restored afterwards. The cast when
            // restoring turns anything that is not a RenderTarget2D into null, which selects the
            // back buffer.
            oldTarget = Game.GraphicsDevice.GetRenderTarget(0);
            Game.GraphicsDevice.SetRenderTarget(0, textTarget);
            // Transparent black leaves every pixel outside the glyphs fully transparent in the
            // returned texture.
            Game.GraphicsDevice.Clear(Color.TransparentBlack);
            
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            // SaveState restores the device's render states at End, so 3D settings made elsewhere
            // survive this call.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,
                SaveStateMode.SaveState);
            if (centered)
                spriteBatch.DrawString(font, text, new Vector2(width / 2f, height / 2f), color, 0f,
                    font.MeasureString(text) / 2, scale, SpriteEffects.None, 0);
            else
                spriteBatch.DrawString(font, text, new Vector2(0, height / 2f), color, 0f,
                    new Vector2(0, font.MeasureString(text).Y / 2), scale, SpriteEffects.None, 0);
            spriteBatch.End();
            spriteBatch.Dispose();
            
            Game.GraphicsDevice.SetRenderTarget(0, oldTarget as RenderTarget2D);
            // The texture is read only after the target has been switched away, once the drawn
            // contents are available.
            return textTarget.GetTexture();
        }
    }
}
