/*
 * Runs the "obvevia" gameplay screen. load pulls the space level through the content pipeline,
 * fills the shared ObjectManager, puts a PlayerManager on scene layer 5, builds per-player HUD
 * sprites and messages, and fixes the camera. Each update drives the players, copies their health,
 * kills and deaths into the HUD, spins the background, moves the crosshair and reads F11 and
 * Escape. enter, exit, pause and resume flip the inherited _pause flag and show or hide every HUD
 * item together. load must run before the first update, because playerManager and mouseCursor are
 * only created there.
 */
#region Using Statements

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

using sedohr.objects;
using sedohr.player;
using melnefen.physics;
using melnefen.graphics.particles.emitters;
using rhodes.input;
using melnefen.graphics;
using Microsoft.Xna.Framework.Audio;
using rhodes.audio;
using sedohr.weapon;

#endregion

namespace sedohr
{
    class ObveviaGameState : GameState
    {
        /// <summary>
        /// Also passed to level.load and to setActiveScene in enter, which ties the scene filled at
        /// load time to the scene this state activates.
        /// </summary>
        public static readonly string GAME_STATE_NAME = "obvevia";
        private Level level;

        private PlayerManager playerManager;

        private Sprite mouseCursor;
        private Sprite background;
        private Input input;
        private KeyboardState _previousKeys;
        private Light light1;

        //hold all the active objects in the game simple object,enemies, Blocks
        private ObjectManager objectManager;

        /// <summary>
        /// HUD sprites are keyed "player{n}avatar", "player{n}health", "player{n}kdoutline" and
        /// "player{n}gunavatar", with n counting players from 1.
        /// </summary>
        private SortedDictionary<string, Sprite> _hudItems;
        /// <summary>
        /// HUD text is keyed "player{n}kills" and "player{n}deaths", and updateHUDInfo looks
        /// entries up by these exact keys.
        /// </summary>
        private SortedDictionary<string, Message> _hudMsgItems;

        //init
        public ObveviaGameState(GameStateManager parent)
            : base(parent)
        {
            // The input object comes from the parent manager and is later handed to PlayerManager
            // and read for the mouse position.
            input = parent.getInput();

            _hudItems = new SortedDictionary<string, Sprite>();
            _hudMsgItems = new SortedDictionary<string, Message>();

            // Created in the constructor so it exists before level.load and PlayerManager receive
            // it.
            objectManager = new ObjectManager();

        }

        public override void load()
        {
            // Goes through LevelReader; level.load then populates objectManager under this state's
            // scene name.
            Level level = GraphicsCore.getSingleton.Content.Load<Level>("assets/levels/space");
            level.load(GAME_STATE_NAME, objectManager);

            // Layer 5 of the active scene holds the players and the crosshair, and SimpleObject
            // adds its destruction particles there too.
            Layer playerLayer = SceneManager.getSingleton.getActiveScene().getLayer(5);
            playerManager = new PlayerManager(input, playerLayer,objectManager);


            // ProjectileManager receives the same player collection that was just created.
            ProjectileManager.getSingleton.Players = playerManager.Players;
            // loadHUD reads Players.Count, so it must come after PlayerManager is created.
            loadHUD();

            // Removes the camera registrations "player1" through "playerN", then fixes the camera
            // at (-550, -350) with zoom 0.4.
            for (int i = 1; i <= playerManager.Players.Count; ++i)
            {
                Camera2D.getSingleton.unregister("player" + i);
            }
            Camera2D.getSingleton.Position = new Vector2(-550f, -350f);
            Camera2D.getSingleton.Zoom = 0.4f;


            mouseCursor = SpriteManager.getSingleton.load("mouseCursor", "assets/sprites/crosshair");
            playerLayer.AddSprite("mouseCursor", mouseCursor);
        }

