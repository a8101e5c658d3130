// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.Mathematics), written from the callers.
// The callers import this namespace but use nothing from it (Microsoft.Xna.Framework supplies the
// vector maths). An empty namespace does not reach other assemblies, so it holds one internal type.
namespace FarseerGames.FarseerPhysics.Mathematics
{
    internal static class Unused
    {
    }
}
