/*
 * Keeps shared lists of texts and sprites and draws them all in one SpriteBatch pass, with sprites
 * first and texts after. One instance is shared through GetInstance, so every object that creates
 * sprites or texts adds them to the same lists. Lists keep their contents until callers remove
 * them or call Clear, and a public scroll offset moves sprites but not texts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace StickyFingaz.Handlers
{
    public class TextSpriteHandler
    {
        private Game game;

        private List<Text> texts;
        private List<Sprite> sprites;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Created on the first GetInstance call; the game passed on later calls is ignored.
        /// </summary>
        private static TextSpriteHandler instance;

        private SpriteFont font;

        /// <summary>
        /// Added to NORMAL sprites only when IsScrolling is set, but added to every
        /// DESTINATION_RECTANGLE sprite whatever that flag says. Text positions are never offset.
        /// </summary>
        public Vector2 scrollAmount;

        public TextSpriteHandler(Game game)
        {
            this.game = game;
            this.texts = new List<Text>();
            this.sprites = new List<Sprite>();
            this.spriteBatch = new SpriteBatch(game.GraphicsDevice);
            // Construction needs a ready GraphicsDevice and a content asset named "font".
            this.font = game.Content.Load<SpriteFont>("font");
        }

        public void AddText(Text text)
        {
            lock (this)
            {
                texts.Add(text);
            }
        }

        public void Clear()
        {
            texts.Clear();
            sprites.Clear();
        }

        public Text CreateText(String text, Vector2 position, Color color)
        {
            lock (this)
            {
                Text t = new Text(text, position, color);
                texts.Add(t);

                return t;
            }
        }

        public Sprite CreateSprite(Texture2D texture, Vector2 position)
        {
            return CreateSprite(texture, position, true);
        }

        public Sprite CreateSprite(Texture2D texture, Vector2 position, bool isScrolling)
        {
            lock (this)
            {
                Sprite sprite = new Sprite(texture, position);

                sprite.IsScrolling = isScrolling;

                sprites.Add(sprite);
                return sprite;
            }
        }

        public void Draw(GameTime gameTime)
        {
            lock (this)
            {
                // FrontToBack sorting orders draws by layer depth rather than list order, so a
                // sprite's Depth decides what ends up on top. Texts use depth 1.0.
                spriteBatch.Begin(
                    SpriteBlendMode.AlphaBlend,
                    SpriteSortMode.FrontToBack,
                    SaveStateMode.None);

                foreach (Sprite sprite in sprites)
                {
                    if (sprite.IsVisible)
                    {
                        switch (sprite.Type)
                        {
                            case SpriteType.NORMAL:
                                Vector2 position = sprite.Position;
                                if (sprite.IsScrolling)
                                {
                                    position += scrollAmount;
                                }

                                spriteBatch.Draw(sprite.Texture, position, null,
                                    sprite.Color, sprite.Rotation, sprite.Origin,
                                    sprite.Scale, SpriteEffects.None, sprite.Depth);
                                break;
                            case SpriteType.DESTINATION_RECTANGLE:
                                Rectangle dest = sprite.Rectangle;

                                // The offset is truncated to whole pixels; for example, a scroll
                                // of 10.7 moves the rectangle by 10.
                                dest.X += (int)scrollAmount.X;
                                dest.Y += (int)scrollAmount.Y;

                                spriteBatch.Draw(sprite.Texture, dest, null,
                                    sprite.Color, sprite.Rotation, sprite.Origin,
                                    SpriteEffects.None, sprite.Depth);
                                break;
                        }
                    }
                }
                foreach (Text text in texts)
                {
                    if (text.IsVisible)
                    {
                        spriteBatch.DrawString(font, text.Value, text.Position,
                            text.Color, 0.0f, Vector2.Zero, text.Scale,
                            SpriteEffects.None, 1.0f);
                        
                    }
                }
                spriteBatch.End();
            }
        }

        public static TextSpriteHandler GetInstance(Game game)
        {
            if (instance == null)
            {
                instance = new TextSpriteHandler(game);
            }
            return instance;
        }

        public SpriteBatch GetSpriteBatch()
        {
            return spriteBatch;
        }

        public void RemoveSprite(Sprite s)
        {
            sprites.Remove(s);
        }

        public void RemoveText(Text t)
        {
            // The text is disposed before it is removed, so the caller must not use it afterwards.
            t.Dispose();
            texts.Remove(t);
        }
    }
}
