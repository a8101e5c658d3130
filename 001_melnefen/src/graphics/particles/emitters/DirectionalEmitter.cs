/*
 * Emits a steady stream of particles from one point, each with its own velocity drawn between a
 * minimum and a maximum vector. Update runs the base update first. Then, while the emitter is
 * alive and active, it turns accumulated time into a whole number of particles and writes them
 * into consecutive slots of the base particle array, wrapping to the start. calcDirection fills a
 * scratch velocity that each slot's initialisation reads right after. ParticleManager uses clone
 * to build fresh emitters from the same settings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace melnefen.graphics.particles.emitters
{
    /// <summary>
    /// Emits particles from one point, each moving along a random vector whose components lie
    /// between MinVel and MaxVel, reusing its particle array as a ring buffer.
    /// </summary>
    public class DirectionalEmitter : Emitter
    {
        private Vector2 _emitterPosition;
        /// <summary>
        /// Write-only; the value is passed to every particle initialised after it is set.
        /// </summary>
        public Vector2 EmitterPosition
        {
            set { _emitterPosition = value; }
        }

        private Vector2 _minVel;
        private Vector2 _maxVel;

        private Vector2 _tempVel;

        private int _tempAmount;

        /// <summary>
        /// _tempIndex is where this frame's writes stop, and _currentIndex is the next slot to
        /// write.
        /// </summary>
        private int _tempIndex;
        private int _currentIndex;

        /// <summary>
        /// Seconds not yet turned into particles; the fractional remainder carries from frame to
        /// frame.
        /// </summary>
        private float _totalElapsedTime;

        public DirectionalEmitter(Vector2 position, Vector2 minVel, Vector2 maxVel, SpriteBlendMode blendEffect, string spriteMapName, short maxFrame, float particlesPerSec, short particleAmount, float emitLifetime, float particleLifetime, float particleLifeRandomizer, float startRotRange, float minStartRotSpeed, float maxStartRotSpeed, float minEndRotSpeed, float maxEndRotSpeed, Vector2 minStartSize, Vector2 maxStartSize, Vector2 minEndSize, Vector2 maxEndSize, float minStartSpeed, float maxStartSpeed, float minEndSpeed, float maxEndSpeed, Vector4 minStartColor, Vector4 maxStartColor, Vector4 minEndColor, Vector4 maxEndColor)
            : base (blendEffect, spriteMapName, maxFrame, particlesPerSec, particleAmount, emitLifetime, particleLifetime, particleLifeRandomizer, startRotRange, minStartRotSpeed, maxStartRotSpeed, minEndRotSpeed, maxEndRotSpeed, minStartSize, maxStartSize, minEndSize, maxEndSize, minStartSpeed, maxStartSpeed, minEndSpeed, maxEndSpeed, minStartColor, maxStartColor, minEndColor, maxEndColor)
        {
            _currentIndex = 0;
            _emitterPosition = position;
            _minVel = minVel;
            _maxVel = maxVel;

            _totalElapsedTime = 0;
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            if (Alive && IsActive)
            {
                _totalElapsedTime += elapsedTime;
                // Time accumulates until at least one whole particle is due.
                _tempAmount = (int)(_totalElapsedTime * _particlesPerSec);
                if (_tempAmount > 0)
                {
                    // The write index wraps over the particle array.
                    _tempIndex = (_currentIndex + _tempAmount) % _particles.Length;
                    // Wrap example with 10 slots: current 8 and 4 due give an end index of 2.
                    // Slots 8 and 9 are written, the index resets to 0, then slots 0 and 1 are
                    // written, leaving current at 2.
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
                    // Only the emitted particles' time is subtracted, so the fraction is kept. At
                    // 30 per second, a 0.05 s frame gives 1 particle and leaves 0.05 - 1/30 ≈
                    // 0.0167 s. The next 0.05 s frame then gives 0.0667 * 30 = 2.
                    _totalElapsedTime -= _tempAmount / _particlesPerSec;
                }
            }
        }

        /// <summary>
        /// NextDouble lies in [0, 1), so each component is picked independently within its own
        /// range. For example, min (-1, -2) and max (1, -1) give X in [-1, 1) and Y in [-2, -1).
        /// </summary>
        private void calcDirection()
        {
            // Not normalized: the vector's length also scales the speed.
            _tempVel = new Vector2(_minVel.X + (float)_randomizer.NextDouble() * (_maxVel.X - _minVel.X),
                                   _minVel.Y + (float)_randomizer.NextDouble() * (_maxVel.Y - _minVel.Y));
        }

        /// <summary>
        /// The ref parameter is replaced, not read, so callers pass null. The new emitter's
        /// counters and accumulated time restart at zero.
        /// </summary>
        public void clone(ref DirectionalEmitter directional)
        {
            // The clone copies all settings and this emitter's position, but no particles.
            directional = new DirectionalEmitter(_emitterPosition, _minVel, _maxVel, _blendEffect, _spriteMapName, _maxFrame, _particlesPerSec, _particleAmount, _emitLifetime, _particleLifetime, _particleLifeRandomizer, _startRotationRange, _minStartRotSpeed, _maxStartRotSpeed, _minEndRotSpeed, _maxEndRotSpeed, _minStartSize, _maxStartSize, _minEndSize, _maxEndSize, _minStartSpeed, _maxStartSpeed, _minEndSpeed, _maxEndSpeed, _minStartColor, _maxStartColor, _minEndColor, _maxEndColor);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
