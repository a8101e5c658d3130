/*
 * Holds one player's physics body, health, score, weapons and melee sensor, and drives it through
 * a small state machine keyed by the names "OnGround", "InAir" and "Dead". handle starts kicks
 * from input before delegating to the current state. update runs cooldowns, arena bounds, weapon
 * firing and switching, facing and the melee timer. Contacts on the player's geoms arrive in
 * collisionHandler, which applies melee and projectile damage and credits kills through
 * ProjectileManager before the current state decides the contact. The melee circle follows the
 * player and is enabled only from a kick until it hits or the kick animation reports back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using sedohr.objects;
using sedohr.weapon;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;
using melnefen.physics;
using melnefen.engine;
using melnefen.graphics;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;
using Microsoft.Xna.Framework.Input;

namespace sedohr.player
{
    class Player
    {
        /// <summary>
        /// Horizontal speed cap; states add push force only while velocity in the pushed direction
        /// is within it.
        /// </summary>
        public const float MAX_HORIZONTAL_PLAYER_VELOCITY = 300;
        public const float HORIZONTAL_PLAYER_FORCE_ON_GROUND = 15000;
        public const float HORIZONTAL_PLAYER_FORCE_IN_AIR = 3000;
        public const float PLAYER_JUMP_FORCE = -150000;
        /// <summary>
        /// Always one of the values in _states, replaced only through changeState.
        /// </summary>
        private PlayerState _currentState;
        private ObjectManager _objectManager;
        Dictionary<String, PlayerState> _states;

        private PlayerControl _playerControl;
        private PlayerIndex _playerIndex;
        /// <summary>
        /// Shared by all players: the first Player constructed fetches it from the active scene and
        /// later players reuse it.
        /// </summary>
        private static Layer _particleLayer;
        private ParticleEngine _meleeParticle;
        private ParticleEngine _deathEffect;

        private String _name;

        public const int MAX_HEALTH = 100;
        private const int MELEE_OFFSET = 25;
        private const float CLOSE_QUARTER_RANGE = 100;
        /// <summary>
        /// Melee damage per landed hit.
        /// </summary>
        private const float CLOSE_QUARTER_MELEE_DAMAGE = 15;
        /// <summary>
        /// Seconds after a landed melee hit during which that attacker can neither start a kick nor
        /// deal melee damage.
        /// </summary>
        private const float CLOSE_QUARTER_COOLDOWN = 2;

        /// <summary>
        /// Sensor circle of radius CLOSE_QUARTER_RANGE that is moved onto the player every update
        /// and enabled by a kick.
        /// </summary>
        private PhysicsBody _closeQuarterBody;
        private float _closeCooldown;
        /// <summary>
        /// Set on the attacker when its melee hit lands and cleared by update once
        /// CLOSE_QUARTER_COOLDOWN has passed.
        /// </summary>
        private bool _closeFlag;
        Vector2 meleeDirection;

        private SimpleEntity _entity;
        private int _kills;
        private int _deaths;
        private float _healthPoints;

        /// <summary>
        /// Owner prefix ("playerN") of the last projectile that hit this player; it is credited
        /// with a kill if the player leaves the arena before landing.
        /// </summary>
        private String _lastHitBy;

        private Weapon _currentWeapon;
        private bool _face;
        /// <summary>
        /// Keys "pistol", "laser" and "rocketLauncher"; the weapon switch in update looks weapons
        /// up by these keys.
        /// </summary>
        Dictionary<String, Weapon> _weapons;

        private sedohr.player.PlayerManager _playerManager;

        /// <summary>
        /// Gets player control.
        /// </summary>
        public PlayerControl PlayerControl
        {
            get { return _playerControl; }
        }

        /// <summary>
        /// Gets the player index.
        /// </summary>
        public PlayerIndex PlayerNumber
        {
            get { return _playerIndex; }
        }

        /// <summary>
        /// Gets and sets the melee particle.
        /// </summary>
        public ParticleEngine MeleeParticle
        {
            get { return _meleeParticle; }
            set { _meleeParticle = value; }
        }

        /// <summary>
        /// Gets the player name.
        /// </summary>
        public String PlayerName
        {
            get { return _name; }
        }
        /// <summary>
        /// Gets the physics entity.
        /// </summary>
        public SimpleEntity Entity
        {
            get
            {
                return _entity;

            }
        }

        /// <summary>
        /// Gets and sets kills.
        /// </summary>
        public int Kills
        {
            get { return _kills; }
            set { _kills = value; }
        }

        /// <summary>
        /// Gets and sets deaths
        /// </summary>
        public int Deaths
        {
            get { return _deaths; }
            set { _deaths = value; }
        }


        /// <summary>
        /// Gets and sets the health points.
        /// </summary>
        public float HealthPoints
        {
            get { return _healthPoints; }
            // Clamps to 0..MAX_HEALTH, so setting 130 stores 100 and setting -5 stores 0.
            set { _healthPoints = value; _healthPoints = MathHelper.Clamp(_healthPoints, 0, MAX_HEALTH);  }

        }

        /// <summary>
        /// Gets the weapon that the player is carrying.
        /// </summary>
        public Weapon CurrentWeapon
        {
            get { return _currentWeapon; }
        }

        public Dictionary<String, Weapon> Weapons
        {
            get { return _weapons; }
        }
        public PlayerManager PlayerManager
        {
            get { return _playerManager; }
        }

        /// <summary>
        /// Gets and sets the direction the player is facing. Can only skate face one direction at a time.
        /// </summary>
        public bool Face
        {
            get { return _face; }
            set { _face = value; }
        }
        /// <summary>
        /// Gets the shoulder position at where the weapons need to be attached.
        /// </summary>
        public Vector2 ShoulderPosition
        {
            get
            {
                // The shoulder is 20 below the body position in Y and 7 toward the facing side: a
                // body at (100, 200) facing right gives (107, 180).
                Vector2 shoulderPosition = _entity.PhysicsBody.Body.Position;

                shoulderPosition.Y -= 20;
                if (_face)
                {
                    shoulderPosition.X += 7;
                }
                else
                {
                    shoulderPosition.X -= 7;
                }


                /*
                 *      o|  <- shoulder position
                 *      <|
                 *      /|\
                 *      | 
                 *      | <- player position
                 *      |
                 *      |
                 */
                return shoulderPosition;
            }
        }
        /// <summary>
        /// The name is set first because it drives the entity asset path and the geom tags that
        /// collisionHandler compares against. The player then starts on the ground with full health
        /// and the pistol equipped.
        /// </summary>
        public Player(PlayerIndex playerIndex, rhodes.input.Input input, ObjectManager objectManager, PlayerManager playerManager)
        {
            _playerIndex = playerIndex;
            _objectManager = objectManager;
            _playerManager = playerManager;
            _face = true;
            // PlayerIndex.One gives "player1", the same form as the projectile owner prefixes and
            // the keys used for PlayerManager.Players in collisionHandler.
            _name = "player" + (((int)playerIndex) + 1);
            _playerControl = new PlayerControl(playerIndex, input);
            _entity = EntityManager.getSingleton.loadSimple("assets/entities/" + _name);

            // Zero inverse inertia means infinite rotational inertia, so contacts never spin the
            // body.
            _entity.PhysicsBody.Body.InverseMomentOfInertia = 0;

            foreach (var geom in _entity.PhysicsBody.GeomList)
            {
                // No bounce. The tag is what collisionHandler on this and other players matches
                // against.
                geom.RestitutionCoefficient = 0;
                geom.Tag = _name;
                geom.CollisionHandler += new Geom.CollisionHandlerDelegate(collisionHandler);

                // Each player gets its own category, Cat1 to Cat4, and collides with the other
                // three plus Cat5 and Cat6 but not with its own.
                if (playerIndex == PlayerIndex.One)
                {

                    geom.CollisionCategories = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat1;
                    geom.CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat2 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat3 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat4 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat5 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat6;
                }
                else if (playerIndex == PlayerIndex.Two)
                {
                    geom.CollisionCategories = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat2;
                    geom.CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat1 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat3 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat4 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat5 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat6;
                }
                else if (playerIndex == PlayerIndex.Three)
                {
                    geom.CollisionCategories = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat3;
                    geom.CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat1 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat2 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat4 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat5 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat6;
                }
                else if (playerIndex == PlayerIndex.Four)
                {
                    geom.CollisionCategories = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat4;
                    geom.CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat1 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat2 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat3 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat5 | FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat6;
                }
            }
            // Animation callbacks go to animationHandler, which passes them on to the current
            // state.
            _entity.Sprite._animationHandler = new Sprite.AnimationHandlerDelegate(animationHandler);
            Camera2D.getSingleton.register(_entity.Sprite.Name);

            _states = new Dictionary<string, PlayerState>();
            _states.Add("OnGround", new OnGroundPlayerState(this));
            _states.Add("InAir", new InAirPlayerState(this));
            _states.Add("Dead", new DeadPlayerState(this));
                

            // Starts on the ground; changeState ignores any name other than these three keys.
            _currentState = _states["OnGround"];

            _healthPoints = MAX_HEALTH;

            _weapons = new Dictionary<string, Weapon>();
            _weapons.Add("rocketLauncher",new RocketLauncher(playerIndex));
            _weapons.Add("laser",new sedohr.weapon.Laser(playerIndex));
            // The pistol is current and visible from the start. The other two weapons stay hidden
            // until a switch in update.
            _currentWeapon = new Pistol(playerIndex);;
            _currentWeapon.Visible = true;
            _weapons.Add("pistol", _currentWeapon);

            // Melee body: a circle of radius 10 and mass 1, carrying a geom of radius
            // CLOSE_QUARTER_RANGE built from 10 vertices.
            Body b = BodyFactory.Instance.CreateCircleBody(PhysicsManager.getSingleton.PhysicsSimulator, 10, 1);
            b.Tag = "melee " + _name;

            List<Geom> geoms = new List<Geom>();
            Geom g = GeomFactory.Instance.CreateCircleGeom(PhysicsManager.getSingleton.PhysicsSimulator, b, CLOSE_QUARTER_RANGE, 10);
            g.Tag = "melee " + _name;
            // The geom carries the owner's category and collides with Cat6. Its tag "melee
            // playerN" is parsed by other players' collisionHandler. Collision starts disabled
            // until handle enables it on a kick.
            g.CollisionCategories = _entity.PhysicsBody.GeomList[0].CollisionCategories;
            g.CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat6;
            g.CollisionResponseEnabled = false;
            g.CollisionEnabled = false;
            g.CollisionHandler += new Geom.CollisionHandlerDelegate(closeQuarterHandler);

            geoms.Add(g);

            _closeCooldown = 0;
            _closeFlag = false;

            _closeQuarterBody = PhysicsManager.getSingleton.addPhysicsBody("melee " + _playerIndex, b, geoms);

            // Only the first Player constructed reads layer 5 of the active scene.
            if (_particleLayer == null)
            {
                _particleLayer = SceneManager.getSingleton.getActiveScene().getLayer(5);
            }

            // The death emitters are registered once per player under "death" plus the entity
            // name; takeDamage and update activate them.
            _deathEffect = ParticleManager.getSingleton.load("death", "assets/particles/deathEffect");
            _particleLayer.AddParticle("death" + _entity.Name, _deathEffect);
        }

        /// <summary>
        /// The player state handles incoming collisions. No one else needs to handle the collisions except the state.
        /// </summary>
        /// <param name="g1"></param>
        /// <param name="g2"></param>
        /// <param name="cl"></param>
        /// <returns></returns>
        public bool collisionHandler(Geom g1, Geom g2, ContactList cl)
        {
            // Returning false discards the contact, so Cat16 geoms and other players' bodies pass
            // through this player.
            if (g2.CollisionCategories.Equals(FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat16))
            {
                return false;
            }

            String attacker = Convert.ToString(g2.Tag);
            if (attacker.Equals("player1") || attacker.Equals("player2") || attacker.Equals("player3") || attacker.Equals("player4"))
            {
                return false;
            }

            // Only contacts on this player's own geoms, tagged with _name, deal damage here.
            if (g1.Tag.Equals(_name))
            {
                if (g2.Tag != null)
                {
                    String s = g2.Tag.ToString();
                    // A melee sensor tag is "melee playerN": the text after the last space names
                    // the attacker. The Contains check skips this player's own sensor.
                    if (s.Contains("melee") && !s.Contains(_name))
                    {
                        String otherPlayer = s.Substring(s.LastIndexOf(' ') + 1);

                        // Damage lands only while the attacker's sensor is enabled and the
                        // attacker is not in its post-hit cooldown. Afterwards the sensor is
                        // switched off and _closeFlag is set, so the same kick cannot hurt again.
                        if (_playerManager.Players[otherPlayer]._closeQuarterBody.GeomList[0].CollisionEnabled && !_playerManager.Players[otherPlayer]._closeFlag)
                        {
                            if (takeDamage(CLOSE_QUARTER_MELEE_DAMAGE))
                            {

                                ProjectileManager.getSingleton.killed(otherPlayer);

                            }


                            _playerManager.Players[otherPlayer]._closeFlag = true;
                            _playerManager.Players[otherPlayer]._closeQuarterBody.GeomList[0].CollisionEnabled = false;
                            _playerManager.Players[otherPlayer]._closeQuarterBody.GeomList[0].CollisionResponseEnabled = false;
                            // Knockback sets the velocity to 500 along the line from the attacker
                            // to this player: an attacker at (0, 0) and a player at (30, 40) give
                            // (300, 400).
                            _entity.PhysicsBody.Body.LinearVelocity = 500 * Vector2.Normalize(g1.Body.Position - _playerManager.Players[otherPlayer].Entity.PhysicsBody.Body.Position);
                        }
                    }
                    // Projectile tags have the form "playerN projectileJ kind". The part before
                    // the first space is the owner, kept in _lastHitBy and credited with the kill.
                    if (s.Contains("projectile") && !s.Contains(_name))
                    {
                        if (_currentState.Name != "Dead")
                        {
                            _lastHitBy = s.Substring(0, s.IndexOf(' '));
                            Projectile p = ProjectileManager.getSingleton.get(s);

                            // An active pooled projectile deals its own damage. A tag not found in
                            // either pool, or an inactive one, is treated as a laser hit worth
                            // LaserBeam.damage.
                            if (p != null && p.Active)
                            {
                                if (takeDamage(p.damage))
                                {
                                    ProjectileManager.getSingleton.killed(s.Substring(0, s.IndexOf(' ')));


                                }
                            }
                            else if (takeDamage(LaserBeam.damage))
                            {
                                ProjectileManager.getSingleton.killed(s.Substring(0, s.IndexOf(' ')));
                            }
                        }
                    }
                }
            }

            // The current state receives every contact not discarded above, and its return value
            // decides whether the contact stays.
            return _currentState.collisionCallback(g1, g2, cl);

        }
        
        /// <summary>
        /// This handles close quarter melee collisions along with projectiles.
        /// </summary>
        /// <param name="g1"></param>
        /// <param name="g2"></param>
        /// <param name="cl"></param>
        /// <returns></returns>
        public bool closeQuarterHandler(Geom g1, Geom g2, ContactList cl)
        {
            if (g2.CollisionCategories == FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat6)
            {
                //projectile
                String name = (String)g2.Body.Tag;
                // The object's body tag is split on '/', and only tags that do not split into
                // exactly two parts are pushed.
                String[] results = name.Split('/');
                if (results.Length != 2)
                {
                    // no splash obj on splash
                    Vector2 posDif = g2.Body.Position - this.ShoulderPosition;
                    posDif.Normalize();
                    SimpleEntity entity = _objectManager.getSimple((String)(g2.Body.Tag)).SimpleEntity;
                    // The aim angle becomes a unit vector, so an angle of 0 gives (1, 0).
                    float gunDirection = _playerControl.getGunAngleOfRotation(this.ShoulderPosition);
                    meleeDirection.X = (float)Math.Cos(gunDirection);
                    meleeDirection.Y = (float)Math.Sin(gunDirection);

                    // Only objects in front of the aim are pushed: the unit vector from shoulder
                    // to object must have a positive dot product with the aim. Aiming at angle 0,
                    // an object to the right is hit and one to the left is not.
                    if (Vector2.Dot(posDif, meleeDirection) > 0)
                    {
                        // The push is the aim direction times the object's mass times 30, so a
                        // mass-2 object aimed straight right gets velocity (60, 0). Disabling the
                        // sensor then ends this kick.
                        entity.PhysicsBody.Body.LinearVelocity = (meleeDirection) * (g2.Body.Mass) * 30;

                        _closeQuarterBody.GeomList[0].CollisionEnabled = false;

                    }
                }
            }

            // Always true; the sensor's collision response is disabled, so keeping the contact
            // does not make it block anything.
            return true;
        }

        public void animationHandler(String animation)
        {
            // The state reacts first. A reported kick animation then closes the melee window
            // opened in handle.
            _currentState.animationCallback(animation);

            if (animation.Equals("kick"))
            {
                foreach (Geom g in _closeQuarterBody.GeomList)
                {
                    g.CollisionEnabled = false;
                    g.CollisionResponseEnabled = false;
                }
            }
        }

        /// <summary>
        /// Returns true if killed.
        /// </summary>
        /// <param name="damage"></param>
        /// <returns></returns>
        public bool takeDamage(float damage)
        {
            // A hit that brings health to zero or below switches to Dead without lowering
            // _healthPoints: at 15 health a 15-point hit kills. Otherwise health drops by the
            // damage, so 100 - 15 = 85. Callers credit a kill when this returns true.
            if (_healthPoints - damage <= 0)
            {
                foreach (PointEmitter emitter in _deathEffect.Emitters)
                {
                    // The death burst starts at the sprite's current position.
                    emitter.EmitterPosition = _entity.Sprite.Position;
                    emitter.IsActive = true;

                }
                changeState("Dead");
                _deaths++;
                return true;
                
            }
            else
            {
                _healthPoints -= damage;
                return false;
            }
        }


        public void update(float elapsedTime)
        {
            // The fire cooldown counts down in seconds and can end slightly below zero, which
            // canFire treats as ready.
            if (_playerControl.cooldown >= 0)
            {
                _playerControl.cooldown -= elapsedTime;
            }

            _currentState.update(elapsedTime);

            // A held laser drains LaserDuration only once the cooldown is over. When the duration
            // drops below zero, canFire turns false.
            if (_currentWeapon.Genre == Weapon.weaponType.LASER && _playerControl.pushingFire() && _playerControl.cooldown <= 0)
            {

                _playerControl.LaserDuration -= elapsedTime;
            }

            // Firing needs the cooldown at or below zero, laser time not yet exhausted and the
            // fire button held.
            bool canFire = !(_playerControl.cooldown > 0) && !(_playerControl.LaserDuration < 0) && _playerControl.pushingFire();


            // Out-of-arena bounds.
            if (_entity.PhysicsBody.Body.Position.X > 3000
                || _entity.PhysicsBody.Body.Position.X < -500 || _entity.PhysicsBody.Body.Position.Y > 2500 || _entity.PhysicsBody.Body.Position.Y < - 500 )
            {
                // Leaving the box X -500..3000, Y -500..2500 counts a single death; the Dead check
                // prevents counting again while the body stays outside.
                if (_currentState.Name != "Dead")
                {
                    _deaths++;
                    // changeState clears _lastHitBy on landing, so the last attacker gets credit
                    // only if the fall happens before the player is back on the ground.
                    if (_lastHitBy != null)
                    {
                        ProjectileManager.getSingleton.killed(_lastHitBy);
                    }
                    foreach (PointEmitter emitter in _deathEffect.Emitters)
                    {
                        emitter.EmitterPosition = _entity.Sprite.Position;
                        emitter.IsActive = true;

                    }
                    changeState("Dead");
                }
            }

            // Read once per update and used both for the weapons and for facing.
            float gunDirection = _playerControl.getGunAngleOfRotation(this.ShoulderPosition);

            if (_currentState.Name != "Dead")
            {

                // Every weapon is updated each frame so its shots keep running, but only the
                // current weapon gets the fire flag.
                foreach (Weapon w in this.Weapons.Values)
                {
                    bool flag = false;
                    if (w == _currentWeapon)
                    {
                        flag = canFire;

                        // Projectile weapons restart the cooldown on every shot.
                        if (_currentWeapon.Genre != Weapon.weaponType.LASER)
                        {
                            if (canFire)
                            {
                                _playerControl.cooldown = w.cooldown;
                            }

                        }
                        else
                        {
                            // The laser fires continuously until LaserDuration runs out, then
                            // enters its cooldown with a full duration. Releasing fire also
                            // refills the duration.
                            if (_playerControl.LaserDuration < 0)
                            {
                                _playerControl.cooldown = w.cooldown;
                                _playerControl.LaserDuration = w.WeaponDuration;
                            }
                            if (!canFire)
                            {
                                _playerControl.LaserDuration = w.WeaponDuration;
                            }
                        }



                    }
                    w.update(elapsedTime, flag, this.ShoulderPosition, gunDirection);
                }

                // Weapons switch only while not firing. Choosing a different weapon hides the old
                // one, shows the new one, starts a quarter of its cooldown (1.0 s gives 0.25 s)
                // and resets the laser duration. Choosing the current weapon does nothing.
                if (!canFire)
                {

                    Weapon.weaponType type = _playerControl.weaponButtonDown();
                    switch (type)
                    {
                        case sedohr.weapon.Weapon.weaponType.PISTOL:
                            if (_currentWeapon.Genre != Weapon.weaponType.PISTOL)
                            {

                                _currentWeapon.Visible = false;
                                _currentWeapon = _weapons["pistol"];
                                _currentWeapon.Visible = true;
                                _playerControl.cooldown = _currentWeapon.cooldown / 4;
                                _playerControl.LaserDuration = _currentWeapon.WeaponDuration;
                            }
                            break;
                        case sedohr.weapon.Weapon.weaponType.LASER:
                            if (_currentWeapon.Genre != Weapon.weaponType.LASER)
                            {

                                _currentWeapon.Visible = false;
                                _currentWeapon = _weapons["laser"];
                                _currentWeapon.Visible = true;
                                _playerControl.cooldown = _currentWeapon.cooldown / 4;
                                _playerControl.LaserDuration = _currentWeapon.WeaponDuration;
                            }
                            break;
                        case sedohr.weapon.Weapon.weaponType.ROCKET:
                            if (_currentWeapon.Genre != Weapon.weaponType.ROCKET)
                            {

                                _currentWeapon.Visible = false;
                                _currentWeapon = _weapons["rocketLauncher"];
                                _currentWeapon.Visible = true;
                                _playerControl.cooldown = _currentWeapon.cooldown / 4;
                                _playerControl.LaserDuration = _currentWeapon.WeaponDuration;
                            }
                            break;
                        default:
                            break;

                    }
                }
                //if flipping left
                if (gunDirection > 1.6f || gunDirection < -1.6f)
                {
                    // Angles beyond ±1.6 rad face left and angles within ±1.5 rad face right.
                    // Between 1.5 and 1.6 nothing changes, so aiming near straight up or down does
                    // not flip back and forth.
                    _entity.Sprite.flipLeft();
                    _currentWeapon.Sprite.flipUp();
                    _face = false;
                }
                else if (gunDirection < 1.5f && gunDirection > -1.5f)
                {
                    _entity.Sprite.flipRight();
                    _currentWeapon.Sprite.flipDown();
                    _face = true;
                }
            }
            if (_closeFlag)
            {
                // After a landed melee hit, the flag clears once 2 s of elapsed time have added
                // up.
                _closeCooldown += elapsedTime;
                if (_closeCooldown >= CLOSE_QUARTER_COOLDOWN)
                {
                    _closeCooldown = 0;
                    _closeFlag = false;
                }
            }

            // The melee sensor is moved onto the player every frame, dead or alive.
            _closeQuarterBody.Body.Position = _entity.PhysicsBody.Body.Position;
        }

        public void handle()
        {
            // A fresh melee press starts the kick animation and enables the sensor, unless the
            // player is in its post-hit cooldown.
            if (_playerControl.hasJustPushedMeleeButton() && !_closeFlag)
            {
                _entity.Sprite.setAnimation("kick", false);
                _closeQuarterBody.GeomList[0].CollisionEnabled = true;

                Vector2 offset = new Vector2();
                if (_face)
                {
                    offset.X += MELEE_OFFSET;
                }
                else
                {
                    offset.X -= MELEE_OFFSET;
                }


            }

            // The state handles movement input after the kick check.
            _currentState.handle();
        }

        public void changeState(String stateName)
        {
            // _lastHitBy is cleared when the player is back on the ground, landed or respawned,
            // so a hit that knocks it into the air still credits a fall out of the arena. An
            // unknown state name is ignored.
            if (stateName == "OnGround") _lastHitBy = null;

            if (!_states.ContainsKey(stateName))
            {
                return;
            }

            // The old state's exit runs before the new state's enter. Changing to the current
            // state runs both on the same object.
            _currentState.exit();
            _currentState = _states[stateName];
            _currentState.enter();
        }






    }
}
