/*
 * Renders the scene twice each frame into two screen-sized offscreen targets. Normal-map sprites
 * are drawn with the normal shader into "normalTexture", then diffuse sprites are drawn with no
 * custom effect into "diffuseTexture". The first key is the one DebugComposite reads from its
 * inputs. DiffuseClear lets callers change the diffuse background before render.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    public class SceneComposite : Composite
    {
        #region Fields

        protected Color _normalClear;
        protected Color _diffuseClear;
        protected Effect _normalEffect;

        #endregion Fields

        #region Properties

        public Color DiffuseClear
        {
            set { _diffuseClear = value; }
        }

        #endregion Properties

        public SceneComposite( )
            : base( "scene" )
        {
            GraphicsCore core = GraphicsCore.getSingleton;
            _renderMode = PassType.Scene;
            _outputTarget.Add( "diffuseTexture",
                               new RenderTarget2D( core.Graphics.GraphicsDevice,
                                                   core.Width,
                                                   core.Height,
                                                   false, SurfaceFormat.Color,
                                                   DepthFormat.None ) );
            // Unlike the diffuse target, this one takes the back buffer's surface format rather
            // than Color.
            _outputTarget.Add( "normalTexture",
                               new RenderTarget2D( core.Graphics.GraphicsDevice,
                                                   core.Width,
                                                   core.Height,
                                                   false, core.Graphics.GraphicsDevice.PresentationParameters.BackBufferFormat,
                                                   DepthFormat.None ) );
            _normalClear = new Color( 127, 127, 255, 255 );
            // The Vector4 channels run from 0 to 1, giving a dark blue that the DiffuseClear
            // setter can replace.
            _diffuseClear = new Color( new Vector4( 0.039f, 0.098f, 0.165f, 1f ) );
            _normalEffect = EffectResourceManager.getSingleton.load( "assets/shaders/normal" );
        }

        public override void render( )
        {
            GraphicsDevice device = GraphicsCore.getSingleton.Graphics.GraphicsDevice;

            device.SetRenderTarget( 0, _outputTarget[ "normalTexture" ] );
            device.Clear( _normalClear );
            SceneManager.getSingleton.Render( SpriteMap.NORMAL, _normalEffect );
            // Unbinding ends drawing into each target before the next one is bound, so each pass's
            // result is kept to be read later as a texture.
            device.SetRenderTarget( 0, null );


            device.SetRenderTarget( 0, _outputTarget[ "diffuseTexture" ] );
            device.Clear( _diffuseClear );
            SceneManager.getSingleton.Render( SpriteMap.DIFFUSE, null );
            device.SetRenderTarget( 0, null );
        }
    }
}
