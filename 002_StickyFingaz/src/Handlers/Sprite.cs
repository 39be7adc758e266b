/*
 * Holds the drawing data for one sprite, made by TextSpriteHandler.CreateSprite and read when that
 * handler draws. A new sprite is visible, has a white tint and a scale of 1, and is of type
 * NORMAL. Rotation, depth and origin start at zero until they are set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StickyFingaz.Handlers
{
    public class Sprite
    {
        public Texture2D Texture { get; set; }
        public Vector2 Position { get; set; }
        // Where a DESTINATION_RECTANGLE sprite is drawn
        public Rectangle Rectangle { get; set; }
        public Color Color { get; set; }
        public float Rotation { get; set; }
        public Vector2 Origin { get; set; }
        public float Scale { get; set; }
        public float Depth { get; set; }
        public bool IsVisible { get; set; }
        public bool IsScrolling { get; set; }
        public SpriteType Type { get; set; }

        public Sprite(Texture2D texture, Vector2 position)
        {
            Texture = texture;
            Position = position;
            Color = Color.White;
            Scale = 1.0f;
            IsVisible = true;
            Type = SpriteType.NORMAL;
        }
    }
}
