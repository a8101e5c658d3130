using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    /// <summary>
    /// A piece of on-screen text drawn with a named font at a position, colour and scale.
    /// </summary>
    public class Message
    {
        #region Fields

        private string _text;
        private Color _color;
        private Vector2 _position;
        private string _font;
        private float _scale;
        private bool _visible;
        private string _name;

        #endregion Fields

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="text">Text to Display</param>
        /// <param name="position">Position of text</param>
        /// <param name="color">Color of text</param>
        /// <param name="font">Name of font to use</param>
        /// <param name="name">Key of message for scene database</param>
        public Message( string text, Vector2 position, Color color, string font, string name )
        {
            _text = text;
            _position = position;
            _color = color;
            _font = font;
            _scale = 1.0f;
            _visible = true;
            _name = name;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="text">Text to Display</param>
        /// <param name="position">Position of text</param>
        /// <param name="color">Color of text</param>
        /// <param name="font">Name of font to use</param>
        public Message( string text, Vector2 position, Color color, string font )
        {
            // This overload leaves the name null, so the message has no scene database key unless
            // one is set later.
            _text = text;
            _position = position;
            _color = color;
            _font = font;
            _scale = 1.0f;
            _visible = true;
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public Vector2 position
        {
            get { return _position; }
            set { _position = value; }
        }

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }

        public string font
        {
            get { return _font; }
            set { _font = value; }
        }

        public float scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public bool visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The font is looked up by name on every draw; the visible flag is not checked here, so
        /// callers must skip hidden messages themselves.
        /// </summary>
        public void  render( )
        {
 	        FontManager.getSingleton.get(_font).render(_position, _color, _text, _scale);
        }
    }
}
