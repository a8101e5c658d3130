/*
 * Runs the playable space level as one game state: load builds the level, players, audio, HUD,
 * hull tiles, particle effects and lights, and update then advances each subsystem once per frame.
 * The HUD lives in two keyed dictionaries that loadHUD fills and updateHUDInfo rewrites each
 * frame. enter, exit, pause and resume only switch that HUD's visibility together with the
 * inherited _pause flag. Game flow goes through the parent manager: a player reaching the kill
 * limit pushes the win state, the pause button pushes the pause state, and Escape pops this state.
 * load must run before update, since update uses playerManager, hole and sprites that load
 * creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using melnefen.graphics;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;
using rhodes.audio;
using rhodes.input;
using melnefen.engine;
using Microsoft.Xna.Framework.Input;
using sedohr.player;
using sedohr.weapon;
using sedohr.objects;

namespace sedohr
{
    /// <summary>
    /// Game state known by GAME_STATE_NAME; enter activates the scene of that name, which the level
    /// load in load registers.
    /// </summary>
    class DemoGameState : GameState
    {
        // Static constants
        public static readonly string GAME_STATE_NAME = "demo";
        /// <summary>
        /// Kill total at which update hands a player to the win state; the test is &gt;=, so any
        /// player with 10 or more kills triggers it.
        /// </summary>
        private const int MAX_KILL_COUNT = 10;
        private const bool ENABLE_MOUSE_CURSOR = false;

        // Member variables
        // Graphics
        private PlayerManager playerManager;
        private Sprite mouseCursor;
        /// <summary>
        /// Fetched again from the sprite manager on every update before its rotation changes, so
        /// this field holds the last fetched sprite.
        /// </summary>
        private Sprite background;

        // Input
        private Input input;
        /// <summary>
        /// Keyboard snapshot from the previous update, compared with the current one to catch a
        /// fresh F11 press; before the first update it holds the default state, which reports F11
        /// as up.
        /// </summary>
        private KeyboardState _previousKeys;

        // Extras
        private ObjectManager objectManager;
        /// <summary>
        /// Kept as a field because update advances it every frame, on top of its sprite being added
        /// to the object layer.
        /// </summary>
        private Hole hole;

        //HUD items 
        private SortedDictionary<string, Sprite> _hudItems;
        /// <summary>
        /// Text HUD entries keyed like _hudItems ("player" + number + suffix); updateHUDInfo
        /// rewrites the kills and deaths texts each frame.
        /// </summary>
        private SortedDictionary<string, Message> _hudMsgItems;
        /// <summary>
        /// Scratch vectors reused by updateHUDInfo; Vector2 is a struct, so assigning one to a
        /// sprite copies it and later edits do not reach that sprite.
        /// </summary>
        private Vector2 hudSpritePosition, hudSpriteScale;
        /// <summary>
        /// Resting positions of the health bars, indexed by PlayerNumber; updateHUDInfo shifts each
        /// bar left from here as health drops, so PlayerNumber must stay below
        /// Input.NUMBER_OF_PLAYERS.
        /// </summary>
        private Vector2[] _initHealthbarHUDPositions = new Vector2[Input.NUMBER_OF_PLAYERS];
        /// <summary>
        /// Resting positions of the cooldown bars, one row lower at Y 45 and used the same way as
        /// the health positions.
        /// </summary>
        private Vector2[] _initCooldownHUDPositions = new Vector2[Input.NUMBER_OF_PLAYERS];

        //smoke
        private ParticleEngine _engineSmoke1, _engineSmoke2;
        /// <summary>
        /// Each effect is placed and activated once in load and added to the particle layer there.
        /// </summary>
        private ParticleEngine _engineFire;
        private ParticleEngine _laser1, _laser2;
        private ParticleEngine _smokeLeft1, _smokeLeft2, _smokeRight;
        private ParticleEngine _fire1, _fire2, _fireRight;


        /// <summary>
        /// Only creates containers; objectManager must exist before load because the level load
        /// fills it.
        /// </summary>
        public DemoGameState(GameStateManager parent) : base(parent) 
        {
            // Shared input object; update reads its current and previous pause button states for
            // the menu-controlling player.
            input = parent.getInput();

            _hudItems = new SortedDictionary<string, Sprite>();
            _hudMsgItems = new SortedDictionary<string, Message>();

            objectManager = new ObjectManager();
        }

        /// <summary>
        /// Order matters: the level load creates the active scene and its layers, PlayerManager
        /// needs the object layer, loadHUD iterates the players, and loadHull and the light setup
        /// look up entities and objects that the level load created.
        /// </summary>
        public override void load()
        {
            // Loaded through the content pipeline, then told to register its scene under
            // GAME_STATE_NAME and to fill objectManager.
            Level spaceLevel = GraphicsCore.getSingleton.Content.Load<Level>("assets/levels/space");
            spaceLevel.load(GAME_STATE_NAME, objectManager);

            // Layer 5 of the level's scene takes the players, level lasers, hole and lights.
            Layer objectLayer = SceneManager.getSingleton.getActiveScene().getLayer(5);

            //smoke layer
            Layer debrisLayer = new Layer(1f);
            // New layers are inserted at 2, 4 and 8 of the level's scene; the particle effects
            // below all go into layer 4.
            SceneManager.getSingleton.getActiveScene().AddLayer(2, debrisLayer);
            Layer particleLayer = new Layer(1f);
            SceneManager.getSingleton.getActiveScene().AddLayer(4, particleLayer);
            Layer lightingLayer = new Layer(1f);
            SceneManager.getSingleton.getActiveScene().AddLayer(8, lightingLayer);

            // Player
            playerManager = new PlayerManager(input, objectLayer, objectManager);
            // Gives the projectile manager the same player collection the player manager holds, so
            // it can only follow the PlayerManager construction.
            ProjectileManager.getSingleton.Players = playerManager.Players;


            // Load our music/sfx
            AudioManager.getSingleton.initialize();

            // Music is registered under a name and then played by that name, after the audio
            // manager is initialized above.
            AudioManager.getSingleton.addMusic("spaceTech");
            AudioManager.getSingleton.playMusic("spaceTech");

            AudioManager.getSingleton.addSoundFX("explosion");
            AudioManager.getSingleton.addSoundFX("pistolShot");
            AudioManager.getSingleton.addSoundFX("rocketShot");
            AudioManager.getSingleton.addSoundFX("alarm");
            AudioManager.getSingleton.addSoundFX("laser");
            AudioManager.getSingleton.addSoundFX("ricochet");

            

            //load hud
            loadHUD();

            // Runs after the level load because each hull tile is built from an entity the level
            // created.
            loadHull();

            //smoke
            Vector2 pos;
            // Holds the single offset point given to each effect; it is cleared and refilled
            // before every effect below.
            List<Vector2> emitterOffsets = new List<Vector2>();

            // Each effect follows the same steps: load by type and asset, add to the particle
            // layer under a unique name, then give every emitter a start position, the offset list
            // and IsActive true; the typed foreach casts each emitter, so any emitter that is not
            // a SplineEmitter throws InvalidCastException.
            _engineSmoke1 =
                ParticleManager.getSingleton.load( "smoke", "assets/particles/smokeEffect" );
            particleLayer.AddParticle( "engine1", _engineSmoke1 );
            // Start point (470, 705) for the first engine smoke, with the one offset point (655,
            // 520) added below.
            pos = new Vector2( 470.0f, 705.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 655.0f, 520.0f ) );
            foreach( SplineEmitter emitter in _engineSmoke1.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }
            _engineSmoke2 =
                ParticleManager.getSingleton.load( "smoke", "assets/particles/engSmokeEffect" );
            particleLayer.AddParticle( "engine2", _engineSmoke2 );
            pos = new Vector2( 685.0f, 550.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 435.0f, 540.0f ) );
            foreach( SplineEmitter emitter in _engineSmoke2.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }

            _engineFire =
                ParticleManager.getSingleton.load( "fire", "assets/particles/fireEffect" );
            particleLayer.AddParticle( "engineFire", _engineFire );
            // Same start and offset as the second engine smoke, so the fire and that smoke share a
            // spot.
            pos = new Vector2( 685.0f, 550.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 435.0f, 540.0f ) );
            foreach( SplineEmitter emitter in _engineFire.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }

            _laser1 =
                ParticleManager.getSingleton.load( "laser", "assets/particles/levelLaserEffect" );
            particleLayer.AddParticle( "laser1", _laser1 );
            // First level laser effect starts at (562, 1640) with its offset point at (764, 1762).
            pos = new Vector2( 562.0f, 1640.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 764.0f, 1762.0f ) );
            foreach( SplineEmitter emitter in _laser1.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }

            //level object laser 1
            LevelLaser ll1 = new LevelLaser( "level_laser1", playerManager, objectManager );
            // The laser object's own sprite is added to the object layer but hidden.
            ll1.Entity.Sprite.Visible = false;
            objectLayer.AddSprite( ll1.Entity.Sprite.Name, ll1.Entity.Sprite );

            _laser2 =
                ParticleManager.getSingleton.load( "laser", "assets/particles/levelLaserEffect" );
            particleLayer.AddParticle( "laser2", _laser2 );
            // Second level laser effect starts at (1285, 1772) with its offset point at (1581,
            // 1765).
            pos = new Vector2( 1285.0f, 1772.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 1581.0f, 1765.0f ) );
            foreach( SplineEmitter emitter in _laser2.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }

            //level object laser 2
            LevelLaser ll2 = new LevelLaser( "level_laser2", playerManager, objectManager );
            ll2.Entity.Sprite.Visible = false;
            objectLayer.AddSprite( ll2.Entity.Sprite.Name, ll2.Entity.Sprite );

            //hole
            hole = new Hole( "hole", playerManager, objectManager );
            // The hole's sprite stays visible, and update also advances the hole every frame.
            objectLayer.AddSprite( hole.Entity.Sprite.Name, hole.Entity.Sprite );

            _smokeLeft1 =
                ParticleManager.getSingleton.load( "smoke", "assets/particles/smokeEffect" );
            particleLayer.AddParticle( "smokeLeft1", _smokeLeft1 );
            pos = new Vector2( 550.0f, 1557.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 311.0f, 1557.0f ) );
            foreach( SplineEmitter emitter in _smokeLeft1.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }

            _smokeLeft2 =
                ParticleManager.getSingleton.load( "smoke", "assets/particles/smokeEffect" );
            particleLayer.AddParticle( "smokeLeft2", _smokeLeft2 );
            pos = new Vector2( 1300.0f, 1820.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 820.0f, 1820.0f ) );
            foreach( SplineEmitter emitter in _smokeLeft2.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }


            _fire1 =
                ParticleManager.getSingleton.load( "fire", "assets/particles/fireEffect" );
            particleLayer.AddParticle( "fire1", _fire1 );
            pos = new Vector2( 620.0f, 1770.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 660.0f, 1800.0f ) );
            foreach( SplineEmitter emitter in _fire1.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }

            _fire2 =
                ParticleManager.getSingleton.load( "fire", "assets/particles/fireEffect" );
            particleLayer.AddParticle( "fire2", _fire2 );
            pos = new Vector2( 1600.0f, 1820.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 1720.0f, 1780.0f ) );
            foreach( SplineEmitter emitter in _fire2.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }

            _smokeRight =
                ParticleManager.getSingleton.load( "smoke", "assets/particles/smokeEffect" );
            particleLayer.AddParticle( "smokeRight", _smokeRight );
            // smokeRight and fireRight below share the start (2800, 1250) and the offset (2700,
            // 1250).
            pos = new Vector2( 2800.0f, 1250.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 2700.0f, 1250.0f ) );
            foreach( SplineEmitter emitter in _smokeRight.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }

            _fireRight =
                ParticleManager.getSingleton.load( "fire", "assets/particles/fireEffect" );
            particleLayer.AddParticle( "fireRight", _fireRight );
            pos = new Vector2( 2800.0f, 1250.0f );
            emitterOffsets.Clear();
            emitterOffsets.Add( new Vector2( 2700.0f, 1250.0f ) );
            foreach( SplineEmitter emitter in _fireRight.Emitters )
            {
                emitter.EmitterPosition = pos;
                emitter.EmitterOffsets = emitterOffsets;
                emitter.IsActive = true;
            }

            // Lights

            SimpleObject simp = objectManager.getSimple( "lava_lamp_1" );
            // A light is made only for a lamp the level defined; a missing name just leaves that
            // lamp without a light.
            if( simp != null )
            {
                Light light = new Light();
                // Full white with full alpha, the same for all four lamps.
                light.Color = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );
                light.IsAttenuated = true;
                light.Attenuation = new Vector3( 1.0f, 0f, 0f );
                objectLayer.AddLight( light );
                // The light is attached to its object, then positioned at the lamp body's 2D
                // physics position with a Z of 10.
                simp.Light = light;
                light.Position = new Vector3( simp.SimpleEntity.PhysicsBody.Body.Position, 10f );
            }
            simp = objectManager.getSimple( "lava_lamp_2" );
            if( simp != null )
            {
                Light light = new Light();
                light.Color = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );
                light.IsAttenuated = true;
                // This lamp alone uses the attenuation (0, 0.001, 0.0001); the other three use (1,
                // 0, 0).
                light.Attenuation = new Vector3( 0f, 0.001f, 0.0001f );
                objectLayer.AddLight( light );
                simp.Light = light;
                light.Position = new Vector3( simp.SimpleEntity.PhysicsBody.Body.Position, 10f );
            }
            simp = objectManager.getSimple( "lava_lamp_3" );
            if( simp != null )
            {
                Light light = new Light();
                light.Color = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );
                light.IsAttenuated = true;
                light.Attenuation = new Vector3( 1.0f, 0f, 0f );
                objectLayer.AddLight( light );
                simp.Light = light;
                light.Position = new Vector3( simp.SimpleEntity.PhysicsBody.Body.Position, 10f );
            }
            simp = objectManager.getSimple( "lava_lamp_4" );
            if( simp != null )
            {
                Light light = new Light();
                light.Color = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );
                light.IsAttenuated = true;
                light.Attenuation = new Vector3( 1.0f, 0f, 0f );
                objectLayer.AddLight( light );
                simp.Light = light;
                light.Position = new Vector3( simp.SimpleEntity.PhysicsBody.Body.Position, 10f );
            }

            // Background stars
            Sprite backgroundStars = SpriteManager.getSingleton.get("background_stars");
            // Fetched by name from the sprite manager and drawn at four times size on both axes.
            backgroundStars.Scale = new Vector2(4f, 4f);
        }

        /// <summary>
        /// Builds every per-player HUD element once, keyed "player" + (PlayerNumber + 1) + suffix,
        /// with each player's block 200 pixels further right; for example PlayerNumber 1 gets its
        /// avatar at (260, 35) and its bars at X 328.
        /// </summary>
        private void loadHUD()
        {
            Sprite hudSprite;
            Message hudMessage;
            
            foreach (Player player in playerManager.Players.Values)
            {
                // i is zero-based; names and switch cases use i + 1.
                int i = (int)player.PlayerNumber;

                hudSprite = GuiManager.getSingleton.load("player" + (i + 1) + "avatar", "assets/sprites/playeravatar");
                hudSprite.Position = new Vector2((i * 200) + 60, 35);
                // Only numbers 1 to 4 get a color here; any other number keeps whatever color the
                // loaded sprite came with.
                switch( i + 1 )
                {
                case 1:
                    hudSprite.Color = PlayerManager.PLAYER_ONE_COLOR;
                    break;
                case 2:
                    hudSprite.Color = PlayerManager.PLAYER_TWO_COLOR;
                    break;
                case 3:
                    hudSprite.Color = PlayerManager.PLAYER_THREE_COLOR;
                    break;
                case 4:
                    hudSprite.Color = PlayerManager.PLAYER_FOUR_COLOR;
                    break;
                }
                
                // Each HUD sprite is paused after loading; its visibility is set separately in
                // enter, exit, pause and resume.
                hudSprite.pause();
                // SortedDictionary.Add throws ArgumentException on a duplicate key, so two players
                // with the same PlayerNumber stop the load at this point.
                _hudItems.Add("player" + (i + 1) + "avatar", hudSprite);

                // These resting positions match the positions given to the health and cooldown
                // sprites below; updateHUDInfo measures its leftward shift from them.
                _initHealthbarHUDPositions[i] = new Vector2( (i * 200) + 128, 13 );
                _initCooldownHUDPositions[i] = new Vector2( (i * 200) + 128, 45 );

                // Positive and negative health bars share one spot; updateHUDInfo rescales only
                // the positive one, so the negative one keeps its full size.
                hudSprite = GuiManager.getSingleton.load("player" + (i + 1) + "poshealth", "assets/sprites/healthbar");
                hudSprite.Position = new Vector2((i * 200) + 128, 13);
                hudSprite.pause();
                _hudItems.Add("player" + (i + 1) + "poshealth", hudSprite);

                hudSprite = GuiManager.getSingleton.load("player" + (i + 1) + "neghealth", "assets/sprites/neghealthbar");
                hudSprite.Position = new Vector2((i * 200) + 128, 13);
                hudSprite.pause();
                _hudItems.Add("player" + (i + 1) + "neghealth", hudSprite);

                // Outline at Y 29, between the health row at 13 and the cooldown row at 45.
                hudSprite = GuiManager.getSingleton.load( "player" + (i + 1) + "kdoutline", "assets/sprites/cdoutline" );
                hudSprite.Position = new Vector2( (i * 200) + 128, 29 );
                hudSprite.pause();
                _hudItems.Add( "player" + (i + 1) + "kdoutline", hudSprite );
                
                
                // Arguments are text, position, color, "ug" and the key; the same key is used for
                // the GUI manager and for _hudMsgItems.
                hudMessage = new Message("K:",
                                          new Vector2((i * 200) + 80, 20),
                                          Color.Orange,
                                          "ug",
                                          "player" + (i + 1) + "k");
                GuiManager.getSingleton.load("player" + (i + 1) + "k", hudMessage);
                _hudMsgItems.Add("player" + (i + 1) + "k", hudMessage);
                
                hudMessage = new Message("D:",
                                         new Vector2((i * 200) + 130, 20),
                                         Color.Orange,
                                         "ug",
                                         "player" + (i + 1) + "d");
                GuiManager.getSingleton.load("player" + (i + 1) + "d", hudMessage);
                _hudMsgItems.Add("player" + (i + 1) + "d", hudMessage);

                // Counters start at "0" and sit just after their labels: kills at X +100 after
                // "K:" at +80, deaths at +150 after "D:" at +130.
                hudMessage = new Message("0",
                                         new Vector2((i * 200) + 100, 19),
                                         Color.Orange,
                                         "ug",
                                         "player" + (i + 1) + "kills");
                GuiManager.getSingleton.load("player" + (i + 1) + "kills", hudMessage);
                _hudMsgItems.Add("player" + (i + 1) + "kills", hudMessage);

                hudMessage = new Message("0",
                                         new Vector2((i * 200) + 150, 19),
                                         Color.Orange,
                                         "ug",
                                         "player" + (i + 1) + "deaths");
                GuiManager.getSingleton.load("player" + (i + 1) + "deaths", hudMessage);
                _hudMsgItems.Add("player" + (i + 1) + "deaths", hudMessage);
                
                hudMessage = new Message( "P" + (i + 1),
                                         new Vector2((i * 200) + 50, 1),
                                         Color.Orange,
                                         "ug",
                                         "player" + (i + 1) + "HUDname");
				// Registered with the GUI manager before its color is set; the switch below picks
				// Red, Blue, Green or Yellow for players 1 to 4, and any other number keeps
				// Orange.
				GuiManager.getSingleton.load("player" + (i + 1) + "HUDname", hudMessage);
                switch( i + 1 )
                {
                case 1:
                    hudMessage.color = Color.Red;
                    break;
                case 2:
                    hudMessage.color = Color.Blue;
                    break;
                case 3:
                    hudMessage.color = Color.Green;
                    break;
                case 4:
                    hudMessage.color = Color.Yellow;
                    break;
                }
                _hudMsgItems.Add("player" + (i + 1) + "HUDname", hudMessage);


                hudSprite = GuiManager.getSingleton.load("player" + (i + 1) + "cdOutline", "assets/sprites/cdoutline");
                hudSprite.Position = new Vector2((i * 200) + 128, 45);
                // Outline at half height for the thinner cooldown row.
                hudSprite.Scale = new Vector2( 1.0f, 0.5f );
                hudSprite.pause();
                _hudItems.Add("player" + (i + 1) + "cdOutline", hudSprite);

                // Cooldown fill reuses the negative health bar art and is rescaled each frame by
                // updateHUDInfo like the health bar.
                hudSprite = GuiManager.getSingleton.load("player" + (i + 1) + "weaponCD", "assets/sprites/neghealthbar");
                hudSprite.Position = new Vector2((i * 200) + 128, 45);
                hudSprite.pause();
                _hudItems.Add("player" + (i + 1) + "weaponCD", hudSprite);
            }
        }

        public override void unload()
        {
        }

        /// <summary>
        /// Only presents the graphics frame; all per-frame logic runs in update.
        /// </summary>
        public override void run()
        {
            GraphicsCore.getSingleton.present();
        }

        /// <summary>
        /// Activates this state's scene and shows every HUD item before clearing _pause.
        /// </summary>
        public override void enter()
        {
            SceneManager.getSingleton.setActiveScene(GAME_STATE_NAME);

            foreach (Sprite sprite in _hudItems.Values)
            {
                sprite.Visible = true;
            }

            foreach (Message message in _hudMsgItems.Values)
            {
                message.visible = true;
            }

            _pause = false;
        }

        /// <summary>
        /// Sets _pause and hides the whole HUD; pause does the same work and resume undoes it.
        /// </summary>
        public override void exit()
        {
            _pause = true;

            foreach (Sprite sprite in _hudItems.Values)
            {
                sprite.Visible = false;
            }

            foreach (Message message in _hudMsgItems.Values)
            {
                message.visible = false;
            }
        }

        /// <summary>
        /// Hides the HUD like exit and always reports true.
        /// </summary>
        public override bool pause()
        {
            _pause = true;

            foreach (Sprite sprite in _hudItems.Values)
            {
                sprite.Visible = false;
            }

            foreach (Message message in _hudMsgItems.Values)
            {
                message.visible = false;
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

            foreach (Message message in _hudMsgItems.Values)
            {
                message.visible = true;
            }

        }

        /// <summary>
        /// Time is passed as ElapsedGameTime.Milliseconds, TimeSpan's whole-millisecond component;
        /// hull, players, GUI and the hole get it times 0.001 as seconds (a 16.7 ms frame gives 16,
        /// then 0.016), while explosions and objects get the raw milliseconds.
        /// </summary>
        public override void update(GameTime gameTime)
        {
            base.update(gameTime);

            //update hull
            HullManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

            // Player
            playerManager.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
            // handle runs after update, so it works on the players' state for this frame.
            playerManager.handle();

            // HUD is refreshed after the players update so bars and counts match this frame.
            updateHUDInfo();

            // GUI
            GuiManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

            // Update background rotation
            background = SpriteManager.getSingleton.get("background");
            
            // Turns by 0.0001 each update; the wrap adds 360 once the value reaches -360, which at
            // this step takes 3.6 million updates.
            background.Rotation -= 0.0001f;
            if (background.Rotation <= -360)
                background.Rotation += 360;

            // The first player with at least MAX_KILL_COUNT kills is handed to the win state, and
            // that state is pushed on top of this one, once.
            foreach (Player player in playerManager.Players.Values)
            {
                if (player.Kills >= MAX_KILL_COUNT)
                {
                    // The win state is fetched by name and cast, and receives the winning player
                    // before it is pushed.
                    WinGameState winGame = (WinGameState)_parent.getGameState(WinGameState.GAME_STATE_NAME);
                    winGame.setWinningPlayerInfo(player);
                    _parent.pushGameState(_parent.getGameState(WinGameState.GAME_STATE_NAME));
                    break;
                }
            }

            {
                //update the fullscreen button
                KeyboardState StateKeyboard = Keyboard.GetState();
                // F11 is read straight from the keyboard each update, separately from the
                // per-player input, and toggles once a press.
                if( StateKeyboard.IsKeyDown( Keys.F11 ) && _previousKeys.IsKeyUp( Keys.F11 ) )
                {
                    // Toggles only when F11 is down now and was up last update, so holding the key
                    // toggles once.
                    GraphicsCore.getSingleton.Graphics.ToggleFullScreen();
                }
                // Stored on every update so the next comparison is always against the last frame.
                _previousKeys = StateKeyboard;

                //Close the game
                if( Keyboard.GetState().IsKeyDown( Keys.Escape ) )
                {
                    // Escape has no edge check, so it pops this state on any update that sees it
                    // held.
                    System.Console.Out.WriteLine( GAME_STATE_NAME + " escape" );
                    _parent.popGameState();
                }

                // General input
                if (input.current[(int)_parent.PlayerControllingMenu].pause == ButtonState.Pressed &&
                    input.previous[(int)_parent.PlayerControllingMenu].pause == ButtonState.Released)
                {
                    // Pause uses the pressed-now, released-before test through the shared input
                    // object, only for the player in _parent.PlayerControllingMenu.
                    _parent.pushGameState(_parent.getGameState(PauseGameState.GAME_STATE_NAME));
                }

                // Audio
                AudioManager.getSingleton.update();


                // World related
                ExplosionManager.getSingleton.update( gameTime.ElapsedGameTime.Milliseconds );

                objectManager.update( gameTime.ElapsedGameTime.Milliseconds );

                hole.update( gameTime.ElapsedGameTime.Milliseconds * 0.001f );
            }
        }

        public override void shutdown()
        {
        }

        /// <summary>
        /// Rescales each player's health and cooldown bars and rewrites the kill and death counts,
        /// skipping any element whose key loadHUD did not create.
        /// </summary>
        private void updateHUDInfo()
        {
            int i;
            Sprite sprite;
            Message message;
            float currHealth, healthShortfall;
            float currCooldown, cooldownShortfall;

            foreach (Player player in playerManager.Players.Values)
            {
                // i is one-based to match the HUD keys, so the position arrays are read at i - 1.
                i = (int)player.PlayerNumber + 1;
                sprite = null;
                message = null;

                // Update health
                if (_hudItems.ContainsKey("player" + i + "poshealth"))
                {
                    sprite = _hudItems["player" + i + "poshealth"];
                    // Fraction of health left, also used as the bar's X scale.
                    currHealth = player.HealthPoints / Player.MAX_HEALTH;
                    // The bar moves left by the lost fraction of half the sprite width: with a
                    // 100-pixel sprite at half health the shortfall is 0.5 × 50 = 25, so for
                    // player 1 X goes from 128 to 103 and the X scale becomes 0.5; if the sprite
                    // is drawn about its centre and Width is unscaled, its left end stays at 78.
                    healthShortfall = (1 - currHealth) * (sprite.Width / 2);
                    hudSpritePosition.X = _initHealthbarHUDPositions[i-1].X - healthShortfall;
                    hudSpritePosition.Y = _initHealthbarHUDPositions[i-1].Y;
                    sprite.Position = hudSpritePosition;
                    hudSpriteScale.X = currHealth;
                    hudSpriteScale.Y = 1;
                    sprite.Scale = hudSpriteScale;
                }
                
                // Update weapon cooldown
				if (_hudItems.ContainsKey("player" + i + "weaponCD"))
				{
                    sprite = _hudItems["player" + i + "weaponCD"];
					// Ratio of the player's current cooldown to the weapon's full cooldown; the
					// bar's length and left shift follow it exactly as for health.
					currCooldown = player.PlayerControl.cooldown / player.CurrentWeapon.cooldown;
					cooldownShortfall = (1 - currCooldown) * (sprite.Width / 2);
					hudSpritePosition.X = _initCooldownHUDPositions[i - 1].X - cooldownShortfall;
					hudSpritePosition.Y = _initCooldownHUDPositions[i - 1].Y;
                    sprite.Position = hudSpritePosition;
                    hudSpriteScale.X = currCooldown;
                    // Y scale 0.6 keeps the cooldown fill thinner than the health bar.
                    hudSpriteScale.Y = 0.6f;
                    sprite.Scale = hudSpriteScale;
				}
                
                // Update kills
				if (_hudMsgItems.ContainsKey("player" + i + "kills"))
				{
                    message = _hudMsgItems["player" + i + "kills"];
                    // Counts are written as plain integer text every frame, whether or not they
                    // changed.
                    message.text = player.Kills.ToString();
				}
                
                // Update deaths
                if (_hudMsgItems.ContainsKey("player" + i + "deaths"))
				{
                    message = _hudMsgItems["player" + i + "deaths"];
                    message.text = player.Deaths.ToString();
				}
			}
        }

        /// <summary>
        /// Builds hull tiles from level entities named "hulltile" + number, placing each sprite in
        /// scene layer 3 and registering each hull with HullManager, which update advances every
        /// frame.
        /// </summary>
        private void loadHull()
        {
            Layer hullLayer = SceneManager.getSingleton.getActiveScene().getLayer(3);

            for( int i = 1; i <= 70; i++ )
            {
                // Numbers 51, 61, 62, 65 and 70 are skipped, so 65 of the 70 tiles are built.
                if( i == 51 )
                {
                    continue;
                }

                if (i == 61 || i == 62)
                {
                    continue;
                }

                if( i == 65 || i == 70 )
                {
                    continue;
                }

                // The looked-up entity goes straight into the Hull constructor under the same
                // name.
                SimpleEntity simpleEntity = EntityManager.getSingleton.getSimple( "hulltile" + i );

                Hull hull = new Hull( "hulltile" + i, simpleEntity );
                hullLayer.AddSprite( hull.Name, hull.Entity.Sprite );
                HullManager.getSingleton.Add( hull );
            }
        }
    }
}
