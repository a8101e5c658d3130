/*
 * A projectile weapon for one player, set up as the rocket genre with a one-second cooldown. Its
 * per-player name "rocketLauncher playerN" also names its sprite, and it stays hidden until Player
 * makes it the current weapon.
 */
using Microsoft.Xna.Framework;
using melnefen.graphics;
using melnefen.physics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;

namespace sedohr.weapon
{
    class RocketLauncher : ProjectileWeapon
    {
        private const float ROCKET_LAUNCHER_COOLDOWN = 1.0f;

        public RocketLauncher(PlayerIndex playerIndex) : base(playerIndex)
        {
            this.cooldownAmount = ROCKET_LAUNCHER_COOLDOWN;
            this.weaponName = "rocketLauncher player" + (((int)playerIndex) + 1);
            this.weaponGenre = Weapon.weaponType.ROCKET;
            this.weaponSprite = SpriteManager.getSingleton.load(weaponName, "assets/sprites/rocketLauncherWeapon");
			this.Visible = false;
			

        }
    }
}
