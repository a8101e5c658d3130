using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    /// <summary>
    /// A sheet of equally sized frames in two textures, with named animations as frame ranges.
    /// </summary>
    public class SpriteMap
    {
        /// <summary>
        /// NORMAL draws the bgElements texture (the normal map), DIFFUSE the fgElements texture
        /// (the colours).
        /// </summary>
        public const byte NORMAL = 0;
        public const byte DIFFUSE = 1;

        private short _frameWidth;
        private short _frameHeight;

        private Texture2D _bgElements;
        private Texture2D _fgElements;

        /// <summary>
        /// Frame number -> (column, row) of its cell in the textures.
        /// </summary>
        private List<Point> _frameCell;
        private Dictionary<string, Point> _animations;

        /// <summary>
        /// Frames are drawn centred on their position.
        /// </summary>
        private Vector2 _origin;

        /// <param name="defaultId">Read from the content; not used.</param>
        public SpriteMap(int width, int height, int defaultId, Texture2D bgElements, Texture2D fgElements, List<Point> frameCell, Dictionary<string, Point> animations)
        {
            _frameWidth = (short)width;
            _frameHeight = (short)height;
            _bgElements = bgElements;
            _fgElements = fgElements;
            _frameCell = frameCell;
            _animations = animations;
            _origin = new Vector2(width / 2.0f, height / 2.0f);
        }

        /// <summary>
        /// Draws the frame with the shared sprite batch, which must have been begun.
        /// </summary>
        public void render(byte mode, int frame, Vector2 position, Vector2 scale, Vector4 color, SpriteEffects orientation, float rotation, float depth)
        {
            Point cell = _frameCell[frame];
            Rectangle source = new Rectangle(cell.X * _frameWidth, cell.Y * _frameHeight, _frameWidth, _frameHeight);
            Texture2D texture = (mode == NORMAL) ? _bgElements : _fgElements;

            GraphicsCore.getSingleton.SpriteBatch.Draw(texture, position, source, new Color(color), rotation, _origin, scale, orientation, depth);
        }

        public void render(byte mode, int frame, Vector2 position, Vector2 scale, Vector4 color, SpriteEffects orientation, float rotation)
        {
            render(mode, frame, position, scale, color, orientation, rotation, 0.0f);
        }

        /// <summary>
        /// Animation name -> (first frame, end frame); the end frame is not played.
        /// </summary>
        public Dictionary<string, Point> Animations
        {
            get { return _animations; }
        }

        public short FrameWidth
        {
            get { return _frameWidth; }
        }

        public short FrameHeight
        {
            get { return _frameHeight; }
        }
    }
}
