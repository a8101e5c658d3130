using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;
using rhodes.audio;

namespace sedohr
{
    /// <summary>
    /// Main class of the game
    /// </summary>
    internal partial class SedohrGame : Game
    {
        /// <summary>
        /// Constructor of the game. Responsible for creating manager objects
        /// </summary>
        public SedohrGame()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);

            Content.RootDirectory = "Content";
            content = Content;

            gameStateManager = new GameStateManager();
        }

        /// <summary>
        /// Called when the game closes. Shuts down the audio manager.
        /// </summary>
        protected override void EndRun()
        {
            // Audio is shut down before the base class finishes ending the run.
            AudioManager.getSingleton.shutdown();
            base.EndRun();
        }
    }
}
