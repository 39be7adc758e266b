// Small replacement of Farseer Physics 2.x, own code written from its callers (not Farseer): polygon outlines.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>A convex outline, counter-clockwise (positive signed area).</summary>
    public class Vertices : List<Vector2>
    {
        public Vertices() { }

        /// <summary>The convex hull of the opaque pixels (alpha not 0), in pixel coordinates.</summary>
        public static Vertices CreatePolygon(uint[] data, int width, int height)
        {
            // The result is always convex, so a shape with notches collides as its hull; Farseer's
            // CreatePolygon traces the pixel outline instead, which can be concave.
            List<Vector2> corners = new List<Vector2>();
            for (int y = 0; y < height; y++)
            {
                int left = -1, right = -1;
                for (int x = 0; x < width; x++)
                    if (data[y * width + x] >> 24 != 0) { if (left < 0) left = x; right = x; }
                if (left < 0) continue;
                corners.Add(new Vector2(left, y)); corners.Add(new Vector2(left, y + 1));
                corners.Add(new Vector2(right + 1, y)); corners.Add(new Vector2(right + 1, y + 1));
            }
            return Hull(corners);
        }

        /// <summary>Andrew's monotone chain.</summary>
        internal static Vertices Hull(List<Vector2> points)
        {
            points.Sort((p, q) => p.X != q.X ? p.X.CompareTo(q.X) : p.Y.CompareTo(q.Y));
            Vertices hull = new Vertices();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                for (int i = 0; i < points.Count; i++)
                {
                    Vector2 p = points[pass == 0 ? i : points.Count - 1 - i];
                    while (hull.Count >= start + 2 && Calc.Cross(hull[hull.Count - 1] - hull[hull.Count - 2], p - hull[hull.Count - 2]) <= 0)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }
            return hull;
        }

        public Vector2 GetCentroid()
        {
            float area = 0;
            Vector2 sum = Vector2.Zero, mean = Vector2.Zero;
            for (int i = 0; i < Count; i++)
            {
                Vector2 a = this[i], b = this[(i + 1) % Count];
                float cross = Calc.Cross(a, b);
                area += cross;
                sum += (a + b) * cross;
                mean += a / Count;
            }
            return area == 0 ? mean : sum / (3 * area);
        }

        /// <summary>A copy moved so that its centroid is the origin.</summary>
        internal Vector2[] Centred()
        {
            Vector2 c = GetCentroid();
            Vector2[] result = new Vector2[Count];
            for (int i = 0; i < Count; i++) result[i] = this[i] - c;
            return result;
        }

        /// <summary>Moment of inertia about the centroid for the given mass.</summary>
        internal float Inertia(float mass)
        {
            Vector2[] v = Centred();
            float num = 0, den = 0;
            for (int i = 0; i < v.Length; i++)
            {
                Vector2 a = v[i], b = v[(i + 1) % v.Length];
                float cross = Math.Abs(Calc.Cross(a, b));
                num += cross * (Vector2.Dot(a, a) + Vector2.Dot(a, b) + Vector2.Dot(b, b));
                den += cross;
            }
            return den == 0 ? 0 : mass * num / (6 * den);
        }
    }
}
