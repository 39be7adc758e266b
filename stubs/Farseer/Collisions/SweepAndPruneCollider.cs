// Small replacement of Farseer Physics 2.x, own code written from its callers (not Farseer): the broad phase.
using System;

namespace FarseerGames.FarseerPhysics.Collisions
{
    public interface IBroadPhaseCollider
    {
        /// <summary>Hands every pair of geoms whose boxes overlap to the simulator's narrow phase.</summary>
        void Update();
    }

    /// <summary>Sorts the geoms' boxes along X and sweeps them for overlaps.</summary>
    public class SweepAndPruneCollider : IBroadPhaseCollider
    {
        readonly PhysicsSimulator simulator;

        public SweepAndPruneCollider(PhysicsSimulator physicsSimulator) { simulator = physicsSimulator; }

        public void Update()
        {
            Geom[] sorted = simulator.geoms.ToArray();
            Array.Sort(sorted, (p, q) => p.min.X.CompareTo(q.min.X));
            for (int i = 0; i < sorted.Length; i++)
                for (int j = i + 1; j < sorted.Length && sorted[j].min.X <= sorted[i].max.X; j++)
                    if (sorted[j].min.Y <= sorted[i].max.Y && sorted[i].min.Y <= sorted[j].max.Y)
                        simulator.Collide(sorted[i], sorted[j]);
        }
    }
}
