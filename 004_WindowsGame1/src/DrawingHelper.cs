namespace WindowsGame1
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Makes plain textures in code
    /// </summary>
    public static class DrawingHelper
    {
        /// <summary>
        /// a width x height texture filled with fillColor inside a one pixel border of borderColor
        /// </summary>
        public static Texture2D CreateRectangleTexture(GraphicsDevice graphicsDevice, int width, int height, Color fillColor, Color borderColor)
        {
            Texture2D texture = new Texture2D(graphicsDevice, width, height, 1, TextureUsage.None, SurfaceFormat.Color);
            Color[] colors = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bool border = x == 0 || y == 0 || x == width - 1 || y == height - 1;
                    colors[x + y * width] = border ? borderColor : fillColor;
                }
            }
            texture.SetData(colors);
            return texture;
        }
    }
}
