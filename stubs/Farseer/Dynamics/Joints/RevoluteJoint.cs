// Small replacement of Farseer Physics 2.x, own code written from its callers (not Farseer): pin joints.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics.Joints
{
    public abstract class Joint
    {
        internal abstract bool Uses(Body body);
        internal abstract void SolveVelocity();
        internal abstract void SolvePosition();
    }

    /// <summary>Keeps one point of two bodies together; without a second body the point is fixed in the world.</summary>
    public class RevoluteJoint : Joint
    {
        readonly Body body1, body2;
        readonly Vector2 local1, local2;

        internal RevoluteJoint(Body body1, Body body2, Vector2 anchor)
        {
            this.body1 = body1;
            this.body2 = body2;
            local1 = Calc.Rotate(anchor - body1.Position, -body1.Rotation);
            local2 = body2 == null ? anchor : Calc.Rotate(anchor - body2.Position, -body2.Rotation);
        }

        internal override bool Uses(Body body) { return body == body1 || body == body2; }

        internal override void SolveVelocity()
        {
            Vector2 r1 = Calc.Rotate(local1, body1.Rotation), r2 = Arm2();
            Vector2 v2 = body2 == null ? Vector2.Zero : body2.VelocityAt(r2);
            Apply(Impulse(r1, r2, v2 - body1.VelocityAt(r1)), r1, r2, false);
        }

        /// <summary>
        /// Drift is removed here by moving positions directly in a separate pass; Farseer's
        /// RevoluteJoint instead feeds the error back as a bias velocity, tuned by BiasFactor and
        /// Softness, which this stub lacks.
        /// </summary>
        internal override void SolvePosition()
        {
            Vector2 r1 = Calc.Rotate(local1, body1.Rotation), r2 = Arm2();
            Vector2 p2 = body2 == null ? local2 : body2.Position + r2;
            Apply(Impulse(r1, r2, p2 - body1.Position - r1), r1, r2, true);
        }

        Vector2 Arm2() { return body2 == null ? Vector2.Zero : Calc.Rotate(local2, body2.Rotation); }

        /// <summary>Solves K P = -error, K the 2x2 effective mass of the point.</summary>
        Vector2 Impulse(Vector2 r1, Vector2 r2, Vector2 error)
        {
            float m1 = body1.InvMass, i1 = body1.InvInertia;
            float m2 = body2 == null ? 0 : body2.InvMass, i2 = body2 == null ? 0 : body2.InvInertia;
            float k11 = m1 + m2 + i1 * r1.Y * r1.Y + i2 * r2.Y * r2.Y;
            float k12 = -i1 * r1.X * r1.Y - i2 * r2.X * r2.Y;
            float k22 = m1 + m2 + i1 * r1.X * r1.X + i2 * r2.X * r2.X;
            float det = k11 * k22 - k12 * k12;
            if (det == 0) return Vector2.Zero;
            return new Vector2(-(k22 * error.X - k12 * error.Y) / det, -(k11 * error.Y - k12 * error.X) / det);
        }

        void Apply(Vector2 p, Vector2 r1, Vector2 r2, bool position)
        {
            if (!position)
            {
                body1.ApplyAt(-p, r1);
                body2?.ApplyAt(p, r2);
                return;
            }
            body1.Position -= p * body1.InvMass;
            body1.Rotation -= body1.InvInertia * Calc.Cross(r1, p);
            if (body2 == null) return;
            body2.Position += p * body2.InvMass;
            body2.Rotation += body2.InvInertia * Calc.Cross(r2, p);
        }
    }

    public class FixedRevoluteJoint : RevoluteJoint
    {
        internal FixedRevoluteJoint(Body body, Vector2 anchor) : base(body, null, anchor) { }
    }
}
