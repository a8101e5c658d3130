/*
 * Runs the title screen: load registers a background sprite and four menu messages with
 * GuiManager, loads the font they use and adds music through AudioManager. enter, exit, pause and
 * resume show or hide the background and menu together, and pause and resume also set or clear the
 * flag that makes update return early. update moves the highlight on edge-triggered up/down
 * presses. The pause button acts on the highlighted entry by creating or looking up another
 * GameState and pushing it on the GameStateManager, or by shutting the manager down. Number keys
 * push level states directly, F11 toggles full screen and Escape shuts down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;
using rhodes.input;
using rhodes.audio;

namespace sedohr
{
    class TitleGameState : GameState
    {
        public static readonly string GAME_STATE_NAME = "title";

        /// <summary>
        /// Holds only the background sprite, under the key title_background, while GuiManager knows
        /// it by GAME_STATE_NAME.
        /// </summary>
        private SortedDictionary<string, Sprite> _titleItems;
        private SortedDictionary<string, Message> _msgItems;
        /// <summary>
        /// Entries in display order: play, help, credits, exit; the switch in update depends on
        /// exactly this order for indexes 0 to 3.
        /// </summary>
        private List<Message> _menu;
        /// <summary>
        /// Starts at 0, matching Play Game being created red while the other entries are yellow.
        /// </summary>
        private int _menuSelection;

        /// <summary>
        /// Kept to build the level states, whose constructors take the manager.
        /// </summary>
        private GameStateManager _gameStateManager;

        private Input _input;
        /// <summary>
        /// Keyboard state from the last frame that reached the F11 check, so F11 acts once per
        /// press.
        /// </summary>
        private KeyboardState _previousKeys;

        public TitleGameState(GameStateManager parent)
            : base(parent)
        {
            _gameStateManager = parent;
            _input = parent.getInput();

            _titleItems = new SortedDictionary<string, Sprite>();
            _msgItems = new SortedDictionary<string, Message>();
            _menu = new List<Message>();
        }

        /// <summary>
        /// Kept as a field and also stored in _titleItems.
        /// </summary>
        private Sprite titleBackground;

        public override void load()
        {

            titleBackground = GuiManager.getSingleton.load(GAME_STATE_NAME, "assets/sprites/title_background");
            titleBackground.pause();
            titleBackground.Position = new Vector2(400, 300);
            _titleItems.Add("title_background", titleBackground);

            // Loaded before the menu messages that name the ug font.
            FontManager.getSingleton.load("ug");

            // Play Game starts red because _menuSelection begins at 0; each later entry sits 40
            // pixels lower.
            Message temp = new Message("Play Game", new Vector2(140, 280),
                Color.Red, "ug", "play");
            GuiManager.getSingleton.load("play", temp);
            _menu.Add(temp);

            temp = new Message("How to Play", new Vector2(140, 320),
                Color.Yellow, "ug", "help");
            GuiManager.getSingleton.load("help", temp);
            _menu.Add(temp);

            temp = new Message("Credits", new Vector2(140, 360),
                Color.Yellow, "ug", "credits");
            GuiManager.getSingleton.load("credits", temp);
            _menu.Add(temp);

            temp = new Message("Exit", new Vector2(140, 400),
                Color.Yellow, "ug", "exit");
            GuiManager.getSingleton.load("exit", temp);
            _menu.Add(temp);

            // The music is handed to AudioManager by name after the menu has been built.
            AudioManager.getSingleton.addMusic("spaceTech");
        }

        public override void unload()
        {
        
        }

        public override void run()
        {
            GraphicsDevice device = GraphicsCore.getSingleton.Graphics.GraphicsDevice;
            device.Clear(Color.Transparent);

            GuiManager.getSingleton.render();
        }

        /// <summary>
        /// Shows the background and menu; unlike resume, this leaves the pause flag unchanged.
        /// </summary>
        public override void enter()
        {
            foreach (Sprite titleSprite in _titleItems.Values)
            {
                titleSprite.Visible = true;
            }

            foreach (Message msg in _menu)
            {
                msg.visible = true;
            }

        }

        public override void exit()
        {
            foreach (Sprite titleSprite in _titleItems.Values)
            {
                titleSprite.Visible = false;
            }

            foreach (Message msg in _menu)
            {
                msg.visible = false;
            }
        }

        /// <summary>
        /// Hides the screen and sets the flag so the next update returns before reading input; it
        /// always returns true.
        /// </summary>
        public override bool pause()
        {
            _pause = true;
            foreach (Sprite titleSprite in _titleItems.Values)
            {
                titleSprite.Visible = false;
            }
            foreach (Message msg in _menu)
            {
                msg.visible = false;
            }
            return true;
        }

        /// <summary>
        /// Clears the flag first, then shows the background and menu again.
        /// </summary>
        public override void resume()
        {
            _pause = false;
            foreach (Sprite titleSprite in _titleItems.Values)
            {
                titleSprite.Visible = true;
            }
            foreach (Message msg in _menu)
            {
                msg.visible = true;
            }
        }

        public override void update(GameTime gameTime)
        {

            // While paused, no input is handled, including the number keys, F11 and Escape.
            if (_pause)
            {
                return;
            }
            // The millisecond component of the frame time, scaled to seconds; a 20 ms frame passes
            // 0.02.
            GuiManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * .001f);
            
            //temporary for level testing
            KeyboardState cur = Keyboard.GetState();
            // Each number key clears all GUI items, builds a new level state, loads it, registers
            // it under that class's GAME_STATE_NAME, then pushes the instance looked up by that
            // name.
            if (cur.IsKeyDown(Keys.D1))
            {
                GuiManager.getSingleton.removeAll();
                GameState demo = new DemoGameState(_gameStateManager);
                demo.load();
                _gameStateManager.addGameState(DemoGameState.GAME_STATE_NAME, demo);


                _parent.pushGameState(_parent.getGameState(DemoGameState.GAME_STATE_NAME));
            }
            cur = Keyboard.GetState();
            if (cur.IsKeyDown(Keys.D2))
            {
                GuiManager.getSingleton.removeAll();
                GameState ixmelix = new IxmelixGameState(_gameStateManager);
                ixmelix.load();
                _gameStateManager.addGameState(IxmelixGameState.GAME_STATE_NAME, ixmelix);


                _parent.pushGameState(_parent.getGameState(IxmelixGameState.GAME_STATE_NAME));
            }
            cur = Keyboard.GetState();
            // D4 follows the same steps but leaves the existing GUI items in place.
            if (cur.IsKeyDown(Keys.D4))
            {
                GameState minotro = new MinotroGameState(_gameStateManager);
                minotro.load();
                _gameStateManager.addGameState(MinotroGameState.GAME_STATE_NAME, minotro);


                _parent.pushGameState(_parent.getGameState(MinotroGameState.GAME_STATE_NAME));
            }
            cur = Keyboard.GetState();
            if (cur.IsKeyDown(Keys.D5))
            {
                GuiManager.getSingleton.removeAll();
                GameState obvevia = new ObveviaGameState(_gameStateManager);
                obvevia.load();
                _gameStateManager.addGameState(ObveviaGameState.GAME_STATE_NAME, obvevia);


                _parent.pushGameState(_parent.getGameState(ObveviaGameState.GAME_STATE_NAME));
            }

            // Up moves the highlight one entry earlier; from 0 it wraps to Count - 1 = 3, the Exit
            // entry.
            if ( _input.current[(int)_parent.PlayerControllingMenu].up == ButtonState.Pressed &&
                _input.previous[(int)_parent.PlayerControllingMenu].up == ButtonState.Released)
            {
                _menu[_menuSelection].color = Color.Yellow;
                _menuSelection--;
                if (_menuSelection < 0)
                {
                    _menuSelection = _menu.Count - 1;
                }
                _menu[_menuSelection].color = Color.Red;
            }

            // Down moves one entry later; from 3 it reaches 4, which equals Count, and wraps to 0.
            if (_input.current[(int)_parent.PlayerControllingMenu].down == ButtonState.Pressed &&
                _input.previous[(int)_parent.PlayerControllingMenu].down == ButtonState.Released)
            {
                _menu[_menuSelection].color = Color.Yellow;
                _menuSelection++;
                if (_menuSelection >= _menu.Count)
                {
                    _menuSelection = 0;
                }
                _menu[_menuSelection].color = Color.Red;
            }

            if (_input.current[(int)_parent.PlayerControllingMenu].pause == ButtonState.Pressed &&
                _input.previous[(int)_parent.PlayerControllingMenu].pause == ButtonState.Released)
            {
                
                // Each case hides the menu before handing over; Exit instead logs and shuts the
                // manager down.
                switch (_menuSelection)
                {
                    case 0:
                        foreach (Message msg in _menu)
                        {
                            msg.visible = false;
                        }

                        // Every selection creates and loads a new demo state and registers it
                        // again under the same name before pushing it.
                        GameState demo = new DemoGameState(_gameStateManager);
                        demo.load();
                        _gameStateManager.addGameState(DemoGameState.GAME_STATE_NAME, demo);


                        _parent.pushGameState(_parent.getGameState(DemoGameState.GAME_STATE_NAME));
                        break;
                    case 1:
                        foreach (Message msg in _menu)
                        {
                            msg.visible = false;
                        }
                        // Help and credits are looked up by name instead of created, so they rely
                        // on states already registered under those names.
                        _parent.pushGameState(_parent.getGameState(HelpGameState.GAME_STATE_NAME));
                        break;
                    case 2:
                        foreach (Message msg in _menu)
                        {
                            msg.visible = false;
                        }
                        _parent.pushGameState(_parent.getGameState(CreditGameState.GAME_STATE_NAME));
                        break;
                    case 3:
                        Console.Out.WriteLine(GAME_STATE_NAME + " escape");
                        _parent.shutdown();
                        break;
                }
            }

            cur = Keyboard.GetState();
            if (cur.IsKeyDown(Keys.F11) && _previousKeys.IsKeyUp(Keys.F11))
            {
                // Edge-triggered, so holding F11 toggles full screen once.
                GraphicsCore.getSingleton.Graphics.ToggleFullScreen();
            }
            // Saved after the F11 test so the next frame compares against this one.
            _previousKeys = cur;

            cur = Keyboard.GetState();
            // Escape is checked on every unpaused frame, whatever entry is selected.
            if (cur.IsKeyDown(Keys.Escape))
            {
                Console.Out.WriteLine(GAME_STATE_NAME + " escape");
                _parent.shutdown();
            }
        }

        public override void shutdown()
        {
        }
    }
}
