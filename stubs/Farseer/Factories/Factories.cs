// Small replacement of Farseer Physics 2.x, own code written from its callers (not Farseer): the factories.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Factories
{
    public enum LinkType { RevoluteJoint }

    /// <summary>Makes bodies (origin at their centre of mass) and adds them to the simulator.</summary>
    public class BodyFactory
    {
        public static BodyFactory Instance { get; } = new BodyFactory();

        public Body CreateRectangleBody(PhysicsSimulator physicsSimulator, float width, float height, float mass)
        {
            return Add(physicsSimulator, new Body(mass, mass * (width * width + height * height) / 12));
        }

        public Body CreateCircleBody(PhysicsSimulator physicsSimulator, float radius, float mass)
        {
            return Add(physicsSimulator, new Body(mass, mass * radius * radius / 2));
        }

        public Body CreatePolygonBody(PhysicsSimulator physicsSimulator, Vertices vertices, float mass)
        {
            return Add(physicsSimulator, new Body(mass, vertices.Inertia(mass)));
        }

        static Body Add(PhysicsSimulator simulator, Body body)
        {
            body.inSim = true;
            simulator.bodies.Add(body);
            return body;
        }
    }

    /// <summary>Makes geoms centred on their body and adds them to the simulator.</summary>
    public class GeomFactory
    {
        public static GeomFactory Instance { get; } = new GeomFactory();

        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height)
        {
            Vector2[] corners = { new Vector2(-width / 2, -height / 2), new Vector2(width / 2, -height / 2), new Vector2(width / 2, height / 2), new Vector2(-width / 2, height / 2) };
            return Add(physicsSimulator, new Geom(body, 0, corners));
        }

        /// <summary>An exact circle; numberOfEdges is not needed.</summary>
        public Geom CreateCircleGeom(PhysicsSimulator physicsSimulator, Body body, float radius, int numberOfEdges)
        {
            return Add(physicsSimulator, new Geom(body, radius, null));
        }

        /// <summary>The convex hull of the vertices, centred on its centroid; collisionGridSize is not needed.</summary>
        public Geom CreatePolygonGeom(PhysicsSimulator physicsSimulator, Body body, Vertices vertices, float collisionGridSize)
        {
            return Add(physicsSimulator, new Geom(body, 0, Vertices.Hull(new List<Vector2>(vertices)).Centred()));
        }

        static Geom Add(PhysicsSimulator simulator, Geom geom)
        {
            geom.inSim = true;
            simulator.geoms.Add(geom);
            geom.UpdateWorld();
            return geom;
        }
    }

    public class JointFactory
    {
        public static JointFactory Instance { get; } = new JointFactory();

        /// <summary>Pins the body's point now at anchor (world) to that world point.</summary>
        public FixedRevoluteJoint CreateFixedRevoluteJoint(PhysicsSimulator physicsSimulator, Body body, Vector2 anchor)
        {
            FixedRevoluteJoint joint = new FixedRevoluteJoint(body, anchor);
            physicsSimulator.joints.Add(joint);
            return joint;
        }
    }

    public class SpringFactory
    {
        public static SpringFactory Instance { get; } = new SpringFactory();

        /// <summary>Attach points are in each body's own frame; the rest length is their distance now.</summary>
        public LinearSpring CreateLinearSpring(PhysicsSimulator physicsSimulator, Body body1, Vector2 attachPoint1, Body body2, Vector2 attachPoint2, float springConstant, float dampingConstant)
        {
            LinearSpring spring = new LinearSpring(body1, attachPoint1, body2, attachPoint2, springConstant, dampingConstant);
            physicsSimulator.springs.Add(spring);
            return spring;
        }
    }

    public class ComplexFactory
    {
        public static ComplexFactory Instance { get; } = new ComplexFactory();

        /// <summary>
        /// Links (rectangle bodies of linkWidth by linkHeight and linkMass, turned along the chain) whose centres run
        /// from start to end, about linkWidth + linkGap apart, each joined to the next at the midpoint between them.
        /// </summary>
        public Path CreateChain(PhysicsSimulator physicsSimulator, Vector2 start, Vector2 end, float linkWidth, float linkHeight, float linkMass, float linkGap, LinkType type)
        {
            Path path = new Path(physicsSimulator, linkWidth, linkHeight);
            Vector2 span = end - start;
            int steps = Math.Max(1, (int)Math.Round(span.Length() / (linkWidth + linkGap)));
            float angle = (float)Math.Atan2(span.Y, span.X);
            for (int i = 0; i <= steps; i++)
            {
                Body link = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, linkWidth, linkHeight, linkMass);
                link.Position = start + span * ((float)i / steps);
                link.Rotation = angle;
                if (i > 0)
                {
                    Body previous = path.Bodies[i - 1];
                    physicsSimulator.joints.Add(new RevoluteJoint(previous, link, (previous.Position + link.Position) / 2));
                }
                path.Bodies.Add(link);
            }
            return path;
        }
    }
}
