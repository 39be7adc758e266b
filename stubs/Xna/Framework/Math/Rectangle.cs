// Stand-in for XNA Game Studio 3.1, not the framework: Rectangle and Point.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Point : IEquatable<Point>
    {
        public int X, Y;
        public Point(int x, int y) { X = x; Y = y; }
        public static Point Zero => default;
        public static bool operator ==(Point a, Point b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point a, Point b) => !(a == b);
        public bool Equals(Point other) => this == other;
        public override bool Equals(object obj) => obj is Point p && this == p;
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => $"{{X:{X} Y:{Y}}}";
    }

    [Serializable]
    public struct Rectangle : IEquatable<Rectangle>
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
        public static Rectangle Empty => default;
        public int Left => X;
        public int Right => X + Width;
        public int Top => Y;
        public int Bottom => Y + Height;
        public Point Location { get => new Point(X, Y); set { X = value.X; Y = value.Y; } }
        public Point Center => new Point(X + Width / 2, Y + Height / 2);
        public bool IsEmpty => this == Empty;

        public bool Contains(int x, int y) => X <= x && x < Right && Y <= y && y < Bottom;
        public bool Contains(Point value) => Contains(value.X, value.Y);
        public bool Contains(Rectangle value) => X <= value.X && value.Right <= Right && Y <= value.Y && value.Bottom <= Bottom;
        public bool Intersects(Rectangle value) => value.X < Right && X < value.Right && value.Y < Bottom && Y < value.Bottom;

        public static bool operator ==(Rectangle a, Rectangle b) => a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        public static bool operator !=(Rectangle a, Rectangle b) => !(a == b);
        public bool Equals(Rectangle other) => this == other;
        public override bool Equals(object obj) => obj is Rectangle r && this == r;
        public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
        public override string ToString() => $"{{X:{X} Y:{Y} Width:{Width} Height:{Height}}}";
    }
}
