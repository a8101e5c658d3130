/*
 * Handles a player while airborne. Horizontal input pushes the body with a smaller force than on
 * the ground. A contact from below switches the player to the ground state and plays the landing
 * animation. Player forwards its collision and animation callbacks here while this state is
 * current, and the state works on the shared player through _player.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using melnefen.physics;

namespace sedohr.player
{
    class InAirPlayerState : PlayerState
    {

        public InAirPlayerState(Player player)
            : base(player)
        {
            this.Name = "InAir";
        }

        public override void update(float elapsedTime)
        {

        
        }

        public override void handle()
        {
            // Force is only added while speed in the pushed direction is within the cap: at X
            // velocity -300 a left push still applies, at -301 it does not. The opposite direction
            // has no cap, so pushing right while moving fast to the left always applies force.
            if (_player.PlayerControl.isPushingLeft())
            {
                if (_player.Entity.PhysicsBody.Body.LinearVelocity.X >= -Player.MAX_HORIZONTAL_PLAYER_VELOCITY)
                {
                    _player.Entity.PhysicsBody.Body.ApplyForce(new Vector2(-Player.HORIZONTAL_PLAYER_FORCE_IN_AIR, 0));
                }
            }
            else if (_player.PlayerControl.isPushingRight())
            {
                if (_player.Entity.PhysicsBody.Body.LinearVelocity.X <= Player.MAX_HORIZONTAL_PLAYER_VELOCITY)
                {
                    _player.Entity.PhysicsBody.Body.ApplyForce(new Vector2(Player.HORIZONTAL_PLAYER_FORCE_IN_AIR, 0));
                }
            }
    
        }
        
        public override void enter()
        {
        }

        public override void exit()
        {
            
        }

        public override bool collisionCallback(Geom g1, Geom g2, ContactList cl)
        {
            // Only contacts between geoms with no category bit in common are looked at.
            if((g2.CollisionCategories & g1.CollisionCategories) == 0)
            {
                foreach (Contact c in cl)
                {
                    // Against a Cat2 geom, the category Player gives to player two, only a normal
                    // with Y of exactly -1 counts as a landing. Every other geom needs a normal
                    // with Y below -0.5, so surfaces tilted further than that do not land the
                    // player.
                    if (g2.CollisionCategories == (FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat2))
                    {
                        if (c.Normal.Y == -1)
                        {

                            _player.Entity.Sprite.setAnimation("land", false);
                            _player.changeState("OnGround");

                            break;
                        }
                    }
                    else if (c.Normal.Y < -0.5f)
                    {

                        _player.Entity.Sprite.setAnimation("land", false);
                        _player.changeState("OnGround");

                        break;
                    }
                }
            }
            // Returning true keeps the contact in the simulation whether or not the player landed.
            return true;
        }

        public override void animationCallback(String animation)
        {

            // When the jump or kick animation reports back, the looping air animation takes over.
            if (animation.Equals("jump"))
            {
                _player.Entity.Sprite.setAnimation("air", true);
            }
            else if (animation.Equals("kick"))
            {
                _player.Entity.Sprite.setAnimation("air", true);
            }
        }


    }
}
