/*
 * A state whose lifecycle methods do nothing. Only pause and resume touch the _pause flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using melnefen.graphics;
using rhodes.input;
namespace sedohr
{
    class LoadGameState : GameState
    {


        public LoadGameState(GameStateManager parent) : base(parent) { }

        public override void load()
        {
        }

        public override void unload()
        {
        }

        public override void run()
        {
        }

        public override void enter()
        {
        }

        public override void exit()
        {
        }

        public override bool pause()
        {
            _pause = true;
            return true;
        }

        public override void resume()
        {
            _pause = false;
        }

        /// <summary>
        /// Returns at once when paused and otherwise does nothing. base.update is not called, so no
        /// engine manager is stepped while this state runs.
        /// </summary>
        public override void update(GameTime gameTime)
        {
            if (_pause)
            {
                return;
            }
        }

        public override void shutdown()
        {
        }
    }
}
