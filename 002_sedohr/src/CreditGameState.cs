/*
 * Shows a static credits screen made of a background sprite, heading and name messages, and a
 * single Back entry, all registered with the GuiManager singleton during load. enter, exit, pause
 * and resume show or hide all of these items together, while run clears the device and asks
 * GuiManager to draw. Because load ends by calling pause, the state stays hidden and ignores input
 * until enter or resume clears the pause flag. update then moves the highlight on edge-triggered
 * up/down presses and pops this state off the GameStateManager when Back is confirmed with the
 * pause button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;
using rhodes.input;

namespace sedohr
{
    class CreditGameState : GameState
    {
        public static readonly string GAME_STATE_NAME = "credit";

        /// <summary>
        /// Heading and name messages, keyed by the same id passed to GuiManager; they can never be
        /// selected, only shown or hidden as a group.
        /// </summary>
        private SortedDictionary<string, Message> _msgItems;
        /// <summary>
        /// Selectable entries in display order; menuSelection indexes this list, and the selected
        /// entry is drawn red while the others are yellow.
        /// </summary>
        private List<Message> _menu;
        /// <summary>
        /// Defaults to 0, which matches Back being created red as the only entry and the initially
        /// selected one.
        /// </summary>
        private int menuSelection;
        /// <summary>
        /// Sprites drawn behind the text; load puts only the background here.
        /// </summary>
        private SortedDictionary<string, Sprite> _creditItems;
        /// <summary>
        /// Taken from the parent manager so that update can compare each player's current and
        /// previous button states.
        /// </summary>
        private Input _input;

        public CreditGameState(GameStateManager parent)
            : base(parent)
        {
            _msgItems = new SortedDictionary<string, Message>();
            _creditItems = new SortedDictionary<string, Sprite>();
            _menu = new List<Message>();
            _input = parent.getInput();
        }

        public override void load()
        {
            // The sprite returned by GuiManager is also kept in _creditItems so this state can
            // toggle its visibility directly.
            Sprite background = GuiManager.getSingleton.load("creditbackground",
                "assets/sprites/screen_background");
            background.pause();
            // Placed at (400, 300), the same point the title screen uses for its background.
            background.Position = new Vector2(400, 300);
            _creditItems.Add("creditbackground", background);

            // Each message gets a position, colour, font id and id; the id is used both for
            // GuiManager and as the dictionary key, so ids must be unique or SortedDictionary.Add
            // throws.
            Message temp = new Message("Credits", new Vector2(375, 25), Color.Orange, "ug", "creditinfo");
            GuiManager.getSingleton.load("creditinfo", temp);
            _msgItems.Add("creditinfo", temp);

            // Section headings are orange at x=50 and the names under them are yellow at x=75,
            // stepping down 30 pixels per line (100, 130, up to 250 for the first section).
            temp = new Message("Programmers:", new Vector2(50, 70), Color.Orange, "ug", "programmers");
            GuiManager.getSingleton.load("programmers", temp);
            _msgItems.Add("programmers", temp);

            temp = new Message("Sam Porter", new Vector2(75, 100), Color.Yellow, "ug", "sam");
            GuiManager.getSingleton.load("sam", temp);
            _msgItems.Add("sam", temp);

            temp = new Message("Lee Hollis", new Vector2(75, 130), Color.Yellow, "ug", "lee");
            GuiManager.getSingleton.load("lee", temp);
            _msgItems.Add("lee", temp);

            temp = new Message("Max Varden", new Vector2(75, 160), Color.Yellow, "ug", "max");
            GuiManager.getSingleton.load("max", temp);
            _msgItems.Add("max", temp);

            temp = new Message("Jordan Ellery", new Vector2(75, 190), Color.Yellow, "ug", "jordan");
            GuiManager.getSingleton.load("jordan", temp);
            _msgItems.Add("jordan", temp);

            temp = new Message("Casey Thorne", new Vector2(75, 220), Color.Yellow, "ug", "casey");
            GuiManager.getSingleton.load("casey", temp);
            _msgItems.Add("casey", temp);

            temp = new Message("Riley Dunmore", new Vector2(75, 250), Color.Yellow, "ug", "riley");
            GuiManager.getSingleton.load("riley", temp);
            _msgItems.Add("riley", temp);

            // The second section starts 40 pixels below the last name of the first, then keeps the
            // same 30 pixel spacing.
            temp = new Message("Artists:", new Vector2(50, 290), Color.Orange, "ug", "artists");
            GuiManager.getSingleton.load("artists", temp);
            _msgItems.Add("artists", temp);

            temp = new Message("Morgan Astley", new Vector2(75, 320), Color.Yellow, "ug", "morgan");
            GuiManager.getSingleton.load("morgan", temp);
            _msgItems.Add("morgan", temp);

            temp = new Message("Quinn Barlow", new Vector2(75, 350), Color.Yellow, "ug", "quinn");
            GuiManager.getSingleton.load("quinn", temp);
            _msgItems.Add("quinn", temp);

            temp = new Message("Avery Calder", new Vector2(75, 380), Color.Yellow, "ug", "avery");
            GuiManager.getSingleton.load("avery", temp);
            _msgItems.Add("avery", temp);

            // Back goes into _menu instead of _msgItems, so it is the only item update can
            // highlight or select.
            temp = new Message("Back", new Vector2(375, 550),
                Color.Red, "ug", "creditback");
            GuiManager.getSingleton.load("creditback", temp);
            _menu.Add(temp);

            // Hides everything just registered and sets the pause flag, so the credits stay
            // invisible and ignore input until enter or resume.
            pause();
        }

        public override void unload()
        {

        }

        /// <summary>
        /// Clears the back buffer to transparent, then leaves all drawing to GuiManager; this state
        /// draws nothing itself.
        /// </summary>
        public override void run()
        {
            GraphicsDevice device = GraphicsCore.getSingleton.Graphics.GraphicsDevice;
            device.Clear(Color.Transparent);

            GuiManager.getSingleton.render();

        }

        /// <summary>
        /// Shows the background, menu and credit text and clears the pause flag so update starts
        /// handling input.
        /// </summary>
        public override void enter()
        {
            foreach (Sprite titleSprite in _creditItems.Values)
            {
                titleSprite.Visible = true;
            }

            foreach (Message msg in _menu)
            {
                msg.visible = true;
            }

            foreach (Message msg in _msgItems.Values)
            {
                msg.visible = true;
            }

            _pause = false;
        }

        /// <summary>
        /// Hides the same three groups as enter but leaves the pause flag unchanged.
        /// </summary>
        public override void exit()
        {
            foreach (Sprite sprite in _creditItems.Values)
            {
                sprite.Visible = false;
            }

            foreach (Message msg in _menu)
            {
                msg.visible = false;
            }

            foreach (Message msg in _msgItems.Values)
            {
                msg.visible = false;
            }
        }

        /// <summary>
        /// Sets the flag before hiding so the next update returns early; it returns true in every
        /// case.
        /// </summary>
        public override bool pause()
        {
            _pause = true;
            foreach (Sprite sprite in _creditItems.Values)
            {
                sprite.Visible = false;
            }

            foreach (Message msg in _menu)
            {
                msg.visible = false;
            }

            foreach (Message msg in _msgItems.Values)
            {
                msg.visible = false;
            }
            return true;
        }

        /// <summary>
        /// Reverses pause: shows all three groups, then clears the flag.
        /// </summary>
        public override void resume()
        {
            foreach (Sprite sprite in _creditItems.Values)
            {
                sprite.Visible = true;
            }

            foreach (Message msg in _menu)
            {
                msg.visible = true;
            }

            foreach (Message msg in _msgItems.Values)
            {
                msg.visible = true;
            }

            _pause = false;
        }

        public override void update(GameTime gameTime)
        {
            // While paused, nothing runs, including the GuiManager update call.
            if (_pause)
            {
                return;
            }
            // ElapsedGameTime.Milliseconds is only the millisecond component of the frame time,
            // scaled by 0.001 into seconds; a 16 ms frame passes 0.016.
            GuiManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * .001f);

            // A press counts only on the frame the button goes from released to pressed for the
            // player who controls the menu, so holding up moves the highlight just one step.
            if (_input.current[(int)_parent.PlayerControllingMenu].up == ButtonState.Pressed &&
                _input.previous[(int)_parent.PlayerControllingMenu].up == ButtonState.Released)
            {
                // The old entry returns to yellow before the index moves. With one entry, 0
                // becomes -1, wraps to Count - 1 = 0, and Back is coloured red again.
                _menu[menuSelection].color = Color.Yellow;
                menuSelection--;
                if (menuSelection < 0)
                {
                    menuSelection = _menu.Count - 1;
                }
                _menu[menuSelection].color = Color.Red;
            }

            // Same edge test for down: 0 becomes 1, which equals Count, and wraps back to 0.
            if (_input.current[(int)_parent.PlayerControllingMenu].down == ButtonState.Pressed &&
                _input.previous[(int)_parent.PlayerControllingMenu].down == ButtonState.Released)
            {
                _menu[menuSelection].color = Color.Yellow;
                menuSelection++;
                if (menuSelection >= _menu.Count)
                {
                    menuSelection = 0;
                }
                _menu[menuSelection].color = Color.Red;
            }

            // The pause button confirms the highlighted entry.
            if (_input.current[(int)_parent.PlayerControllingMenu].pause == ButtonState.Pressed &&
                _input.previous[(int)_parent.PlayerControllingMenu].pause == ButtonState.Released)
            {

                // Index 0 is the only case; any other value matches nothing and does nothing.
                switch (menuSelection)
                {
                    case 0:
                        // The menu and credit text are hidden before popping so they do not stay
                        // on screen over the state that resumes.
                        foreach (Message msg in _menu)
                        {
                            msg.visible = false;
                        }
                        foreach (Message msg in _msgItems.Values)
                        {
                            msg.visible = false;
                        }

                        // Returns control to the state below this one on the manager's stack.
                        _parent.popGameState();
                        break;
                }
            }
        }

        public override void shutdown()
        {
        }
    }
}
