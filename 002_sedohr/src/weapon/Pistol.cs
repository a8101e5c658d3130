/*
 * A ProjectileWeapon with a 0.3 s cooldown value and a per-player sprite, hidden until shown.
 */
using Microsoft.Xna.Framework;
using melnefen.graphics;

namespace sedohr.weapon
{
    class Pistol : ProjectileWeapon
    {
        const float PISTOL_COOLDOWN = 0.3f;

        public Pistol(PlayerIndex playerIndex) : base(playerIndex)
        {
            cooldownAmount = PISTOL_COOLDOWN;
            // PlayerIndex.One gives "pistol player1", which is also the sprite's name.
            weaponName = "pistol player" + ((int)playerIndex + 1);
            weaponGenre = weaponType.PISTOL;
            weaponSprite = SpriteManager.getSingleton.load(weaponName, "assets/sprites/pistolWeapon");

            Visible = false;
        }
    }
}
