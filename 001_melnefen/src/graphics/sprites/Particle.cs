using Microsoft.Xna.Framework;

namespace melnefen.graphics.sprites
{
    /// <summary>
    /// One particle of an emitter; each value blends from its start to its end value over the
    /// particle's life.
    /// </summary>
    public struct Particle
    {
        public Vector2 position;
        public Vector2 startVelocity;
        public Vector2 endVelocity;

        public float rotation;
        public float startRotationSpeed;
        public float endRotationSpeed;

        public Vector2 size;
        public Vector2 startSize;
        public Vector2 endSize;

        public Vector4 color;
        public Vector4 startColor;
        public Vector4 endColor;

        public float currentLife;
        public float lifetime;

        public int currentFrame;
        public short maxFrame;

        /// <summary>
        /// A particle never initialised has a zero lifetime, so it is not alive.
        /// </summary>
        public bool Alive
        {
            get { return currentLife < lifetime; }
        }
    }
}
