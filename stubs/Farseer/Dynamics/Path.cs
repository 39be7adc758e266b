// Small replacement of Farseer Physics 2.x, own code written from its callers (not Farseer): a chain of bodies.
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>Links made by ComplexFactory.CreateChain, first at the chain's start.</summary>
    public class Path
    {
        readonly PhysicsSimulator simulator;
        readonly float linkWidth, linkHeight;

        internal Path(PhysicsSimulator simulator, float linkWidth, float linkHeight)
        {
            this.simulator = simulator;
            this.linkWidth = linkWidth;
            this.linkHeight = linkHeight;
        }

        public List<Body> Bodies { get; } = new List<Body>();
        public List<Geom> Geoms { get; } = new List<Geom>();

        /// <summary>Gives every link a rectangle geom of the link size.</summary>
        public void CreateGeoms()
        {
            foreach (Body b in Bodies)
                Geoms.Add(GeomFactory.Instance.CreateRectangleGeom(simulator, b, linkWidth, linkHeight));
        }
    }
}
