/*
 * Abstract base for weapons. It holds the owner's player index, genre, cooldown and duration
 * values, sprite and name, which subclass constructors fill in, plus the pressed flag that a
 * subclass's update keeps per frame.
 */
using Microsoft.Xna.Framework;
using melnefen.graphics;
using Microsoft.Xna.Framework.Input;

namespace sedohr.weapon
{
    abstract class Weapon
    {
        public enum weaponType { NONE, PISTOL, LASER, ROCKET };
        protected float cooldownAmount;
        protected float weaponDuration;
        protected weaponType weaponGenre;
        protected PlayerIndex playerNum;
        protected Sprite weaponSprite;
        protected string weaponName;
        protected bool previouslyPressingWeaponButton;

        public Weapon(PlayerIndex playerIndex)
        {
            cooldownAmount = 0.0f;
            weaponDuration = 0.0f;
            playerNum = playerIndex;
        }

        public abstract void update(float elapsedTime, bool press, Vector2 position, float rotation);

        # region Accessors / Mutators
        public float cooldown
        {
            get { return cooldownAmount; } 
        }

        public float WeaponDuration
        {
            get { return weaponDuration; }
        }

        public weaponType Genre
        {
            get { return weaponGenre; }
        }

        /// <summary>
        /// Delegates to the sprite, so weaponSprite must be set before Visible is used, as Pistol
        /// does.
        /// </summary>
        public bool Visible
        {
            get { return weaponSprite.Visible; }
            set { weaponSprite.Visible = value; }
        }

        public Sprite Sprite
        {
            get { return weaponSprite; }
        }

        public string Name
        {
            get { return weaponName; }
        }

        /// <summary>
        /// Reports the press value given to the last update call.
        /// </summary>
        public bool isFiring
        {
            get { return previouslyPressingWeaponButton; }
        }

        # endregion //Accessors/Mutators
    }
}
