using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    /// <summary>
    /// A stack of layers keyed by depth, drawn from the lowest depth up.
    /// </summary>
    public class Scene
    {
        private SortedDictionary<int, Layer> _layers;

        public Scene()
        {
            _layers = new SortedDictionary<int, Layer>();
        }

        /// <summary>
        /// A depth already taken keeps its layer; the new one is dropped.
        /// </summary>
        public void AddLayer(int depth, Layer layer)
        {
            if (!_layers.ContainsKey(depth))
            {
                _layers.Add(depth, layer);
            }
        }

        /// <summary>
        /// Returns null when no layer has this depth.
        /// </summary>
        public Layer getLayer(int depth)
        {
            Layer layer = null;
            _layers.TryGetValue(depth, out layer);
            return layer;
        }

        /// <summary>
        /// Nothing to do: sprites are updated by their owners and particle engines by the
        /// ParticleManager.
        /// </summary>
        public void Update()
        {
        }

        public void Render(byte type, Effect effect)
        {
            foreach (Layer layer in _layers.Values)
            {
                layer.Render(type, effect);
            }
        }
    }
}
