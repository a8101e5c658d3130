/*
 * Models a detachable hull piece that listens for collisions on its entity's geometry and takes
 * damage from projectile-tagged hits. Once health runs out, the piece is knocked off and drawn
 * towards the background. Damage is rate-limited by a counter that every collision callback
 * decrements. When knocked off, the piece moves from layer 3 to layer 2 of the active scene. It is
 * then pushed towards the background sprite's position each update and shrinks with its remaining
 * distance until deactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using melnefen.engine;
using melnefen.graphics;
using sedohr.weapon;

namespace sedohr.objects
{
    class Hull
    {
        
        string _name;
        /// <summary>
        /// Collision callbacks are ignored while this is still zero or more after decrementing. A
        /// hit sets it to COOLDOWN, so the next 50 callbacks are skipped and the 51st is processed.
        /// </summary>
        int _cooldown;

        SimpleEntity _entity;

        float _health;

        private const float MAX_HEALTH = 200;

        private const int COOLDOWN = 50;

        private const float HOLE_FORCE = 10;

        private const float TORQUE_FORCE = 100000;

        private bool _knockedoff;
        /// <summary>
        /// Distance to the background at knock-off time, used as the divisor for the shrinking
        /// scale.
        /// </summary>
        private float _scaleSize;
        private float _curScale;
        Vector2 spriteScale;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public int Cooldown
        {
            get { return _cooldown; }
            set { _cooldown = value; }
        }
        public SimpleEntity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }

        public float Health
        {
            get { return _health; }
            set { _health = value; }
        }

        public Hull(string name, SimpleEntity entity)
        {
            _name = name;
            _health = MAX_HEALTH;
            _cooldown = 0;
            _entity = entity;
            _knockedoff = false;

            foreach (Geom i in _entity.PhysicsBody.GeomList)
            {
                i.CollisionHandler += new Geom.CollisionHandlerDelegate(collisionHandler);
            }

            _entity.PhysicsBody.Body.IgnoreGravity = true;
        }

        public void update(float elapsedTime)
        {
            if (_knockedoff == true)
            {
                Sprite background = SpriteManager.getSingleton.get("background");
                Vector2 diff = background.Position - _entity.PhysicsBody.Body.Position;
                // Scale is 1 at knock-off and falls with distance: a piece that started 400 away
                // and is now 40 away gets 0.1.
                _curScale = diff.Length() / _scaleSize;
                spriteScale.X = _curScale;
                spriteScale.Y = _curScale;

                diff.Normalize();

                Vector2 holeForceVector = Vector2.Multiply(diff, HOLE_FORCE);

                _entity.PhysicsBody.Body.ApplyForce(holeForceVector);

                _entity.Sprite.Scale = spriteScale;

                // Deactivates once the scale drops below 0.1, or once the body is within 5 units
                // of the background position on both axes.
                if (_curScale < 0.1 || ((_entity.PhysicsBody.Position.X >= background.Position.X - 5 && _entity.PhysicsBody.Position.X <= background.Position.X + 5) && (_entity.PhysicsBody.Position.Y >= background.Position.Y - 5 && _entity.PhysicsBody.Position.Y <= background.Position.Y + 5)))
                {
                    _entity.Active = false;
                }
            }

            // Any piece that falls below y 3000 is deactivated, whether knocked off or not.
            if (_entity.PhysicsBody.Position.Y > 3000)
            {
                _entity.Active = false;
            }
        }

        public bool collisionHandler(Geom g1, Geom g2, ContactList cl)
        {
            _cooldown--;

            if (_cooldown >= 0)
            {
                return true;
            }

            // Only collisions where this hull's geom comes first and the other geom's tag contains
            // projectile count; laser segments are named with projectile too.
            if (g1.Tag.Equals(_name))
            {
                if (g2.Tag != null)
                {
                    string otherTag = g2.Tag.ToString();
                    if (otherTag.Contains("projectile"))
                    {
                        _cooldown = COOLDOWN;
                        Projectile projTmp = ProjectileManager.getSingleton.get(otherTag);
                        // A tag naming an active managed projectile uses that projectile's damage.
                        // Any other projectile-tagged geom, such as a laser segment, uses the
                        // static laser damage.
                        if (projTmp != null && projTmp.Active == true)
                        {
                            if (takeDamage(projTmp.damage))
                            {
                                knockOff();
                            }
                        }
                        else
                        {
                            if (takeDamage(LaserBeam.damage))
                            {
                                knockOff();
                            }
                        }

                    }
                }

            }

            return true;
        }

        public bool takeDamage(float damage)
        {
            _health -= damage;

            if (_health <= 0)
            {
                // At zero or below, the body stops being static and the handler is detached, so
                // later collisions no longer reach this hull.
                _entity.PhysicsBody.Body.IsStatic = false;

                foreach (Geom i in _entity.PhysicsBody.GeomList)
                {
                    i.CollisionHandler -= new Geom.CollisionHandlerDelegate(collisionHandler);
                }
                return true;
            }

            return false;
        }

        public void knockOff()
        {
            _knockedoff = true;
            Sprite background = SpriteManager.getSingleton.get("background");
            SceneManager.getSingleton.getActiveScene().getLayer(3).Remove(_name);
            SceneManager.getSingleton.getActiveScene().getLayer(2).AddSprite(_name, _entity.Sprite);
            Vector2 diff = background.Position - _entity.PhysicsBody.Body.Position;
            _scaleSize = diff.Length();
            diff.Normalize();
            Vector2 holeForceVector = Vector2.Multiply(diff, HOLE_FORCE);
            _entity.PhysicsBody.Body.ApplyForce(holeForceVector);
            Random rand = new Random();
            // Random.Next excludes the upper bound, so the torque is a multiple of 100000 from
            // -500000 to 400000.
            int i = rand.Next(-5, 5);
            _entity.PhysicsBody.Body.ApplyTorque(i * TORQUE_FORCE);
        }
    }
}
