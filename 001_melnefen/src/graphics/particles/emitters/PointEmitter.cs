/*
 * Emitter that spawns particles from one point in random unit directions. Each Update adds the
 * elapsed time and converts it into a whole number of particles at the configured rate. It then
 * initializes that many slots of the inherited particle array as a ring buffer, overwriting the
 * oldest slots once the index wraps.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

using melnefen.graphics.particles;

namespace melnefen.graphics.particles.emitters
{
    public class PointEmitter : Emitter
    {
        /// <summary>
        /// Set-only, so the emitter can be moved after construction; only particles initialized
        /// afterwards start from the new point.
        /// </summary>
        private Vector2 _emitterPosition;
        public Vector2 EmitterPosition
        {
            set { _emitterPosition = value; }
        }

        private Vector2 _tempVel;

        private int _tempAmount;

        private int _tempIndex;
        private int _currentIndex;

        private float _totalElapsedTime;

        public PointEmitter(Vector2 position, SpriteBlendMode blendEffect, string spriteMapName, short maxFrame, float particlesPerSec, short particleAmount, float emitLifetime, float particleLifetime, float particleLifeRandomizer, float startRotRange, float minStartRotSpeed, float maxStartRotSpeed, float minEndRotSpeed, float maxEndRotSpeed,  Vector2 minStartSize, Vector2 maxStartSize, Vector2 minEndSize, Vector2 maxEndSize, float minStartSpeed, float maxStartSpeed, float minEndSpeed, float maxEndSpeed, Vector4 minStartColor, Vector4 maxStartColor, Vector4 minEndColor, Vector4 maxEndColor)
            : base (blendEffect, spriteMapName, maxFrame, particlesPerSec, particleAmount, emitLifetime, particleLifetime, particleLifeRandomizer, startRotRange, minStartRotSpeed, maxStartRotSpeed, minEndRotSpeed, maxEndRotSpeed, minStartSize, maxStartSize, minEndSize, maxEndSize, minStartSpeed, maxStartSpeed, minEndSpeed, maxEndSpeed, minStartColor, maxStartColor, minEndColor, maxEndColor)
        {
            _currentIndex = 0;
            _emitterPosition = position;
            
            _totalElapsedTime = 0;
        }

        /// <summary>
        /// The base update runs first. Spawning happens only while Alive and IsActive both hold;
        /// otherwise time is not accumulated, so no backlog of particles builds up while the
        /// emitter is inactive.
        /// </summary>
        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            if (Alive && IsActive)
            {
                _totalElapsedTime += elapsedTime;
                // Truncation drops fractions: at 30 particles per second, an accumulated 0.1
                // seconds gives 3 particles and 0.05 seconds gives 1.
                _tempAmount = (int)(_totalElapsedTime * _particlesPerSec);
                if (_tempAmount > 0)
                {
                    _tempIndex = (_currentIndex + _tempAmount) % _particles.Length;
                    // With 100 slots and the index at 95, 3 particles fill 95 to 97. 10 particles
                    // take the else branch, filling 95 to 99 and then 0 to 4, which leaves the
                    // index at 5.
                    if (_currentIndex + _tempAmount < _particles.Length)
                    {
                        while (_currentIndex < _tempIndex)
                        {
                            calcDirection();
                            intializeParticle(_emitterPosition, _tempVel, _currentIndex);
                            _currentIndex++;
                        }
                    }
                    else
                    {
                        // When the count reaches or exceeds the array length, this call writes at
                        // most the rest of the array plus tempIndex slots from the start.
                        while (_currentIndex < _particles.Length)
                        {
                            calcDirection();
                            intializeParticle(_emitterPosition, _tempVel, _currentIndex);
                            _currentIndex++;
                        }
                        _currentIndex = 0;
                        while (_currentIndex < _tempIndex)
                        {
                            calcDirection();
                            intializeParticle(_emitterPosition, _tempVel, _currentIndex);
                            _currentIndex++;
                        }
                    }
                    // Only the time of the particles emitted is taken off, so the fractional
                    // remainder of a particle carries over to the next call.
                    _totalElapsedTime -= _tempAmount / _particlesPerSec;
                }
            }
        }

        private void calcDirection()
        {
            // Each component has a magnitude below 100 and a sign from Next(2) * 2 - 1, which
            // yields -1 or 1; normalizing then keeps only the direction.
            _tempVel = new Vector2((float)(_randomizer.NextDouble() * 100 * (_randomizer.Next(2) * 2 - 1)),
                                            (float)(_randomizer.NextDouble() * 100 * (_randomizer.Next(2) * 2 - 1)));
            _tempVel.Normalize();
        }

        /// <summary>
        /// Replaces the referenced variable with a new PointEmitter that copies this one's emission
        /// settings but is placed at (400, 400) instead of at this emitter's position.
        /// </summary>
        public void clone(ref PointEmitter point)
        {
            point = new PointEmitter(new Vector2(400, 400), _blendEffect, _spriteMapName, _maxFrame, _particlesPerSec, _particleAmount, _emitLifetime, _particleLifetime, _particleLifeRandomizer, _startRotationRange, _minStartRotSpeed, _maxStartRotSpeed, _minEndRotSpeed, _maxEndRotSpeed, _minStartSize, _maxStartSize, _minEndSize, _maxEndSize, _minStartSpeed, _maxStartSpeed, _minEndSpeed, _maxEndSpeed, _minStartColor, _maxStartColor, _minEndColor, _maxEndColor);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


    }
}
