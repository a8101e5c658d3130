/*
 * Handles a player's death and respawn. On entry the player is parked far off-screen and made
 * inactive with zero health, and its laser beams are cleared. After more than five seconds the
 * state switches the player back to OnGround. On exit a free respawn point is chosen and its timer
 * started. The player is restored there with full health, camera tracking and a burst from the
 * spawn particle effect.
 */
using System;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using melnefen.graphics;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;
using melnefen.physics;

namespace sedohr.player
{
    class DeadPlayerState : PlayerState
    {
        private const float DEATHWAIT = 5f;

        private float _time;
        private ParticleEngine _spawnEffect;
        /// <summary>
        /// Only the first instance fetches this from layer 5 of the active scene. Later instances
        /// reuse it even if another scene has become active.
        /// </summary>
        private static Layer _particleLayer; // layer of particles belonging to scene

        public DeadPlayerState(Player player)
            : base(player)
        {
            Name = "Dead";
            _time = 0;
            if (_particleLayer == null) // lazy load of particle layer
                _particleLayer = melnefen.graphics.SceneManager.getSingleton.getActiveScene().getLayer(5);
            _spawnEffect = ParticleManager.getSingleton.load("spawn", "assets/particles/spawnEffect");
            // Keyed by the entity name, so each player's effect is stored separately on the layer.
            _particleLayer.AddParticle("spawn" + player.Entity.Name, _spawnEffect);
            _spawnEffect.register(player.Entity.Sprite.Name);
        }

        public override void update(float elapsedTime)
        {
            _time += elapsedTime;
            // The switch comes once the total passes 5 s, about 300 updates at 60 frames per
            // second.
            if (_time > DEATHWAIT)
            {
                _player.changeState("OnGround");
            }
        }

        public override void handle()
        {
        }

        public override void enter()
        {
            // Force and velocity are cleared before parking, so the body, sprite and weapon sprite
            // stay put far outside the view.
            Vector2 deathLocation = new Vector2(-10000, -10000);
            Console.Out.WriteLine(_player.PlayerName + " DEAD");
            _player.Entity.PhysicsBody.Body.ClearForce();
            _player.Entity.PhysicsBody.Body.LinearVelocity = Vector2.Zero;
            _player.Entity.PhysicsBody.Body.Position = deathLocation;
            _player.Entity.Sprite.Position = deathLocation;
            _player.CurrentWeapon.Sprite.Position = deathLocation;
            Camera2D.getSingleton.unregister(_player.Entity.Name);
            _player.Entity.Active = false;
            _player.HealthPoints = 0;

            // ensure the laser beams are visually destroyed 
            foreach (sedohr.weapon.Weapon weapon in _player.Weapons.Values)
            {
                if (weapon.Genre == sedohr.weapon.Weapon.weaponType.LASER)
                    ((sedohr.weapon.Laser)weapon).destroyLaserBeam();
            }
        }

        public override void exit()
        {
            _time = 0;

            Random random = new Random();
            // Next's upper bound is exclusive, so any point may be picked.
            int spawnpoint = random.Next(0, _player.PlayerManager.SpawnpointTimers.Count);

            // The index is drawn from the timer count but also indexes RespawnPoints, so both
            // lists must be the same length. Collide probes whatever geometry occupies the point.
            Geom g = PhysicsManager.getSingleton.PhysicsSimulator.Collide(_player.PlayerManager.RespawnPoints[spawnpoint]);
            // Steps to the next point, wrapping to 0, while the point's timer is running or it is
            // occupied by Cat5 or Cat6 geometry. For example, with 4 points, a busy point 3 moves
            // the search to 0.
            while (_player.PlayerManager.SpawnpointTimers[spawnpoint] > 0 || (g != null && (g.CollisionCategories == FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat5
                || g.CollisionCategories == FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat6)))
            {
                spawnpoint++;
                if (spawnpoint >= _player.PlayerManager.SpawnpointTimers.Count)
                    spawnpoint = 0;
                g = PhysicsManager.getSingleton.PhysicsSimulator.Collide(_player.PlayerManager.RespawnPoints[spawnpoint]);
            }
            Vector2 spawnLoc = _player.PlayerManager.RespawnPoints[spawnpoint];

            // Marks the chosen point through the player manager's timer, which the loop above
            // checks.
            _player.PlayerManager.startSpawnPointTimer(spawnpoint);

            _player.HealthPoints = Player.MAX_HEALTH;
            _player.Entity.Active = true;
            _player.Entity.PhysicsBody.Body.Position = spawnLoc;
            _player.Entity.Sprite.Position = spawnLoc;
            Camera2D.getSingleton.register(_player.Entity.Name);

            foreach (SprayEmitter se in _spawnEffect.Emitters)
            {
                se.IsActive = true;
            }
        }

        public override bool collisionCallback(Geom g1, Geom g2, ContactList cl)
        {
            return true;
        }

        public override void animationCallback(string animation)
        {
        }
    }
}
