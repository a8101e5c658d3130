/*
 * Builds a static help screen from two GUI sprites and a set of text labels registered with the
 * GuiManager singleton, plus a one-entry menu whose only item leaves the screen. load creates
 * everything and ends by calling pause, so nothing shows until the state manager calls enter or
 * resume, which make every item visible. exit and pause hide the same items again. While not
 * paused, update advances the GuiManager and reads the menu player's up, down and pause buttons as
 * presses. run clears the device and draws the GUI.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using rhodes.input;
using melnefen.graphics;

namespace sedohr
{
    /// <summary>
    /// Help GameState
    /// </summary>
    class HelpGameState : GameState
    {
        /// <summary>
        /// Name under which this state is looked up in the GameStateManager.
        /// </summary>
        public static readonly string GAME_STATE_NAME = "help";

        /// <summary>
        /// Text labels keyed by the same names they are registered under in GuiManager; load fills
        /// it with Add, so a second load on one instance throws on the duplicate keys.
        /// </summary>
        private SortedDictionary<string, Message> _msgItems;
        private GameStateManager _gameStateManager;
        /// <summary>
        /// Selectable entries in display order; _menuSelection indexes into it, and update switches
        /// on that index, where index 0 pops this state.
        /// </summary>
        private List<Message> _menu;
        /// <summary>
        /// Starts at 0, the only entry load adds; the selected entry is coloured red, and the entry
        /// it moves away from turns yellow.
        /// </summary>
        private int _menuSelection;
        private rhodes.input.Input _input;
        private SortedDictionary<string, Sprite> _helpItems;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent game state</param>
        public HelpGameState(GameStateManager parent)
			: base(parent)
        {
			// Input is taken from the parent manager once; update compares its current and
			// previous snapshots to detect presses.
			_input = _parent.getInput();
            _gameStateManager = parent;
            _msgItems = new SortedDictionary<string, Message>();
            _helpItems = new SortedDictionary<string, Sprite>();
			_menu = new List<Message>();
        }
        /// <summary>
        /// Load Method
        /// </summary>
        override public void load()
        {
			// Both sprites are paused after loading and share one position; they are kept in
			// _helpItems so visibility can be switched together.
			Sprite sprite = GuiManager.getSingleton.load("helpbackground", "assets/sprites/screen_background");
			sprite.pause();
			sprite.Position = new Vector2(400, 300);
			_helpItems.Add("helpbackground", sprite);

			sprite = GuiManager.getSingleton.load("helpcontroller", "assets/sprites/help_controller");
			sprite.pause();
			sprite.Position = new Vector2(400, 300);
			_helpItems.Add("helpcontroller", sprite);

            Message msg = new Message("How to Win", new Vector2(50, 15), Color.Orange, "ug", "howToWin");
            GuiManager.getSingleton.load("howToWin", msg);
            _msgItems.Add("howToWin", msg);

			// The kill target comes from MinotroGameState.WIN_COUNT, so the text follows that
			// constant; with 10 it reads "reach 10 kills."
			msg = new Message("To win, become the first player to reach " + MinotroGameState.WIN_COUNT + " kills.", new Vector2(75, 50),
                                        Color.Yellow, "ug", "toWin1");
			GuiManager.getSingleton.load("toWin1", msg);
			msg.scale = 0.9f;
			_msgItems.Add("toWin1", msg);

			msg = new Message("Controls", new Vector2(375, 90), Color.Orange, "ug", "controls");
			GuiManager.getSingleton.load("controls", msg);
			_msgItems.Add("controls", msg);

			// Most labels below use scale 0.9, while the two headings and the Back entry keep
			// their default scale.
			msg = new Message("Move", new Vector2(110, 305), Color.Yellow, "ug", "movementleftthumb");
			GuiManager.getSingleton.load("movementleftthumb", msg);
			msg.scale = 0.9f;
			_msgItems.Add("movementleftthumb", msg);

			msg = new Message("Move", new Vector2(320, 525), Color.Yellow, "ug", "movementdpad");
			GuiManager.getSingleton.load("movementdpad", msg);
			msg.scale = 0.9f;
			_msgItems.Add("movementdpad", msg);

			msg = new Message("Jump (trigger)", new Vector2(110, 219), Color.Yellow, "ug", "jumpinglefttrigger");
			GuiManager.getSingleton.load("jumpinglefttrigger", msg);
			msg.scale = 0.9f;
			_msgItems.Add("jumpinglefttrigger", msg);

			msg = new Message("Jump", new Vector2(673, 348), Color.Yellow, "ug", "jumpinga");
			GuiManager.getSingleton.load("jumpinga", msg);
			msg.scale = 0.9f;
			_msgItems.Add("jumpinga", msg);

			msg = new Message("Jump (push)", new Vector2(425, 555), Color.Yellow, "ug", "jumpingleftthumbstickpush");
			GuiManager.getSingleton.load("jumpingleftthumbstickpush", msg);
			msg.scale = 0.9f;
			_msgItems.Add("jumpingleftthumbstickpush", msg);

			msg = new Message("Aim", new Vector2(470, 530), Color.Yellow, "ug", "aiming");
			GuiManager.getSingleton.load("aiming", msg);
			msg.scale = 0.9f;
			_msgItems.Add("aiming", msg);

			msg = new Message("Shoot (trigger)", new Vector2(620, 210), Color.Yellow, "ug", "shooting");
			GuiManager.getSingleton.load("shooting", msg);
			msg.scale = 0.9f;
			_msgItems.Add("shooting", msg);

			msg = new Message("Weapons:", new Vector2(690, 250), Color.Yellow, "ug", "weaponswitching");
			GuiManager.getSingleton.load("weaponswitching", msg);
			msg.scale = 0.9f;
			_msgItems.Add("weaponswitching", msg);

			msg = new Message("Pistol", new Vector2(690, 299), Color.Yellow, "ug", "pistol");
			GuiManager.getSingleton.load("pistol", msg);
			msg.scale = 0.9f;
			_msgItems.Add("pistol", msg);

			msg = new Message("Rocket Launcher", new Vector2(690, 320), Color.Yellow, "ug", "rocketlauncher");
			GuiManager.getSingleton.load("rocketlauncher", msg);
			msg.scale = 0.9f;
			_msgItems.Add("rocketlauncher", msg);

			msg = new Message("Laser", new Vector2(690, 275), Color.Yellow, "ug", "laser");
			GuiManager.getSingleton.load("laser", msg);
			msg.scale = 0.9f;
			_msgItems.Add("laser", msg);

			msg = new Message("Kick (shoulder)", new Vector2(233, 136), Color.Yellow, "ug", "kickingleftshoulder");
			GuiManager.getSingleton.load("kickingleftshoulder", msg);
			msg.scale = 0.9f;
			_msgItems.Add("kickingleftshoulder", msg);

			msg = new Message("Kick (shoulder)", new Vector2(459, 132), Color.Yellow, "ug", "kickingrightshoulder");
			GuiManager.getSingleton.load("kickingrightshoulder", msg);
			msg.scale = 0.9f;
			_msgItems.Add("kickingrightshoulder", msg);

			msg = new Message("Pause", new Vector2(450, 200), Color.Yellow, "ug", "pause");
			GuiManager.getSingleton.load("pause", msg);
			msg.scale = 0.9f;
			_msgItems.Add("pause", msg);

			msg = new Message("Nothing", new Vector2(350, 200), Color.Yellow, "ug", "nothing");
			GuiManager.getSingleton.load("nothing", msg);
			msg.scale = 0.9f;
			_msgItems.Add("nothing", msg);

			// Back starts red as the current selection, matching _menuSelection 0, and goes into
			// _menu rather than _msgItems so update can select it.
			msg = new Message("Back", new Vector2(400, 550), Color.Red, "ug", "back");
			GuiManager.getSingleton.load("back", msg);
			_menu.Add(msg);

			// Hides everything and sets _pause, so the screen stays invisible and update does
			// nothing until enter or resume runs.
			pause();
        }
        /// <summary>
        /// Unload Method
        /// </summary>
        override public void unload()
        {
        }
        /// <summary>
        /// Render Method
        /// </summary>
        override public void run()
        {
            // Clears with a transparent colour before the GuiManager draws its loaded GUI items.
            GraphicsCore.getSingleton.Graphics.GraphicsDevice.Clear(Color.Transparent);
            GuiManager.getSingleton.render();
        }
        /// <summary>
        /// Enter Method
        /// </summary>
        override public void enter()
        {
			// enter shows sprites, menu and labels and clears _pause, the same steps resume takes.
			foreach (Sprite sprite in _helpItems.Values)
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
        /// <summary>
        /// Exit Method
        /// </summary>
        override public void exit()
        {
			// Hides the same three groups that enter shows.
			foreach (Sprite sprite in _helpItems.Values)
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
        /// Pause Method
        /// </summary>
        /// <returns>Bool</returns>
        override public bool pause()
        {
			// The flag is set before hiding items, and the method returns true in every case.
			_pause = true;
			foreach (Sprite sprite in _helpItems.Values)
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
        /// Resume Method
        /// </summary>
        override public void resume()
        {
			foreach (Sprite sprite in _helpItems.Values)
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
        /// <summary>
        /// Update Method
        /// </summary>
        /// <param name="gameTime">
        /// The current gameTime
        /// </param>
        override public void update(GameTime gameTime)
        {
            // While paused, neither the GUI update nor the menu input runs.
            if(_pause)
            {
                return;
            }
            // Elapsed milliseconds are turned into seconds for the GuiManager; 16 ms gives 0.016.
            GuiManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

			// A press counts only on the frame the button goes from Released to Pressed, so
			// holding up moves the selection once. The old entry turns yellow, the index steps
			// back and wraps to the last entry, and the new one turns red; with one entry, 0 goes
			// to -1 and wraps back to 0, leaving Back red.
			if (_input.current[(int)_parent.PlayerControllingMenu].up == ButtonState.Pressed &&
				  _input.previous[(int)_parent.PlayerControllingMenu].up == ButtonState.Released)
			{
				_menu[_menuSelection].color = Color.Yellow;
				--_menuSelection;
				if (_menuSelection < 0)
				{
					_menuSelection = _menu.Count - 1;
				}
				_menu[_menuSelection].color = Color.Red;
			}
			// Mirror of the up case: the index steps forward and wraps to 0 once it reaches
			// _menu.Count.
			if (_input.current[(int)_parent.PlayerControllingMenu].down == ButtonState.Pressed &&
				  _input.previous[(int)_parent.PlayerControllingMenu].down == ButtonState.Released)
			{
				_menu[_menuSelection].color = Color.Yellow;
				++_menuSelection;
				if (_menuSelection >= _menu.Count)
				{
					_menuSelection = 0;
				}
				_menu[_menuSelection].color = Color.Red;
			}
			// The pause button confirms the selection; selection 0, Back, pops this state so the
			// state below it on the manager's stack takes over.
			if (_input.current[(int)_parent.PlayerControllingMenu].pause == ButtonState.Pressed && _input.previous[(int)_parent.PlayerControllingMenu].pause == ButtonState.Released)
			{
				switch (_menuSelection)
				{
					case 0:
						_parent.popGameState();
						break;
				}
			}
        }
        /// <summary>
        /// Shutdown Method
        /// </summary>
        override public void shutdown()
        {
        }
    }
}
