/*
 * A beam segment starts with its sprite hidden and tags each geom with its own name. Each geom
 * gets the owning player's category, Cat1 to Cat4, and collides with the other three players'
 * categories plus Cat5 and Cat6, but not its own. Each update places body and sprite at the given
 * position and rotation, then disables the segment if the caller asks or if the world geom at that
 * point is in Cat5 or Cat6. deactivate parks the segment off-screen and drops its collision
 * handlers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using melnefen.engine;
using melnefen.graphics;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;
using melnefen.physics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Enums;

namespace sedohr.weapon
{
    /// <summary>
    /// Represents a segment of a players laser beam.
    /// </summary>
    class LaserBeam : SimpleEntity 
    {
        private const bool DISPLAY_BEAM_RECTANGLE = false;

        private string playerName;

        protected PlayerIndex playerNum;
        protected Weapon.weaponType weaponGenre;

        /// <summary>
        /// Parking spot (-5000, -5000) used by deactivate.
        /// </summary>
        private Vector2 OFF_SCREEN_POSITION = new Vector2(-5000, -5000);

        /// <summary>
        /// Declared new, so it replaces the inherited Active only when the object is used as a
        /// LaserBeam. Setting it also enables or disables the physics body.
        /// </summary>
        public new bool Active
        {
            get { return _active; }
            set { _physicsBody.Body.Enabled = _active = value; }
        }

        /// <summary>
        /// A fixed 0.1 per contact, read by SimpleObject.collisionCallback when a hit matches no
        /// active projectile.
        /// </summary>
        public static float damage
        {
            get { return 0.1f; }
        }

        public LaserBeam(string name, Sprite sprite, PhysicsBody physicsBody, PlayerIndex playerIndex)
            : base(name, physicsBody, sprite)
        {
            _sprite.Visible = false;
            playerNum = playerIndex;
            // Numbered from 1, so PlayerIndex.One gives "player1".
            playerName = "player" + ((int)playerIndex + 1);
            weaponGenre = Weapon.weaponType.LASER;

            foreach (Geom geom in physicsBody.GeomList)
            {
                // The segment name becomes each geom's tag, and SimpleObject reads it from the
                // second geom of a contact.
                geom.Tag = _name;

                // PlayerIndex has only the values One to Four, so every geom gets a category.
                if (playerIndex == PlayerIndex.One)
                {
                    geom.CollisionCategories = CollisionCategories.Cat1;
                    geom.CollidesWith = CollisionCategories.Cat2 |
                                        CollisionCategories.Cat3 |
                                        CollisionCategories.Cat4 |
                                        CollisionCategories.Cat5 |
                                        CollisionCategories.Cat6;
                }

                else if (playerIndex == PlayerIndex.Two)
                {
                    geom.CollisionCategories = CollisionCategories.Cat2;
                    geom.CollidesWith = CollisionCategories.Cat1 |
                                        CollisionCategories.Cat3 |
                                        CollisionCategories.Cat4 |
                                        CollisionCategories.Cat5 |
                                        CollisionCategories.Cat6;
                }

                else if (playerIndex == PlayerIndex.Three)
                {
                    geom.CollisionCategories = CollisionCategories.Cat3;
                    geom.CollidesWith = CollisionCategories.Cat1 |
                                        CollisionCategories.Cat2 |
                                        CollisionCategories.Cat4 |
                                        CollisionCategories.Cat5 |
                                        CollisionCategories.Cat6;
                }
                else if (playerIndex == PlayerIndex.Four)
                {
                    geom.CollisionCategories = CollisionCategories.Cat4;
                    geom.CollidesWith = CollisionCategories.Cat1 |
                                        CollisionCategories.Cat2 |
                                        CollisionCategories.Cat3 |
                                        CollisionCategories.Cat5 |
                                        CollisionCategories.Cat6;
                }
            }
        }

        public void update(float elapsedTime, Vector2 position, float rotation, bool disableLaserBeamSegment)
        {
            base.update(elapsedTime);

            // Body and sprite get the same position and rotation, so the drawn beam and its
            // collision shape stay together.
            _physicsBody.Body.Position = _sprite.Position = position;
            _physicsBody.Body.Rotation = _sprite.Rotation = rotation;

            // Set to true first, so a segment disabled last frame comes back unless this call
            // disables it again.
            Active = true;

            if (disableLaserBeamSegment)
            {
                Active = false;
            }

            else
            {
                Geom geom
                    = PhysicsManager.getSingleton.PhysicsSimulator.Collide(_sprite.Position);
                if (geom != null)
                {
                    // This is an exact comparison, so a geom whose categories combine Cat5 or Cat6
                    // with another flag does not match.
                    if (geom.CollisionCategories == CollisionCategories.Cat5 ||
                        geom.CollisionCategories == CollisionCategories.Cat6)
                    {
                        Active = false;
                    }
                }
            }
        }

        public void deactivate()
        {
            Active = false;
            _physicsBody.Body.Position = OFF_SCREEN_POSITION;
            foreach (Geom geom in _physicsBody.GeomList)
            {
                // Tags are reset to the segment name.
                geom.Tag = _name;
                // Assigning null removes every handler subscribed to the geom, not just one.
                geom.CollisionHandler = null;
            }
        }
    }
}
