using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace melnefen.graphics
{
    /// <summary>
    /// The view onto the scene. A world point p on a layer of proportion f is drawn on screen at
    /// (p + Position * f) * Zoom, so Position is a world-units offset. Camera2D is a singleton
    /// object.
    /// </summary>
    public class Camera2D
    {
        private static object _syncRoot = new Object();
        private static volatile Camera2D _instance;

        /// <summary>
        /// Largest zoom used while following, so that a lone sprite is not blown up.
        /// </summary>
        private const float MAX_FOLLOW_ZOOM = 1.0f;
        /// <summary>
        /// World units kept free around the followed sprites.
        /// </summary>
        private const float FOLLOW_MARGIN = 200.0f;
        /// <summary>
        /// Share per second of the gap to the fitting zoom that is closed when zooming in.
        /// </summary>
        private const float ZOOM_IN_RATE = 2.0f;

        private int _width;
        private int _height;

        private Vector2 _position;
        private float _zoom;

        /// <summary>
        /// Names of the followed sprites, looked up through the SpriteManager.
        /// </summary>
        private List<string> _registered;

        private Camera2D()
        {
            _position = Vector2.Zero;
            _zoom = 1.0f;
            _registered = new List<string>();
        }

        public static Camera2D getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new Camera2D();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Sets the size of the screen in pixels.
        /// </summary>
        public void initialize(int width, int height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Follows the named sprite; a name already followed is not added twice.
        /// </summary>
        public void register(string spriteName)
        {
            if (!_registered.Contains(spriteName))
            {
                _registered.Add(spriteName);
            }
        }

        public void unregister(string spriteName)
        {
            _registered.Remove(spriteName);
        }

        /// <summary>
        /// With sprites registered, centres the view on the middle of their bounds and zooms so
        /// that they all fit on screen with a margin: out at once, in gradually, never past
        /// MAX_FOLLOW_ZOOM. Without any, the view stays where it was set.
        /// </summary>
        public void update(float elapsedTime)
        {
            Vector2 min = new Vector2(float.MaxValue);
            Vector2 max = new Vector2(float.MinValue);
            int found = 0;

            foreach (string name in _registered)
            {
                Sprite sprite = SpriteManager.getSingleton.get(name);
                if (sprite != null)
                {
                    min = Vector2.Min(min, sprite.Position);
                    max = Vector2.Max(max, sprite.Position);
                    found++;
                }
            }

            if (found == 0)
            {
                return;
            }

            Vector2 size = max - min + new Vector2(2 * FOLLOW_MARGIN);
            float fit = Math.Min(MAX_FOLLOW_ZOOM, Math.Min(_width / size.X, _height / size.Y));
            if (fit < _zoom)
            {
                _zoom = fit;
            }
            else
            {
                _zoom += (fit - _zoom) * Math.Min(1.0f, elapsedTime * ZOOM_IN_RATE);
            }

            // Solves (centre + Position) * Zoom = screen centre for a layer of proportion 1.
            _position = new Vector2(_width, _height) / (2 * _zoom) - (min + max) / 2;
        }

        /// <summary>
        /// World-units offset added to positions before zooming (scaled by a layer's proportion).
        /// </summary>
        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public float Zoom
        {
            get { return _zoom; }
            set { _zoom = value; }
        }
    }
}
