// Stand-in for Farseer Physics 2.x (body, geom and joint factories), written from the callers.
// BodyFactory sits in Dynamics and GeomFactory in Collisions because SimpleEntityReader reaches
// them with only those namespaces imported.
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// Makes bodies centred on their position and adds them to the simulator.
    /// </summary>
    public class BodyFactory
    {
        private static readonly BodyFactory _instance = new BodyFactory();

        public static BodyFactory Instance
        {
            get { return _instance; }
        }

        public Body CreateRectangleBody(PhysicsSimulator physicsSimulator, float width, float height, float mass)
        {
            return add(physicsSimulator, mass, mass * (width * width + height * height) / 12);
        }

        public Body CreateCircleBody(PhysicsSimulator physicsSimulator, float radius, float mass)
        {
            return add(physicsSimulator, mass, mass * radius * radius / 2);
        }

        private Body add(PhysicsSimulator physicsSimulator, float mass, float momentOfInertia)
        {
            Body body = new Body();
            body.Mass = mass;
            body.InverseMomentOfInertia = 1 / momentOfInertia;
            physicsSimulator._bodies.Add(body);
            return body;
        }
    }
}

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// Makes geoms on a body (offsets in the body's frame) and adds them to the simulator.
    /// </summary>
    public class GeomFactory
    {
        private static readonly GeomFactory _instance = new GeomFactory();

        public static GeomFactory Instance
        {
            get { return _instance; }
        }

        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height)
        {
            return CreateRectangleGeom(physicsSimulator, body, width, height, Vector2.Zero, 0);
        }

        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height, Vector2 offset, float rotationOffset)
        {
            float x = width / 2, y = height / 2;
            Vector2[] corners = { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
            return add(physicsSimulator, new Geom(body, corners, offset, rotationOffset));
        }

        public Geom CreateCircleGeom(PhysicsSimulator physicsSimulator, Body body, float radius, int edges)
        {
            return CreateCircleGeom(physicsSimulator, body, radius, edges, Vector2.Zero, 0);
        }

        /// <summary>
        /// A regular polygon of edges corners on the circle.
        /// </summary>
        public Geom CreateCircleGeom(PhysicsSimulator physicsSimulator, Body body, float radius, int edges, Vector2 offset, float rotationOffset)
        {
            Vector2[] corners = new Vector2[edges];
            for (int i = 0; i < edges; i++)
            {
                double angle = 2 * Math.PI * i / edges;
                corners[i] = new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
            return add(physicsSimulator, new Geom(body, corners, offset, rotationOffset));
        }

        /// <summary>
        /// The vertices are used as given; collisionGridCellSize is accepted and not needed here.
        /// </summary>
        public Geom CreatePolygonGeom(PhysicsSimulator physicsSimulator, Body body, Vertices vertices, Vector2 offset, float rotationOffset, float collisionGridCellSize)
        {
            return add(physicsSimulator, new Geom(body, vertices.ToArray(), offset, rotationOffset));
        }

        private Geom add(PhysicsSimulator physicsSimulator, Geom geom)
        {
            geom._id = physicsSimulator._geoms.Count;
            physicsSimulator._geoms.Add(geom);
            return geom;
        }
    }
}

namespace FarseerGames.FarseerPhysics.Factories
{
    /// <summary>
    /// Makes joints between two bodies, taken as they are placed now, and adds them to the
    /// simulator.
    /// </summary>
    public class JointFactory
    {
        private static readonly JointFactory _instance = new JointFactory();

        public static JointFactory Instance
        {
            get { return _instance; }
        }

        public RevoluteJoint CreateRevoluteJoint(PhysicsSimulator physicsSimulator, Body body1, Body body2, Vector2 initialAnchorPosition)
        {
            RevoluteJoint joint = new RevoluteJoint(body1, body2, initialAnchorPosition);
            physicsSimulator._joints.Add(joint);
            return joint;
        }

        public AngleJoint CreateAngleJoint(PhysicsSimulator physicsSimulator, Body body1, Body body2)
        {
            AngleJoint joint = new AngleJoint(body1, body2);
            physicsSimulator._joints.Add(joint);
            return joint;
        }
    }
}
