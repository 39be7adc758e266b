/*
 * Contract for rendering a string into a texture of given size, scale, alignment and colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Glide {
    public interface ITextInterface {
        Texture2D CreateText(int width, int height, float scale, string text, bool centered, Color color);
    }
}
