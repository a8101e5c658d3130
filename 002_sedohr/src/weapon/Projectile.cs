/*
 * Pooled projectile that a weapon fires by calling use, which resets the body, names it, sets
 * owner-based collision filters, launches it with one force and, for rockets, attaches a trail
 * effect. update deactivates it once it leaves a fixed world box, turns it to face its velocity
 * and, for rockets, keeps pushing while burning mass as fuel. On contact, the handler lets it
 * survive hits on lower-level weapons; otherwise rockets explode with knockback, particles and
 * splash, and the projectile is deactivated. Trail and explosion engines come from static 16-slot
 * rings shared by every projectile.
 */
using System;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Enums;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using rhodes.audio;
using melnefen.graphics;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;
using melnefen.physics;
using melnefen.engine;
using sedohr.player;
using sedohr.weapon;

namespace sedohr.weapon
{
    class Projectile : SimpleEntity
    {
        /// <summary>
        /// Sizes of the two static particle rings; the 17th rocket or explosion reuses the first
        /// slot.
        /// </summary>
        private const int _NUMOFEXPLOSIONS = 16;
        private const int _NUMOFTRAILS = 16;

        /// <summary>
        /// The bounds box runs from -500 to 3000 on X and from -500 to 2500 on Y; update
        /// deactivates any projectile outside it.
        /// </summary>
        private const int _MAXIMUM_X_BOUNDS = 3000;
        private const int _MINIMUM_X_BOUNDS = -500;

        private const int _MAXIMUM_Y_BOUNDS = 2500;
        private const int _MINIMUM_Y_BOUNDS = -500;


        private const string PISTOL_STRING = "pistol";
        private const string ROCKET_STRING = "rocket";
        private const string LASER_STRING = "laser";

        private const int RELATIVE_VELOCITY = 375;

        /// <summary>
        /// A rocket starts at mass 30 and thrusts while above 5, losing 20 mass per unit of
        /// elapsedTime, so it burns for 25 / 20 = 1.25 units of elapsedTime.
        /// </summary>
        private const int ROCKET_MIN_MASS = 5;
        private const int FUEL_BURN_RATE = 20;
        private const int ROCKET_THRUST = 7500;
        private const int ROCKET_SPLASH = 10;

        /// <summary>
        /// Force over mass gives 1,200,000 / 30 = 40,000 for a rocket and 500,000 / 5 = 100,000 for
        /// a pistol, so a pistol shot gets the larger initial push per unit of mass.
        /// </summary>
        private const int _ROCKET_FORCE_STRENGTH = 1200000;
        private const int _ROCKET_INITIAL_MASS = 30;
        private const int _ROCKET_DAMAGE = 30;

        private const int _PISTOL_FORCE_STRENGTH = 500000;
        private const int _PISTOL_INITIAL_MASS = 5;
        private const int _PISTOL_DAMAGE = 4;


        /// <summary>
        /// Fetched from the active scene on the first use call and then shared by every projectile.
        /// </summary>
        private static Layer _particleLayer;

        /// <summary>
        /// Next ring slots, shared by all projectiles and wrapped back to 0 after slot 15.
        /// </summary>
        private static int _explosionIndex = 0;
        private static int _trailIndex = 0;

        private string playerName;
        protected PlayerIndex playerNum;
        protected Weapon.weaponType weaponGenre;

        /// <summary>
        /// Rockets deal 30, and every other genre, lasers included, deals 4.
        /// </summary>
        public float damage
        {
            get
            {
                if (this.weaponGenre.Equals(Weapon.weaponType.ROCKET))
                {
                    return _ROCKET_DAMAGE;
                }

                else
                {
                    return _PISTOL_DAMAGE;
                }
            }
        }

        public Vector2 KnockBackAcceleration
        {
            get
            {
                // Vector2 products here are per component, so squaring the velocity drops its sign
                // and the direction comes from the displacement since launch. Example: velocity
                // (100, 0) and displacement (200, 0) give 10000 / 2 * 200 = 1,000,000, then /
                // 50000 = (20, 0).
                Vector2 result = _physicsBody.Body.LinearVelocity * _physicsBody.Body.LinearVelocity / 2 * (_physicsBody.Body.Position - _initialPosition);
                return result / 50000;
            }
        }

