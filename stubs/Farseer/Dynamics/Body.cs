// Small replacement of Farseer Physics 2.x, own code written from its callers (not Farseer): a rigid body.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    public class Body
    {
        internal Vector2 force, v0;
        internal float torque, w0;
        internal bool inSim;

        internal Body(float mass, float momentOfInertia)
        {
            Mass = mass;
            MomentOfInertia = momentOfInertia;
        }

        /// <summary>
        /// Any mass is accepted here, and zero or less only makes the body immovable through
        /// InvMass; Farseer's Mass setter throws for zero.
        /// </summary>
        public float Mass { get; set; }
        public float MomentOfInertia { get; set; }
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 LinearVelocity { get; set; }
        public float AngularVelocity { get; set; }
        public bool IsStatic { get; set; }
        public float LinearDragCoefficient { get; set; } = 0.001f;
        public float RotationalDragCoefficient { get; set; } = 0.001f;

        internal float InvMass { get { return IsStatic || Mass <= 0 ? 0 : 1 / Mass; } }
        internal float InvInertia { get { return IsStatic || MomentOfInertia <= 0 ? 0 : 1 / MomentOfInertia; } }

        public void ApplyForce(Vector2 amount) { force += amount; }
        public void ApplyForce(ref Vector2 amount) { force += amount; }
        public void ApplyImpulse(Vector2 impulse) { LinearVelocity += impulse * InvMass; }
        public void ClearForce() { force = Vector2.Zero; }

        public void ResetDynamics()
        {
            LinearVelocity = v0 = Vector2.Zero;
            AngularVelocity = w0 = 0;
            force = Vector2.Zero;
            torque = 0;
        }

        internal void ApplyAt(Vector2 impulse, Vector2 arm)
        {
            LinearVelocity += impulse * InvMass;
            AngularVelocity += InvInertia * Calc.Cross(arm, impulse);
        }

        internal Vector2 VelocityAt(Vector2 arm) { return LinearVelocity + Calc.Cross(AngularVelocity, arm); }
    }
}
