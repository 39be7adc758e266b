// Small replacement of Farseer Physics 2.x, own code written from its callers (not Farseer): collision shapes.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>Called while two geoms touch, the geom holding the handler first; false skips the response.</summary>
    public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

    /// <summary>A touching point; Normal points from the first geom to the second, Separation is negative when overlapping.</summary>
    public class Contact
    {
        public Vector2 Position;
        public Vector2 Normal;
        public float Separation;

        internal Contact(Vector2 position, Vector2 normal, float separation)
        {
            Position = position; Normal = normal; Separation = separation;
        }
    }

    public class ContactList : List<Contact> { }

    /// <summary>A circle or a convex polygon (centred on its body) attached to a body.</summary>
    public class Geom
    {
        readonly float radius;
        readonly Vector2[] local;
        internal Vector2[] world, normals;
        internal Vector2 min, max;
        internal bool inSim;

        /// <summary>
        /// A null outline makes a circle, and the tests below treat any other outline as a convex
        /// polygon; Farseer's own geoms collide through distance grids and also handle concave
        /// outlines.
        /// </summary>
        internal Geom(Body body, float radius, Vector2[] local)
        {
            Body = body;
            this.radius = radius;
            this.local = local;
            if (local != null) { world = new Vector2[local.Length]; normals = new Vector2[local.Length]; }
        }

        public Body Body { get; }
        public object Tag { get; set; }
        public CollisionCategory CollisionCategories { get; set; } = CollisionCategory.Cat1;
        public CollisionCategory CollidesWith { get; set; } = CollisionCategory.All;
        public int CollisionGroup { get; set; }
        public float RestitutionCoefficient { get; set; }
        public float FrictionCoefficient { get; set; }
        public bool CollisionEnabled { get; set; } = true;
        public bool CollisionResponseEnabled { get; set; } = true;
        public event CollisionEventHandler OnCollision;

        /// <summary>True while this geom overlaps the other, whatever their categories.</summary>
        public bool Collide(Geom geometry)
        {
            UpdateWorld(); geometry.UpdateWorld();
            return Detect(this, geometry) != null;
        }

        /// <summary>
        /// Every handler added runs, and the contact response is skipped if any of them returns
        /// false; Farseer calls its OnCollision delegate field directly, so there only the last
        /// handler's result counts.
        /// </summary>
        internal bool Report(Geom other, ContactList contacts)
        {
            bool result = true;
            if (OnCollision != null)
                foreach (CollisionEventHandler handler in OnCollision.GetInvocationList())
                    result &= handler(this, other, contacts);
            return result;
        }

        internal void UpdateWorld()
        {
            Vector2 p = Body.Position;
            if (local == null) { min = p - new Vector2(radius, radius); max = p + new Vector2(radius, radius); return; }
            min = new Vector2(float.MaxValue, float.MaxValue); max = -min;
            for (int i = 0; i < local.Length; i++)
            {
                world[i] = p + Calc.Rotate(local[i], Body.Rotation);
                min = Vector2.Min(min, world[i]); max = Vector2.Max(max, world[i]);
            }
            for (int i = 0; i < local.Length; i++)
            {
                Vector2 e = world[(i + 1) % world.Length] - world[i];
                normals[i] = Vector2.Normalize(new Vector2(e.Y, -e.X));
            }
        }

        /// <summary>Contacts of two geoms whose world shapes are up to date, or null when apart.</summary>
        internal static ContactList Detect(Geom a, Geom b)
        {
            if (a.min.X > b.max.X || b.min.X > a.max.X || a.min.Y > b.max.Y || b.min.Y > a.max.Y) return null;
            if (a.local == null && b.local == null) return Circles(a, b);
            if (a.local == null) return Flip(PolygonCircle(b, a));
            if (b.local == null) return PolygonCircle(a, b);
            return Polygons(a, b);
        }

        static ContactList One(Vector2 position, Vector2 normal, float separation)
        {
            return new ContactList { new Contact(position, normal, separation) };
        }

        static ContactList Flip(ContactList list)
        {
            if (list != null) foreach (Contact c in list) c.Normal = -c.Normal;
            return list;
        }

        static ContactList Circles(Geom a, Geom b)
        {
            Vector2 d = b.Body.Position - a.Body.Position;
            float dist = d.Length(), sep = dist - a.radius - b.radius;
            if (sep > 0) return null;
            Vector2 n = dist > 0 ? d / dist : new Vector2(1, 0);
            return One(a.Body.Position + n * a.radius, n, sep);
        }

        static ContactList PolygonCircle(Geom p, Geom c)
        {
            if (p.world.Length < 3) return null;
            Vector2 centre = c.Body.Position;
            int face = 0;
            float best = float.MinValue;
            for (int i = 0; i < p.world.Length; i++)
            {
                float s = Vector2.Dot(p.normals[i], centre - p.world[i]);
                if (s > best) { best = s; face = i; }
            }
            if (best <= 0) return One(centre - p.normals[face] * c.radius, p.normals[face], best - c.radius);
            Vector2 closest = centre;
            float distSq = float.MaxValue;
            for (int i = 0; i < p.world.Length; i++)
            {
                Vector2 v1 = p.world[i], e = p.world[(i + 1) % p.world.Length] - v1;
                float t = Math.Clamp(Vector2.Dot(centre - v1, e) / e.LengthSquared(), 0, 1);
                Vector2 q = v1 + e * t;
                if ((centre - q).LengthSquared() < distSq) { distSq = (centre - q).LengthSquared(); closest = q; }
            }
            float dist = (float)Math.Sqrt(distSq);
            if (dist > c.radius) return null;
            Vector2 n = (centre - closest) / dist;
            return One(closest, n, dist - c.radius);
        }

        static float MaxSeparation(Geom a, Geom b, out int face)
        {
            face = 0;
            float best = float.MinValue;
            for (int i = 0; i < a.world.Length; i++)
            {
                float s = float.MaxValue;
                foreach (Vector2 v in b.world) s = Math.Min(s, Vector2.Dot(a.normals[i], v - a.world[i]));
                if (s > best) { best = s; face = i; }
            }
            return best;
        }

        /// <summary>Separating axes; the incident edge clipped to the reference face gives up to two points.</summary>
        static ContactList Polygons(Geom a, Geom b)
        {
            if (a.world.Length < 3 || b.world.Length < 3) return null;
            float sa = MaxSeparation(a, b, out int fa);
            if (sa > 0) return null;
            float sb = MaxSeparation(b, a, out int fb);
            if (sb > 0) return null;
            bool flip = sb > sa * 0.95f;
            Geom r = flip ? b : a, inc = flip ? a : b;
            int f = flip ? fb : fa;
            Vector2 n = r.normals[f], v1 = r.world[f], v2 = r.world[(f + 1) % r.world.Length];
            int ie = 0;
            for (int i = 1; i < inc.world.Length; i++)
                if (Vector2.Dot(inc.normals[i], n) < Vector2.Dot(inc.normals[ie], n)) ie = i;
            Vector2 p1 = inc.world[ie], p2 = inc.world[(ie + 1) % inc.world.Length];
            Vector2 t = Vector2.Normalize(v2 - v1);
            if (!Clip(ref p1, ref p2, -t, -Vector2.Dot(t, v1)) || !Clip(ref p1, ref p2, t, Vector2.Dot(t, v2))) return null;
            // a point just short of touching still counts, so a flat face rests on two points instead of rocking
            Vector2 size = Vector2.Min(a.max - a.min, b.max - b.min);
            float margin = 0.01f * Math.Min(size.X, size.Y);
            ContactList list = new ContactList();
            foreach (Vector2 p in new[] { p1, p2 })
            {
                float s = Vector2.Dot(n, p - v1);
                if (s <= margin) list.Add(new Contact(p, flip ? -n : n, s));
            }
            return list.Count > 0 ? list : null;
        }

        /// <summary>Keeps the part of segment q1-q2 where dot(d, q) &lt;= o.</summary>
        static bool Clip(ref Vector2 q1, ref Vector2 q2, Vector2 d, float o)
        {
            float d1 = Vector2.Dot(d, q1) - o, d2 = Vector2.Dot(d, q2) - o;
            if (d1 > 0 && d2 > 0) return false;
            if (d1 > 0) q1 += (q2 - q1) * (d1 / (d1 - d2));
            else if (d2 > 0) q2 += (q1 - q2) * (d2 / (d2 - d1));
            return true;
        }
    }
}