        #region Particle Effect variables
        private static ParticleEngine[] _explosionParticles = new ParticleEngine[_NUMOFEXPLOSIONS];
        private static ParticleEngine[] _trailParticles = new ParticleEngine[_NUMOFTRAILS];
        #endregion;

        /// <summary>
        /// Far outside the bounds box, so a parked body stays out of view.
        /// </summary>
        private Vector2 OFF_SCREEN_POSITION = new Vector2(-5000, -5000);
        private Vector2 rotationVector;

        public Projectile(string projectileName, PhysicsBody physicsBody, Sprite projectileSprite) : base(projectileName, physicsBody, projectileSprite)
        {
        }


        /// <summary>
        /// Called on each reuse; clearing force, torque and velocity keeps motion from a previous
        /// shot from carrying over.
        /// </summary>
        public void use(string projectileName, PlayerIndex playerIndex, Weapon.weaponType genre, Vector2 position, float rotation)
        {
            _physicsBody.Body.ClearForce();
            _physicsBody.Body.ClearTorque();
            _physicsBody.Body.LinearVelocity = Vector2.Zero;

            _name = projectileName;
            _physicsBody.Body.Tag = projectileName;
            this.playerNum = playerIndex;
            // The owner name is built from the enum value, so PlayerIndex.Two (value 1) gives
            // "player2".
            playerName = "player" + ((int)playerIndex + 1);
            this.weaponGenre = genre;

            Active = true;

            if (_particleLayer == null)
            {
                // Looked up only once, from whichever scene is active at the first shot.
                _particleLayer = SceneManager.getSingleton.getActiveScene().getLayer(5); 
            }

            //Make it visible
            this._physicsBody.Body.Position = this._sprite.Position = position;
            // Launch point kept for KnockBackAcceleration, which measures displacement from it.
            this._initialPosition = position;

            //Set the angle of the bullet
            this._physicsBody.Body.Rotation = this._sprite.Rotation = rotation;

            //Compute the rotation vector from the angle
            rotationVector.X = (float)Math.Cos(this._physicsBody.Body.Rotation);
            // Unit direction from the launch angle; for example, rotation 0 gives (1, 0).
            rotationVector.Y = (float)Math.Sin(this._physicsBody.Body.Rotation);

            //Shoot it
            if (this.weaponGenre.Equals(Weapon.weaponType.ROCKET))
            {
                // The force is applied once here; afterwards only rockets keep receiving force,
                // through update.
                _physicsBody.Body.Mass = _ROCKET_INITIAL_MASS;
                _physicsBody.Body.ApplyForce(_ROCKET_FORCE_STRENGTH * rotationVector);
            }
            else
            {
                _physicsBody.Body.Mass = _PISTOL_INITIAL_MASS;
                _physicsBody.Body.ApplyForce(_PISTOL_FORCE_STRENGTH * rotationVector);
            }


            //Change the collision categories
            foreach (Geom geom in this._physicsBody.GeomList)
            {
                // The tag lets the handler recognise this projectile's own geom through
                // g1.Tag.Equals(_name).
                geom.Tag = _name;
                geom.CollisionHandler = projectileAnythingCollisionHandler;

                // Each owner gets its own category among 1 to 4 and collides with the other three
                // plus 5 and 6, so a shot never hits geoms in the shooter's own category.
                if (playerIndex == PlayerIndex.One)
                {
                    geom.CollisionCategories = CollisionCategories.Cat1;
                    geom.CollidesWith = (CollisionCategories.Cat2 | CollisionCategories.Cat3 | CollisionCategories.Cat4 | CollisionCategories.Cat5 | CollisionCategories.Cat6);
                }

                if (playerIndex == PlayerIndex.Two)
                {
                    geom.CollisionCategories = CollisionCategories.Cat2;
                    geom.CollidesWith = (CollisionCategories.Cat1 | CollisionCategories.Cat3 | CollisionCategories.Cat4 | CollisionCategories.Cat5 | CollisionCategories.Cat6);
                }

                if (playerIndex == PlayerIndex.Three)
                {
                    geom.CollisionCategories = CollisionCategories.Cat3;
                    geom.CollidesWith = (CollisionCategories.Cat1 | CollisionCategories.Cat2 | CollisionCategories.Cat4 | CollisionCategories.Cat5 | CollisionCategories.Cat6);
                }

                if (playerIndex == PlayerIndex.Four)
                {
                    geom.CollisionCategories = CollisionCategories.Cat4;
                    geom.CollidesWith = (CollisionCategories.Cat1 | CollisionCategories.Cat2 | CollisionCategories.Cat3 | CollisionCategories.Cat5 | CollisionCategories.Cat6);
                }
            }

            if (this.weaponGenre.Equals(Weapon.weaponType.ROCKET))
            {
                //Start the Particle Effect
                if (_trailParticles[_trailIndex] == null)
                {
                    // A slot's engine is loaded and added to the particle layer the first time the
                    // slot is used, then reused on each later pass of the ring.
                    _trailParticles[_trailIndex] = ParticleManager.getSingleton.load("trial", "assets/particles/trailEffect");
                    _particleLayer.AddParticle("trail" + _trailIndex, _trailParticles[_trailIndex]);
                }

                _trailParticles[_trailIndex].reRegister(projectileName);

                foreach (PointEmitter emitter in _trailParticles[_trailIndex].Emitters)
                {
                    // Trail emitters start at the launch point and are switched on.
                    emitter.EmitterPosition = position;
                    emitter.IsActive = true;
                }

                // Advances the ring, going from slot 15 back to 0.
                if (_trailIndex < _NUMOFTRAILS - 1)
                {
                    _trailIndex++;
                }
                else
                {
                    _trailIndex = 0;
                }
            }
        }


