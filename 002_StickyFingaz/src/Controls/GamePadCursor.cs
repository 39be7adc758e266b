/*
 * Moves a cursor sprite with one controller. Each Update reads that pad, moves the position by the
 * left stick, takes A as the button state and hides the sprite while the pad is unplugged. It then
 * hands over to Cursor.Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using StickyFingaz.Handlers;

namespace StickyFingaz.Controls
{
    // The cursor of one controller: the left stick moves it, A is its button
    public class GamePadCursor : Cursor
    {
        private const float Speed = 300.0f;

        private PlayerIndex playerIndex;

        public GamePadCursor(Game1 game, PlayerIndex playerIndex, Vector2 position, string textureName)
            : base(game)
        {
            this.playerIndex = playerIndex;
            this.position = position;

            Texture2D texture = game.Content.Load<Texture2D>(textureName);
            sprite = TextSpriteHandler.GetInstance(game).CreateSprite(texture, position, false);
            sprite.Origin = new Vector2(texture.Width / 2, texture.Height / 2);
            sprite.Depth = 0.9f;
        }

        public override void Update(GameTime gameTime)
        {
            GamePadState state = GamePad.GetState(playerIndex);
            Vector2 stick = state.ThumbSticks.Left;

            // Stick Y points up and screen Y points down, hence the minus. At full tilt for half a
            // second the cursor moves 300 × 0.5 = 150 pixels.
            position += new Vector2(stick.X, -stick.Y) * Speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            isButtonDown = state.Buttons.A == ButtonState.Pressed;
            sprite.IsVisible = state.IsConnected;

            base.Update(gameTime);
        }
    }
}
