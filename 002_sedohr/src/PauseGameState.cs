/*
 * Shows a pause overlay with a two-item menu and handles navigation on the controller chosen by
 * the state manager. load builds the box, the title message and the Resume and Controls entries,
 * then hides them. enter and resume show everything and clear the pause flag, while exit and pause
 * hide it and set the flag. Update only acts while not paused, so while the help state sits on top
 * this menu ignores input until it is resumed. Confirming Resume pops this state; confirming
 * Controls pushes the registered help state.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using melnefen.graphics;
using Microsoft.Xna.Framework.Input;

namespace sedohr
{
    class PauseGameState : GameState
    {

        public static readonly string GAME_STATE_NAME = "pause";

        SortedDictionary<string, Sprite> _pauseItems;
        SortedDictionary<string, Message> _pauseMsgItems;

        List<Message> _menu;
        /// <summary>
        /// Index into _menu of the highlighted entry. It starts at 0, matching Resume being created
        /// red, and enter does not reset it, so the last highlight is kept when the menu reopens.
        /// </summary>
        int _menuSelection;

        rhodes.input.Input _input;

        public PauseGameState(GameStateManager parent)
            : base(parent)
        {
            _input = parent.getInput();
            _pauseItems = new SortedDictionary<string, Sprite>();
            _pauseMsgItems = new SortedDictionary<string, Message>();
            _menu = new List<Message>();
        }

        public override void load()
        {
            Sprite pausebox = GuiManager.getSingleton.load("pausebox", "assets/sprites/pause");

            pausebox.pause();

            pausebox.Position = new Vector2(400, 300);
            _pauseItems.Add("pausebox", pausebox);

            Message pausemsg = new Message("Game is Paused.", new Vector2(300, 100), Color.Red, "ug", "pause");
            GuiManager.getSingleton.load("pause", pausemsg);
            _pauseMsgItems.Add("pause", pausemsg);

            Message submenu = new Message("Resume", new Vector2(160, 140), Color.Red, "ug", "pauseresume");
            GuiManager.getSingleton.load("pauseresume", submenu);
            _menu.Add(submenu);
            submenu = new Message("Controls", new Vector2(160, 180), Color.Yellow, "ug", "pausehelp");
            GuiManager.getSingleton.load("pausehelp", submenu);
            _menu.Add(submenu);

            // Items start hidden until the manager calls enter.
            pause();
        }

        public override void unload()
        {
        }

        public override void run()
        {
            // This only presents the frame; the state does no drawing of its own.
            GraphicsCore.getSingleton.present();
        }

        public override void enter()
        {
            foreach (Sprite i in _pauseItems.Values)
            {
                i.Visible = true;
            }

            foreach (Message m in _menu)
            {
                m.visible = true;
            }
            foreach (Message m in _pauseMsgItems.Values)
            {
                m.visible = true;
            }

            _pause = false;
        }

        public override void exit()
        {
            _pause = true;
            foreach (Sprite i in _pauseItems.Values)
            {
                i.Visible = false;
            }
            foreach (Message m in _menu)
            {
                m.visible = false;
            }
            foreach (Message m in _pauseMsgItems.Values)
            {
                m.visible = false;
            }
        }

        public override bool pause()
        {
            _pause = true;
            foreach (Sprite i in _pauseItems.Values)
            {
                i.Visible = false;
            }
            foreach (Message m in _menu)
            {
                m.visible = false;
            }
            foreach (Message m in _pauseMsgItems.Values)
            {
                m.visible = false;
            }
            return true;
        }

        public override void resume()
        {
            _pause = false;
            foreach (Sprite i in _pauseItems.Values)
            {
                i.Visible = true;
            }

            foreach (Message m in _menu)
            {
                m.visible = true;
            }
            foreach (Message m in _pauseMsgItems.Values)
            {
                m.visible = true;
            }
        }

        public override void update(GameTime gameTime)
        {
            if (_pause)
                return;

            // Converts milliseconds to seconds, so a 16 ms frame passes 0.016.
            // TimeSpan.Milliseconds is the millisecond component only.
            GuiManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * .001f);

            // Acts only on the frame the button goes from released to pressed, so holding it moves
            // one step. The old entry turns yellow and the new one red.
            if (_input.current[(int)_parent.PlayerControllingMenu].up == ButtonState.Pressed && _input.previous[(int)_parent.PlayerControllingMenu].up == ButtonState.Released)
            {
                _menu[_menuSelection].color = Color.Yellow;
                _menuSelection--;
                // Selection wraps: with two entries, moving up from 0 gives -1, which becomes 1.
                if (_menuSelection < 0)
                    _menuSelection = _menu.Count - 1;
                _menu[_menuSelection].color = Color.Red;
            }

            if (_input.current[(int)_parent.PlayerControllingMenu].down == ButtonState.Pressed && _input.previous[(int)_parent.PlayerControllingMenu].down == ButtonState.Released)
            {
                _menu[_menuSelection].color = Color.Yellow;
                _menuSelection++;
                if (_menuSelection >= _menu.Count)
                    _menuSelection = 0;
                _menu[_menuSelection].color = Color.Red;
            }

            if (_input.current[(int)_parent.PlayerControllingMenu].pause == ButtonState.Pressed && _input.previous[(int)_parent.PlayerControllingMenu].pause == ButtonState.Released)
            {
                // Case 0 is Resume and case 1 is Controls, in the order load added them. Pushing
                // help pauses this state through the manager.
                switch (_menuSelection)
                {
                    case 0:
                        _parent.popGameState();
                        break;
                    case 1:
                        _parent.pushGameState(_parent.getGameState(HelpGameState.GAME_STATE_NAME));
                        break;
                }
            }
        }

        public override void shutdown()
        {

        }

    }
}
