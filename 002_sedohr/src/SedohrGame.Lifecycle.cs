/*
 * Drives the game's lifecycle through the XNA Game hooks. Initialize fixes an 800x600 windowed
 * back buffer and sets up the graphics, camera, physics and audio singletons. It then calls
 * base.Initialize, which triggers LoadContent. LoadContent builds and loads five game states,
 * registers each under its name and pushes the title state. Each frame, Update advances the state
 * manager and Draw checks its Shutdown flag before running it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;

using FarseerGames.FarseerPhysics.Collisions;

using rhodes.input;


using melnefen.physics;
using rhodes.audio;

namespace sedohr
{
    partial class SedohrGame : Game
    {
        #region Constants
        private const bool START_IN_FULLSCREEN = false;
        private const int HORIZONTAL_RESOLUTION = 800;
        private const int VERTICAL_RESOLUTION = 600;
        #endregion

        #region Member Variables
        GraphicsDeviceManager graphics;
        ContentManager content;

        GameStateManager gameStateManager;

        #endregion

        #region Constructor and Initialization
        protected override void Initialize()
        {
            /*
             * Set Window size.
             */
            this.graphics.PreferredBackBufferWidth = HORIZONTAL_RESOLUTION;
            this.graphics.PreferredBackBufferHeight = VERTICAL_RESOLUTION;
            this.graphics.GraphicsProfile = GraphicsProfile.Reach;
            this.graphics.IsFullScreen = START_IN_FULLSCREEN;
            // ApplyChanges commits the size, profile and fullscreen flag before the singletons
            // below read the buffer size.
            this.graphics.ApplyChanges();

            /*
             * Rhodes
             */
            GraphicsCore.getSingleton.initialize( this.graphics, this.content );
            // The camera gets the same 800x600 size as the back buffer, so its view matches the
            // window.
            Camera2D.getSingleton.initialize( this.graphics.PreferredBackBufferWidth, this.graphics.PreferredBackBufferHeight );

            // Gravity is 0 horizontally and 700 along positive Y, which points down in XNA screen
            // coordinates.
            PhysicsManager.getSingleton.initialize( new Vector2( 0.0f, 700.0f ) );

            AudioManager.getSingleton.initialize( );

            // Calling base last matters: base.Initialize invokes LoadContent, whose states expect
            // the singletons to be set up already.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Each state is loaded before it is registered, so it is ready whenever the manager
            // switches to it.
            GameState titleGameState = new TitleGameState( this.gameStateManager );
            titleGameState.load();
            this.gameStateManager.addGameState( TitleGameState.GAME_STATE_NAME, titleGameState );

            GameState helpGameState = new HelpGameState( this.gameStateManager );
            helpGameState.load();
            this.gameStateManager.addGameState( HelpGameState.GAME_STATE_NAME, helpGameState );

            GameState pauseGameState = new PauseGameState( this.gameStateManager );
            pauseGameState.load();
            this.gameStateManager.addGameState( PauseGameState.GAME_STATE_NAME, pauseGameState );

            GameState creditGameState = new CreditGameState( this.gameStateManager );
            creditGameState.load();
            this.gameStateManager.addGameState( CreditGameState.GAME_STATE_NAME, creditGameState );

            GameState winGameState = new WinGameState( this.gameStateManager );
            winGameState.load();
            this.gameStateManager.addGameState( WinGameState.GAME_STATE_NAME, winGameState );

            // The title state becomes the first active state.
            this.gameStateManager.pushGameState( titleGameState );
        }

        protected override void UnloadContent()
        {
            GraphicsCore.getSingleton.Content.Unload();
        }
        #endregion

        #region Update and Draw

        protected override void Update( GameTime gameTime )
        {
            this.gameStateManager.update( gameTime );
            base.Update( gameTime );
        }

        protected override void Draw( GameTime gameTime )
        {
            // Exit only asks the game to close, so run below still executes for this frame.
            if (this.gameStateManager.Shutdown)
            {
                this.Exit();
            }

            this.gameStateManager.run();

            base.Draw( gameTime );
        }
        #endregion
    }
}
