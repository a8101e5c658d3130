using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using melnefen.graphics.particles;

namespace melnefen.graphics
{
    /// <summary>
    /// One depth of a scene: named sprites and particle engines, and its lights. The proportion
    /// scales the camera offset, so a layer below 1 scrolls slower than the world.
    /// </summary>
    public class Layer
    {
        private float _proportion;

        /// <summary>
        /// Drawn in the order they were added.
        /// </summary>
        private Dictionary<string, Sprite> _sprites;
        private Dictionary<string, ParticleEngine> _particles;

        /// <summary>
        /// Kept for a lighting pass; nothing draws them.
        /// </summary>
        private List<Light> _lights;

        public Layer(float proportion)
        {
            _proportion = proportion;
            _sprites = new Dictionary<string, Sprite>();
            _particles = new Dictionary<string, ParticleEngine>();
            _lights = new List<Light>();
        }

        /// <summary>
        /// A name already in the layer keeps its sprite; the new one is dropped.
        /// </summary>
        public void AddSprite(string name, Sprite sprite)
        {
            if (!_sprites.ContainsKey(name))
            {
                _sprites.Add(name, sprite);
            }
        }

        /// <summary>
        /// A name already in the layer keeps its engine; the new one is dropped.
        /// </summary>
        public void AddParticle(string name, ParticleEngine particle)
        {
            if (!_particles.ContainsKey(name))
            {
                _particles.Add(name, particle);
            }
        }

        public void AddLight(Light light)
        {
            _lights.Add(light);
        }

        /// <summary>
        /// Removes the sprite or particle engine of that name.
        /// </summary>
        public void Remove(string name)
        {
            _sprites.Remove(name);
            _particles.Remove(name);
        }

        /// <summary>
        /// Draws the sprites in one batch, then the particle engines over them (each engine
        /// batches its own emitters).
        /// </summary>
        public void Render(byte type, Effect effect)
        {
            Vector2 offset = Camera2D.getSingleton.Position * _proportion;
            Vector2 zoom = new Vector2(Camera2D.getSingleton.Zoom);
            SpriteBatch spriteBatch = GraphicsCore.getSingleton.SpriteBatch;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            foreach (Sprite sprite in _sprites.Values)
            {
                sprite.render(type, effect, offset, zoom);
            }
            spriteBatch.End();

            foreach (ParticleEngine particle in _particles.Values)
            {
                particle.render(type, effect, offset, zoom);
            }
        }
    }
}
