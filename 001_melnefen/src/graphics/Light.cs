using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace melnefen.graphics
{
	/// <summary>
	/// Class the lets the user create lights for a scene made out of TileLayers
	/// </summary>
	public class Light
	{
        /// <summary>
        /// Position, attenuation and color are stored as given, with no checks on their ranges.
        /// </summary>
        private Vector3 _position;
        private Vector3 _attenuation;
        private Vector4 _color;
        private bool _isAttenuated;

		public Light() {
            _position = Vector3.Zero;
            // Attenuation starts at zero in all three components.
            _attenuation = Vector3.Zero;
            // Default color is white, with every component set to one.
            _color = Vector4.One;
            // New lights start attenuated, even though their attenuation values are still zero.
            _isAttenuated = true; // Initialize it as attenuated
		}

        /// <summary>
        /// Position in the current scene this light is relevant to
        /// </summary>
        public Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// The amount this light has falloff - a minimum means the entire light level is the same at it's max
        /// </summary>
        public Vector3 Attenuation
        {
            get { return _attenuation; }
            set { _attenuation = value; }
        }

        /// <summary>
        /// The color of the light
        /// </summary>
        public Vector4 Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// Determines if the light is attenuatedwith non-viewport modes - false means they will still react to
        /// the angled normals but will not lose their brightness over distance
        /// </summary>
        public bool IsAttenuated
        {
            get { return _isAttenuated; }
            set { _isAttenuated = value; }
        }
    }
}
