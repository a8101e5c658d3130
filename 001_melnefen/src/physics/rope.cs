/*
 * Rope holds no state, and its constructor does nothing.
 */
namespace melnefen.physics
{
    public class Rope
    {
        public Rope()
        {

        }
    }
}
