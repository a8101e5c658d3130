// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.Dynamics joints), written from the callers.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// Ties two bodies together; the simulator solves it every step until it is removed.
    /// </summary>
    public abstract class Joint
    {
        private Body _body1, _body2;

        internal Joint(Body body1, Body body2)
        {
            _body1 = body1;
            _body2 = body2;
        }

        public Body Body1
        {
            get { return _body1; }
        }

        public Body Body2
        {
            get { return _body2; }
        }

        /// <summary>
        /// One velocity pass; bias is the fraction of the position error corrected per second.
        /// </summary>
        internal abstract void solve(float bias);

        internal static Vector2 rotate(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
        }
    }

    /// <summary>
    /// Pins a point of each body to the same place; the bodies may turn about it.
    /// </summary>
    public class RevoluteJoint : Joint
    {
        private Vector2 _localAnchor1, _localAnchor2;

        /// <summary>
        /// The anchor is in world coordinates, taken against the bodies' current placement.
        /// </summary>
        internal RevoluteJoint(Body body1, Body body2, Vector2 anchor)
            : base(body1, body2)
        {
            _localAnchor1 = rotate(anchor - body1.Position, -body1.Rotation);
            _localAnchor2 = rotate(anchor - body2.Position, -body2.Rotation);
        }

        internal override void solve(float bias)
        {
            Body a = Body1, b = Body2;
            float ma = a.inverseMass, mb = b.inverseMass, ia = a.inverseInertia, ib = b.inverseInertia;
            Vector2 ra = rotate(_localAnchor1, a._rotation), rb = rotate(_localAnchor2, b._rotation);
            Vector2 va = a._linearVelocity + new Vector2(-a._angularVelocity * ra.Y, a._angularVelocity * ra.X);
            Vector2 vb = b._linearVelocity + new Vector2(-b._angularVelocity * rb.Y, b._angularVelocity * rb.X);
            Vector2 rhs = -(vb - va + (b._position + rb - a._position - ra) * bias);

            float k11 = ma + mb + ia * ra.Y * ra.Y + ib * rb.Y * rb.Y;
            float k12 = -ia * ra.X * ra.Y - ib * rb.X * rb.Y;
            float k22 = ma + mb + ia * ra.X * ra.X + ib * rb.X * rb.X;
            float det = k11 * k22 - k12 * k12;
            if (det == 0) return;
            Vector2 p = new Vector2((k22 * rhs.X - k12 * rhs.Y) / det, (k11 * rhs.Y - k12 * rhs.X) / det);

            a._linearVelocity -= p * ma;
            a._angularVelocity -= ia * (ra.X * p.Y - ra.Y * p.X);
            b._linearVelocity += p * mb;
            b._angularVelocity += ib * (rb.X * p.Y - rb.Y * p.X);
        }
    }

    /// <summary>
    /// Keeps the angle between two bodies at what it was when the joint was made.
    /// </summary>
    public class AngleJoint : Joint
    {
        private float _targetAngle;

        internal AngleJoint(Body body1, Body body2)
            : base(body1, body2)
        {
            _targetAngle = body2.Rotation - body1.Rotation;
        }

        internal override void solve(float bias)
        {
            Body a = Body1, b = Body2;
            float k = a.inverseInertia + b.inverseInertia;
            if (k == 0) return;
            float error = b._rotation - a._rotation - _targetAngle;
            float lambda = -(b._angularVelocity - a._angularVelocity + error * bias) / k;
            a._angularVelocity -= a.inverseInertia * lambda;
            b._angularVelocity += b.inverseInertia * lambda;
        }
    }
}
