// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): sprites and text go to the screen
// trace, textures by trace name and strings in double quotes, in the order the sort mode gives at End.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch : GraphicsResource
    {
        private readonly List<KeyValuePair<float, string>> sprites = new List<KeyValuePair<float, string>>();
        private SpriteSortMode sortMode;
        private bool begun;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
                throw new ArgumentNullException("graphicsDevice");
            GraphicsDevice = graphicsDevice;
        }

        public void Begin(SpriteBlendMode blendMode)
        {
            Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (begun)
                throw new InvalidOperationException("End must be called before Begin can be called again.");
            begun = true;
            this.sortMode = sortMode;
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            Add(texture, 0);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Add(texture, 0);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Add(texture, layerDepth);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            Add(texture, layerDepth);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            AddText(spriteFont, text, 0);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            AddText(spriteFont, text, layerDepth);
        }

        public void End()
        {
            if (!begun)
                throw new InvalidOperationException("Begin must be called before End can be called.");
            begun = false;
            IEnumerable<KeyValuePair<float, string>> ordered = sprites;
            // Only FrontToBack reorders, by rising layer depth; BackToFront and Texture keep the
            // order of the Draw calls, unlike XNA, which sorts them by falling depth and by
            // texture.
            if (sortMode == SpriteSortMode.FrontToBack)
                ordered = sprites.OrderBy(s => s.Key);
            foreach (KeyValuePair<float, string> sprite in ordered.ToList())
                GraphicsTrace.Add(sprite.Value);
            sprites.Clear();
        }

        private void AddText(SpriteFont spriteFont, string text, float layerDepth)
        {
            if (spriteFont == null)
                throw new ArgumentNullException("spriteFont");
            if (text == null)
                throw new ArgumentNullException("text");
            Add("\"" + text.Replace("\r", "").Replace("\n", "\\n") + "\"", layerDepth);
        }

        private void Add(Texture2D texture, float layerDepth)
        {
            if (texture == null)
                throw new ArgumentNullException("texture");
            Add(GraphicsTrace.Name(texture), layerDepth);
        }

        private void Add(string item, float layerDepth)
        {
            if (!begun)
                throw new InvalidOperationException("Begin must be called before Draw.");
            sprites.Add(new KeyValuePair<float, string>(layerDepth, item));
        }
    }

    public class SpriteFont
    {
        /// <summary>From the .spritefont: every character is Size + Spacing wide, a line Size high.</summary>
        private readonly int size;
        private readonly float spacing;

        internal SpriteFont(int size, float spacing)
        {
            this.size = size;
            this.spacing = spacing;
        }

        public Vector2 MeasureString(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            string[] lines = text.Replace("\r", "").Split('\n');
            int longest = lines.Max(l => l.Length);
            // Every character is Size + Spacing wide, so at size 10 and spacing 1 the lines "ab"
            // and "cde" give (33, 20); XNA uses each glyph's own width, kerning and LineSpacing,
            // and throws on a character the font lacks when it has no DefaultCharacter.
            return new Vector2(longest * (size + spacing), lines.Length * size);
        }
    }
}
