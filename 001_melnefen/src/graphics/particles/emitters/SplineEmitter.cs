using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using melnefen.engine;


namespace melnefen.graphics.particles.emitters
{
    /// <summary>
    /// SplineEmitter is a variant type of emitter.
    /// SplineEmitter allows for particles to be interpolated within the context of a spline
    /// 
    /// Simply put, this emitter allows for splines that interpolate particle position
    /// across the particle effects generated.
    /// 
    /// It can be plotted directly given positions, but should also be modified externally
    /// </summary>
    public class SplineEmitter : Emitter
    {
        /// <summary>
        /// _emitterPositions are the emitter positions
        /// </summary>
        private List<Vector2> _emitterPositions;
        /// <summary>
        /// The first point is the anchor that follows the sprite.
        /// </summary>
        public Vector2 EmitterPosition
        {
            set { _emitterPositions[0] = value; }
        }
        public List<Vector2> EmitterOffsets
        {
            set {
                // Keeps the anchor and replaces all other points with the given offsets. The list
                // must already hold at least one point.
                _emitterPositions.RemoveRange(1, _emitterPositions.Count - 1);
                _emitterPositions.AddRange(value);
            }
        }

        /// <summary>
        /// Helper variables to calculate spline iterations
        /// </summary>
        private Vector2[] _returnVal;
        private int _tempAmount;
        private int _tempIndex;
        private int _tempIndex2;
        private Vector2 _beginPoint;
        private Vector2 _endPoint;
        private double _randVal;

        /// <summary>
        /// Helps to determine whether to loop the buffer in spray case
        /// </summary>
        private int _currentIndex;

        /// <summary>
        /// Helps determine how many frames were in elapsedTime in spray case
        /// </summary>
        private float _totalElapsedTime;


        /// <summary>
        /// SplineEmitter constructor
        /// </summary>
        /// <param name="blendEffect">Determines which blend mode to render</param>
        /// <param name="maxFrame">ChildAnimation frame used -- This can be an easy way to alter sprite appearance.</param>
        ///
        /// <param name="particlesPerSec">Particles per second -- This can be changed in realtime, though results may vary.</param>
        /// <param name="particleAmount">The amount of particles used by the particle engine</param>
        /// <param name="emitLifetime">How long the emitter is alive / Particles should be emitted, in seconds</param>
        /// <param name="particleLifetime">Particles are given this lifetime in seconds (multiply by 60 for frames)</param>
        /// <param name="particleLifeRandomizer">Band to alter the lifetime (so not all particles perish at the same time</param>
        ///
        /// <param name="startRotRange">Range of angles in degrees particle starts with - can be traversed during particle lifetime</param>
        /// <param name="minStartRotSpeed">MinimumStartRotationSpeed after particle birth in degrees/sec</param>
        /// <param name="maxStartRotSpeed">MaximumStartRotationSpeed after particle birth in degrees/sec</param>
        /// <param name="minEndRotSpeed">MinimumEndRotationSpeed of each particle in degrees/sec</param>
        /// <param name="maxEndRotSpeed">MaximumEndRotationSpeed of each particle in degrees/sec</param>
        /// 
        /// <param name="minStartSize">MinimumStart of each particle's size modifier. Min and Max provide a randomization range for individual particle sizes. Values are modifiers, 1.0f means scale 1 * size</param>
        /// <param name="maxStartSize">MaximumStart of each particle's size modifier.</param>
        /// <param name="minEndSize">MinimumEnd of each particle's size modifier.</param>
        /// <param name="maxEndSize">MaximumEnd of each particle's size modifier.</param>
        /// <param name="minStartSpeed">MinimumStart of each particle's speed.</param>
        /// <param name="maxStartSpeed">MaximumStart of each particle's speed.</param>
        /// <param name="minEndSpeed">MinimumEnd of each particle's speed.</param>
        /// <param name="maxEndSpeed">MaximumEnd of each particle's speed.</param>
        /// 
        /// <param name="minStartColor">MinimumStart of each particle's RGB color components (alpha ignored). Particles randomly select range from min/max colors.</param>
        /// <param name="maxStartColor">MaximumStart of each particle's RGB color components (alpha ignored) Will lerp with end color during lifetime</param>
        /// <param name="minEndColor">MinimumEnd of each particle's RGB color components (alpha ignored) Will lerp with start color during lifetime</param>
        /// <param name="maxEndColor">MaximumEnd of each particle's RGB color components (alpha ignored)</param>
        public SplineEmitter(List<Vector2> positions,
                  SpriteBlendMode blendEffect, String spriteMapName, short maxFrame,
                  float particlesPerSec, short particleAmount,
                  float emitLifetime,
                  float particleLifetime,
                  float particleLifeRandomizer,
                  float startRotRange,
                  float minStartRotSpeed,
                  float maxStartRotSpeed,
                  float minEndRotSpeed,
                  float maxEndRotSpeed,
                  Vector2 minStartSize, Vector2 maxStartSize,
                  Vector2 minEndSize, Vector2 maxEndSize,
                  float minStartSpeed, float maxStartSpeed,
                  float minEndSpeed, float maxEndSpeed,
                  Vector4 minStartColor, Vector4 maxStartColor,
                  Vector4 minEndColor, Vector4 maxEndColor)
            : base(blendEffect, spriteMapName, maxFrame, particlesPerSec, particleAmount, emitLifetime,
            particleLifetime, particleLifeRandomizer, startRotRange, minStartRotSpeed, maxStartRotSpeed, minEndRotSpeed,
            maxEndRotSpeed, minStartSize, maxStartSize, minEndSize, maxEndSize, minStartSpeed, maxStartSpeed, minEndSpeed,
            maxEndSpeed, minStartColor, maxStartColor, minEndColor, maxEndColor)
        {
            _currentIndex = 0;

            // Keeps a reference to the spline point list
            _emitterPositions = positions;

            _totalElapsedTime = 0.0f;

            _returnVal = new Vector2[2];
        }

