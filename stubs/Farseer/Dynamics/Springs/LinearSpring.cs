// Small replacement of Farseer Physics 2.x, own code written from its callers (not Farseer): a spring.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics.Springs
{
    /// <summary>Pulls two body points toward the distance they had when it was made.</summary>
    public class LinearSpring
    {
        internal readonly Body body1, body2;
        readonly Vector2 attach1, attach2;
        /// <summary>
        /// The rest length and the spring and damping constants are fixed at creation here, while
        /// Farseer's LinearSpring exposes them as settable properties.
        /// </summary>
        readonly float restLength, springConstant, dampingConstant;

        internal LinearSpring(Body body1, Vector2 attachPoint1, Body body2, Vector2 attachPoint2, float springConstant, float dampingConstant)
        {
            this.body1 = body1; this.body2 = body2;
            attach1 = attachPoint1; attach2 = attachPoint2;
            this.springConstant = springConstant;
            this.dampingConstant = dampingConstant;
            restLength = (body2.Position + Calc.Rotate(attach2, body2.Rotation) - body1.Position - Calc.Rotate(attach1, body1.Rotation)).Length();
        }

        internal void ApplyForce()
        {
            Vector2 r1 = Calc.Rotate(attach1, body1.Rotation), r2 = Calc.Rotate(attach2, body2.Rotation);
            Vector2 d = body2.Position + r2 - body1.Position - r1;
            float length = d.Length();
            if (length == 0) return;
            Vector2 n = d / length;
            float relative = Vector2.Dot(body2.VelocityAt(r2) - body1.VelocityAt(r1), n);
            Vector2 f = n * (springConstant * (length - restLength) + dampingConstant * relative);
            body1.force += f; body1.torque += Calc.Cross(r1, f);
            body2.force -= f; body2.torque -= Calc.Cross(r2, f);
        }
    }
}
