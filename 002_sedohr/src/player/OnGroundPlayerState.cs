/*
 * Ground state of a player. Each handle call turns left and right input into forces along the
 * ground surface under a speed cap, damps horizontal speed when there is no input, launches jumps,
 * and switches to "InAir" when nothing lies just below the sprite. collisionCallback keeps
 * _moveVector parallel to the latest floor-like contact, and animationCallback reacts to "land"
 * and "kick". The _idle, _forward and _backward flags record which looping animation is playing,
 * so setAnimation is called only when it changes.
 */
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using System;

namespace sedohr.player
{
    class OnGroundPlayerState : PlayerState
    {
        private Vector2 _moveVector;
        private bool _idle, _forward, _backward;
        private bool _doneLanding;
        private Vector2 linearVelocity;
        private Vector2 collisionPoint;
        private Vector2 jumpForce;

        public OnGroundPlayerState(Player player)
            : base(player)
        {
            Name = "OnGround";
            // Starts as flat ground until collisionCallback replaces it with the direction of the
            // slope.
            _moveVector = new Vector2(1.0f, 0.0f);
            // Jump force along Y, built once from Player.PLAYER_JUMP_FORCE.
            jumpForce = new Vector2(0, Player.PLAYER_JUMP_FORCE);

            _doneLanding = true;
            _idle = true;
            _forward = false;
            _backward = false;
        }

        public override void update(float elapsedTime)
        {
        }

        public override void handle()
        {
            if (_player.PlayerControl.isPushingLeft())
            {
                // With Face true, pushing left plays "backward" and pushing right plays "forward";
                // with Face false the pairing is reversed.
                if (_player.Face)
                {
                    if (!_backward)
                    {
                        _player.Entity.Sprite.setAnimation("backward", true);
                        _backward = true;
                        _forward = false;
                        _idle = false;
                    }
                }
                else
                {
                    if (!_forward)
                    {
                        _player.Entity.Sprite.setAnimation("forward", true);
                        _forward = true;
                        _backward = false;
                        _idle = false;
                    }
                }
                // Force is added only while the leftward speed has not passed the cap, and the
                // check uses the velocity before this force acts.
                if (_player.Entity.PhysicsBody.Body.LinearVelocity.X >= -Player.MAX_HORIZONTAL_PLAYER_VELOCITY)
                {
                    _player.Entity.PhysicsBody.Body.ApplyForce(_moveVector * -Player.HORIZONTAL_PLAYER_FORCE_ON_GROUND);
                }
            }

            else if (_player.PlayerControl.isPushingRight())
            {
                if (_player.Face)
                {
                    if (!_forward)
                    {
                        _player.Entity.Sprite.setAnimation("forward", true);
                        _forward = true;
                        _backward = false;
                        _idle = false;
                    }
                }
                else
                {
                    if (!_backward)
                    {
                        _player.Entity.Sprite.setAnimation("backward", true);
                        _backward = true;
                        _forward = false;
                        _idle = false;
                    }
                }
                if (_player.Entity.PhysicsBody.Body.LinearVelocity.X <= Player.MAX_HORIZONTAL_PLAYER_VELOCITY)
                {
                    _player.Entity.PhysicsBody.Body.ApplyForce(_moveVector * Player.HORIZONTAL_PLAYER_FORCE_ON_GROUND);
                }
            }

            else
            {
                if (!_idle)
                {
                    _player.Entity.Sprite.setAnimation("default", true);
                    _idle = true;
                    _forward = false;
                    _backward = false;
                }
                // With no input, one eighth of the horizontal speed is removed per call, so 80
                // drops to 70 and then to 61.25, while vertical speed is kept.
                _player.Entity.PhysicsBody.Body.LinearVelocity
                    = new Vector2(_player.Entity.PhysicsBody.Body.LinearVelocity.X - _player.Entity.PhysicsBody.Body.LinearVelocity.X / 8.0f, _player.Entity.PhysicsBody.Body.LinearVelocity.Y);
            }

            if (_player.PlayerControl.hasJustPushedJumpButton())
            {
                // moveBack is a horizontal force of 15000 in the direction of the current motion:
                // +15000 for any positive X velocity, -15000 for any negative one, and zero when
                // standing still.
                Vector2 moveBack = Vector2.Zero;

                if (_player.Entity.PhysicsBody.Body.LinearVelocity.X != 0)
                {
                    moveBack.X = _player.Entity.PhysicsBody.Body.LinearVelocity.X / Math.Abs(_player.Entity.PhysicsBody.Body.LinearVelocity.X) * 15000.0f;
                    moveBack.Y = 0.0f;
                }

                linearVelocity.X = _player.Entity.PhysicsBody.Body.LinearVelocity.X;
                // Vertical speed is set to -300 and horizontal speed is kept.
                linearVelocity.Y = -300;

                _player.Entity.PhysicsBody.Body.LinearVelocity = linearVelocity;
                // Pending forces are cleared, so this call's walking force does not add to the
                // jump forces applied next.
                _player.Entity.PhysicsBody.Body.ClearForce();
                _player.Entity.PhysicsBody.Body.ApplyForce(moveBack);
                _player.Entity.PhysicsBody.Body.ApplyForce(jumpForce);
                _player.Entity.Sprite.setAnimation("jump", false);
                // The state switch happens here, but the ground probe below still runs in this
                // same call.
                _player.changeState("InAir");
                _doneLanding = false;

            }

            // The probe point is 2 units below the sprite's bottom edge, taking Position as the
            // sprite's centre. For a sprite at y = 100 with height 64 it tests y = 134.
            foreach (Geom footGeom in _player.Entity.PhysicsBody.GeomList)
            {
                collisionPoint.X = _player.Entity.Sprite.Position.X;
                collisionPoint.Y = _player.Entity.Sprite.Position.Y + _player.Entity.Sprite.Height/2 + 2;
                // A null result means no geometry at that point, so the player counts as off the
                // ground.
                if (melnefen.physics.PhysicsManager.getSingleton.PhysicsSimulator.Collide(collisionPoint) == null)
                {
                    _player.changeState("InAir");
                    _player.Entity.Sprite.setAnimation("air", true);
                    _doneLanding = false;
                    
                }
            }
        }

        public override void enter()
        {

        }

        public override void exit()
        {

        }

        /// <summary>
        /// Keeps the last contact whose normal has Y below 0 and |X| under 0.5, and sets
        /// _moveVector to (|Ny|, Nx), which is perpendicular to that normal. Flat ground with
        /// normal (0, -1) gives (1, 0), and a normal of (0.3, -0.95) gives (0.95, 0.3).
        /// </summary>
        public override bool collisionCallback(Geom g1, Geom g2, ContactList cl)
        {
            foreach (Contact contact in cl)
            {
                if (contact.Normal.Y < 0 && Math.Abs(contact.Normal.X) < 0.5f)
                {
                    _moveVector.X = Math.Abs(contact.Normal.Y);
                    _moveVector.Y = contact.Normal.X;
                }
            }

            return true;
        }

        /// <summary>
        /// After "land" all three flags are cleared, so the next handle call sets a fresh looping
        /// animation whatever the input. "kick" returns the sprite to the looping "default"
        /// animation.
        /// </summary>
        public override void animationCallback(string animation)
        {
            if (animation.Equals("land"))
            {

                _doneLanding = true;
                _idle = false;
                _forward = false;
                _backward = false;
            }
            else if (animation.Equals("kick"))
            {
                _player.Entity.Sprite.setAnimation("default", true);
            }
        }
    }
}
