/*
 * Animates and draws one named sprite from a SpriteMap. update steps the frame through the current
 * animation's range as time passes, and setAnimation switches the range, speed and looping. render
 * hands the current frame to the map together with position, scale, tint, flip and depth.
 * Non-looping animations report their end through the animation handler and then pause, and
 * position changes are announced through PositionChangedEvent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    public class Sprite
    {

        /// <summary>
        /// These public statics are read at construction and by the shorter setAnimation overloads,
        /// so changing them affects only sprites and calls made afterwards.
        /// </summary>
        public static float DEFAULT_SPRITE_DELAY = 0.05f;
        public static bool  DEFAULT_SPRITE_CYCLE = true;

        public delegate void AnimationHandlerDelegate(string lastAnimation);
        public Sprite.AnimationHandlerDelegate _animationHandler;

        public delegate void PositionChangedDelegate(string name, Sprite sprite);
        public Sprite.PositionChangedDelegate PositionChangedEvent;

        private const float COLOR_SATURATION = 0.5f;


        private string _name;
        private SpriteMap _map;

        private Vector2 _position;
        private float   _rotation;
        private Vector4  _color;

        private float   _elapsedTime;
        private float   _delay;
        private bool    _paused;
        private bool    _cycle;

        private int     _currentFrame;
        private string  _currentAnimation;

        private SpriteEffects _orientation;
        private Vector2 _scale;
        private float _depth;
        private bool _visible;


        public Sprite(string name, SpriteMap map)
        {
            _name = name;
            _map = map;

            // update looks up the current animation name in the map on every frame step, so the
            // map needs an entry under this name unless setAnimation is called first.
            _currentAnimation = "default";
            _currentFrame = 0;

            _cycle = Sprite.DEFAULT_SPRITE_CYCLE;
            _delay = Sprite.DEFAULT_SPRITE_DELAY;

            _scale = Vector2.One;
            _rotation = 0.0f;
            _position = Vector2.Zero;
            _depth = 0.5f;

            _elapsedTime = 0.0f;

            _orientation = SpriteEffects.None;
            _visible = true;

            _color = Vector4.One;
        }


        public void render(byte mode, Effect effect, Vector2 offset, Vector2 zoom)
        {
            if (_visible)
            {
                // The effect's first pass is begun around the map draw and its rotation parameter
                // is set to the sprite's rotation; Begin and End must stay paired on both sides of
                // the draw.
                if (effect != null)
                {
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    effect.Parameters["rotation"].SetValue(_rotation);
                }

                // Offset is added before zoom: offset (10, 0), position (5, 5) and zoom (2, 2)
                // give a draw position of (30, 10), and the drawn scale is zoom times the sprite's
                // own scale.
                _map.render(mode, _currentFrame, (offset + _position) * zoom, zoom * _scale, _color, _orientation, _rotation, _depth);

                if (effect != null)
                {
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                }


            }
        }


        public void update(float elapsedTime)
        {
            if (!_paused)
            {
                _elapsedTime += elapsedTime;
                // At most one frame advances per call and the leftover time is kept. With a delay
                // of 0.05, an elapsed 0.12 moves one frame now and leaves 0.07, which moves
                // another frame on the next call.
                if (_elapsedTime > _delay)
                {
                    _currentFrame++;
                    _elapsedTime -= _delay;
                    // The animation's Y is the bound that ends it once the frame reaches it, and X
                    // is the frame it restarts from.
                    if (_currentFrame >= _map.Animations[_currentAnimation].Y)
                    {
                        // A non-looping animation calls the handler with its name and pauses. The
                        // frame still resets to X, so a finished sprite rests on the animation's
                        // first frame.
                        if (!_cycle)
                        {

                            if(_animationHandler != null)
                                _animationHandler(_currentAnimation);

                            _paused = true;
                        }

                        _currentFrame = _map.Animations[_currentAnimation].X;
                    }
                }
            }
        }

        public void pause()
        {
            _paused = true;
        }

        public void unpause()
        {
            _paused = false;
        }

        public void setAnimation(string animation)
        {
            setAnimation(animation, Sprite.DEFAULT_SPRITE_DELAY, Sprite.DEFAULT_SPRITE_CYCLE);
        }

        public void setAnimation(string animation, float delay)
        {
            setAnimation(animation, delay, Sprite.DEFAULT_SPRITE_CYCLE);
        }

        public void setAnimation(string animation, bool cycle)
        {
            setAnimation(animation, Sprite.DEFAULT_SPRITE_DELAY, cycle);
        }

        public void setAnimation(string animation, float delay, bool cycle)
        {
            // Unknown animation names are ignored, leaving animation, frame, delay and looping
            // unchanged; a known name restarts at its first frame and unpauses.
            if (_map.Animations.ContainsKey(animation))
            {
                _currentAnimation = animation;
                _currentFrame = _map.Animations[animation].X;
                _cycle = cycle;
                _delay = delay;
                _paused = false;
            }
        }

        public void flipLeft()
        {
            // flipLeft and flipRight set and clear the horizontal flip bit; flipUp and flipDown do
            // the same for the vertical one.
            if ((_orientation & SpriteEffects.FlipHorizontally) == SpriteEffects.None)
            {
                _orientation |= SpriteEffects.FlipHorizontally;
            }
        }

        public void flipRight()
        {
            if ((_orientation & SpriteEffects.FlipHorizontally) == SpriteEffects.FlipHorizontally)
            {
                // Masking with FlipVertically keeps only the vertical bit, so the horizontal flip
                // is cleared while any vertical flip remains.
                _orientation &= SpriteEffects.FlipVertically;
            }
        }

        public void flipUp()
        {
            if ((_orientation & SpriteEffects.FlipVertically) == SpriteEffects.None)
            {
                _orientation |= SpriteEffects.FlipVertically;
            }
        }

        public void flipDown()
        {
            if ((_orientation & SpriteEffects.FlipVertically) == SpriteEffects.FlipVertically)
            {
                _orientation &= SpriteEffects.FlipHorizontally;
            }
        }

        public string Name
        {
            get { return _name; }
        }

        public Vector2 Position
        {
            get { return _position; }
            // Every assignment raises the event with this sprite's name, even when the value is
            // unchanged.
            set { _position = value;
                if (this.PositionChangedEvent != null) PositionChangedEvent(this.Name, this);

            }
        }

        public float Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public string CurrentAnimation
        {
            get { return _currentAnimation; }
        }

        public Vector2 Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public float Delay
        {
            get { return _delay; }
            set { _delay = value; }
        }

        public bool Cycle
        {
            get { return _cycle; }
            set { _cycle = value; }
        }

        public float Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        public SpriteEffects Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public short Width
        {
            get { return _map.FrameWidth; }
        }

        public short Height
        {
            get { return _map.FrameHeight; }
        }

        public Vector4 Color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
