using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using melnefen.graphics;
using rhodes.audio;

namespace sedohr
{
    /// <summary>
    /// Main class of the game
    /// </summary>
    internal class SedohrGame : Game
    {
        private GraphicsDeviceManager _graphics;
        private SpriteBatch _spriteBatch;
        private GameStateManager _gameStateManager;

        /// <summary>
        /// Constructor of the game. Responsible for creating manager objects
        /// </summary>
        public SedohrGame()
            : base()
        {
            _graphics = new GraphicsDeviceManager(this);

            Content.RootDirectory = "Content";

            _gameStateManager = new GameStateManager(this);
        }

        /// <summary>
        /// Called once after the constructor
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
           
        }

        /// <summary>
        /// Fetches the shared sprite batch
        /// </summary>
        protected override void LoadContent()
        {
            _spriteBatch = melnefen.graphics.GraphicsCore.getSingleton.SpriteBatch;
        }

        TitleGameState titlestate;

        /// <summary>
        /// Title, help and credits states are loaded and registered before the title is pushed,
        /// because the title menu looks them up by name.
        /// </summary>
        protected override void BeginRun()
        {

            titlestate = new TitleGameState(_gameStateManager);
            titlestate.load();

            _gameStateManager.addGameState(TitleGameState.GAME_STATE_NAME, titlestate);

            HelpGameState helpstate = new HelpGameState(_gameStateManager);
            helpstate.load();

            _gameStateManager.addGameState(HelpGameState.GAME_STATE_NAME, helpstate);

            CreditGameState creditstate = new CreditGameState(_gameStateManager);
            creditstate.load();

            _gameStateManager.addGameState(CreditGameState.GAME_STATE_NAME, creditstate);

            // The title becomes the first active state only after all three states are registered.
            _gameStateManager.pushGameState(titlestate);

            base.BeginRun();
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
