/*
 * Fires one projectile per press. update spawns it 60 units along the aim from the given position,
 * and shootProjectile gets it from ProjectileManager, records it by name and plays a shot sound.
 * Rockets also push their shooter back. The sprite follows position and rotation on every call.
 */
using Microsoft.Xna.Framework;
using rhodes.audio;
using melnefen.engine;
using melnefen.graphics;
using melnefen.physics;
using sedohr.player;
using System;
using System.Collections.Generic;


namespace sedohr.weapon
{
    class ProjectileWeapon : Weapon
    {
        const int ROCKET_LAUNCHER_RECOIL = -300;
        const int X_WEAPON_OFFSET = 60;
        const int Y_WEAPON_OFFSET = 60;
        Vector2 projectileOffset;

        // Centralized Projectile data structure
        private Dictionary<string, Projectile> projectileDictionary;
        public Dictionary<string, Projectile> ProjectileDictionary {
            get { return projectileDictionary; }
        }

        public ProjectileWeapon(PlayerIndex playerIndex) : base(playerIndex)
        {
            // set a dictionary that our Game can use to create, store, and remove projectile objects
            projectileDictionary = new Dictionary<string, Projectile>();
        }

        public override void update(float elapsedTime, bool press, Vector2 position, float rotation)
        {
            // The pressed flag is stored at the end of each call, so holding the button fires only
            // on the first frame.
            if(!previouslyPressingWeaponButton)
            {
                if(press) {
                    // Both offsets are 60, so the spawn point lies on a circle of radius 60:
                    // rotation 0 gives (60, 0), and π/2 gives (0, 60).
                    projectileOffset.X = (float)(X_WEAPON_OFFSET * System.Math.Cos(rotation));
                    projectileOffset.Y = (float)(Y_WEAPON_OFFSET * System.Math.Sin(rotation));
                    Projectile proj = shootProjectile(position + projectileOffset, rotation);

                    if (proj != null && weaponGenre == weaponType.ROCKET)
                    {
                        // The player key is the name from its last 'p' onward, so a name ending in
                        // "player2" gives "player2".
                        Player shootingPlayer = ProjectileManager.getSingleton.Players[weaponName.Substring(weaponName.LastIndexOf('p'))];
                        applyRecoil(shootingPlayer, proj.PhysicsBody.Position);
                    }
                }
            }
            
            weaponSprite.Position = position;
            weaponSprite.Rotation = rotation;
            previouslyPressingWeaponButton = press;
        }

        private Projectile shootProjectile(Vector2 position, float rotation)
        {
            Projectile ret;

            // Only ROCKET uses the rocket projectiles. Every other genre gets a pistol projectile.
            if (weaponGenre.Equals(weaponType.ROCKET) == true)
            {
                ret = ProjectileManager.getSingleton.createRocketProjectile(playerNum, weaponGenre, position, rotation);
            }
            else
            {
                ret = ProjectileManager.getSingleton.createPistolProjectile(playerNum, weaponGenre, position, rotation);
            }
            // Every projectile of this player is in flight: nothing is fired.
            if (ret == null) return null;

            // If a projectile's name is already present, it replaces the stored one, so each name
            // keeps only its latest projectile.
            if (!projectileDictionary.ContainsKey(ret.Name))
            {
                projectileDictionary.Add(ret.Name, ret);
            }
            else
            {
                projectileDictionary[ret.Name] = ret;
            }

            if (((weaponGenre).Equals(weaponType.ROCKET)))
            {
                AudioManager.getSingleton.playSoundFX("rocketShot");
            }
            else
            {
                AudioManager.getSingleton.playSoundFX("pistolShot");
            }

            return ret;
        }

        private void applyRecoil(Player player, Vector2 projectilePosition)
        {
            // The impulse is the shoulder-to-projectile vector times -300, pushing the player away
            // from the shot. A vector of (60, 0) gives (-18000, 0).
            Vector2 shootDirection = projectilePosition - player.ShoulderPosition;
            player.Entity.PhysicsBody.Body.ApplyImpulse(shootDirection * ROCKET_LAUNCHER_RECOIL);
        }
    }
}
