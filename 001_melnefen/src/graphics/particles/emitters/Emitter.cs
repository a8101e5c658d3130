/*
 * KEEPS A FIXED ARRAY OF PARTICLES PLUS MIN/MAX RANGES FOR EACH PARTICLE PROPERTY, AND DRIVES THEM
 * IN THREE STEPS. intializeParticle FILLS ONE SLOT WITH RANDOM START AND END VALUES FROM THOSE
 * RANGES. UPDATE BLENDS EVERY LIVING PARTICLE LINEARLY FROM ITS START VALUES TO ITS END VALUES BY
 * AGE. RENDER DRAWS THE LIVING PARTICLES THROUGH THE SHARED SPRITE MAP. _currentIndex LINKS
 * intializeParticle AND RENDER: THE LAST SLOT FILLED DECIDES WHERE THE DRAW ORDER WRAPS. NOTHING
 * IN THIS CLASS CALLS intializeParticle, SO THE CALLER PICKS THE SLOT, POSITION AND DIRECTION.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using melnefen.graphics.sprites;

namespace melnefen.graphics.particles.emitters
{
    /// <summary>
    /// THE PARENT CLASS FOR ALL EMITTERS.
    /// EACH EMITTER EMITS PARTICLES AT VARIABLE RATE, GRAVITY, COLOR, SIZE.
    /// </summary>
    public class Emitter : IIsDisposable
    {
        // PARTICLE ARRAY
        protected Particle[] _particles;

        // ENABLES THE EMITTER TO GENERATE RANDOM VALUES
        protected Random _randomizer;

        // ENABLES THE EMITTER
        bool _isActive;
        /// <summary>
        /// SETTING TRUE RESETS _currentEmitLife, SO AN EMITTER WITH A FINITE LIFETIME BECOMES ALIVE
        /// AGAIN. SETTING FALSE LEAVES THE ELAPSED LIFE AS IT IS.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set 
            {
                _isActive = value;
                if (_isActive)
                    _currentEmitLife = 0; 
            }
        }

        // PARTICLE DRAWING COORDINATES
        int _currentIndex;
        /// <summary>
        /// SCRATCH VALUES. UPDATE AND intializeParticle OVERWRITE THEM ON EVERY USE, SO THEY CARRY
        /// NO STATE BETWEEN CALLS.
        /// </summary>
        float _timeRatio, _tempSpeed;

        // SPRITE MAP - ALL EMITTERS USE ONE SPRITE MAP
        protected SpriteMap _spriteMap;
        protected string _spriteMapName;

        // PARTICLE BLEND
        protected SpriteBlendMode _blendEffect;
        public SpriteBlendMode blendEffect
        {
            get { return _blendEffect; }
        }

        // ANIMATION FRAMES
        protected short _maxFrame, curFrame;

        // AMOUNT OF PARTICLES TO BE GENERATED PER SECOND EMITTERS ALIFE
        protected float _particlesPerSec;

        // THE AMOUNT OF PARTICLES PER EMITTER
        protected short _particleAmount;

        // START AND END ROTATION SPEED RANGE
        protected float _minStartRotSpeed, _maxStartRotSpeed;
        protected float _minEndRotSpeed, _maxEndRotSpeed;
        /// <summary>
        /// FULL WIDTH OF THE STARTING ANGLE SPREAD. intializeParticle CENTERS IT ON ZERO.
        /// </summary>
        protected float _startRotationRange;

        // CURRENT EMITTER LIFE
        protected float _currentEmitLife;

        // EMITTER LIFETIME
        protected float _emitLifetime;

        // PARTICLE LIFETIME
        protected float _particleLifetime;
        /// <summary>
        /// UPPER BOUND OF THE RANDOM EXTRA LIFE ADDED TO _particleLifetime FOR EACH PARTICLE.
        /// </summary>
        protected float _particleLifeRandomizer;

        // START AND END SIZE RANGE
        protected Vector2 _minStartSize, _maxStartSize;
        protected Vector2 _minEndSize, _maxEndSize;

        // START AND END VELOCITY RANGE
        protected float _minStartSpeed, _maxStartSpeed;
        protected float _minEndSpeed, _maxEndSpeed;

        // START AND END COLOR RANGE
        protected Vector4 _minStartColor, _maxStartColor;
        protected Vector4 _minEndColor, _maxEndColor;

        /// <summary>
        /// A NEGATIVE _emitLifetime MEANS THE EMITTER NEVER EXPIRES. OTHERWISE, WITH _emitLifetime
        /// 2 AND _currentEmitLife 2.5, THIS RETURNS FALSE.
        /// </summary>
        protected bool Alive
        {
            get
            {
                if (_emitLifetime < 0)
                    return true;
                else
                    return ((_currentEmitLife < _emitLifetime));
            }
        }

        /// <summary>
        /// THE EMITTER STARTS INACTIVE. ITS SPRITE MAP IS LOADED BY NAME THROUGH THE SPRITE
        /// RESOURCE MANAGER SINGLETON WHEN THE EMITTER IS CONSTRUCTED.
        /// </summary>
        public Emitter(SpriteBlendMode blendEffect, string spriteMapName, short maxFrame, float particlesPerSec, short particleAmount,
                        float emitLifetime, float particleLifetime, float particleLifeRandomizer, float startRotationRange,
                        float minStartRotSpeed, float maxStartRotSpeed, float minEndRotSpeed, float maxEndRotSpeed, 
                        Vector2 minStartSize, Vector2 maxStartSize, Vector2 minEndSize, Vector2 maxEndSize, 
                        float minStartSpeed, float maxStartSpeed, float minEndSpeed, float maxEndSpeed,
                        Vector4 minStartColor, Vector4 maxStartColor, Vector4 minEndColor, Vector4 maxEndColor)
        {
            // THE ARRAY LENGTH EQUALS particleAmount AND NEVER CHANGES, SO THE EMITTER CAN NEVER
            // HOLD MORE PARTICLES THAN THIS.
            _particles = new Particle[particleAmount];
            _randomizer = new Random();
            _isActive = false;

            _blendEffect = blendEffect;
            _spriteMapName = spriteMapName;
            _spriteMap = SpriteResourceManager.getSingleton.load(spriteMapName);

            _maxFrame = maxFrame;
            _particlesPerSec = particlesPerSec;
            _particleAmount = particleAmount;
            _minStartRotSpeed = minStartRotSpeed;
            _maxStartRotSpeed = maxStartRotSpeed;
            _minEndRotSpeed = minEndRotSpeed;
            _maxEndRotSpeed = maxEndRotSpeed;
            _startRotationRange = startRotationRange;

            // CURRENT EMITTER LIFE
            _currentEmitLife = 0.0f;

            // EMITTER LIFETIME
            _emitLifetime = emitLifetime;

            // PARTICLE LIFETIME
            _particleLifetime = particleLifetime;
            _particleLifeRandomizer = particleLifeRandomizer;

            // START AND END VELOCITY RANGE
            _minStartSpeed = minStartSpeed;
            _maxStartSpeed = maxStartSpeed;
            _minEndSpeed = minEndSpeed;
            _maxEndSpeed = maxEndSpeed;

            // START ROTATION RANGE
            _startRotationRange = startRotationRange;

            // START AND END ROTATION SPEED RANGE
            _minStartRotSpeed = minStartRotSpeed;
            _maxStartRotSpeed = maxStartRotSpeed;
            _minEndRotSpeed = minEndRotSpeed;
            _maxEndRotSpeed = maxEndRotSpeed;

            // START AND END SIZE RANGE
            _minStartSize = minStartSize;
            _maxStartSize = maxStartSize;
            _minEndSize = minEndSize;
            _maxEndSize = maxEndSize;

            // START AND END COLOR RANGE
            _minStartColor = minStartColor;
            _maxStartColor = maxStartColor;
            _minEndColor = minEndColor;
            _maxEndColor = maxEndColor;
        }

        /// <summary>
        /// REUSES SLOT index AND OVERWRITES WHATEVER PARTICLE WAS THERE. EACH PROPERTY IS DRAWN
        /// INDEPENDENTLY FROM ITS RANGE. THE LIFETIME IS _particleLifetime PLUS A RANDOM EXTRA IN
        /// [0, _particleLifeRandomizer).
        /// </summary>
        public void intializeParticle(Vector2 position, Vector2 velocity, int index)
        {
            // RECORDS THE NEWEST SLOT. RENDER DRAWS THIS SLOT LAST.
            _currentIndex = index;

            _particles[index].currentFrame = 0;
            _particles[index].maxFrame = _maxFrame;

            // CURRENT PARTICLE LIFE
            _particles[index].currentLife = 0.0f;

            // PARTICLE LIFETIME
            _particles[index].lifetime = _particleLifetime + calcRandomVal(0, _particleLifeRandomizer);

            // PARTICLE SIZE
            _particles[index].startSize = new Vector2(calcRandomVal(_minStartSize.X, _maxStartSize.X), calcRandomVal(_minStartSize.Y, _maxStartSize.Y)); ;
            // START AND END SIZE ARE PICKED SEPARATELY, SO A PARTICLE CAN GROW OR SHRINK OVER ITS
            // LIFE.
            _particles[index].endSize = new Vector2(calcRandomVal(_minEndSize.X, _maxEndSize.X), calcRandomVal(_minEndSize.Y, _maxEndSize.Y));
            _particles[index].size = _particles[index].startSize;

            // VELOCITY
            _tempSpeed = calcRandomVal(_minStartSpeed, _maxStartSpeed);
            // velocity GIVES THE DIRECTION AND A RANDOM SPEED SCALES IT. WITH velocity (1,0) AND A
            // PICKED SPEED OF 3, startVelocity IS (3,0).
            _particles[index].startVelocity = new Vector2(_tempSpeed * velocity.X, _tempSpeed * velocity.Y);
            // THE END VELOCITY KEEPS THE SAME DIRECTION BUT TAKES ITS OWN RANDOM SPEED FROM THE
            // END RANGE.
            _tempSpeed = calcRandomVal(_minEndSpeed, _maxEndSpeed);
            _particles[index].endVelocity = new Vector2(_tempSpeed * velocity.X, _tempSpeed * velocity.Y);

            // ROTATION
            _particles[index].rotation = ((float)_randomizer.NextDouble() * _startRotationRange - _startRotationRange / 2) * ((_randomizer.Next(2) * 2) - 1);
            // THE STARTING ANGLE ABOVE FALLS IN [-RANGE/2, RANGE/2) AND IS THEN MULTIPLIED BY A
            // RANDOM +1 OR -1 (Next(2) GIVES 0 OR 1). WITH RANGE 2 AND NextDouble 0.3, THE ANGLE
            // IS -0.4 OR 0.4.
            _particles[index].startRotationSpeed = calcRandomVal(_minStartRotSpeed, _maxStartRotSpeed);
            _particles[index].endRotationSpeed = calcRandomVal(_minEndRotSpeed, _maxEndRotSpeed);

            // POSITION
            _particles[index].position = position;

            // COLOR
            _particles[index].startColor = new Vector4(calcRandomVal(_minStartColor.X, _maxStartColor.X), calcRandomVal(_minStartColor.Y, _maxStartColor.Y),
                                                    calcRandomVal(_minStartColor.Z, _maxStartColor.Z), calcRandomVal(_minStartColor.W, _maxStartColor.W));

            // EACH RGBA CHANNEL IS PICKED ON ITS OWN, SO COLORS BETWEEN THE MIN AND MAX CORNERS
            // CAN MIX FREELY.
            _particles[index].endColor = new Vector4(calcRandomVal(_minEndColor.X, _maxEndColor.X), calcRandomVal(_minEndColor.Y, _maxEndColor.Y),
                                                     calcRandomVal(_minEndColor.Z, _maxEndColor.Z), calcRandomVal(_minEndColor.W, _maxEndColor.W));

            // THE CURRENT COLOR AND SIZE START AT THEIR START VALUES, SO THE PARTICLE LOOKS RIGHT
            // BEFORE ITS FIRST UPDATE.
            _particles[index].color = _particles[index].startColor;
        }

        /// <summary>
        /// TAKES A VALUE IN [0,100), REDUCES IT MODULO THE RANGE WIDTH AND ADDS min. WITH min 2 AND
        /// max 5, 73.4 % 3 = 1.4 GIVES 3.4.
        /// </summary>
        private float calcRandomVal(float min, float max)
        {
            // EQUAL BOUNDS RETURN EARLY BECAUSE A FLOAT MODULO BY ZERO WOULD GIVE NaN.
            if (min == max)
                return min;
            else
                return (float)(_randomizer.NextDouble() * 100) % (max - min) + min;
        }

        /// <summary>
        /// WITH 5 SLOTS AND _currentIndex 2, THE DRAW ORDER IS 3, 4, 0, 1, 2. POSITION AND SIZE ARE
        /// SCALED BY zoom AFTER offset IS ADDED.
        /// </summary>
        public void render(byte mode, Effect effect, Vector2 offset, Vector2 zoom)
        {
            // START WITH THE CURRENT INDEX, DRAW ALL THE WAY UP TO THE MAX LENGTH
            // THEN START AT ZERO(BEGINNING) DRAW ALL THE WAY UP TO THE CURRENT INDEX
            // THIS WILL START AT THE OLDEST PARTICLES AND END AT THE NEWEST PARTICLES.

            int startingParticle = _currentIndex;
            // p IS READ FROM THE ARRAY FOR EACH SLOT AND ONLY READ, NEVER WRITTEN BACK.
            Particle p;

            // FIRST PASS: THE SLOTS AFTER THE NEWEST ONE, UP TO THE END OF THE ARRAY.
            for (int i = startingParticle + 1; i < _particles.Length; i++)
            {
                p = _particles[i];
                if (p.Alive == false)
                    continue;

                // WITH AN EFFECT, EACH PARTICLE GETS ITS OWN Begin/End PAIR ON PASS 0, AND ITS
                // ROTATION GOES TO THE EFFECT'S "rotation" PARAMETER.
                if (effect != null)
				{
					effect.Begin();
					effect.CurrentTechnique.Passes[0].Begin();
				    effect.Parameters["rotation"].SetValue(p.rotation);

                    // ALPHA IS FORCED TO FULLY OPAQUE UNDER AN EFFECT, SO THE ALPHA FADE FROM
                    // UPDATE ONLY SHOWS ON THE PLAIN PATH.
                    Vector4 pColor = p.color;
                    pColor.W = 1;
                    _spriteMap.render(mode, p.currentFrame, (offset + p.position) * zoom, zoom * p.size, pColor,
                                       SpriteEffects.None, p.rotation);
                }
                else
                {
                    // WITHOUT AN EFFECT, THE PARTICLE IS DRAWN WITH ITS INTERPOLATED COLOR, ALPHA
                    // INCLUDED.
                    _spriteMap.render(mode, p.currentFrame, (offset + p.position) * zoom, zoom * p.size, p.color, 
                                       SpriteEffects.None, p.rotation);
                }

                // CLOSES THE PASS AND THE EFFECT IN THE REVERSE ORDER OF THE BEGIN CALLS ABOVE.
                if (effect != null)
                {
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                }
            }

            // SECOND PASS: SLOT 0 UP TO AND INCLUDING THE NEWEST SLOT. THE BODY MATCHES THE FIRST
            // PASS.
            for (int i = 0; i <= startingParticle; i++)
            {
                p = _particles[i];
                if (p.Alive == false)
                    continue;

                if (effect != null)
				{
					effect.Begin();
					effect.CurrentTechnique.Passes[0].Begin();
				    effect.Parameters["rotation"].SetValue(p.rotation);
                    Vector4 pColor = p.color;
                    pColor.W = 1;
                    _spriteMap.render(mode, p.currentFrame, (offset + p.position) * zoom, zoom * p.size, pColor,
                                       SpriteEffects.None, p.rotation);
                }
                else
                {
                    _spriteMap.render(mode, p.currentFrame, (offset + p.position) * zoom, zoom * p.size, p.color, 
                                       SpriteEffects.None, p.rotation);
                }

                if (effect != null)
                {
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                }
            }
        }

        /// <summary>
        /// EMITTER LIFE ADVANCES EVEN WHEN THE EMITTER IS INACTIVE. PARTICLES KEEP MOVING WHATEVER
        /// IsActive SAYS.
        /// </summary>
        public virtual void Update(float elapsedTime)
        {
            _currentEmitLife += elapsedTime;
            for (int i = 0; i < _particles.Length; i++)
            {
                if (_particles[i].Alive)
                {
                    // FRACTION OF LIFE USED SO FAR. WITH LIFETIME 2 AND currentLife 0.5 THE RATIO
                    // IS 0.25, SO THE BLEND IS 75% START AND 25% END.
                    _timeRatio = _particles[i].currentLife / _particles[i].lifetime;
                    // POSITION AND ROTATION ARE INTEGRATED WITH THE BLENDED VELOCITY AND SPIN
                    // TIMES elapsedTime, SO THEY DEPEND ON FRAME TIMING.
                    _particles[i].position += (_particles[i].startVelocity * (1 - _timeRatio) + _particles[i].endVelocity * _timeRatio) * elapsedTime;
                    _particles[i].rotation += (_particles[i].startRotationSpeed * (1 - _timeRatio) + _particles[i].endRotationSpeed * _timeRatio) * elapsedTime;

                    // SIZE AND COLOR ARE SET DIRECTLY FROM THE RATIO RATHER THAN ACCUMULATED, SO
                    // THEY DEPEND ONLY ON AGE.
                    _particles[i].size = _particles[i].startSize * (1 - _timeRatio) + _particles[i].endSize * _timeRatio;
                    _particles[i].color.X = _particles[i].startColor.X * (1 - _timeRatio) + _particles[i].endColor.X * _timeRatio;
                    _particles[i].color.Y = _particles[i].startColor.Y * (1 - _timeRatio) + _particles[i].endColor.Y * _timeRatio;
                    _particles[i].color.Z = _particles[i].startColor.Z * (1 - _timeRatio) + _particles[i].endColor.Z * _timeRatio;
                    _particles[i].color.W = _particles[i].startColor.W * (1 - _timeRatio) + _particles[i].endColor.W * _timeRatio;

                    // AGE GROWS AFTER THE BLEND, SO THE FIRST UPDATE STILL USES PURE START VALUES.
                    _particles[i].currentLife += elapsedTime;
                }
            }
        }

        /// <summary>
        /// ONCE SET, THIS FLAG IS NEVER CLEARED.
        /// </summary>
        protected bool _isDisposed;
        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        /// <summary>
        /// SUPPRESSES FINALIZATION AFTER THE VIRTUAL DISPOSE RUNS.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// SUBCLASSES CAN OVERRIDE THIS. HERE IT ONLY MARKS THE EMITTER DISPOSED AND RELEASES
        /// NOTHING.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // A SECOND CALL FINDS THE FLAG ALREADY SET AND DOES NOTHING.
            if (!_isDisposed)
            {
                _isDisposed = true;
            }
        }
    }
}
