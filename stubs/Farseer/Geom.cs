// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.Collisions), written from the callers.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Enums;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// A polygon fixed to a body; circles are regular polygons.
    /// </summary>
    public class Geom
    {
        /// <summary>
        /// Called with the handler's own geom first; returning false cancels the response.
        /// </summary>
        public delegate bool CollisionHandlerDelegate(Geom geometry1, Geom geometry2, ContactList contactList);

        /// <summary>
        /// A plain field, so callers may also set it to null.
        /// </summary>
        public CollisionHandlerDelegate CollisionHandler;

        /// <summary>
        /// Order of making, set by the factory; of two meeting geoms the earlier one's handler is
        /// called first.
        /// </summary>
        internal int _id;
        private Body _body;
        private Vector2 _offset;
        private Vector2[] _local;
        internal Vector2[] _world;
        internal Vector2 _min, _max;

        /// <summary>
        /// The vertices are turned by rotationOffset and moved by offset into the body's frame.
        /// </summary>
        internal Geom(Body body, Vector2[] vertices, Vector2 offset, float rotationOffset)
        {
            _body = body;
            _offset = offset;
            _local = new Vector2[vertices.Length];
            _world = new Vector2[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                _local[i] = offset + Joint.rotate(vertices[i], rotationOffset);
            CollisionEnabled = CollisionResponseEnabled = true;
            CollisionCategories = CollidesWith = CollisionCategories.All;
            FrictionCoefficient = 0.5f;
        }

        public object Tag { get; set; }
        public bool CollisionEnabled { get; set; }
        /// <summary>
        /// Without response the handlers are still called but nothing is pushed.
        /// </summary>
        public bool CollisionResponseEnabled { get; set; }
        public CollisionCategories CollisionCategories { get; set; }
        public CollisionCategories CollidesWith { get; set; }
        public float FrictionCoefficient { get; set; }
        public float RestitutionCoefficient { get; set; }

        public Body Body
        {
            get { return _body; }
        }

        /// <summary>
        /// The geom's offset point in world coordinates.
        /// </summary>
        public Vector2 Position
        {
            get { return _body._position + Joint.rotate(_offset, _body._rotation); }
        }

        internal void updateWorld()
        {
            float c = (float)Math.Cos(_body._rotation), s = (float)Math.Sin(_body._rotation);
            _min = new Vector2(float.MaxValue);
            _max = new Vector2(float.MinValue);
            for (int i = 0; i < _local.Length; i++)
            {
                Vector2 v = _local[i];
                _world[i] = _body._position + new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
                _min = Vector2.Min(_min, _world[i]);
                _max = Vector2.Max(_max, _world[i]);
            }
        }

        /// <summary>
        /// Even-odd test, so concave outlines work too.
        /// </summary>
        internal bool contains(Vector2 point)
        {
            Vector2 p = Joint.rotate(point - _body._position, -_body._rotation);
            bool inside = false;
            for (int i = 0, j = _local.Length - 1; i < _local.Length; j = i++)
            {
                Vector2 a = _local[i], b = _local[j];
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < a.X + (p.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// Separating axes over both outlines' edges (world vertices must be current). The normal
        /// points from b towards a; depth is how far a must move along it to come free.
        /// </summary>
        internal static bool overlap(Geom a, Geom b, out Vector2 normal, out float depth)
        {
            normal = Vector2.Zero;
            depth = float.MaxValue;
            return edgeAxes(a._world, a, b, ref normal, ref depth) && edgeAxes(b._world, a, b, ref normal, ref depth);
        }

        private static bool edgeAxes(Vector2[] outline, Geom a, Geom b, ref Vector2 normal, ref float depth)
        {
            for (int i = 0; i < outline.Length; i++)
            {
                Vector2 p = outline[i], q = outline[(i + 1) % outline.Length];
                // Divided in double, so an axis-aligned edge gives an exact unit normal.
                double dx = q.X - p.X, dy = q.Y - p.Y, length = Math.Sqrt(dx * dx + dy * dy);
                if (length == 0) continue;
                Vector2 axis = new Vector2((float)(dy / length), (float)(-dx / length));
                float minA, maxA, minB, maxB;
                project(a._world, axis, out minA, out maxA);
                project(b._world, axis, out minB, out maxB);
                float forward = maxB - minA, back = maxA - minB;
                if (forward <= 0 || back <= 0) return false;
                if (forward < depth) { depth = forward; normal = axis; }
                if (back < depth) { depth = back; normal = -axis; }
            }
            return true;
        }

        private static void project(Vector2[] outline, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector2 v in outline)
            {
                float d = Vector2.Dot(v, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }
    }

    /// <summary>
    /// A touching point seen from one geom of the pair.
    /// </summary>
    public class Contact
    {
        private Vector2 _normal;

        internal Contact(Vector2 normal)
        {
            _normal = normal;
        }

        /// <summary>
        /// Unit normal from the other geom towards the handler's own geom.
        /// </summary>
        public Vector2 Normal
        {
            get { return _normal; }
        }
    }

    public class ContactList : List<Contact>
    {
    }

    public class Vertices : List<Vector2>
    {
        public Vertices(Vector2[] vertices) : base(vertices)
        {
        }
    }
}
