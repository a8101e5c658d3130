using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using melnefen.engine;
using FarseerGames.FarseerPhysics.Collisions;
using sedohr.player;
using Microsoft.Xna.Framework;
using sedohr.weapon;

namespace sedohr.objects
{
    /// <summary>
    /// A black hole that cycles between hidden and active. While active it pulls every live
    /// projectile toward itself and kills any player it touches.
    /// </summary>
    class Hole
    {
        //The amount of time (seconds) that the Hole is active.
        private const float ACTIVE_DURATION = 5.0f;

        //The amount of time (seconds) that the Hole is inactive.
        private const float INACTIVE_DURATION = 30.0f;

        //The strength of the Black Hole's gravitational pull.
        private const float STRENGTH = 50000000f;

        //The Hole's name.
        private String _name;

        //The Hole's Entity.
        private SimpleEntity _entity;

        //Whether or note the Hole's Entity is active.
        private bool _active;

        //The amount of time (seconds) remaining in activity.
        private float _activeDuration;

        //The amount of time (seconds) remaining in inactivity.
        private float _inactiveDuration;

        //The list of possible spawn points for the Hole.
        private List<Vector2> _spawnPoints;

        //The list of players the Hole contains. If a player passes
        //into the Hole, it will be destroyed.
        private SortedDictionary<String, Player> _capturedPlayers;

        //The list of Simple Objects the Hole contains. If a SimpleObjects passes
        //into the Hole, it will be destroyed.
        private SortedDictionary<String, SimpleObject> _capturedSimpleObjects;

        //The list of Compound Objects the Hole contains. If a CompoundObjects passes
        //into the Hole, it will be destroyed.
        private SortedDictionary<String, CompoundObject> _capturedCompoundObjects;

        //References to PlayerManager and ObjectManager.
        private PlayerManager _playerManager;
        private ObjectManager _objectManager;


        /// <summary>
        /// Parking spot far off the map where the hole sits while inactive.
        /// </summary>
        Vector2 DESPAWN_POINT = new Vector2(-6000,-6000);

        /// <summary>
        /// Constructor for Hole Class.
        /// </summary>
        /// <param name="name">The Hole's name.</param>
        /// <param name="playerManager">A reference to the PlayerManager.</param>
        /// /// <param name="objectManager">A reference to the ObjectManager.</param>
        public Hole(String name, PlayerManager playerManager, ObjectManager objectManager) 
        {
            this._name = name;
            this._playerManager = playerManager;
            this._objectManager = objectManager;
            this._inactiveDuration = INACTIVE_DURATION;
            this._activeDuration = ACTIVE_DURATION;
            this._capturedCompoundObjects = new SortedDictionary<string, CompoundObject>();
            this._capturedPlayers = new SortedDictionary<string, Player>();
            this._capturedSimpleObjects = new SortedDictionary<string, SimpleObject>();
            this._spawnPoints = new List<Vector2>();
            this._entity = EntityManager.getSingleton.loadSimple("assets/entities/hole");
            // Hooks every geometry of the hole's body, so contact with any part of it fires the
            // callback.
            foreach (Geom geom in _entity.PhysicsBody.GeomList)
            {
                geom.CollisionHandler += collisionCallback;
            }
            //Important: for each one of hole spawnpoints
            //add it to the Hole's list of possible spawn points.
            _spawnPoints.Add(new Vector2(860.0f, 360.0f));
            _spawnPoints.Add(new Vector2(1515.0f, 464.0f));
            _spawnPoints.Add(new Vector2(2204.0f, 308.0f));
            _spawnPoints.Add(new Vector2(2492.0f, 904.0f));
            _spawnPoints.Add(new Vector2(428.0f, 892.0f));
            _spawnPoints.Add(new Vector2(1008.0f, 824.0f));
            _spawnPoints.Add(new Vector2(1900.0f, 840.0f));
            _spawnPoints.Add(new Vector2(2160.0f, 1320.0f));
            _spawnPoints.Add(new Vector2(1440.0f, 1276.0f));
            _spawnPoints.Add(new Vector2(908.0f, 1364.0f));
            _spawnPoints.Add(new Vector2(1436.0f, 1676.0f));
            // Starts inactive. The first spawn comes after INACTIVE_DURATION seconds.
            this.Active = false;
        }


        /// <summary>
        /// Call this every update loop.
        /// </summary>
        /// <param name="elapsedTime">The elapsed GameTime.</param>
        public void update(float elapsedTime)
        {
            if (_active == true)
            {
                // Time counts down. Once it goes below zero the hole despawns, though the pull is
                // still applied on that same frame.
                _activeDuration -= elapsedTime;
                //If elapsed active time > active duration, despawn.
                if (_activeDuration < 0.0f)
                {
                    Despawn();
                }

                //Apply the Hole's gravitational pull to all active ROCKET projectiles in the level.
                foreach (Projectile item in ProjectileManager.getSingleton.RocketProjectiles.Values)
                {
                    if (item.Active == true)
                    {
                        Vector2 vector = _entity.PhysicsBody.Body.Position - item.PhysicsBody.Body.Position;
                        float radius = vector.Length();
                        // Pull magnitude is STRENGTH / (r² · mass). The force vector is the
                        // unnormalized offset times this, so the net force falls off as 1/r. For
                        // example, at r = 1000 and mass 1, a = 50 and the force is 50,000. When r
                        // is 0 this divides by zero.
                        float a = (float)(STRENGTH / (Math.Pow(radius, 2) * item.PhysicsBody.Body.Mass));
                        Vector2 force = Vector2.Multiply(vector, a);
                        item.PhysicsBody.Body.ApplyForce(force);
                    }
                }

                //Apply the Hole's gravitational pull to all active PISTOL projectiles in the level.
                foreach (Projectile item in ProjectileManager.getSingleton.PistolProjectiles.Values)
                {
                    if (item.Active == true)
                    {
                        Vector2 vector = _entity.PhysicsBody.Body.Position - item.PhysicsBody.Body.Position;
                        float radius = vector.Length();
                        float a = (float)(STRENGTH / (Math.Pow(radius, 2) * item.PhysicsBody.Body.Mass));
                        Vector2 force = Vector2.Multiply(vector, a);
                        item.PhysicsBody.Body.ApplyForce(force);
                    }
                }
            }
            else 
            {
                _inactiveDuration -= elapsedTime;
                //If elapsed inactive time > inactive duration, respown.
                if (_inactiveDuration < 0.0f)
                {
                    Respawn();
                }
            }
        }

