/*
 * Holds one particle emitter's settings as plain properties. ParticleEffectInfo keeps a list of
 * them, and its writer serialises that list as one object.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RhodesProcessorLib
{
    /// <summary>
    /// One emitter of a particle effect. ParticleReader picks the emitter type from MinVel, MaxVel
    /// and the number of Positions; the rest are the emitter constructor's arguments.
    /// </summary>
    public class EmitterInfo
    {
        public string Spritemap { get; set; }
        public List<Vector2> Positions { get; set; }
        public Vector2 MinVel { get; set; }
        public Vector2 MaxVel { get; set; }
        public SpriteBlendMode BlendEffect { get; set; }

        /// <summary>
        /// ParticleAmount is a short, so it cannot go above 32767.
        /// </summary>
        public float ParticlePersSec { get; set; }
        public short ParticleAmount { get; set; }
        public float EmitLifetime { get; set; }
        public float ParticleLifetime { get; set; }
        public float ParticleLifeRandomizer { get; set; }

        public float StartRotationRange { get; set; }
        /// <summary>
        /// Min and Max properties come in pairs over the same quantity, with one pair for the start
        /// and one for the end.
        /// </summary>
        public float MinStartRotSpeed { get; set; }
        public float MaxStartRotSpeed { get; set; }
        public float MinEndRotSpeed { get; set; }
        public float MaxEndRotSpeed { get; set; }

        public Vector2 MinStartSize { get; set; }
        public Vector2 MaxStartSize { get; set; }
        public Vector2 MinEndSize { get; set; }
        public Vector2 MaxEndSize { get; set; }

        public float MinStartSpeed { get; set; }
        public float MaxStartSpeed { get; set; }
        public float MinEndSpeed { get; set; }
        public float MaxEndSpeed { get; set; }

        /// <summary>
        /// Colours are Vector4 values, which XNA's Color converts as red, green, blue and alpha.
        /// </summary>
        public Vector4 MinStartColor { get; set; }
        public Vector4 MaxStartColor { get; set; }
        public Vector4 MinEndColor { get; set; }
        public Vector4 MaxEndColor { get; set; }
    }
}