        /// <summary>
        /// Updates the effect - forces particles to evolve
        /// </summary>
        /// <param name="elapsedTime">How many seconds have passed since last call</param>
        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);

            // First, see if we are active
            if (Alive && IsActive)
            {
                _totalElapsedTime += elapsedTime;
                // The number of particles due is seconds accumulated times rate. For example, 0.05
                // s at 30 per second gives 1.
                _tempAmount = (int)(_totalElapsedTime * _particlesPerSec);
                // If less than one particle is due, the time carries over to the next call.
                if (_tempAmount > 0)
                {
                    // Particles are written as a ring buffer, and the oldest slots are
                    // overwritten. For example, with 100 slots, index 95 and 10 due, the next stop
                    // is 5.
                    _tempIndex = (_currentIndex + _tempAmount) % _particles.Length;

                    // If we've reached the end of _particles, fill it up and reset _currentIndex
                    if (_currentIndex + _tempAmount >= _particles.Length)
                    {
                        // This fills to the end of the buffer and wraps around to slot zero.
                        while (_currentIndex < _particles.Length)
                        {
                            this.calcPosition();
                            intializeParticle(_returnVal[0], _returnVal[1], _currentIndex);
                            _currentIndex++;
                        }

                        // If more particles are due than there are slots, the leftover count is
                        // dropped, so no more than about one buffer's worth is written per call.
                        _currentIndex = 0;
                    }

                    // Fill the array up to _tempIndex
                    while (_currentIndex < _tempIndex)
                    {
                        this.calcPosition();
                        intializeParticle(_returnVal[0], _returnVal[1], _currentIndex);
                        _currentIndex++;
                    }

                    // Only the time of the particles written is taken off; the fraction carries over
                    _totalElapsedTime -= _tempAmount / _particlesPerSec;
                }
            }
        }


        /// <summary>
        /// Picks a random point on a Catmull-Rom spline through the control points. _returnVal[0]
        /// receives the position and _returnVal[1] receives the unit normal at that point.
        /// </summary>
        private void calcPosition()
        {
            if (_emitterPositions.Count == 1)
            {
                // A single point emits from that point in a random direction.
                _returnVal[0] = _emitterPositions[0];
                _returnVal[1] = new Vector2((float)(_randomizer.NextDouble() * 100 * (_randomizer.Next(2) * 2 - 1)), (float)(_randomizer.NextDouble() * 100 * (_randomizer.Next(2) * 2 - 1)));
                _returnVal[1].Normalize();
                return;
            }
            // Otherwise:

            _tempIndex2 = _randomizer.Next(_emitterPositions.Count - 1);
            _randVal = _randomizer.NextDouble();
            // Okay so this is the spline interpolation

            if (_tempIndex2 == 0)
            {
                // At the first segment, a phantom point is mirrored back: 2*P0 - P1. For example,
                // with P0=(0,0) and P1=(10,0), it is (-10,0).
                _beginPoint = 2 * _emitterPositions[_tempIndex2] - _emitterPositions[_tempIndex2 + 1];
            }
            else
            {
                _beginPoint = _emitterPositions[_tempIndex2 - 1];
            }
            if (_tempIndex2 + 2 >= _emitterPositions.Count)
            {
                // At the last segment, a phantom point is mirrored forward past the end in the
                // same way.
                _endPoint = 2 * _emitterPositions[_tempIndex2 + 1] - _emitterPositions[_tempIndex2];
            }
            else
            {
                _endPoint = _emitterPositions[_tempIndex2 + 2];
            }

            // This is the Catmull-Rom cubic evaluated at a random t in [0,1). At t=0 it gives the
            // start of the segment.
            _returnVal[0] = 0.5f * (
                            (2 * _emitterPositions[_tempIndex2]) +
                            (_emitterPositions[_tempIndex2 + 1] - _beginPoint) * (float)(_randVal) +
                            (2 * _beginPoint - 5 * _emitterPositions[_tempIndex2] + 4 * _emitterPositions[_tempIndex2 + 1] - _endPoint) *
                            (float)(Math.Pow(_randVal, 2)) +
                            (3 * _emitterPositions[_tempIndex2] - _beginPoint - 3 * _emitterPositions[_tempIndex2 + 1] + _endPoint) *
                            (float)(Math.Pow(_randVal, 3)));

            // This is the derivative, or the tangent, to assist with rotation angles
            _returnVal[1] = 0.5f * (
                            _emitterPositions[_tempIndex2 + 1] - _beginPoint +
                            2 * (2 * _beginPoint - 5 * _emitterPositions[_tempIndex2] + 4 * _emitterPositions[_tempIndex2 + 1] - _endPoint) *
                            (float)(_randVal) +
                            3 * (3 * _emitterPositions[_tempIndex2] - _beginPoint - 3 * _emitterPositions[_tempIndex2 + 1] + _endPoint) *
                            (float)(Math.Pow(_randVal, 2)));

            // If the tangent is zero, for example when the points coincide, normalizing yields NaN
            // components.
            _returnVal[1].Normalize();

            // Rotating the tangent 90 degrees, (x,y) to (-y,x), gives the normal, so particles
            // leave sideways from the curve.
            _returnVal[1] = new Vector2(-1 * _returnVal[1].Y, _returnVal[1].X);
        }

        /// <summary>
        /// Clones the emitter
        /// Used when multiple instances are needed (the control points are duplicated)
        /// </summary>
        public void clone(ref SplineEmitter spline)
        {
            // First, clone the control points array

            // Create two temporary buffers
            Vector2[] points = _emitterPositions.ToArray();

            // Create a temp buffers for List in place
            List<Vector2> positions = new List<Vector2>();
            // The control points are copied into a new list so the clone can move independently of
            // this emitter. Particle state is not copied.
            for (int i = 0; i < points.Length; i++)
            {
                positions.Add(points[i]);
            }

            spline = new SplineEmitter(positions, _blendEffect, _spriteMapName, _maxFrame, _particlesPerSec, _particleAmount, _emitLifetime, _particleLifetime, _particleLifeRandomizer, _startRotationRange, _minStartRotSpeed, _maxStartRotSpeed, _minEndRotSpeed, _maxEndRotSpeed, _minStartSize, _maxStartSize, _minEndSize, _maxEndSize, _minStartSpeed, _maxStartSpeed, _minEndSpeed, _maxEndSpeed, _minStartColor, _maxStartColor, _minEndColor, _maxEndColor);
        }

        /// <summary>
        /// Disposes of the emitter
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