        /// <summary>
        /// Builds one HUD column per player, with columns 200 pixels apart. For i = 2 the avatar
        /// sits at x = 260 and the health bar at x = 328. Sprites are paused after loading, and Add
        /// throws on a repeated key, so this must run only once per instance.
        /// </summary>
        private void loadHUD()
        {
            Sprite tmpSprite;
            Message tmpMsg;
            for (int i = 1; i <= playerManager.Players.Count; i++)
            {
                //create hud sprites
                tmpSprite = GuiManager.getSingleton.load("player" + i + "avatar", "assets/sprites/player" + i + "avatar");
                tmpSprite.Position = new Vector2((i - 1) * 200 + 60, 20);
                tmpSprite.pause();
                _hudItems.Add("player" + i + "avatar", tmpSprite);

                tmpSprite = GuiManager.getSingleton.load("player" + i + "health", "assets/sprites/healthbartest");
                tmpSprite.Position = new Vector2((i - 1) * 200 + 128, 10);
                tmpSprite.pause();
                _hudItems.Add("player" + i + "health", tmpSprite);

                tmpSprite = GuiManager.getSingleton.load("player" + i + "kdoutline", "assets/sprites/killdeathoutline");
                tmpSprite.Position = new Vector2((i - 1) * 200 + 128, 26);
                tmpSprite.pause();
                _hudItems.Add("player" + i + "kdoutline", tmpSprite);

                tmpSprite = GuiManager.getSingleton.load("player" + i + "gunavatar", "assets/sprites/gunavatar");
                tmpSprite.Position = new Vector2((i - 1) * 200 + 30, 20);
                tmpSprite.pause();
                _hudItems.Add("player" + i + "gunavatar", tmpSprite);

                //create hud messages
                tmpMsg = new Message("0", new Vector2((i - 1) * 200 + 100, 14), Color.Orange, "ug", "player" + i + "kills");
                // Each message starts as "0" and is registered with GuiManager under the same key
                // it has in _hudMsgItems, and updateHUDInfo rewrites its text every frame.
                GuiManager.getSingleton.load("player" + i + "kills", tmpMsg);
                _hudMsgItems.Add("player" + i + "kills", tmpMsg);

                tmpMsg = new Message("0", new Vector2((i - 1) * 200 + 150, 14), Color.Orange, "ug", "player" + i + "deaths");
                GuiManager.getSingleton.load("player" + i + "deaths", tmpMsg);
                _hudMsgItems.Add("player" + i + "deaths", tmpMsg);
            }
        }



        public override void unload()
        {
        }



        public override void run()
        {
            GraphicsCore.getSingleton.present();
        }
        //Setup GameState in game;
        public override void enter()
        {
            // Activates the scene filled during load, then shows every HUD item; exit and pause
            // undo this and resume repeats it.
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

        /// <summary>
        /// Does the same as exit and also reports success by returning true.
        /// </summary>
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

        /// <summary>
        /// Each frame the millisecond component of the elapsed time is converted to seconds for
        /// players and GUI, so 16 ms becomes 0.016, while ExplosionManager receives the raw
        /// milliseconds.
        /// </summary>
        public override void update(GameTime gameTime)
        {
            base.update(gameTime);

            playerManager.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
            // handle follows update, and updateHUDInfo follows both, so the HUD shows this frame's
            // stats.
            playerManager.handle();

            updateHUDInfo();

            GuiManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);


            // The background is looked up by name every frame. It turns by 0.0001 per frame and
            // has 360 added once it reaches -360, which takes 3.6 million frames.
            background = SpriteManager.getSingleton.get("background");
            background.Rotation -= 0.0001f;
            if (background.Rotation <= -360)
            {
                background.Rotation += 360;
            }

            // The crosshair follows the mouse position of the first input entry.
            mouseCursor.Position = input.current[0].mousePosition;
            KeyboardState keyboard = Keyboard.GetState();

            // The key state is read every frame and compared with the last, so holding F11
            // toggles full screen once.
            if (keyboard.IsKeyDown(Keys.F11) && _previousKeys.IsKeyUp(Keys.F11))
            {
                GraphicsCore.getSingleton.Graphics.ToggleFullScreen();
            }
            _previousKeys = keyboard;
            // Escape is tested on the current state alone, without the previous-frame comparison
            // used for F11, and it pops this state from the parent manager.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                Console.Out.WriteLine(GAME_STATE_NAME + " escape");
                _parent.popGameState();
            }

            ExplosionManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds);
        }

        /// <summary>
        /// Maps each player's PlayerNumber to the 1-based HUD keys, so PlayerNumber 0 updates the
        /// "player1" entries. Keys that are not present are skipped.
        /// </summary>
        private void updateHUDInfo()
        {
            int index;
            Sprite tmpSprite;
            Message tmpMsg;
            foreach (Player p in playerManager.Players.Values)
            {
                index = (int)p.PlayerNumber + 1;
                tmpSprite = null;
                tmpMsg = null;

                if (_hudItems.ContainsKey("player" + index + "health"))
                {
                    tmpSprite = _hudItems["player" + index + "health"];
                    // The health bar's animation is chosen by name from the health value, so 3
                    // health points select the animation named "3".
                    tmpSprite.setAnimation(p.HealthPoints.ToString());
                }

                if (_hudMsgItems.ContainsKey("player" + index + "kills"))
                {
                    tmpMsg = _hudMsgItems["player" + index + "kills"];
                    tmpMsg.text = p.Kills.ToString();
                }
                if (_hudMsgItems.ContainsKey("player" + index + "deaths"))
                {
                    tmpMsg = _hudMsgItems["player" + index + "deaths"];
                    tmpMsg.text = p.Deaths.ToString();
                }
            }
        }

        public override void shutdown()
        {
        }
    }
}
