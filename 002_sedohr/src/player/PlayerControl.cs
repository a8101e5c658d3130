/*
 * Turns one player's slot in the shared Input snapshots into game actions: aim angle, left and
 * right push strength, press checks and the chosen weapon. Each method indexes input.current by
 * the player index, and the edge checks also read input.previous. The results therefore reflect
 * whatever the Input last recorded.
 */
using System;
using sedohr.weapon;
using Microsoft.Xna.Framework;
using rhodes.input;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;
using melnefen.physics;
using melnefen.engine;

namespace sedohr.player
{
    class PlayerControl
    {
        PlayerIndex playerNum;
        Input input;
        /// <summary>
        /// The last gamepad aim angle. It is kept so the aim holds when the stick falls below the
        /// sensitivity threshold.
        /// </summary>
        float rot;
        float cooldownCounter;
        float laserDuration;

        public PlayerControl(PlayerIndex playerIndex, Input _input)
        {
            playerNum = playerIndex;
            input = _input;
        }

        #region accessors/mutators
        public float rotation
        {
            get { return rot; }
            set { rot = value; }
        }

        public float cooldown
        {
            get { return cooldownCounter; }
            set { cooldownCounter = value; }
        }

        public float LaserDuration
        {
            get { return laserDuration; }
            set { laserDuration = value; }
        }
        #endregion

        /// <summary>
        /// Returns radians. With keyboard, the angle runs from the shoulder to the mouse: a mouse
        /// straight to the right gives 0, and one straight below (larger Y) gives π/2.
        /// </summary>
        public float getGunAngleOfRotation(Vector2 shoulderPos)
        {
            if (input.current[(int)playerNum].useKeyboard == true)
            {
                Vector2 mousepos = input.current[(int)playerNum].mousePosition;
                float xchange = mousepos.X - shoulderPos.X;
                float ychange = mousepos.Y - shoulderPos.Y;
                return (float)System.Math.Atan2(ychange, xchange);
            }
            else if (input.current[(int)playerNum].connected == true)
            {
                // The aim stick moves the angle only when its length reaches thumbstickSens. For
                // example, (0.3, 0.4) has length 0.5.
                if(System.Math.Sqrt(System.Math.Pow(input.current[(int)playerNum].aimVertical,2)+System.Math.Pow(input.current[(int)playerNum].aimHorizontal,2))>=input.current[(int)playerNum].thumbstickSens)
                {
                    // Vertical is negated, so a positive aimVertical gives a negative angle.
                    // aimVertical 1 with aimHorizontal 0 gives -π/2, the same as a mouse straight
                    // above the shoulder.
                    rotation= (float)System.Math.Atan2(-input.current[(int)playerNum].aimVertical, input.current[(int)playerNum].aimHorizontal);
                }
                return rotation;
            }
            // With neither keyboard nor a connected pad, the aim is 0, pointing right.
            return 0;

        }

        public bool isPushingLeft()
        {
            return input.current[(int)playerNum].left == ButtonState.Pressed;
        }

        /// <summary>
        /// The digital button wins with full strength 1. Otherwise a leftward stick gives its
        /// magnitude, so moveHorizontal -0.4 returns 0.4.
        /// </summary>
        public float getLeftPush()
        {
            if (input.current[(int)playerNum].left == ButtonState.Pressed)
            {
                return 1;
            } 
            else if (input.current[(int)playerNum].moveHorizontal < 0)
            {
                return -input.current[(int)playerNum].moveHorizontal;
            }
            return 0;
        }

        public bool isPushingRight()
        {
            return input.current[(int)playerNum].right == ButtonState.Pressed;
        }

        /// <summary>
        /// Mirrors getLeftPush: the button gives 1, and a rightward stick gives moveHorizontal
        /// itself.
        /// </summary>
        public float getRightPush()
        {
            if (input.current[(int)playerNum].right == ButtonState.Pressed)
            {
                return 1;
            } 
            else if (input.current[(int)playerNum].moveHorizontal > 0)
            {
                return input.current[(int)playerNum].moveHorizontal;
            }
            return 0;
        }

        public bool hasJustPushedJumpButton()
        {
            // Reads only the current state, so it is true on every frame the jump button is held,
            // unlike the melee and fire checks.
            return input.current[(int)playerNum].jump == ButtonState.Pressed;
        }

        public bool hasJustPushedMeleeButton()
        {
            // True only on the first frame of a press: pressed now and released in the previous
            // snapshot.
            return input.current[(int)playerNum].melee == ButtonState.Pressed &&
                input.previous[(int)playerNum].melee == ButtonState.Released;
        }


        // Using Fire Button.
        public bool hasJustPushedFireButton()
        {
            return input.current[(int)playerNum].fire == ButtonState.Pressed &&
                input.previous[(int)playerNum].fire == ButtonState.Released;
        }
        public bool pushingFire()
        {
            // A level check, true on every frame fire is held.
            return input.current[(int)playerNum].fire == ButtonState.Pressed;
        }
        public Weapon.weaponType weaponButtonDown()
        {
            // Checked in the order gun, laser, missile, so if several are held the first one wins.
            // If none is held, the result is NONE.
            if (input.current[(int)playerNum].gun == ButtonState.Pressed)
            {
                return Weapon.weaponType.PISTOL;
            }
            else if (input.current[(int)playerNum].laser == ButtonState.Pressed)
            {
                return Weapon.weaponType.LASER;
            }
            else if (input.current[(int)playerNum].missile == ButtonState.Pressed)
            {
                return Weapon.weaponType.ROCKET;
            }
            return Weapon.weaponType.NONE;
        }
    }
}
