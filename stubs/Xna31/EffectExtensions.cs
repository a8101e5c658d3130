// Stands in for XNA 3.1's Effect.Begin/End and EffectPass.Begin/End, which MonoGame (the XNA 4
// API) replaced with EffectPass.Apply.
namespace Microsoft.Xna.Framework.Graphics
{
    public static class EffectExtensions
    {
        /// <summary>
        /// Does nothing: the pass begun after it applies the effect.
        /// </summary>
        public static void Begin(this Effect effect)
        {
        }

        public static void End(this Effect effect)
        {
        }

        /// <summary>
        /// Applies the pass.
        /// </summary>
        public static void Begin(this EffectPass pass)
        {
            pass.Apply();
        }

        public static void End(this EffectPass pass)
        {
        }
    }
}