        public override void update(float elapsedTime)
        {
            // Inactive pooled projectiles skip all work until use reactivates them.
            if (!Active)
            {
                return;
            }

            // Leaving the box ends the shot without an explosion.
            if (this._physicsBody.Body.Position.X > _MAXIMUM_X_BOUNDS ||
                this._physicsBody.Body.Position.X < _MINIMUM_X_BOUNDS ||
                this._physicsBody.Body.Position.Y > _MAXIMUM_Y_BOUNDS ||
                this._physicsBody.Body.Position.Y < _MINIMUM_Y_BOUNDS)
            {
                deactivateProjectile();
                return;
            }

            // The heading is taken from the velocity each frame before base.update, so a curving
            // shot keeps facing the way it moves.
            this._physicsBody.Body.Rotation = (float)Math.Atan2(this._physicsBody.Body.LinearVelocity.Y, this._physicsBody.Body.LinearVelocity.X);

            base.update(elapsedTime);

            // update projectile thrust
            if (this.weaponGenre.Equals(Weapon.weaponType.ROCKET) && this._physicsBody.Body.Mass > ROCKET_MIN_MASS)
            {
                // Thrust of 7500 along the current heading. The mass drop can pass below 5 on the
                // last frame, e.g. 6 with 0.1 elapsed becomes 4, which ends the thrust.
                rotationVector.X = (float)Math.Cos(this._physicsBody.Body.Rotation);
                rotationVector.Y = (float)Math.Sin(this._physicsBody.Body.Rotation);
                this._physicsBody.Body.ApplyForce(ROCKET_THRUST * rotationVector);
                this._physicsBody.Body.Mass -= FUEL_BURN_RATE * elapsedTime;
            }
        }

        #region Collision handlers for gravity and projectile

