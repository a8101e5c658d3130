/*
 * Draws the "normalTexture" input through the genericPost effect as a full-screen quad onto the
 * back buffer, so the normal buffer can be seen on screen. The constructor loads the effect and
 * registers a screen-sized "scene" output target. The input map must hold "normalTexture" before
 * render is called.
 */
using Microsoft.Xna.Framework.Graphics;
namespace melnefen.graphics
{
    public class DebugComposite : Composite
    {
        #region Fields
        Effect _effect;
        #endregion Fields

        public DebugComposite( )
            : base( "debug" )
        {
            GraphicsCore core = GraphicsCore.getSingleton;
            _renderMode = PassType.Pass;
            _outputTarget.Add( "scene",
                               new RenderTarget2D( core.Graphics.GraphicsDevice,
                                                   core.Width,
                                                   core.Height,
                                                   false, SurfaceFormat.Color,
                                                   DepthFormat.None ) );
            _effect = EffectResourceManager.getSingleton.load( "assets/shaders/genericPost" );
        }

        public override void render( )
        {
            GraphicsDevice device = GraphicsCore.getSingleton.Graphics.GraphicsDevice;
            // The normal buffer is bound as the shader's colour input, so its encoded normals
            // appear as colours.
            _effect.Parameters[ "colorTexture" ].SetValue( _inputTarget[ "normalTexture" ].GetTexture( ) );

            // Binding null to slot 0 makes the back buffer the destination, and culling is off so
            // the quad draws whatever its winding.
            device.SetRenderTarget( 0, null );
            device.RasterizerState = RasterizerState.CullNone;

            _effect.Begin( );
            for ( int x = 0; x < _effect.CurrentTechnique.Passes.Count; x++ )
            {
                EffectPass pass = _effect.CurrentTechnique.Passes[ x ];
                pass.Begin( );

                // rendering
                device.DrawUserPrimitives<VertexPositionTexture>( PrimitiveType.TriangleStrip, _vertices, 0, 2 );

                pass.End( );
            }
            _effect.End( );

            device.SetRenderTarget( 0, null );
        }
    }
}
