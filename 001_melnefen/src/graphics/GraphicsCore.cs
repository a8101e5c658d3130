using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    /// <summary>
    /// Holds the graphics device manager, the content manager and the shared sprite batch, and
    /// draws the frame. GraphicsCore is a singleton object.
    /// </summary>
    public class GraphicsCore
    {
        private static object _syncRoot = new Object();
        private static volatile GraphicsCore _instance;

        /// <summary>
        /// The scene's background, the diffuse clear colour of SceneComposite.
        /// </summary>
        private static readonly Color CLEAR_COLOR = new Color(new Vector4(0.039f, 0.098f, 0.165f, 1f));

        private GraphicsDeviceManager _graphics;
        private ContentManager _content;
        private SpriteBatch _spriteBatch;

        private GraphicsCore()
        {
        }

        public static GraphicsCore getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new GraphicsCore();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Must be called once the graphics device exists, before anything is loaded or drawn.
        /// </summary>
        public void initialize(GraphicsDeviceManager graphics, ContentManager content)
        {
            _graphics = graphics;
            _content = content;
            _spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
        }

        /// <summary>
        /// Clears the screen, draws the active scene through the camera and then the GUI over it.
        /// The layers' lights are not drawn.
        /// </summary>
        public void present()
        {
            _graphics.GraphicsDevice.Clear(CLEAR_COLOR);
            SceneManager.getSingleton.Render(SpriteMap.DIFFUSE, null);
            GuiManager.getSingleton.render();
        }

        public GraphicsDeviceManager Graphics
        {
            get { return _graphics; }
        }

        public ContentManager Content
        {
            get { return _content; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return _spriteBatch; }
        }

        /// <summary>
        /// Width of the back buffer in pixels.
        /// </summary>
        public int Width
        {
            get { return _graphics.GraphicsDevice.PresentationParameters.BackBufferWidth; }
        }

        /// <summary>
        /// Height of the back buffer in pixels.
        /// </summary>
        public int Height
        {
            get { return _graphics.GraphicsDevice.PresentationParameters.BackBufferHeight; }
        }
    }
}
