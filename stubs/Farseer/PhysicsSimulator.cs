// Small replacement of Farseer Physics 2.x, own code written from its callers (not Farseer): the simulator.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>Steps bodies: forces and drag, contacts (sequential impulses), joints, springs.</summary>
    public class PhysicsSimulator
    {
        /// <summary>
        /// Both iteration counts are fixed here, whereas Farseer's simulator has an Iterations
        /// property the game can set.
        /// </summary>
        const int VelocityIterations = 20, PositionIterations = 4;
        internal readonly List<Body> bodies = new List<Body>();
        internal readonly List<Geom> geoms = new List<Geom>();
        internal readonly List<Joint> joints = new List<Joint>();
        internal readonly List<LinearSpring> springs = new List<LinearSpring>();
        readonly List<Arbiter> arbiters = new List<Arbiter>();

        public PhysicsSimulator() : this(Vector2.Zero) { }

        public PhysicsSimulator(Vector2 gravity)
        {
            Gravity = gravity;
            BroadPhaseCollider = new SweepAndPruneCollider(this);
        }

        public Vector2 Gravity { get; set; }
        public IBroadPhaseCollider BroadPhaseCollider { get; set; }

        /// <summary>
        /// Removal takes effect at once in this stub, and every joint and spring that uses the body
        /// goes with it; Farseer instead queues removed items and drops them during the next
        /// Update.
        /// </summary>
        public void Remove(Body body)
        {
            body.inSim = false;
            bodies.Remove(body);
            joints.RemoveAll(j => j.Uses(body));
            springs.RemoveAll(s => s.body1 == body || s.body2 == body);
        }

        public void Remove(Geom geom) { geom.inSim = false; geoms.Remove(geom); }

        public void Remove(LinearSpring spring) { springs.Remove(spring); }

        public void Update(float dt)
        {
            foreach (LinearSpring s in springs) s.ApplyForce();
            foreach (Body b in bodies)
            {
                b.v0 = b.LinearVelocity;
                b.w0 = b.AngularVelocity;
                if (b.IsStatic) continue;
                b.LinearVelocity = (b.LinearVelocity + (Gravity + b.force * b.InvMass) * dt) / (1 + b.LinearDragCoefficient * b.InvMass * dt);
                b.AngularVelocity = (b.AngularVelocity + b.torque * b.InvInertia * dt) / (1 + b.RotationalDragCoefficient * b.InvInertia * dt);
            }
            foreach (Geom g in geoms) g.UpdateWorld();
            arbiters.Clear();
            BroadPhaseCollider.Update();
            arbiters.RemoveAll(a => !a.Live);
            foreach (Arbiter a in arbiters) a.PreStep();
            for (int i = 0; i < VelocityIterations; i++)
            {
                foreach (Joint j in joints) j.SolveVelocity();
                foreach (Arbiter a in arbiters) a.Solve();
            }
            foreach (Body b in bodies)
            {
                if (b.IsStatic) continue;
                b.Position += b.LinearVelocity * dt;
                b.Rotation += b.AngularVelocity * dt;
            }
            for (int i = 0; i < PositionIterations; i++)
                foreach (Joint j in joints) j.SolvePosition();
            foreach (Arbiter a in arbiters) a.Correct();
            foreach (Body b in bodies) { b.ClearForce(); b.torque = 0; }
        }

        /// <summary>Narrow phase of one broad-phase pair: filters, contacts, handlers, response.</summary>
        internal void Collide(Geom a, Geom b)
        {
            if (!a.inSim || !b.inSim || a.Body == b.Body || !a.CollisionEnabled || !b.CollisionEnabled) return;
            if (a.Body.IsStatic && b.Body.IsStatic) return;
            if (a.CollisionGroup != 0 && a.CollisionGroup == b.CollisionGroup) return;
            if ((a.CollidesWith & b.CollisionCategories) == 0 && (b.CollidesWith & a.CollisionCategories) == 0) return;
            ContactList contacts = Geom.Detect(a, b);
            if (contacts == null) return;
            bool respond = a.Report(b, contacts) & b.Report(a, contacts);
            if (respond && a.CollisionResponseEnabled && b.CollisionResponseEnabled) arbiters.Add(new Arbiter(a, b, contacts));
        }
    }

    /// <summary>Contact constraints between two touching geoms for one step.</summary>
    class Arbiter
    {
        readonly Geom ga, gb;
        readonly Body a, b;
        readonly ContactList contacts;
        readonly float e, mu;
        Vector2[] ra, rb;
        float[] kn, kt, pn, pt, bias;

        public Arbiter(Geom ga, Geom gb, ContactList contacts)
        {
            this.ga = ga; this.gb = gb; a = ga.Body; b = gb.Body; this.contacts = contacts;
            e = (ga.RestitutionCoefficient + gb.RestitutionCoefficient) / 2;
            mu = (ga.FrictionCoefficient + gb.FrictionCoefficient) / 2;
        }

        public bool Live { get { return ga.inSim && gb.inSim; } }

        public void PreStep()
        {
            int n = contacts.Count;
            ra = new Vector2[n]; rb = new Vector2[n]; kn = new float[n]; kt = new float[n]; pn = new float[n]; pt = new float[n]; bias = new float[n];
            for (int i = 0; i < n; i++)
            {
                Vector2 nrm = contacts[i].Normal, t = new Vector2(-nrm.Y, nrm.X);
                ra[i] = contacts[i].Position - a.Position;
                rb[i] = contacts[i].Position - b.Position;
                kn[i] = Calc.Mass(a, ra[i], b, rb[i], nrm);
                kt[i] = Calc.Mass(a, ra[i], b, rb[i], t);
                float vn0 = Vector2.Dot(b.v0 + Calc.Cross(b.w0, rb[i]) - a.v0 - Calc.Cross(a.w0, ra[i]), nrm);
                bias[i] = vn0 < 0 ? -e * vn0 : 0;
            }
        }

        public void Solve()
        {
            for (int i = 0; i < contacts.Count; i++)
            {
                if (kn[i] <= 0) continue;
                Vector2 nrm = contacts[i].Normal, t = new Vector2(-nrm.Y, nrm.X);
                float vn = Vector2.Dot(b.VelocityAt(rb[i]) - a.VelocityAt(ra[i]), nrm);
                float p = Math.Max(pn[i] + (bias[i] - vn) / kn[i], 0), dp = p - pn[i];
                pn[i] = p;
                Apply(nrm * dp, i);
                float vt = Vector2.Dot(b.VelocityAt(rb[i]) - a.VelocityAt(ra[i]), t);
                float q = Math.Clamp(pt[i] - vt / kt[i], -mu * pn[i], mu * pn[i]), dq = q - pt[i];
                pt[i] = q;
                Apply(t * dq, i);
            }
        }

        void Apply(Vector2 impulse, int i)
        {
            a.ApplyAt(-impulse, ra[i]);
            b.ApplyAt(impulse, rb[i]);
        }

        /// <summary>Pushes the bodies apart by most of what still overlaps after the step.</summary>
        public void Correct()
        {
            float im = a.InvMass + b.InvMass;
            ga.UpdateWorld(); gb.UpdateWorld();
            ContactList now = im > 0 ? Geom.Detect(ga, gb) : null;
            if (now == null) return;
            float depth = 0;
            foreach (Contact c in now) depth = Math.Max(depth, -c.Separation);
            Vector2 d = now[0].Normal * (0.8f * depth / im);
            a.Position -= d * a.InvMass;
            b.Position += d * b.InvMass;
        }
    }

    static class Calc
    {
        public static float Cross(Vector2 a, Vector2 b) { return a.X * b.Y - a.Y * b.X; }
        public static Vector2 Cross(float w, Vector2 r) { return new Vector2(-w * r.Y, w * r.X); }

        public static Vector2 Rotate(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
        }

        /// <summary>Effective mass (inverse) of two bodies along a direction at the given arms.</summary>
        public static float Mass(Body a, Vector2 ra, Body b, Vector2 rb, Vector2 n)
        {
            float ca = Cross(ra, n), cb = Cross(rb, n);
            return a.InvMass + b.InvMass + a.InvInertia * ca * ca + b.InvInertia * cb * cb;
        }
    }
}
