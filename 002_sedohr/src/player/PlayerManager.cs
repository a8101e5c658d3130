/*
 * Sets up and drives the players of a match. The constructor creates one player per connected
 * controller, or all four when none is connected, keyed by player name. It then tints each player
 * and weapon with a per-player color, adds weapon, laser-beam and pooled projectile sprites to the
 * scene layer, loads a laser particle engine for each laser weapon, and lays out six respawn
 * points with parallel countdown timers. Each update ticks the shared projectile manager, counts
 * the spawn timers down to zero, updates every player and switches laser emitters on or off to
 * follow the beams; handle passes the handle step on to every player.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using rhodes.audio;
using melnefen.engine;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;
using rhodes.input;
using melnefen.graphics;
using sedohr.weapon;
using sedohr.objects;

namespace sedohr.player
{
    class PlayerManager
    {

        /// <summary>
        /// Tints are RGBA vectors with full alpha over a 0.39 base: player one raises red to 0.63,
        /// two raises blue, three raises green, and four raises both red and green. The consts they
        /// read are compile-time values, so declaring those further down is fine.
        /// </summary>
        public static Vector4 PLAYER_ONE_COLOR = new Vector4(PRIMARY_COLOR, SECONDARY_COLOR, SECONDARY_COLOR, 1);
        public static Vector4 PLAYER_TWO_COLOR = new Vector4(SECONDARY_COLOR, SECONDARY_COLOR, PRIMARY_COLOR, 1);
        public static Vector4 PLAYER_THREE_COLOR = new Vector4(SECONDARY_COLOR, PRIMARY_COLOR, SECONDARY_COLOR, 1);
        public static Vector4 PLAYER_FOUR_COLOR = new Vector4(PRIMARY_COLOR, PRIMARY_COLOR, SECONDARY_COLOR, 1);

        private const int DEFAULT_NUMBER_OF_PLAYERS = 4;
        
        private const float PRIMARY_COLOR = 0.63f;
        private const float SECONDARY_COLOR = 0.39f;

        /// <summary>
        /// Keyed by each player's PlayerName; adding two players with the same name would make
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, Player> _players;

        /// <summary>
        /// Sized to the player count. The constructor fills one slot per laser weapon, and update
        /// reads the slot at each player's position in the dictionary's enumeration.
        /// </summary>
        private ParticleEngine[] _laserParticles;
        private Layer sceneLayer;

        /// <summary>
        /// Six fixed points; _spawnpointTimers has an entry at the same index for each point, where
        /// 0 means the point is ready.
        /// </summary>
        private List<Vector2> _respawnPoints;
        private List<float> _spawnpointTimers;

        public Dictionary<string, Player> Players
        {
            get
            {
                return this._players;
            }
        }

        public ParticleEngine[] LaserParticles
        {
            get { return this._laserParticles; }
        }

        public List<Vector2> RespawnPoints
        {
            get
            {
                return _respawnPoints;
            }
        }

        public List<float> SpawnpointTimers
        {
            get
            {
                return _spawnpointTimers;
            }
        }

        public PlayerManager(Input input, Layer layer, ObjectManager objectManager)
        {
            this._players = new Dictionary<string, Player>();
            this.sceneLayer = layer;
            Player temp;
            int count = 0;

            //Add a player for each connected input.
            #region Adding Players Based on the Input

            if (input.current[0].connected)
            {
                // Controllers are checked in index order one to four, so players are added in that
                // order.
                temp = new Player(PlayerIndex.One, input, objectManager, this);
                this._players.Add(temp.PlayerName, temp);
                count++;
            }

            if (input.current[1].connected)
            {
                temp = new Player(PlayerIndex.Two, input, objectManager, this);
                this._players.Add(temp.PlayerName, temp);
                count++;
            }

            if (input.current[2].connected)
            {
                temp = new Player(PlayerIndex.Three, input, objectManager, this);
                this._players.Add(temp.PlayerName, temp);
                count++;
            }

            if (input.current[3].connected)
            {
                temp = new Player(PlayerIndex.Four, input, objectManager, this);
                this._players.Add(temp.PlayerName, temp);
                count++;
            }
            #endregion

            // no input connected: add the default players
            if (count == 0)
            {
                // This branch is reached only with count at 0, and count climbs from 0 to 3 across
                // these four checks, so every guard passes and all four default players are
                // created.
                if (count < PlayerManager.DEFAULT_NUMBER_OF_PLAYERS)
                {
                    temp = new Player(PlayerIndex.One, input, objectManager, this);
                    this._players.Add(temp.PlayerName, temp);
                    count++;
                }

                if (count < PlayerManager.DEFAULT_NUMBER_OF_PLAYERS)
                {
                    temp = new Player(PlayerIndex.Two, input, objectManager, this);
                    this._players.Add(temp.PlayerName, temp);
                    count++;
                }

                if (count < PlayerManager.DEFAULT_NUMBER_OF_PLAYERS)
                {
                    temp = new Player(PlayerIndex.Three, input, objectManager, this);
                    this._players.Add(temp.PlayerName, temp);
                    count++;
                }

                if (count < PlayerManager.DEFAULT_NUMBER_OF_PLAYERS)
                {
                    temp = new Player(PlayerIndex.Four, input, objectManager, this);
                    this._players.Add(temp.PlayerName, temp);
                    count++;
                }
            }

            //Initialize the particles
            this._laserParticles = new ParticleEngine[count];

            this._respawnPoints = new List<Vector2>();
            this._spawnpointTimers = new List<float>();

            this._respawnPoints.Add(new Vector2(1000, 600));
            this._respawnPoints.Add(new Vector2(1000, 1600));
            this._respawnPoints.Add(new Vector2(1100, 1050));
            this._respawnPoints.Add(new Vector2(1900, 1050));
            this._respawnPoints.Add(new Vector2(2100, 1600));
            this._respawnPoints.Add(new Vector2(2200, 600));

            // One timer per respawn point, starting at 0 so every point is usable at once.
            for (int i = 0; i < this._respawnPoints.Count; ++i)
            {
                this._spawnpointTimers.Add(0f);
            }

            // laserSlot counts laser weapons across all players, giving each laser its own engine
            // slot in enumeration order.
            int laserSlot = 0;
            foreach (Player player in this.Players.Values)
            {
                //Color the players and their weapons
                if (player.PlayerNumber == PlayerIndex.One)
                {
                    player.Entity.Sprite.Color = PlayerManager.PLAYER_ONE_COLOR;
                }

                if (player.PlayerNumber == PlayerIndex.Two)
                {
                    player.Entity.Sprite.Color = PlayerManager.PLAYER_TWO_COLOR;
                }

                if (player.PlayerNumber == PlayerIndex.Three)
                {
                    player.Entity.Sprite.Color = PlayerManager.PLAYER_THREE_COLOR;
                }

                if (player.PlayerNumber == PlayerIndex.Four)
                {
                    player.Entity.Sprite.Color = PlayerManager.PLAYER_FOUR_COLOR;
                }

                // Each weapon gets its owner's tint and has its sprite added to the layer under
                // the weapon's name.
                foreach(Weapon weapon in player.Weapons.Values)
                {
                    if (player.PlayerNumber == PlayerIndex.One)
                    {
                        weapon.Sprite.Color = PLAYER_ONE_COLOR;
                    }

                    if (player.PlayerNumber == PlayerIndex.Two)
                    {
                        weapon.Sprite.Color = PLAYER_TWO_COLOR;
                    }

                    if (player.PlayerNumber == PlayerIndex.Three)
                    {
                        weapon.Sprite.Color = PLAYER_THREE_COLOR;
                    }

                    if (player.PlayerNumber == PlayerIndex.Four)
                    {
                        weapon.Sprite.Color = PLAYER_FOUR_COLOR; ;
                    }

                    //Add the weapon
                    sceneLayer.AddSprite(weapon.Name, weapon.Sprite);

                    //Create thet laser if this player has one
                    if (weapon.Genre == Weapon.weaponType.LASER)
                    {
                        sceneLayer.AddSprite(player.PlayerName, player.Entity.Sprite);

                        // Every laser loads the same particle asset but is added to the layer
                        // under "laser" plus the owner's name, which keeps the names distinct
                        // between players.
                        this._laserParticles[laserSlot] = ParticleManager.getSingleton.load("laser", "assets/particles/laserEffect");
                            sceneLayer.AddParticle("laser" + player.PlayerName, this._laserParticles[laserSlot]);
                        laserSlot++;

                        //Make the laser reflector only registers once
                        Laser laser = (Laser)weapon;
                        // Each beam segment sprite is registered once here, at construction,
                        // rather than every time the laser fires.
                        foreach (LaserBeam laserBeam in laser.LaserBeamDictionary.Values)
                        {
                            sceneLayer.AddSprite(laserBeam.Sprite.Name, laserBeam.Sprite);
                        }
                    }
                }
            }

            //Create pre-loaded pistol projectiles
            foreach (Projectile pistolProjectile in ProjectileManager.getSingleton.PistolProjectiles.Values)
            {
                // The projectile pools are built beforehand by ProjectileManager; only their
                // sprites are attached to this layer.
                sceneLayer.AddSprite(pistolProjectile.Sprite.Name, pistolProjectile.Sprite);
            }

            //Create pre-loaded rocket projectiles
            foreach (Projectile rocketProjectile in ProjectileManager.getSingleton.RocketProjectiles.Values)
            {
                sceneLayer.AddSprite(rocketProjectile.Sprite.Name, rocketProjectile.Sprite);
            }
        }



        /// <summary>
        /// Runs the projectile manager first, then the spawn timers, then the players. Beam points
        /// a player produces in its own update are read by the emitter step right after it.
        /// </summary>
        public void update(float elapsedTime )
        {
            //Update all the projectiles
            ProjectileManager.getSingleton.update(elapsedTime);



            //Update the timer for each respawn point
            for (int i = 0; i < _spawnpointTimers.Count; i++)
            {
                // Only running timers are decreased, and an overshoot is clamped so a timer never
                // goes below 0; for example, 0.25 left with 0.3 elapsed gives -0.05, which becomes
                // 0.
                if (_spawnpointTimers[i] > 0)
                {
                    _spawnpointTimers[i] -= elapsedTime;

                    if (_spawnpointTimers[i] < 0)
                    {
                        _spawnpointTimers[i] = 0;
                    }
                }
            }

            //Update all the players
            int playerSlot = 0;
            // playerSlot follows the same dictionary enumeration the constructor used and indexes
            // _laserParticles.
            foreach (Player player in this._players.Values)
            {
                player.update(elapsedTime);

                if (this.sceneLayer != null)
                {
                    foreach (Weapon weapon in player.Weapons.Values)
                    {
                        // After the emitters are set, the laser's point list is cleared, so the
                        // laser must supply fresh points each frame. The foreach casts each
                        // emitter to SplineEmitter and throws InvalidCastException for any other
                        // kind.
                        if (weapon.Genre == Weapon.weaponType.LASER)
                        {
                            foreach(SplineEmitter emitter in this._laserParticles[playerSlot].Emitters)
                            {
                                if (weapon.isFiring)
                                {
                                    if (!emitter.IsActive)
                                    {
                                        emitter.IsActive = true;
                                    }

                                    // While the laser fires, the point list must hold at least one
                                    // point, since element 0 becomes the emitter's start.
                                    emitter.EmitterPosition = ((Laser)weapon).LaserBeamParticleList[0];
                                    emitter.EmitterOffsets = ((Laser)weapon).LaserBeamParticleList;
                                }

                                else
                                {
                                    if (emitter.IsActive)
                                    {
                                        emitter.IsActive = false;
                                    }
                                }
                            }
                            ((Laser)weapon).LaserBeamParticleList.Clear();
                        }
                    }
                }
                playerSlot++;
            }
        }

        /// <summary>
        /// Calls handle on each player in dictionary order and does no work of its own.
        /// </summary>
        public void handle()
        {
            //Handle all the things related to the players
            foreach(Player player in this._players.Values)
            {
                player.handle();
            }
        }

        //This allows the player manager to set the timer to a spawn point
        public void startSpawnPointTimer(int spawnPoint)
        {
            // Sets a countdown of 3 in the same units as elapsedTime; at 0.016 per frame, update
            // brings it to 0 on the 188th frame. spawnPoint must be 0 to 5, or the List indexer
            // throws ArgumentOutOfRangeException.
            this._spawnpointTimers[spawnPoint] = 3f;
        }

    }
}
