using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    /// <summary>
    /// A composite represents a PostProcessor graph (PPE) node.  Each one has input and output.
    /// 
    /// The final composite has no output, while the first has no input.
    /// 
    /// Both composites only really use the Render method, however they also contains some vertex and other such information that
    /// they use for specific tasks
    /// </summary>
	public abstract class Composite
	{
        /// <summary>
        /// The RenderMode setter folds any value past Scene into Pass, so only these two states are
        /// ever stored.
        /// </summary>
        public enum PassType {Scene, Pass};

        /// <summary>
        /// This is a shared full-screen quad in clip space, drawn as a strip of four corners.
        /// </summary>
        protected static VertexPositionTexture[] _vertices = new VertexPositionTexture[4];
        protected static VertexDeclaration _declaration = null;

        protected String _name;
        protected Dictionary<String, RenderTarget2D> _outputTarget;
        protected Dictionary<String, RenderTarget2D> _intermedTarget;
        protected Dictionary<String, RenderTarget2D> _inputTarget;

        protected PassType _renderMode;

        static Composite() {
            _vertices[0].Position = new Vector3(-1.0f, 1.0f, 0.0f);
            _vertices[1].Position = new Vector3(1.0f, 1.0f, 0.0f);
            _vertices[2].Position = new Vector3(-1.0f, -1.0f, 0.0f);
            _vertices[3].Position = new Vector3(1.0f, -1.0f, 0.0f);

            // Texture v runs downward while clip-space y runs upward, so the top corners map to v
            // = 0.
            _vertices[0].TextureCoordinate = new Vector2(0, 0);
            _vertices[1].TextureCoordinate = new Vector2(1, 0);
            _vertices[2].TextureCoordinate = new Vector2(0, 1);
            _vertices[3].TextureCoordinate = new Vector2(1, 1);
        }

        /// <param name="name">Composite name - Used as a key to the relevant effect</param>
		public Composite(String name) {
            _name = name;
            _outputTarget = new Dictionary<String, RenderTarget2D>();
            _intermedTarget = new Dictionary<String, RenderTarget2D>();
            _inputTarget = new Dictionary<String, RenderTarget2D>();

            // Create the actual vertex declaration if it is currently null or disposed
            if (_declaration == null || _declaration.IsDisposed) {
                _declaration = VertexPositionTexture.VertexDeclaration;
            }
		}

        public String Name {
            get { return _name; }
        }

        public Dictionary<String, RenderTarget2D> OutputTarget {
            get { return _outputTarget; }
            set { _outputTarget = value; }
		}

        public Dictionary<String, RenderTarget2D> InputTarget {
            get { return _inputTarget; }
            set { _inputTarget = value; }
		}

        public PassType RenderMode {
            get { return _renderMode; }
            set {
                if (value > PassType.Scene) {
                    _renderMode = PassType.Pass;
                } else {
                    _renderMode = PassType.Scene;
                }
            }
		}

        /// <summary>
        /// Renders the scene passed in as input via the effect of the implementor
        /// </summary>
        public abstract void render();
	}
}
