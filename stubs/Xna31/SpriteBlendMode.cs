// Stands in for XNA 3.1's SpriteBlendMode enum and SpriteBatch.Begin(SpriteBlendMode), which
// MonoGame (the XNA 4 API) replaced with BlendState objects.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// XNA 3.1 sprite blend modes.
    /// </summary>
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public static class SpriteBlendModeExtensions
    {
        /// <summary>
        /// Begins a deferred batch with the blend state of the mode. The art is not premultiplied,
        /// so AlphaBlend uses BlendState.NonPremultiplied.
        /// </summary>
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            BlendState blendState = BlendState.Opaque;
            if (blendMode == SpriteBlendMode.AlphaBlend)
            {
                blendState = BlendState.NonPremultiplied;
            }
            else if (blendMode == SpriteBlendMode.Additive)
            {
                blendState = BlendState.Additive;
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, blendState);
        }
    }
}
