/*
 * Wraps a SimpleEntity as a destructible level object with health and an optional light that
 * follows its physics body. The constructor subscribes collisionCallback to every geom of the
 * entity. Each qualifying hit subtracts damage through takeDamage and fades the sprite's alpha.
 * Once health reaches zero or below, takeDamage moves the body far away, plays a particle effect
 * shared by all instances, deactivates the entity and unsubscribes the callback.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using melnefen.engine;
using melnefen.graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using melnefen.graphics.particles.emitters;
using FarseerGames.FarseerPhysics.Collisions;
using sedohr.weapon;

namespace sedohr.objects
{
    class SimpleObject : Object
    {
        public const float MAX_HEALTH = 200.0f;

        protected SimpleEntity _simpleEntity;
        private float _health;
        private Light _light;
        /// <summary>
        /// Static, so every SimpleObject shares one effect loaded by the first constructor, and
        /// each destruction repositions the same emitters.
        /// </summary>
        private static melnefen.graphics.particles.ParticleEngine _destroyedEffect;

        public float Health
        {
            get { return _health; }
            set { _health = value; }
        }

        public Light Light
        {
            get { return _light; }
            set { _light = value; }
        }

        public SimpleObject(string name, SimpleEntity simple)
            : base(name)
        {
            _simpleEntity = simple;
            _health = MAX_HEALTH;

            if (_destroyedEffect == null)
                _destroyedEffect = ParticleManager.getSingleton.load("destroyed", "assets/particles/explosionEffect");

            foreach (Geom geom in _simpleEntity.PhysicsBody.GeomList)
            {
                geom.CollisionHandler += collisionCallback;
            }
        }

        public override void update(float elapsedTime)
        {
            if (_light != null)
            {
                // The light sits 10 units along Z above the body's current position.
                _light.Position = new Vector3(_simpleEntity.PhysicsBody.Body.Position , 10.0f);
            }
        }

        public override bool collisionCallback(FarseerGames.FarseerPhysics.Collisions.Geom geometry1, FarseerGames.FarseerPhysics.Collisions.Geom geometry2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            // A null tag becomes an empty string here, so the Contains checks simply fail.
            string tag = Convert.ToString(geometry2.Tag);

            // Only contacts where the first geom carries this object's name and the second geom's
            // tag contains both "player" and "projectile" deal damage.
            if (geometry1.Tag.Equals(_name) && tag.Contains("player") && tag.Contains("projectile"))
            {
                Projectile tmpP = ProjectileManager.getSingleton.get(tag);

                if (tmpP != null && tmpP.Active) 
                {
                    if (takeDamage(tmpP.damage))
                    {
                        // With health 100, alpha = 1 - 0.5 * 0.15 = 0.925. For any health above 0
                        // it stays above 0.85.
                        float alpha = 1 - (MAX_HEALTH - _health) / MAX_HEALTH * 0.3f / 2;
                        if (alpha > 0.7)
                        {
                            _simpleEntity.Sprite.Color = new Vector4(Vector3.One, alpha);
                        }
                    }
                }

                else if (takeDamage(sedohr.weapon.LaserBeam.damage))
                {
                    // Reached when the tag matches but no active projectile is found under it. The
                    // fixed LaserBeam.damage is taken, and the fade is twice as strong, so health
                    // 100 gives an alpha of 0.85.
                    float alpha = 1 - (MAX_HEALTH - _health) / MAX_HEALTH * 0.3f;
                    if (alpha > 0.7)
                    {
                        _simpleEntity.Sprite.Color = new Vector4(Vector3.One, alpha);
                    }
                }
            }
            // Returning true lets Farseer go on resolving the contact.
            return true;
        }

        public SimpleEntity SimpleEntity
        {
            get { return _simpleEntity; }
            set { _simpleEntity = value; } 
        }

        public bool Active
        {
            set
            {
                // Changes state only on a real transition, and copies the new value onto the
                // wrapped entity.
                if (_active != value) {
                    _active = value;
                    if (_active) _simpleEntity.Active = true;
                    else _simpleEntity.Active = false;
                }
            }
            get
            {
                return _active;
            }
        }

        /// <summary>
        /// Returns true while the object survives and false on the hit that destroys it; from full
        /// health, 0.1 laser damage needs 2000 hits.
        /// </summary>
        public bool takeDamage(float damage)
        {
            _health -= damage;

            if (_health <= 0)
            {
                // If the destroyed entity's sprite is named "generator_2", every emitter of
                // Level._generatorSmoke is also turned off.
                if (_simpleEntity.Sprite.Name.Equals("generator_2"))
                {
                    foreach (DirectionalEmitter dEmitter in Level._generatorSmoke.Emitters)
                    {
                        dEmitter.IsActive = false;
                    }
                }

                // The body is moved to (-8000, 8000) rather than removed from the simulation.
                _simpleEntity.PhysicsBody.Body.Position = new Vector2(-8000, 8000);

                SceneManager.getSingleton.getActiveScene().getLayer(5).AddParticle("destroyed", _destroyedEffect);
                foreach (PointEmitter pEmitter in _destroyedEffect.Emitters)
                {
                    pEmitter.EmitterPosition = _simpleEntity.Sprite.Position;
                    pEmitter.IsActive = true;
                }
                Active = false;

                // Unsubscribing stops any later contact from dealing damage again.
                foreach (Geom geom in _simpleEntity.PhysicsBody.GeomList)
                {
                    geom.CollisionHandler -= collisionCallback;
                }
                return false; 
            }
            return true;
        }
    }
}
