// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.PhysicsSimulator), written from the callers.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>
    /// Steps the bodies, geoms and joints the factories add to it.
    /// </summary>
    public class PhysicsSimulator
    {
        /// <summary>
        /// Overlap left in place so resting contacts stay touching from step to step.
        /// </summary>
        private const float SLOP = 0.1f;

        internal List<Body> _bodies = new List<Body>();
        internal List<Geom> _geoms = new List<Geom>();
        internal List<Joint> _joints = new List<Joint>();
        private Vector2 _gravity;

        /// <summary>
        /// A touching pair whose response is resolved this step.
        /// </summary>
        private class Pair
        {
            public Geom A, B;
            public Vector2 Normal;
            public float Depth, Target, Friction, NormalImpulse, TangentImpulse;
        }

        public PhysicsSimulator(Vector2 gravity)
        {
            _gravity = gravity;
            MaxContactsToDetect = 3;
            MaxContactsToResolve = 2;
            Iterations = 5;
            BiasFactor = 0.8f;
        }

        /// <summary>
        /// Kept as settings; every touching pair yields one contact.
        /// </summary>
        public int MaxContactsToDetect { get; set; }
        public int MaxContactsToResolve { get; set; }
        /// <summary>
        /// Passes of the contact and joint solver per step.
        /// </summary>
        public int Iterations { get; set; }
        /// <summary>
        /// Fraction of overlap and joint error corrected per step.
        /// </summary>
        public float BiasFactor { get; set; }

        public void Remove(Joint joint)
        {
            _joints.Remove(joint);
        }

        /// <summary>
        /// The first enabled geom, in the order made, that holds the point; null if none.
        /// </summary>
        public Geom Collide(Vector2 point)
        {
            foreach (Geom geom in _geoms)
            {
                if (geom.CollisionEnabled && geom.Body.Enabled && geom.contains(point))
                    return geom;
            }
            return null;
        }

        /// <summary>
        /// Forces and gravity into velocities, contacts (handlers, then response) and joints,
        /// velocities into positions, then forces and torques are cleared. Handlers may add
        /// bodies and geoms or remove joints; those count from the next step.
        /// </summary>
        public void Update(float dt)
        {
            if (dt <= 0) return;

            foreach (Body body in _bodies)
            {
                if (!body.moves) continue;
                Vector2 acceleration = body._force * body.inverseMass;
                if (!body.IgnoreGravity) acceleration += _gravity;
                body._linearVelocity += acceleration * dt;
                body._angularVelocity += body._torque * body.inverseInertia * dt;
            }

            List<Pair> pairs = findPairs(dt);

            Joint[] joints = _joints.ToArray();
            for (int i = 0; i < Iterations; i++)
            {
                foreach (Pair pair in pairs) solve(pair);
                foreach (Joint joint in joints) joint.solve(BiasFactor / dt);
            }

            foreach (Body body in _bodies)
            {
                if (!body.moves) continue;
                body._position += body._linearVelocity * dt;
                body._rotation += body._angularVelocity * dt;
            }

            foreach (Pair pair in pairs)
            {
                Body a = pair.A.Body, b = pair.B.Body;
                float ma = a.inverseMass, mb = b.inverseMass;
                if (ma + mb == 0) continue;
                Vector2 push = pair.Normal * (BiasFactor * Math.Max(pair.Depth - SLOP, 0) / (ma + mb));
                a._position += push * ma;
                b._position -= push * mb;
            }

            foreach (Body body in _bodies)
            {
                body.ClearForce();
                body.ClearTorque();
            }
        }

        /// <summary>
        /// Finds the touching pairs, calls both handlers, and returns the pairs to push apart.
        /// </summary>
        private List<Pair> findPairs(float dt)
        {
            // Only enabled geoms take part. Sorted by their left edges, each is tried against those
            // starting before its right edge.
            Geom[] geoms = _geoms.FindAll(g => g.CollisionEnabled && g.Body.Enabled).ToArray();
            foreach (Geom geom in geoms) geom.updateWorld();
            Array.Sort(geoms, (p, q) => p._min.X.CompareTo(q._min.X));
            float restingSpeed = 2 * _gravity.Length() * dt;

            List<Pair> pairs = new List<Pair>();
            for (int i = 0; i < geoms.Length; i++)
            {
                for (int j = i + 1; j < geoms.Length && geoms[j]._min.X <= geoms[i]._max.X; j++)
                {
                    // As Farseer orders its arbiters: the geom made first is a, and its handler is
                    // called first.
                    Geom a = geoms[i], b = geoms[j];
                    if (b._id < a._id) { a = geoms[j]; b = geoms[i]; }
                    // As in Farseer 2, a pair is skipped only when neither side's categories are in
                    // the other's CollidesWith: a player's melee sensor (CollidesWith Cat6 only)
                    // still meets the other players, whose CollidesWith holds its category.
                    if (a.Body == b.Body || (a.Body.IsStatic && b.Body.IsStatic)
                        || ((a.CollisionCategories & b.CollidesWith) == 0 && (b.CollisionCategories & a.CollidesWith) == 0)
                        || a._max.Y < b._min.Y || b._max.Y < a._min.Y)
                        continue;

                    // With no handler to call and no response, touching changes nothing.
                    if (a.CollisionHandler == null && b.CollisionHandler == null
                        && !(a.CollisionResponseEnabled && b.CollisionResponseEnabled))
                        continue;

                    Vector2 normal;
                    float depth;
                    if (!Geom.overlap(a, b, out normal, out depth)) continue;

                    bool respond = true;
                    if (a.CollisionHandler != null)
                        respond &= a.CollisionHandler(a, b, new ContactList { new Contact(normal) });
                    if (b.CollisionHandler != null)
                        respond &= b.CollisionHandler(b, a, new ContactList { new Contact(-normal) });
                    if (!respond || !a.CollisionResponseEnabled || !b.CollisionResponseEnabled) continue;

                    Pair pair = new Pair { A = a, B = b, Normal = normal, Depth = depth };
                    pair.Friction = (float)Math.Sqrt(a.FrictionCoefficient * b.FrictionCoefficient);
                    float approach = -Vector2.Dot(a.Body._linearVelocity - b.Body._linearVelocity, normal);
                    // Slow approaches (a body settling under gravity) don't bounce.
                    if (approach > restingSpeed)
                        pair.Target = approach * Math.Max(a.RestitutionCoefficient, b.RestitutionCoefficient);
                    pairs.Add(pair);
                }
            }
            return pairs;
        }

        /// <summary>
        /// One pass over a contact: clamped normal impulse towards the target separating speed,
        /// then friction limited by it.
        /// </summary>
        private void solve(Pair pair)
        {
            Body a = pair.A.Body, b = pair.B.Body;
            float ma = a.inverseMass, mb = b.inverseMass;
            if (ma + mb == 0) return;

            float speed = Vector2.Dot(a._linearVelocity - b._linearVelocity, pair.Normal);
            float total = Math.Max(pair.NormalImpulse + (pair.Target - speed) / (ma + mb), 0);
            Vector2 impulse = pair.Normal * (total - pair.NormalImpulse);
            pair.NormalImpulse = total;

            Vector2 tangent = new Vector2(-pair.Normal.Y, pair.Normal.X);
            Vector2 velocity = a._linearVelocity + impulse * ma - b._linearVelocity - impulse * mb;
            float limit = pair.Friction * pair.NormalImpulse;
            total = MathHelper.Clamp(pair.TangentImpulse - Vector2.Dot(velocity, tangent) / (ma + mb), -limit, limit);
            impulse += tangent * (total - pair.TangentImpulse);
            pair.TangentImpulse = total;

            a._linearVelocity += impulse * ma;
            b._linearVelocity -= impulse * mb;
        }
    }
}
