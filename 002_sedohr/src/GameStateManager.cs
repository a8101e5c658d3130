/*
 * Keeps a registry of named game states and a stack of active ones, and forwards each frame's
 * update and run to the state on top. Push pauses the current top before entering the new state.
 * Pop exits the top and resumes the state beneath it, and change swaps the top with exit then
 * enter. Emptying the stack through pop sets the shutdown flag, after which update returns false
 * and run does nothing. Input is polled once per update and is shared with states through
 * getInput.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using rhodes.input;
using Microsoft.Xna.Framework.Input;

namespace sedohr
{

    class GameStateManager
    {
        /// <summary>
        /// This is a lookup by name only; a state in this map is not active until it is pushed or
        /// changed onto the stack.
        /// </summary>
        Dictionary<string, GameState> _states;
        Stack<GameState> _stateStack;

        Input _input;

        PlayerIndex playerControllingMenu;
        public PlayerIndex PlayerControllingMenu
        {
            get { return playerControllingMenu; }
        }

        bool _shutdown;
        public bool Shutdown
        {
            get { return _shutdown; }
        }

        public GameStateManager()
        {
            _states = new Dictionary<string, GameState>();
            _stateStack = new Stack<GameState>();
            _shutdown = false;

            _input = new Input();

            // if first controller present let it control the menu, else allow next avail controller
            if (_input.current[(int)PlayerIndex.One].connected == true)
                this.playerControllingMenu = PlayerIndex.One;
            else if (_input.current[(int)PlayerIndex.Two].connected == true)
                this.playerControllingMenu = PlayerIndex.Two;
            else if (_input.current[(int)PlayerIndex.Three].connected == true)
                this.playerControllingMenu = PlayerIndex.Three;
            else if (_input.current[(int)PlayerIndex.Four].connected == true)
                this.playerControllingMenu = PlayerIndex.Four;
            else
                this.playerControllingMenu = PlayerIndex.One;
        }

        public void addGameState(string name, GameState state)
        {
            // A duplicate name is ignored, so the first state registered under that name is kept.
            if (_states.ContainsKey(name) == false)
            {
                _states.Add(name, state);
            }
        }

        public void removeGameState(string name)
        {
            if (_states.ContainsKey(name) == true)
                _states.Remove(name);
        }

        public GameState getGameState(string name)
        {
            if (_states.ContainsKey(name) == true)
                return _states[name];
            // An unknown name gives null rather than throwing.
            return null;
        }

        public bool update(GameTime time)
        {
            if (_shutdown == true)
                return false;

            // Input is refreshed before the top state updates, so its current/previous comparison
            // reflects this frame. Peek needs at least one state on the stack, or Stack throws
            // InvalidOperationException.
            _input.update();
            _stateStack.Peek().update(time);

            return true;
        }

        public void run()
        {
            if (_shutdown == false)
                _stateStack.Peek().run();
        }

        public void changeGameState(GameState state)
        {
            if (_stateStack.Count != 0)
            {
                _stateStack.Peek().exit();
                _stateStack.Pop();
            }
            _stateStack.Push(state);
            _stateStack.Peek().enter();
        }

        public bool pushGameState(GameState state)
        {
            if (_stateStack.Count != 0)
            {
                _stateStack.Peek().pause();
            }
            _stateStack.Push(state);
            _stateStack.Peek().enter();

            return true;
        }

        public void popGameState()
        {
            // Example: with Play under Pause, popping exits Pause and resumes Play; popping Play
            // then leaves the stack empty and triggers shutdown.
            if (_stateStack.Count != 0)
            {
                _stateStack.Peek().exit();
                _stateStack.Pop();
            }
            if (_stateStack.Count != 0)
                _stateStack.Peek().resume();
            else
                shutdown();
        }

        public Input getInput()
        {
            return _input;
        }

        public void shutdown()
        {
            _shutdown = true;
        }
    }
}
