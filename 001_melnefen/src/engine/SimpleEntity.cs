using Microsoft.Xna.Framework;
using melnefen.graphics;
using melnefen.physics;


namespace melnefen.engine
{
    /// <summary>
    /// One physics body drawn by one sprite. While active, update puts the sprite on the body and
    /// animates it.
    /// </summary>
    public class SimpleEntity : Entity
    {
        protected PhysicsBody _physicsBody;
        protected Sprite _sprite;
        /// <summary>
        /// The body's position when the entity was made; subclasses reset it when they reuse the
        /// entity.
        /// </summary>
        protected Vector2 _initialPosition;

        public SimpleEntity(string name, PhysicsBody physicsBody, Sprite sprite)
            : base(name)
        {
            _physicsBody = physicsBody;
            _sprite = sprite;
            _initialPosition = physicsBody.Position;
        }

        /// <summary>
        /// An inactive entity is left as it is: its sprite neither moves nor animates.
        /// </summary>
        public override void update(float elapsedTime)
        {
            if (!_active) return;

            _sprite.Position = _physicsBody.Position;
            _sprite.Rotation = _physicsBody.Rotation;
            _sprite.update(elapsedTime);
        }

        /// <summary>
        /// A dead (inactive) entity is not drawn and takes no part in the simulation.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = _sprite.Visible = _physicsBody.Body.Enabled = value; }
        }

        public PhysicsBody PhysicsBody
        {
            get { return _physicsBody; }
        }

        public Sprite Sprite
        {
            get { return _sprite; }
        }
    }
}
