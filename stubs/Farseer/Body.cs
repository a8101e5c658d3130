// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.Dynamics.Body), written from the callers.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// A rigid body. PhysicsSimulator.Update moves it; static or disabled bodies stay where they
    /// are and take no impulses.
    /// </summary>
    public class Body
    {
        internal Vector2 _position, _linearVelocity, _force;
        internal float _rotation, _angularVelocity, _torque;
        private float _mass = 1, _inverseMass = 1;

        internal Body()
        {
            Enabled = true;
            InverseMomentOfInertia = 1;
        }

        public object Tag { get; set; }
        public bool IsStatic { get; set; }
        public bool IgnoreGravity { get; set; }
        /// <summary>
        /// A disabled body is neither moved nor collided.
        /// </summary>
        public bool Enabled { get; set; }
        /// <summary>
        /// Zero keeps the body from turning.
        /// </summary>
        public float InverseMomentOfInertia { get; set; }

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public float Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public Vector2 LinearVelocity
        {
            get { return _linearVelocity; }
            set { _linearVelocity = value; }
        }

        /// <summary>
        /// The force gathered since the last step; it is cleared at the end of each step.
        /// </summary>
        public Vector2 Force
        {
            get { return _force; }
        }

        public float Mass
        {
            get { return _mass; }
            set
            {
                _mass = value;
                _inverseMass = 1 / value;
            }
        }

        internal bool moves
        {
            get { return Enabled && !IsStatic; }
        }

        internal float inverseMass
        {
            get { return moves ? _inverseMass : 0; }
        }

        internal float inverseInertia
        {
            get { return moves ? InverseMomentOfInertia : 0; }
        }

        public void ApplyForce(Vector2 force)
        {
            _force += force;
        }

        /// <summary>
        /// Changes the velocity at once by impulse / Mass.
        /// </summary>
        public void ApplyImpulse(Vector2 impulse)
        {
            _linearVelocity += impulse * inverseMass;
        }

        public void ApplyTorque(float torque)
        {
            _torque += torque;
        }

        public void ClearForce()
        {
            _force = Vector2.Zero;
        }

        public void ClearTorque()
        {
            _torque = 0;
        }
    }
}
