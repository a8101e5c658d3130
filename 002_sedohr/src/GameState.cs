using System;
using rhodes.input;
using Microsoft.Xna.Framework;
using melnefen.graphics;
using melnefen.engine;
using melnefen.physics;
using rhodes.audio;

namespace sedohr
{
    /// <summary>
    /// An abstract class as a base for all game states.
    /// I've tried to make these as platform independant as possible.
    /// To use it override all the abstract functions.
    /// To add logic and rendering you will probably also want to implement
    /// the update functions. Do stuff then call base.update(); same for draw.
    /// 
    /// Things like creating rendering data and adding it to the render queue
    /// should probably be handled by a seperat component. 
    /// </summary>
    abstract class GameState
    {
        /// <summary>
        /// The manager that owns the state stack. Every state change and input request is forwarded
        /// to it.
        /// </summary>
        protected GameStateManager _parent;
        protected bool _pause;

        public abstract void load();

        public abstract void unload();

        public abstract void run();

        public abstract void enter();

        public abstract void exit();

        public abstract bool pause();

        public abstract void resume();

        public abstract void shutdown();

        public GameState(GameStateManager parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Default per-frame tick. XNA's elapsed time is converted from milliseconds to seconds.
        /// Milliseconds is only the component part of the TimeSpan, so a frame of 1 s or longer
        /// loses its whole seconds.
        /// </summary>
        public virtual void update(GameTime gameTime)
        {
            // Physics steps before entities and the camera, so those read positions from this
            // frame.
            PhysicsManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
            EntityManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
            Camera2D.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
            AudioManager.getSingleton.update();
            SceneManager.getSingleton.Update();
            ParticleManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
        }

        protected GameState getGameState(String name)
        {
            return _parent.getGameState(name);
        }

        protected void changeGameState(GameState state)
        {
            _parent.changeGameState(state);
        }

        public bool pushGameState(GameState state)
        {
            return _parent.pushGameState(state);
        }

        public void popGameState()
        {
            _parent.popGameState();
        }

        public Input getInput()
        {
            return _parent.getInput();
        }
    }
}
