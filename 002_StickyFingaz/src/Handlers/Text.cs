/*
 * A line of text to show: its string, position, colour, scale and whether it is visible. It starts
 * visible at scale 1, and Dispose only hides it, freeing nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StickyFingaz.Handlers
{
    public class Text : IDisposable
    {
        public String Value { get; set; }
        public Vector2 Position { get; set; }
        public Color Color { get; set; }
        public float Scale { get; set; }
        public bool IsVisible { get; set; }

        public Text(String value, Vector2 position, Color color)
        {
            Value = value;
            Position = position;
            Color = color;
            Scale = 1.0f;
            IsVisible = true;
        }

        public void Dispose()
        {
            IsVisible = false;
        }
    }
}
