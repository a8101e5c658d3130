// Stands in for the XNA 3.1 enum Microsoft.Xna.Framework.Graphics.SpriteBlendMode, which MonoGame
// dropped. It lives here so EmitterInfo.BlendEffect can carry it from the content build to the
// emitter constructors.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }
}
