// Stands in for XNA 3.1's RenderTarget2D.GetTexture and GraphicsDevice.SetRenderTarget(int, ...),
// which MonoGame (the XNA 4 API) dropped: a render target is itself a texture there, and there
// is one render target slot.
namespace Microsoft.Xna.Framework.Graphics
{
    public static class RenderTargetExtensions
    {
        /// <summary>
        /// Returns the render target itself.
        /// </summary>
        public static Texture2D GetTexture(this RenderTarget2D renderTarget)
        {
            return renderTarget;
        }

        /// <summary>
        /// Index 0 sets the render target (null: the back buffer); other indices are ignored.
        /// </summary>
        public static void SetRenderTarget(this GraphicsDevice device, int index, RenderTarget2D renderTarget)
        {
            if (index == 0)
            {
                device.SetRenderTarget(renderTarget);
            }
        }
    }
}