        //Collision callback.
        public bool collisionCallback(Geom g1, Geom g2, ContactList contactList)
        {
            // Geometry tags name the players. Only the tags player1 to player4 deal damage.
            string g2s = Convert.ToString(g2.Tag);
            if (g2s.Equals("player1") || g2s.Equals("player2") || g2s.Equals("player3") || g2s.Equals("player4"))
            {
                // 101 damage.
                _playerManager.Players[g2s].takeDamage(100 + 1);
            }
            // Returning true lets the physics engine resolve the contact normally.
            return true;
        }

        //Active/inactive
        public bool Active
        {
            get { return _active; }
            set
            {
                // Setting the same value does nothing, so the entity is only toggled on a real
                // change.
                if (_active == value)
                {
                    return;
                }
                _active = value;
                if (_active == true)
                {
                    _entity.Active = true;
                }
                else
                {
                    _entity.Active = false;
                }
            }
        }

        //Add a Player to the list of players the Hole contains.
        public void AddPlayer(Player player)
        {
            if (_capturedPlayers.ContainsKey(player.PlayerName))
            {
                Console.Error.WriteLine("Player " + player.PlayerName + " already exists in hole.");
                return;
            }
            _capturedPlayers.Add(player.PlayerName, player);
        }

        //Add a Simple Object to the list of Simple Objects the Hole contains.
        public void AddSimpleObject(SimpleObject simpleObject)
        {
            if (_capturedSimpleObjects.ContainsKey(simpleObject.Name))
            {
                Console.Error.WriteLine("SimpleObject " + simpleObject.Name + " already exists in hole.");
                return;
            }
            _capturedSimpleObjects.Add(simpleObject.Name, simpleObject);
        }

        //Add a Compound Object to the list of Compound Objects the Hole contains.
        public void AddCompoundObject(CompoundObject compoundObject)
        {
            if (_capturedCompoundObjects.ContainsKey(compoundObject.Name))
            {
                Console.Error.WriteLine("CompoundObject " + compoundObject.Name + " already exists in hole.");
                return;
            }
            _capturedCompoundObjects.Add(compoundObject.Name, compoundObject);
        }

        public Player GetPlayer(String name)
        {
            if (_capturedPlayers.ContainsKey(name))
            {
                return _capturedPlayers[name];
            }
            else
            {
                return null;
            }
        }
        public SimpleObject GetSimpleObject(String name)
        {
            if (_capturedSimpleObjects.ContainsKey(name))
            {
                return _capturedSimpleObjects[name];
            }
            else
            {
                return null;
            }
        }

        public CompoundObject GetCompoundObject(String name)
        {
            if (_capturedCompoundObjects.ContainsKey(name))
            {
                return _capturedCompoundObjects[name];
            }
            else
            {
                return null;
            }
        }

        //Properties
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public SortedDictionary<String, Player> CapturedPlayers
        {
            get { return _capturedPlayers; }
        }
        public SortedDictionary<String, SimpleObject> CapturedSimpleObjects
        {
            get { return _capturedSimpleObjects; }
        }
        public SortedDictionary<String, CompoundObject> CapturedCompoundObjects
        {
            get { return _capturedCompoundObjects; }
        }

        public SimpleEntity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }

        public float ActiveDuration
        {
            get { return _activeDuration; }
            set { _activeDuration = value; }
        }

        public float InactiveDuration
        {
            get { return _inactiveDuration; }
            set { _inactiveDuration = value; }
        }

        //General Private methods.
        //Sets the Hole active, spawns it to a random spawn point, and resets
        //its durations.
        public void Respawn()
        {
            // A new Random each call is seeded from the clock, so two calls close together pick
            // the same point.
            Random rand = new Random();
            Vector2 spawnPosition = _spawnPoints[rand.Next(0, _spawnPoints.Count)];
            this._entity.PhysicsBody.Body.Position = spawnPosition;
            this._entity.Sprite.Position = spawnPosition;
            // Resets the inactive timer here. The active timer is reset in Despawn, so each phase
            // begins full.
            this._inactiveDuration = INACTIVE_DURATION;
            this.Active = true;
        }

        //Deactivates the Hole, despawns it, and resets its durations.
        public void Despawn()
        {
            this._entity.PhysicsBody.Body.Position = DESPAWN_POINT;
            this._entity.Sprite.Position = DESPAWN_POINT;
            this._activeDuration = ACTIVE_DURATION;
            this.Active = false;
        }
    }
}