        /// <summary>
        /// A false result tells the physics engine to ignore this contact, and true lets it go
        /// ahead. The same method is also handed to ExplosionManager for the splash.
        /// </summary>
        public bool projectileAnythingCollisionHandler(Geom g1, Geom g2, ContactList cl)
        {
            //Make sure at least one of these two thingies are a projectile
            if (!g1.Tag.ToString().Contains("player") && Convert.ToString(g2.Tag).Contains("splash"))
            {
                // Contacts between a geom whose tag lacks "player" and a geom tagged "splash" are
                // ignored.
                return false;
            }

            //Don't do anything when hitting these collision categories.
            if (g2.CollisionCategories.Equals(CollisionCategories.Cat16))
            {
                // Any contact with a geom in category 16 is ignored.
                return false;
            }

            //See if this projectile actually hit the other thing
            if (g1.Tag.Equals(_name) && g2.Tag != null)
            {
                // The work below runs only when g1 is this projectile's own geom and the other
                // geom has a tag.
                string ownWeapon = null;
                string weaponToCompare = g2.Tag.ToString();
                //See if the object is a weapon and if it has a higher damage
                if (weaponToCompare.Contains(PISTOL_STRING) || weaponToCompare.Contains(ROCKET_STRING) || weaponToCompare.Contains(LASER_STRING))
                {
                    //Determine the level of each weapon
                    if (this.weaponGenre.Equals(Weapon.weaponType.PISTOL))
                    {
                        ownWeapon = PISTOL_STRING;
                    }

                    else if (this.weaponGenre.Equals(Weapon.weaponType.ROCKET))
                    {
                        ownWeapon = ROCKET_STRING;
                    }

                    else if (this.weaponGenre.Equals(Weapon.weaponType.LASER))
                    {
                        ownWeapon = LASER_STRING;
                    }

                    // Cuts the keyword out of the other tag so it can index WeaponLevels; for
                    // example, "player2 rocket" yields "rocket". Pistol and rocket take 6 letters,
                    // laser 5.
                    if (weaponToCompare.Contains(PISTOL_STRING))
                    {
                        weaponToCompare = weaponToCompare.Substring(weaponToCompare.IndexOf(PISTOL_STRING), 6);
                    }

                    else if (weaponToCompare.Contains(ROCKET_STRING))
                    {
                        weaponToCompare = weaponToCompare.Substring(weaponToCompare.IndexOf(ROCKET_STRING), 6);
                    }

                    else
                    {
                        weaponToCompare = weaponToCompare.Substring(weaponToCompare.IndexOf(LASER_STRING), 5);
                    }

                    //Let this projectile pass through any weapon with a greater level than it
                    if (ProjectileManager.getSingleton.WeaponLevels[ownWeapon] > ProjectileManager.getSingleton.WeaponLevels[weaponToCompare])
                    {
                        // A strictly higher own level returns before the explosion and
                        // deactivation, so the projectile stays active; an equal or lower level
                        // falls through and the projectile is used up.
                        return true;
                    }

                }

                //Create the explosion
                if (this.weaponGenre.Equals(Weapon.weaponType.ROCKET))
                {
                    //Play the explosion sounds
                    AudioManager.getSingleton.playSoundFX("explosion");

                    //KnockBackAcceleration
                    g2.Body.ApplyImpulse(this._physicsBody.Body.Mass * this.KnockBackAcceleration);
                    
                    // The impulse above scales with the remaining mass, which starts at 30 and
                    // falls as fuel burns. Explosion engines use the same lazy 16-slot ring as
                    // trails and are placed at the projectile's position.
                    if (_explosionParticles[_explosionIndex] == null)
                    {
                        _explosionParticles[_explosionIndex] = ParticleManager.getSingleton.load("explosion", "assets/particles/explosionEffect");
                        _particleLayer.AddParticle("explosion" + _explosionIndex, _explosionParticles[_explosionIndex]);
                    }

                    foreach (PointEmitter emitter in _explosionParticles[_explosionIndex].Emitters)
                    {
                        emitter.EmitterPosition = g1.Body.Position;
                        emitter.IsActive = true;
                    }

                    if (_explosionIndex < _NUMOFEXPLOSIONS - 1)
                    {
                        _explosionIndex++;
                    }

                    else
                    {
                        _explosionIndex = 0;
                    }
                }

                //Activate the explosion
                if (this.weaponGenre.Equals(Weapon.weaponType.ROCKET))
                {
                    // Splash of size 10 around the hit point, with contacts routed through this
                    // same method.
                    ExplosionManager.getSingleton.createExplosion(g1.Position, ROCKET_SPLASH, projectileAnythingCollisionHandler);
                }

                //This projectile isn't needed anymore
                deactivateProjectile();
            }

                // Contacts that pass every filter go ahead as normal collisions.
                return true;
        }

        /// <summary>
        /// Parks the projectile for reuse. Tags are written before the name is trimmed, so the
        /// geoms keep the full name, and removing the handler stops further callbacks.
        /// </summary>
        public void deactivateProjectile()
        {
            this.Active = false;
            this._physicsBody.Body.Position = OFF_SCREEN_POSITION;
            foreach (Geom geom in this._physicsBody.GeomList)
            {
                geom.Tag = this._name;
                geom.CollisionHandler = null;
            }
            // Drops everything from the last space on, so "rocket 12" becomes "rocket"; a name
            // with no space makes LastIndexOf return -1 and Substring throw
            // ArgumentOutOfRangeException.
            this._name = this._name.Substring(0,this._name.LastIndexOf(' '));
        }

        #endregion
    }
}
