/*
 * Runs the match. load pulls the level through the content pipeline and builds the players on the
 * active scene's layer 5, a per-player HUD through GuiManager and the hull tiles on layer 3, then
 * fixes the camera and adds a light. Each update advances the hull, the base state, the players,
 * the HUD and the GUI, checks for a winner, and handles pause, Escape, full screen and the Tab
 * camera toggle. enter, exit, pause and resume only switch HUD visibility and _pause. Per-player
 * HUD keys are built as "player" plus a number starting at 1.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using rhodes.input;
using melnefen.graphics;
using rhodes.audio;
using melnefen.engine;
using sedohr.objects;
using sedohr.player;
using sedohr.weapon;

namespace sedohr
{
    /**
     * One of the GameStates used for the game.
     * It loads the level, the players, the HUD and the hull tiles, updates them every frame
     * and switches to the win state once a player reaches the kill limit.
     */
    class MinotroGameState : GameState
    {
        public static readonly string GAME_STATE_NAME = "minotro";
		/// <summary>
		/// Kill target checked on each update and shown in the help text; 10 kills ends the match.
		/// </summary>
		public static readonly int WIN_COUNT = 10;

		private PlayerManager playerManager;
        private Sprite mouseCursor;
        private Sprite background;
        private rhodes.input.Input _input; 
        private Light light1;
		private ObjectManager objectmanager;

		private SortedDictionary<string, Sprite> _hudItems;
		private SortedDictionary<string, Message> _hudMsgItems;

		/// <summary>
		/// One entry per player, indexed by player number minus one. loadHUD stores each bar's
		/// resting position here, and updateHUDInfo recomputes the bar from it every frame, so the
		/// shifts never add up.
		/// </summary>
		private List<Vector2> _initHealthbarHUDPositions;
		private List<Vector2> _initCDHUDPositions;

		private SortedDictionary<string, Hull> _hullTiles;
		private HullManager _hull;

        public SortedDictionary<string, Hull> HullTile
        {
            get { return _hullTiles; }
            set { _hullTiles = value; }
        }

        /// <summary>
        /// True while the camera holds a fixed view; Tab toggles it, and while it is true update
        /// unregisters every player from the camera each frame.
        /// </summary>
        private bool cameraFixed = true;
        /// <summary>
        /// Keyboard state from the previous update, used so that F11 and Tab act once per press;
        /// its default value has no keys down, so a key held on the first frame counts as a press.
        /// </summary>
        private KeyboardState _previousKeys;
        /**
         * Contructor, instantiate some objects
         */
		public MinotroGameState(GameStateManager parent)
            : base(parent)
        {
            _input = parent.getInput();
			_hudItems = new SortedDictionary<string, Sprite>();
			_hudMsgItems = new SortedDictionary<string, Message>();

			_initHealthbarHUDPositions = new List<Vector2>();
			_initCDHUDPositions = new List<Vector2>();

			objectmanager = new ObjectManager();
			_hull = new HullManager();
        }

        /**
         * Called when the state is loaded. All the loading of the ressources are done in this method
         */
        public override void load()
        {
            // The level is loaded through the content pipeline and registers its objects in
            // objectmanager under this state's name; the layer lookups below use the active scene.
            Level level = GraphicsCore.getSingleton.Content.Load<Level>("assets/levels/space");
            level.load(GAME_STATE_NAME, objectmanager);

			Layer spriteLayer = SceneManager.getSingleton.getActiveScene().getLayer(5);

			Layer guiLayer = new Layer(1.0f);
			SceneManager.getSingleton.getActiveScene().AddLayer(2, guiLayer);
           
			playerManager = new PlayerManager(_input, spriteLayer, objectmanager);

			// Projectiles get the same player dictionary, so they see the players PlayerManager
			// created.
			ProjectileManager.getSingleton.Players = playerManager.Players;

			// The position lists are pre-filled with one zero entry per player because loadHUD
			// assigns by index i - 1, and assigning through the List indexer to a missing element
			// throws; this loop must therefore run before loadHUD.
			for (int i = 1; i <= playerManager.Players.Count; ++i)
			{
				_initHealthbarHUDPositions.Add(Vector2.Zero);
				_initCDHUDPositions.Add(Vector2.Zero);
			}
            //Light
			light1 = new Light();
			light1.Position = new Vector3(0, 300, 10);
			light1.IsAttenuated = false;
			spriteLayer.AddLight(light1);

			loadHUD();

            mouseCursor = SpriteManager.getSingleton.load("mouseCursor", "assets/sprites/crosshair");
			spriteLayer.AddSprite("mouseCursor", mouseCursor);
			// Players start unregistered from the camera, matching cameraFixed starting true, and
			// the camera is set to the origin with zoom 0.25.
			for (int i = 1; i <= playerManager.Players.Count; ++i)
			{
				Camera2D.getSingleton.unregister("player" + i);
			}

            Camera2D.getSingleton.Position = new Vector2(0, 0);
            Camera2D.getSingleton.Zoom = 0.25f;

            // The background sprite is looked up by name in SpriteManager, then scaled by three
            // and moved; its old position is printed to the console first.
            background = SpriteManager.getSingleton.get("background");
            background.Scale = new Vector2(3, 3);

			Console.Out.WriteLine(background.Position);
			background.Position = new Vector2(1500, 1000);

			// Hull tiles are loaded last, onto layer 3 of the active scene.
			loadHull();

        }

        public override void unload()
        {
        }
        public override void run()
        {
            // run only presents through GraphicsCore.
            GraphicsCore.getSingleton.present();
        }
        public override void enter()
        {
            // Switches the scene manager to this state's scene, shows the HUD and clears _pause.
            SceneManager.getSingleton.setActiveScene(GAME_STATE_NAME);
			foreach (Sprite sprite in _hudItems.Values)
			{
				sprite.Visible = true;
			}
			foreach (Message msg in _hudMsgItems.Values)
			{
				msg.visible = true;
			}
			_pause = false;
        }
        public override void exit()
        {
			// exit and pause take the same steps: set _pause and hide every HUD sprite and
			// message.
			_pause = true;
			foreach (Sprite sprite in _hudItems.Values)
			{
				sprite.Visible = false;
			}
			foreach (Message msg in _hudMsgItems.Values)
			{
				msg.visible = false;
			}
        }
        public override bool pause()
        {
			_pause = true;
			foreach (Sprite sprite in _hudItems.Values)
			{
				sprite.Visible = false;
			}
			foreach (Message msg in _hudMsgItems.Values)
			{
				msg.visible = false;
			}
			return true;
        }
        public override void resume()
        {
			_pause = false;
			foreach (Sprite sprite in _hudItems.Values)
			{
				sprite.Visible = true;
			}
			foreach (Message msg in _hudMsgItems.Values)
			{
				msg.visible = true;
			}
        }
        /**
         * Called every frame. Updates the actors of the game and the HUD
         */
        public override void update(GameTime gameTime)
        {
            if (cameraFixed)
            {
                // While the camera is fixed, players are unregistered again on every update.
                for (int i = 1; i <= playerManager.Players.Count; ++i)
                {
                    Camera2D.getSingleton.unregister("player" + i);
                }
            }

			// The managers get elapsed time in seconds (20 ms becomes 0.02). The players update
			// before handle runs, and the HUD reads player state after both.
			HullManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
			base.update(gameTime);
			playerManager.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
			playerManager.handle();

			updateHUDInfo();

			GuiManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

            // The background is fetched again each frame and turned by a fixed 0.0003 per update,
            // whatever the elapsed time; at -360 or below it is moved back by 360, so -360.0001
            // becomes -0.0001.
            background = SpriteManager.getSingleton.get("background");
            background.Rotation -= 0.0003f;
            if (background.Rotation <= -360)
            {
                background.Rotation += 360;
            }

			// The first player at or above the limit pushes the win state, once, even when two
			// reach it in one frame.
			WinGameState winState;
			foreach (Player player in playerManager.Players.Values)
			{
				if (player.Kills >= WIN_COUNT)
				{
					// The winner is handed to the win state before that state is pushed.
					winState = (WinGameState)_parent.getGameState(WinGameState.GAME_STATE_NAME);
					winState.setWinningPlayerInfo(player);
					_parent.pushGameState(_parent.getGameState(WinGameState.GAME_STATE_NAME));
					break;
				}
			}

            // The crosshair follows player 0's mouse position, and the light follows the crosshair
            // at depth 10.
            mouseCursor.Position = _input.current[0].mousePosition;
            light1.Position = new Vector3(mouseCursor.Position.X, mouseCursor.Position.Y, 10);

            //Keyboard Management
            KeyboardState state = Keyboard.GetState();
            // F11 toggles full screen only on the frame the key goes down, compared against
            // _previousKeys.
            if (state.IsKeyDown(Keys.F11) && _previousKeys.IsKeyUp(Keys.F11))
            {
                GraphicsCore.getSingleton.Graphics.ToggleFullScreen();
            }
			// A pause press from player 0 pushes the pause state on top of this one.
			if (_input.current[0].pause == ButtonState.Pressed && _input.previous[0].pause == ButtonState.Released)
			{
				_parent.pushGameState(_parent.getGameState(PauseGameState.GAME_STATE_NAME));
			}

            // The keyboard is read a second time; this reading drives Escape and Tab and is the
            // one stored in _previousKeys.
            state = Keyboard.GetState();
            // Escape is tested without the previous-frame comparison, so it acts on any update in
            // which the key is down.
            if (state.IsKeyDown(Keys.Escape))
            {
                Console.Out.WriteLine(GAME_STATE_NAME + " escape");
                _parent.popGameState();
            }

            // Tab switches modes. Leaving fixed mode registers player1 to playerN with the camera.
            // Returning to fixed mode unregisters them and sets position (400, 0) and zoom 0.4,
            // which differ from the (0, 0) and 0.25 set in load.
            if (state.IsKeyDown(Keys.Tab) && _previousKeys.IsKeyUp(Keys.Tab))
            {
                if (cameraFixed)
                {
                    for (int i = 1; i <= playerManager.Players.Count; ++i)
                    {
                        Camera2D.getSingleton.register("player" + i);
                    }
                    cameraFixed = false;
                }
                else
                {
                    for (int i = 1; i <= playerManager.Players.Count; ++i)
                    {
                        Camera2D.getSingleton.unregister("player" + i);
                    }
                    Camera2D.getSingleton.Position = new Vector2(400, 0);
                    Camera2D.getSingleton.Zoom = 0.4f;
                    cameraFixed = true;
                }
            }
            _previousKeys = state;

			// Explosions receive elapsed milliseconds, not the seconds passed to the other
			// managers.
			ExplosionManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds);
        }
        public override void shutdown()
        {

        }

		/// <summary>
		/// Builds each player's HUD column; every item for player i is offset by (i - 1) * 200
		/// horizontally, so player 3's avatar sits at (460, 35), its health bars at (528, 13) and
		/// its kill count at (500, 19). Keys are "player" + i + a suffix, and Add throws if a key
		/// already exists, so this runs once per instance.
		/// </summary>
		private void loadHUD()
		{
			for (int i = 1; i <= playerManager.Players.Count; ++i)
			{
				Sprite sprite = GuiManager.getSingleton.load("player" +  i + "avatar", "assets/sprites/playeravatar");
				sprite.Position = new Vector2((i-1) * 200 + 60, 35);
				// The avatar tint comes from PlayerManager's four colours; player numbers above 4
				// keep the sprite's default colour.
				switch (i)
				{
					case 1:
						sprite.Color = PlayerManager.PLAYER_ONE_COLOR;
						break;
					case 2:
						sprite.Color = PlayerManager.PLAYER_TWO_COLOR;
						break;
					case 3:
						sprite.Color = PlayerManager.PLAYER_THREE_COLOR;
						break;
					case 4:
						sprite.Color = PlayerManager.PLAYER_FOUR_COLOR;
						break;
				}
				sprite.pause();
				_hudItems.Add("player" + i + "avatar", sprite);
				// The resting positions equal the starting positions of the poshealth and weaponCD
				// sprites below, which updateHUDInfo moves from each frame.
				_initHealthbarHUDPositions[i - 1] = new Vector2((i - 1) * 200 + 128, 13);
				_initCDHUDPositions[i - 1] = new Vector2((i-1) * 200 + 128, 45);

				sprite = GuiManager.getSingleton.load("player" + i + "poshealth", "assets/sprites/healthbar");
				sprite.Position = new Vector2((i - 1) * 200 + 128, 13);
				sprite.pause();
				_hudItems.Add("player" + i + "poshealth", sprite);

				sprite = GuiManager.getSingleton.load("player" + i + "neghealth", "assets/sprites/neghealthbar");
				sprite.Position = new Vector2((i - 1) * 200 + 128, 13);
				sprite.pause();
				_hudItems.Add("player" + i + "neghealth", sprite);

				sprite = GuiManager.getSingleton.load("player" + i + "kdoutline", "assets/sprites/cdoutline");
				sprite.Position = new Vector2((i - 1) * 200 + 128, 29);
				sprite.pause();
				_hudItems.Add("player" + i + "kdoutline", sprite);

				// K: and D: are fixed labels; the kills and deaths messages beside them start at
				// "0" and are rewritten each frame by updateHUDInfo.
				Message msg = new Message("K:", new Vector2((i-1) * 200 + 80, 20), Color.Orange, "ug", "player" + i + "k");
				GuiManager.getSingleton.load("player" + i + "k", msg);
				_hudMsgItems.Add("player" + i + "k", msg);

				msg = new Message("D:", new Vector2((i - 1) * 200 + 130, 20), Color.Orange, "ug", "player" + i + "d");
				GuiManager.getSingleton.load("player" + i + "d", msg);
				_hudMsgItems.Add("player" + i + "d", msg);

				msg = new Message("0", new Vector2((i - 1) * 200 + 100, 19), Color.Orange, "ug", "player" + i + "kills");
				GuiManager.getSingleton.load("player" + i + "kills", msg);
				_hudMsgItems.Add("player" + i + "kills", msg);

				msg = new Message("0", new Vector2((i - 1) * 200 + 150, 19), Color.Orange, "ug", "player" + i + "deaths");
				GuiManager.getSingleton.load("player" + i + "deaths", msg);
				_hudMsgItems.Add("player" + i + "deaths", msg);


				msg = new Message("P" + i, new Vector2((i - 1) * 200 + 50, 1), Color.Orange, "ug", "player" + i + "HUDname");
				GuiManager.getSingleton.load("player" + i + "HUDname", msg);
				_hudMsgItems.Add("player" + i + "HUDname", msg);

				sprite = GuiManager.getSingleton.load("player" + i + "cdOutline", "assets/sprites/cdoutline");
				sprite.Position = new Vector2((i - 1) * 200 + 128, 45);
				sprite.Scale = new Vector2(1, 0.5f);
				sprite.pause();
				_hudItems.Add("player" + i + "cdOutline", sprite);

				// The cooldown bar reuses the neghealthbar texture at the same position as the
				// half-height outline above.
				sprite = GuiManager.getSingleton.load("player" + i + "weaponCD", "assets/sprites/neghealthbar");
				sprite.Position = new Vector2((i - 1) * 200 + 128, 45);
				sprite.pause();
				_hudItems.Add("player" + i + "weaponCD", sprite);
			}
		}

		/// <summary>
		/// Refreshes every player's HUD each frame. num is PlayerNumber + 1 to match the 1-based
		/// keys, and each lookup is guarded by ContainsKey, so a player without HUD items is
		/// skipped.
		/// </summary>
		private void updateHUDInfo()
		{
			foreach (Player player in playerManager.Players.Values)
			{
				int num = (int)player.PlayerNumber + 1;
				Sprite sprite = null;
				Message msg = null;
				if (_hudItems.ContainsKey("player" + num + "poshealth"))
				{
					sprite = _hudItems["player" + num + "poshealth"];
					// The bar is scaled horizontally to the health fraction and shifted left by
					// the missing fraction times half the sprite width; with health at half of
					// MAX_HEALTH and a width of 100, the scale is 0.5 and the bar sits 25 left of
					// its resting X.
					float percentWidth = player.HealthPoints / Player.MAX_HEALTH;
					float pulloutWidth = (1 - percentWidth) * (sprite.Width / 2);
					sprite.Position = new Vector2(_initHealthbarHUDPositions[num-1].X - pulloutWidth, _initHealthbarHUDPositions[num - 1].Y);
					sprite.Scale = new Vector2(percentWidth, 1);
				}

				if (_hudItems.ContainsKey("player" + num + "weaponCD"))
				{
					sprite = _hudItems["player" + num + "weaponCD"];
					// Same scheme for the weapon bar: the fraction is PlayerControl.cooldown over
					// CurrentWeapon.cooldown, drawn at height 0.6.
					float percentWidth = player.PlayerControl.cooldown / player.CurrentWeapon.cooldown;
					float pulloutWidth = (1 - percentWidth) * (sprite.Width / 2);
					sprite.Position = new Vector2(_initCDHUDPositions[num - 1].X - pulloutWidth, _initCDHUDPositions[num - 1].Y);
					sprite.Scale = new Vector2(percentWidth, 0.6f);
				}

				if (_hudMsgItems.ContainsKey("player" + num + "kills"))
				{
					msg = _hudMsgItems["player" + num + "kills"];
					msg.text = player.Kills.ToString();
				}

				if (_hudMsgItems.ContainsKey("player" + num + "deaths"))
				{
					msg = _hudMsgItems["player" + num + "deaths"];
					msg.text = player.Deaths.ToString();
				}
			}
		}

		/// <summary>
		/// Loads the hull tiles numbered 1 to 70 except 51, 61, 62, 65 and 70, which makes 65
		/// tiles. Each is built from the simple entity named "hulltile" + num, its sprite is added
		/// to layer 3 under the tile's name, and the tile is registered with HullManager's
		/// singleton, which update advances.
		/// </summary>
		private void loadHull()
		{
			Layer hullLayer = SceneManager.getSingleton.getActiveScene().getLayer(3);

			for (int num = 1; num <= 70; ++num)
			{
				switch (num)
				{
					case 51:
						continue;
					case 61:
						continue;
				}
                switch (num)
                {
                    case 62:
                        continue;
                    case 65:
                        continue;
                    case 70:
                        continue;
                }
				SimpleEntity entity = EntityManager.getSingleton.getSimple("hulltile" + num);
				Hull tile = new Hull("hulltile" + num, entity);
				hullLayer.AddSprite(tile.Name, tile.Entity.Sprite);

                
				HullManager.getSingleton.Add(tile);
			}
		}

    }
}
