// Stand-in for XNA Game Studio 3.1, not the framework: Rectangle.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }
}
