using System;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;
using melnefen.physics;
namespace sedohr.player
{
    /// <summary>
    /// Applies the stronger ground force and allows jumping; it leaves for InAir as soon as a
    /// contact without floor support is reported.
    /// </summary>
    class OnGroundPlayerState : PlayerState
    {
        public OnGroundPlayerState(Player player)
            : base(player)
        {
            this.Name = "OnGround";

        }

        public override void update(float elapsedTime)
        {
            
            
        }

        public override void handle()
        {
            if (_player.PlayerControl.isPushingLeft())
            {
                if (_player.Entity.PhysicsBody.Body.LinearVelocity.X >= -Player.MAX_HORIZONTAL_PLAYER_VELOCITY)
                {
                    _player.Entity.PhysicsBody.Body.ApplyForce(new Vector2(-Player.HORIZONTAL_PLAYER_FORCE_ON_GROUND, 0));
                }
            }
            else if (_player.PlayerControl.isPushingRight())
            {
                if (_player.Entity.PhysicsBody.Body.LinearVelocity.X <= Player.MAX_HORIZONTAL_PLAYER_VELOCITY)
                {
                    _player.Entity.PhysicsBody.Body.ApplyForce(new Vector2(Player.HORIZONTAL_PLAYER_FORCE_ON_GROUND, 0));
                }
            }
            // The jump changes state before applying force, so a contact processed in the same
            // step is handled by InAir.
            if (_player.PlayerControl.controller.A == StickState.Pushed)
            {
                _player.changeState("InAir");
                _player.Entity.PhysicsBody.Body.ApplyForce(new Vector2(0, Player.PLAYER_JUMP_FORCE));
                _player.Entity.Sprite.setAnimation("jump", false);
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
            foreach (Contact c in cl)
            {
                // Against Cat2 only an exactly vertical normal counts as ground; for anything else
                // a normal Y below -0.5 counts.
                if (g2.CollisionCategories == FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat2)
                {
                    if (Math.Abs(c.Normal.Y) == 1)
                    {
                        return true;
                    }
                }
                else if (c.Normal.Y < -0.5f)
                {


                    return true;
                }
            }
            // No contact in this list supports the player, so it is treated as having left the
            // ground.
            _player.Entity.Sprite.setAnimation("air", true);
            _player.changeState("InAir");

            return true;
        }


        public override void animationCallback(String animation)
        {

        }


    }




}
