/*
 * Pre-builds pools of pistol and rocket projectiles for up to four players, hands out inactive
 * ones on request, updates them all each frame and records kills. Each projectile is named
 * "playerN projectileJ kind". The owner prefix before the first space is how the getNext methods
 * filter a pool and how Player's collision handler finds the shooter. The single instance is
 * created lazily through getSingleton. Players must be set before killed is called.
 */
using System;
using System.Collections.Generic;
using melnefen.physics;
using melnefen.graphics;
using Microsoft.Xna.Framework;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

using melnefen.engine;
using sedohr.player;

namespace sedohr.weapon
{
    class ProjectileManager
    {
        /// <summary>
        /// Per player and per kind, so the pools hold 20 × 4 = 80 pistol and 80 rocket projectiles.
        /// </summary>
        private const int NUMBER_OF_PLAYER_PROJECTILES = 20;
        private const int MAXIMUM_NUMBER_OF_PLAYERS = 4;
        /// <summary>
        /// volatile together with the double-checked lock in getSingleton means only one instance
        /// is built, even if two threads ask for it first.
        /// </summary>
        private static volatile ProjectileManager instance;
        private static object syncRoot = new object();
        Dictionary<String, Projectile> rocketProjectiles;
        Dictionary<String, Projectile> pistolProjectiles;
        /// <summary>
        /// SortedDictionary orders by key, so enumeration yields laser, pistol, rocket.
        /// </summary>
        SortedDictionary<String, int> weaponLevels;
        SpriteMap rocketProjectileSpriteMap, pistolProjectileSpriteMap;
        /// <summary>
        /// Keyed by "playerN"; killed looks players up here.
        /// </summary>
        Dictionary<string, Player> players;

        /// <summary>
        /// Gets the dictionary containing the rocket projectiles.
        /// </summary>
        public Dictionary<String, Projectile> RocketProjectiles
        {

            get { return rocketProjectiles; }
        }
        /// <summary>
        /// Gets the dictionary containing the pistol projectiles.
        /// </summary>
        public Dictionary<String, Projectile> PistolProjectiles
        {

            get { return pistolProjectiles; }
        }
        /// <summary>
        /// Gets the dictionary containing the different weapon levels. This resets at the end of a round.
        /// </summary>
        public SortedDictionary<String, int> WeaponLevels
        {
            get { return weaponLevels; }
        }

