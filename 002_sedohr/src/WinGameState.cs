/*
 * Shows the end-of-match screen. load builds a centered box and winner image, a winner message and
 * a one-entry Exit menu, registers them with GuiManager and leaves them hidden.
 * setWinningPlayerInfo, which needs load to have run, stores the winner's text and tints the image
 * and message with the winner's sprite color. enter and resume reveal everything and clear the
 * pause flag, while pause and exit hide it again. While unpaused, update steps the GUI, moves the
 * highlight on edge-triggered up and down presses, and on a pause-button press over Exit hides the
 * messages and pops three states off the parent's stack.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;
using rhodes.input;
using sedohr.player;
using System;

namespace sedohr
{
    class WinGameState : GameState
    {
        public static readonly string GAME_STATE_NAME = "win";

        /// <summary>
        /// Holds the winner message under the same key it is registered with in GuiManager, so the
        /// show and hide loops reach it alongside the sprites.
        /// </summary>
        private SortedDictionary<string, Message> _winMsgItems;
        private List<Message> _menu;

        /// <summary>
        /// Index of the highlighted _menu entry; starts at 0 and is kept within 0 to _menu.Count -
        /// 1 by the wraparound in update.
        /// </summary>
        private int _menuSelection;
        private SortedDictionary<string, Sprite> _winItems;
        /// <summary>
        /// Input snapshot taken from the parent; update compares its current and previous arrays to
        /// detect presses.
        /// </summary>
        private Input _input;
        private Player _winningPlayer;
        private string _text;
        private Vector4 _color;

        public WinGameState(GameStateManager parent) : base(parent)
        {
            _winMsgItems = new SortedDictionary<string, Message>();
            _winItems = new SortedDictionary<string, Sprite>();
            _menu = new List<Message>();
            _input = parent.getInput();
        }

        public override void load()
        {
            Sprite sprite;

            sprite = GuiManager.getSingleton.load("winbox", "assets/sprites/pause");
            sprite.pause();
            sprite.Position = new Vector2(400, 300);
            _winItems.Add("winbox", sprite);

            sprite = GuiManager.getSingleton.load("winimage","assets/sprites/winning_screen");
            sprite.pause();
            sprite.Position = new Vector2(400, 300);
            _winItems.Add("winimage", sprite);

            Message msg;
            // _text is whatever setWinningPlayerInfo last stored, possibly null on a first load;
            // enter writes _text again, so the shown message always follows the latest winner.
            msg = new Message(_text, new Vector2(50, 25), Color.White, "ug", "wininfo");
            msg.scale = 2f;
            GuiManager.getSingleton.load("wininfo", msg);
            _winMsgItems.Add("wininfo", msg);

            // Starts red because update marks the highlighted entry in red, and Exit is selected
            // at index 0 from the start.
            msg = new Message("Exit", new Vector2(200, 450), Color.Red, "ug", "winexit");
            GuiManager.getSingleton.load("winexit", msg);
            _menu.Add(msg);

            // Hides everything and sets the pause flag, so nothing shows or reacts until enter or
            // resume.
            this.pause();
        }

        public override void unload()
        {
            return;
        }

        public override void run()
        {
            GraphicsCore.getSingleton.present();
        }

        public override void enter()
        {
            foreach(Sprite sprite in _winItems.Values)
            {
                sprite.Visible = true;
            }
            foreach (Message msg in _menu)
            {
                msg.visible = true;
            }

            foreach (Message msg in _winMsgItems.Values)
            {
                msg.visible = true;
            }
            
            // Fetched by name from GuiManager, which returns the message registered under that
            // name in load.
            GuiManager.getSingleton.getMessage("wininfo").text = this._text;

            this._pause = false;
        }

        /// <summary>
        /// Hides the screen but, unlike pause, leaves _pause as it is.
        /// </summary>
        public override void exit()
        {
            foreach (Sprite sprite in _winItems.Values)
            {
                sprite.Visible = false;
            }
            foreach (Message msg in _menu)
            {
                msg.visible = false;
            }

            foreach (Message msg in _winMsgItems.Values)
            {
                msg.visible = false;
            }
        }

        public override bool pause()
        {
            _pause = true;

            foreach (Sprite sprite in _winItems.Values)
            {
                sprite.Visible = false;
            }
            foreach (Message msg in _menu)
            {
                msg.visible = false;
            }

            foreach (Message msg in _winMsgItems.Values)
            {
                msg.visible = false;
            }
            
            return true;
        }

        public override void resume()
        {
            foreach (Sprite sprite in _winItems.Values)
            {
                sprite.Visible = true;
            }
            foreach (Message msg in _menu)
            {
                msg.visible = true;
            }

            foreach (Message msg in _winMsgItems.Values)
            {
                msg.visible = true;
            }

            _pause = false;
        }

        /// <summary>
        /// Each action fires only on the frame where a button reads Pressed now and Released in the
        /// previous snapshot, so holding a button does not repeat it.
        /// </summary>
        public override void update(GameTime gameTime)
        {
            if(_pause)
            {
                return;
            }

            // Converts the frame's millisecond count to seconds, so 16 ms becomes 0.016.
            GuiManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

            if (_input.current[(int)_parent.PlayerControllingMenu].up == ButtonState.Pressed &&
                _input.previous[(int)_parent.PlayerControllingMenu].up == ButtonState.Released)
            {
                // The old entry turns yellow and the new one turns red. With the single Exit
                // entry, 0 - 1 = -1 wraps to Count - 1 = 0, so the highlight stays put.
                _menu[_menuSelection].color = Color.Yellow;

                _menuSelection--;
                if (_menuSelection < 0)
                {
                    _menuSelection = _menu.Count - 1;
                }

                _menu[_menuSelection].color = Color.Red;
            }

            if (_input.current[(int)_parent.PlayerControllingMenu].down == ButtonState.Pressed &&
                _input.previous[(int)_parent.PlayerControllingMenu].down == ButtonState.Released)
            {
                _menu[_menuSelection].color = Color.Yellow;

                // Past the last entry the index wraps back to 0, mirroring the up case.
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
                // Only index 0 has an action; any other value is ignored.
                switch (_menuSelection)
                {
                    case 0: //Exit

                        // Only the messages are hidden here; the box and image sprites are left
                        // for exit or pause to handle.
                        foreach (Message msg in _menu)
                        {
                            msg.visible = false;
                        }

                        foreach (Message msg in _winMsgItems.Values)
                        {
                            msg.visible = false;
                        }

                        _parent.popGameState(); //pop pause off eht stack
                        _parent.popGameState(); //pop main off the stack
                        _parent.popGameState(); //pop menu off the stack

                        break;

                    default:
                        break;
                }
            }
        }

        public override void shutdown()
        {
            return;
        }

        /// <summary>
        /// Must run after load, because the indexer on _winItems throws KeyNotFoundException if
        /// "winimage" was never added. The enum name goes into the text, so PlayerIndex.Two gives
        /// "CONGRATULATIONS Player Two!!!", which reaches the screen at the next enter.
        /// </summary>
        public void setWinningPlayerInfo(Player player)
        {
            _winningPlayer = player;
            this._text = "CONGRATULATIONS Player " + _winningPlayer.PlayerNumber + "!!!";
            _winItems["winimage"].Color = player.Entity.Sprite.Color;
            // The sprite tint is a Vector4 read as RGBA and wrapped in a Color for the message.
            GuiManager.getSingleton.getMessage("wininfo").color = new Color(player.Entity.Sprite.Color);
        }
    }
}
