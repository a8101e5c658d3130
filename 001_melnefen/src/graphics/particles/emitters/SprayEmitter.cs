/*
 * Spawns particles at a steady rate at random points in a rectangle around the emitter position,
 * each heading in a random unit direction. Update turns accumulated time into a particle count and
 * fills that many slots of the base class's _particles array as a ring. It starts at _currentIndex
 * and wraps to 0, so the oldest slots get reused. calcPosition and calcDirection leave their
 * results in scratch fields that intializeParticle reads straight after.
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics.particles.emitters
{
    public class SprayEmitter : Emitter
    {
        #region Fields
        Vector2 _emitterPosition;

        /// <summary>
        /// These hold the outputs of calcDirection and calcPosition until the next
        /// intializeParticle call consumes them.
        /// </summary>
        Vector2 _tempVel;
        Vector2 _tempPos;

        Vector2 _sprayRange;

        int _tempAmount;
        int _tempIndex;
        /// <summary>
        /// Next ring slot to initialise; it is kept across calls so spawning carries on where it
        /// stopped.
        /// </summary>
        int _currentIndex;

        /// <summary>
        /// Time not yet converted into particles, including the carried fraction.
        /// </summary>
        float _totalElapsedTime;
        #endregion Fields


        #region Properties
        public Vector2 EmitterPosition {
            set {
                _emitterPosition = value;
            }
        }
        #endregion

        public SprayEmitter(
            Vector2 position,
            Vector2 sprayRange,
            SpriteBlendMode blendEffect,
            string spriteMapName,
            short maxFrame,
            float particlesPerSec,
            short particleAmount,
            float emitLifetime,

            float particleLifetime,
            float particleLifeRandomizer,

            float startRotRange,

            float minStartRotSpeed,
            float maxStartRotSpeed,
            float minEndRotSpeed,
            float maxEndRotSpeed,

            Vector2 minStartSize,
            Vector2 maxStartSize,
            Vector2 minEndSize,
            Vector2 maxEndSize,

            float minStartSpeed,
            float maxStartSpeed,
            float minEndSpeed,
            float maxEndSpeed,

            Vector4 minStartColor,
            Vector4 maxStartColor,
            Vector4 minEndColor,
            Vector4 maxEndColor

            )
            :
            base(blendEffect, spriteMapName, maxFrame, particlesPerSec, particleAmount, emitLifetime,
            particleLifetime, particleLifeRandomizer, startRotRange, minStartRotSpeed, maxStartRotSpeed, minEndRotSpeed, maxEndRotSpeed,
            minStartSize, maxStartSize, minEndSize, maxEndSize,
            minStartSpeed, maxStartSpeed, minEndSpeed, maxEndSpeed,
            minStartColor, maxStartColor, minEndColor, maxEndColor)
        {
            _currentIndex = 0;
            _emitterPosition = position;
            _totalElapsedTime = 0.0f;
            _sprayRange = sprayRange;
        }

        public override void Update( float elapsedTime )
        {
            base.Update( elapsedTime );
            // Spawning runs after the base update, and only while the base reports the emitter
            // both Alive and active.
            if ( Alive && IsActive )
            {
                _totalElapsedTime += elapsedTime;
                // At 60 per second, 0.025 s accumulated gives 1.5, which truncates to 1 particle;
                // when the count is 0 the time simply keeps accumulating.
                _tempAmount = (int)(_totalElapsedTime * _particlesPerSec);
                if ( _tempAmount > 0 )
                {
                    // With 100 slots, index 95 and 10 new particles, the sum of 105 is not under
                    // 100, so slots 95–99 and then 0–4 are filled, leaving _currentIndex at 5.
                    _tempIndex = (_currentIndex + _tempAmount) % _particles.Length;
                    if ( (_currentIndex + _tempAmount) < _particles.Length )
                    {
                        // With no wrap, slots are filled from the current one up to, but not
                        // including, _tempIndex.
                        while ( _currentIndex < _tempIndex )
                        {
                            calcPosition( );
                            calcDirection( );
                            intializeParticle( _tempPos, _tempVel, _currentIndex );
                            _currentIndex++;
                        }
                    }
                    else
                    {
                        while ( _currentIndex < _particles.Length )
                        {
                            calcPosition( );
                            calcDirection( );
                            intializeParticle( _tempPos, _tempVel, _currentIndex );
                            _currentIndex++;
                        }
                        // Restarts at slot 0 for the wrapped remainder. With exactly 100 new
                        // particles from index 0, _tempIndex is 0, so the whole ring is filled
                        // once and the second loop does nothing.
                        _currentIndex = 0;
                        while ( _currentIndex < _tempIndex )
                        {
                            calcPosition( );
                            calcDirection( );
                            intializeParticle( _tempPos, _tempVel, _currentIndex );
                            _currentIndex++;
                        }
                    }
                    // Only the time of the particles spawned is taken off, so the fractional part
                    // under one particle is carried rather than dropped.
                    _totalElapsedTime -= _tempAmount / _particlesPerSec;
                }
            }
        }

        /// <summary>
        /// Offsets each axis by up to the spray range in either direction: a random fraction of that
        /// range, where a range of zero gives no offset, and Next(2)*2-1 picks the sign as -1 or +1.
        /// </summary>
        private void calcPosition( )
        {
            _tempPos = new Vector2(
                _emitterPosition.X + ( ( float )_randomizer.NextDouble( ) * _sprayRange.X * ( ( _randomizer.Next( 2 ) * 2 ) - 1 ) ),
                _emitterPosition.Y + ( ( float )_randomizer.NextDouble( ) * _sprayRange.Y * ( ( _randomizer.Next( 2 ) * 2 ) - 1 ) )
            );
        }

        private void calcDirection( )
        {
            // Each axis gets a random magnitude up to 100 with a random sign. Only their ratio
            // matters, because the vector is normalised to unit length next.
            _tempVel = new Vector2(
                ( float )( _randomizer.NextDouble( ) * 100 * ( ( _randomizer.Next( 2 ) * 2 ) - 1 ) ),
                ( float )( _randomizer.NextDouble( ) * 100 * ( ( _randomizer.Next( 2 ) * 2 ) - 1 ) )
            );
            _tempVel.Normalize( );
        }

        /// <summary>
        /// Builds a new emitter with this one's settings into the caller's variable, placed at
        /// (400, 400). Its counters start at zero, as in any new instance, so set EmitterPosition
        /// afterwards to place it.
        /// </summary>
        public void clone( ref SprayEmitter spray )
        {
            spray = new SprayEmitter(new Vector2(400,400), _sprayRange, _blendEffect, _spriteMapName, _maxFrame, _particlesPerSec, _particleAmount, _emitLifetime,
                                     _particleLifetime, _particleLifeRandomizer, _startRotationRange, _minStartRotSpeed, _maxStartRotSpeed, _minEndRotSpeed, _maxEndRotSpeed,
                                     _minStartSize, _maxStartSize, _minEndSize, _maxEndSize, _minStartSpeed, _maxStartSpeed, _minEndSpeed, _maxEndSpeed,
                                     _minStartColor, _maxStartColor, _minEndColor, _maxEndColor );
        }

        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }
    }
}