        public static ProjectileManager getSingleton
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ProjectileManager();

                    }
                }
                return instance;
            }
        }
        public Dictionary<string, Player> Players
        {
            get
            {
                return players;
            }
            set
            {
                players = value;
            }
        }

        public ProjectileManager()
        {
            
            rocketProjectileSpriteMap = SpriteResourceManager.getSingleton.load("assets/sprites/rocketLauncherProjectile");
            pistolProjectileSpriteMap = SpriteResourceManager.getSingleton.load("assets/sprites/pistolProjectile");

            rocketProjectiles = new Dictionary<string, Projectile>();
            pistolProjectiles = new Dictionary<string, Projectile>();
            weaponLevels = new SortedDictionary<string, int>();
            weaponLevels.Add("pistol", 1);
            weaponLevels.Add("rocket", 2);
            weaponLevels.Add("laser", 3);

            // Players are numbered from 1, matching the "player" + (index + 1) form used when
            // searching the pools.
            for (int i = 1; i <= MAXIMUM_NUMBER_OF_PLAYERS; i++)
            {
                for (int j = 0; j < NUMBER_OF_PLAYER_PROJECTILES; j++)
                {
                    // Pistol Projectiles:

                    String newPistolProjectileName = "player" + i + " projectile" + j + " pistol";
                    // Each projectile gets its own named sprite sharing the loaded sprite map,
                    // plus a sensor body sized to that sprite.
                    Sprite p1 = SpriteManager.getSingleton.load(newPistolProjectileName, pistolProjectileSpriteMap);
                    PhysicsBody body1 = generatePhysicsBody(newPistolProjectileName, p1);
                    Projectile p = new Projectile(newPistolProjectileName, body1, p1);
                    // Starting inactive is what makes the projectile available to
                    // getNextPistolProjectile.
                    p.Active = false;
                    pistolProjectiles.Add(newPistolProjectileName, p);

                   

                    // Rocket Launcher Projectiles:

                    String newRocketProjectileName = "player" + i + " projectile" + j + " rocketLauncher";
                    Sprite p2 = SpriteManager.getSingleton.load(newRocketProjectileName, rocketProjectileSpriteMap);
                    PhysicsBody body2 = generatePhysicsBody(newRocketProjectileName, p2);
                    Projectile rocket = new Projectile(newRocketProjectileName, body2, p2);
                    rocket.Active = false;


                    rocketProjectiles.Add(newRocketProjectileName, rocket);
                    
                }
            }
        }

        public Projectile createPistolProjectile(PlayerIndex index, sedohr.weapon.Weapon.weaponType _type, Vector2 _pos, float _rot)
        {
            String newPistolProjectileName = getNextPistolProjectile(index);
            if (newPistolProjectileName == "") return null;
            Projectile p = pistolProjectiles[newPistolProjectileName];
            // use reactivates the pooled object with its owner, kind, position and rotation. The
            // same object comes back on later shots once it is inactive again.
            p.use(newPistolProjectileName, index, _type, _pos, _rot);
            return p;
        }
        public Projectile createRocketProjectile(PlayerIndex index, sedohr.weapon.Weapon.weaponType _type, Vector2 _pos, float _rot)
        {
            String newRocketProjectileName = getNextRocketProjectile(index);
            if (newRocketProjectileName == "") return null;
            Projectile rocketProj = rocketProjectiles[newRocketProjectileName];
            rocketProj.use(newRocketProjectileName, index, _type, _pos, _rot);

            return rocketProj;
        }

        //returns the first pistol projectile that is not active and belongs to the player
        public String getNextPistolProjectile(PlayerIndex index)
        {

            // Returns "" when all 20 of the player's projectiles are active; the create methods
            // then return null and nothing is fired.
            foreach (String s in pistolProjectiles.Keys)
            {
                // Compares the text before the first space with "player" + (index + 1), so
                // PlayerIndex.Two matches "player2 projectile5 pistol". The first inactive match
                // in enumeration order is returned.
                if ("player" + (((int)index) + 1) == s.Substring(0,s.IndexOf(' ')) && !pistolProjectiles[s].Active)
                {

                    return s;
                }
            }
            return "";
        }



        //returns the first rocket projectile that is not active and belongs to the player
        public String getNextRocketProjectile(PlayerIndex index)
        {
            foreach (String s in rocketProjectiles.Keys)
            {
                // Same owner and inactivity test as the pistol pool.
                if ("player" + (((int)index) + 1) == s.Substring(0,s.IndexOf(' ')) && !rocketProjectiles[s].Active)
                {

                    return s;
                }
            }
            return "";
        }


        public void update(float time)
        {
            // Every pooled projectile is updated, whether active or not.
            foreach (Projectile p in rocketProjectiles.Values)
            {
                p.update(time);
            }
            foreach (Projectile p in pistolProjectiles.Values)
            {
                p.update(time);
            }
        }




        public Projectile get(String name)
        {
            // Pistol names are checked first; a name in neither pool gives null, which Player
            // treats as a laser hit.
            if (pistolProjectiles.ContainsKey(name))
            {
                return pistolProjectiles[name];
            }else  if (rocketProjectiles.ContainsKey(name))
            {
                return rocketProjectiles[name];
            }
                return null;

            
        }

        public void setPlayers(Dictionary<String, Player> players)
        {
            this.players = players;
        }
        public void killed(String player)
        {
            // Throws KeyNotFoundException for a name missing from the players dictionary.
            players[player].Kills++;
        }

        private PhysicsBody generatePhysicsBody(String projectileName,Sprite projectileSprite)
        {
            // Body and geom match the sprite's width and height, and the body has mass 1.
            // Collision without response means hits are reported while projectiles pass through.
            Body b = BodyFactory.Instance.CreateRectangleBody(PhysicsManager.getSingleton.PhysicsSimulator,
                        projectileSprite.Width, projectileSprite.Height, 1);
            b.IsStatic = false;
            List<Geom> geoms = new List<Geom>();
            Geom g = GeomFactory.Instance.CreateRectangleGeom(PhysicsManager.getSingleton.PhysicsSimulator, b, projectileSprite.Width, projectileSprite.Height);
            // The tag equals the pool key, so Player can look the projectile up by it.
            g.Tag = b.Tag = projectileName;
            g.CollisionEnabled = true;
            g.CollisionResponseEnabled = false;
            geoms.Add(g);
            return PhysicsManager.getSingleton.addPhysicsBody(projectileName, b, geoms);
        }
    }
}
