/*
 * Runs three level modes on the shared game's thread, each wrapped by inMode, which saves the
 * singletons a mode changes, builds, loads, registers and pushes the mode, runs the test body, and
 * then restores all of it in a finally block. The restore matters because every test in the "game"
 * collection uses the same game, so anything a mode leaves behind is seen by the tests after it.
 * The bodies step the mode, then read private fields through field to check scene layers, HUD
 * contents, camera settings, the pause and win states it pushes, and F11 handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Collisions;
using melnefen.engine;
using melnefen.graphics;
using melnefen.physics;
using rhodes.input;
using sedohr.objects;
using sedohr.player;
using sedohr.weapon;
using Xunit;
using static sedohr.tests.GameFixture;

namespace sedohr.tests
{
    /// <summary>
    /// The level modes on the title's number keys 2, 4 and 5, each opened as the title opens it
    /// and driven through player one's input and the state's update.
    /// </summary>
    [Collection("game")]
    public class ModeTests
    {
        /// <summary>
        /// Set on player one's current input before each body runs; the cursor sprite and light1
        /// are expected to follow it, and the light is expected at (700, 900, 10).
        /// </summary>
        private static readonly Vector2 MOUSE = new Vector2(700, 900);

        private readonly GameFixture _fixture;

        public ModeTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Opens the mode as the title does (new state, load, register, push), runs the body with
        /// player one's mouse at MOUSE, then pops and unregisters the mode and puts back what it
        /// changed: player one's input, the camera and its followed sprites, the projectiles'
        /// players, the handlers its players and objects added to the level's shared geoms and
        /// entity sprites, and the arena's compounds' manager (the content manager hands every state
        /// the same entities and compounds).
        /// </summary>
        private void inMode(string name, Func<GameStateManager, GameState> make, Action<GameState, Input> body)
        {
            // Setup, body and restore all run inside one run call on the game's thread, so a
            // failed assertion reaches xUnit wrapped in the "on the game thread" exception, after
            // the finally has already restored everything.
            _fixture.run(() =>
            {
                GameStateManager manager = _fixture.Manager;
                Input input = manager.getInput();
                // Saved so the finally can put back player one's input after the body sets the
                // mouse position and the pause button.
                InputState current = input.current[0], previous = input.previous[0];
                Camera2D camera = Camera2D.getSingleton;
                Vector2 position = camera.Position;
                float zoom = camera.Zoom;
                // This is the camera's live list of followed names, and wasFollowed copies it; the
                // restore clears and refills this same list object, so the camera keeps the
                // reference it already holds.
                List<string> followed = field<List<string>>(camera, "_registered");
                List<string> wasFollowed = new List<string>(followed);
                // The arena first, as a player who has played a game: its players are made before
                // the projectile pool, as the game makes them.
                ObjectManager objects = field<ObjectManager>(ArenaTests.arena(manager), "objectManager");
                // The dictionary reference is saved so it can be put back on ProjectileManager if
                // the mode replaces it with its own players.
                Dictionary<string, Player> players = ProjectileManager.getSingleton.Players;

                // Saves the collision handler of each geom that is in the simulator at this
                // moment; geoms the mode adds later have no entry and are not touched by the
                // restore.
                Dictionary<Geom, Geom.CollisionHandlerDelegate> handlers = field<List<Geom>>(PhysicsManager.getSingleton.PhysicsSimulator, "_geoms")
                    .ToDictionary(geom => geom, geom => geom.CollisionHandler);
                // Saves the animation handler of each simple entity's sprite, keyed by the sprite,
                // so that handlers the mode's players and objects attach can be undone.
                Dictionary<Sprite, Sprite.AnimationHandlerDelegate> animations = field<SortedDictionary<string, SimpleEntity>>(EntityManager.getSingleton, "_simples")
                    .Values.ToDictionary(entity => entity.Sprite, entity => entity.Sprite._animationHandler);

                GameState mode = make(manager);
                mode.load();
                manager.addGameState(name, mode);
                manager.pushGameState(manager.getGameState(name));
                try
                {
                    // Set after the push, so the first update of the body already sees the cursor
                    // at MOUSE.
                    input.current[0].mousePosition = MOUSE;
                    body(mode, input);
                }
                finally
                {
                    // The bodies pop any pause or win state they push, so the mode is on top here;
                    // it is popped before it is unregistered.
                    manager.popGameState();
                    manager.removeGameState(name);
                    input.current[0] = current;
                    input.previous[0] = previous;
                    camera.Position = position;
                    camera.Zoom = zoom;
                    followed.Clear();
                    followed.AddRange(wasFollowed);
                    ProjectileManager.getSingleton.Players = players;
                    foreach (KeyValuePair<Geom, Geom.CollisionHandlerDelegate> handler in handlers)
                    {
                        handler.Key.CollisionHandler = handler.Value;
                    }
                    foreach (KeyValuePair<Sprite, Sprite.AnimationHandlerDelegate> animation in animations)
                    {
                        animation.Key._animationHandler = animation.Value;
                    }
                    // Points the arena's compounds back at the arena's object manager, because the
                    // mode may have reparented these shared compounds to its own manager.
                    foreach (CompoundObject compound in objects.Compounds.Values)
                    {
                        compound.Parent = objects;
                    }
                }
            });
        }

        /// <summary>
        /// Unlike GameFixture.step, the manager runs only once, after all the updates, so only the
        /// last frame's state reaches it.
        /// </summary>
        private void step(GameState mode, int frames)
        {
            GameFixture.step(mode, frames);
            _fixture.Manager.run();
        }

        [Fact]
        public void IxmelixDrawsTheLevelWithTheLightAtTheMouseAndLeavesTheCameraToTheKeys()
        {
            inMode(IxmelixGameState.GAME_STATE_NAME, manager => new IxmelixGameState(manager), (mode, input) =>
            {
                // The camera is moved, zoomed and given "background" before stepping; after 10
                // frames it must be unchanged, which shows this mode does not drive the camera
                // itself.
                Camera2D.getSingleton.Position = new Vector2(-300, -200);
                Camera2D.getSingleton.Zoom = 0.5f;
                Camera2D.getSingleton.register("background");
                step(mode, 10);

                Scene scene = SceneManager.getSingleton.getActiveScene();
                Assert.Same(SceneManager.getSingleton.getScene(IxmelixGameState.GAME_STATE_NAME), scene);
                Assert.Contains("hulltile1", field<Dictionary<string, Sprite>>(scene.getLayer(3), "_sprites").Keys);
                // Layer 5 must hold the mode's own light1, and its position must be MOUSE with a z
                // of 10.
                Light light = field<Light>(mode, "light1");
                Assert.Contains(light, field<List<Light>>(scene.getLayer(5), "_lights"));
                Assert.Equal(new Vector3(MOUSE, 10), light.Position);
                Assert.Equal(new Vector2(-300, -200), Camera2D.getSingleton.Position);
                Assert.Equal(0.5f, Camera2D.getSingleton.Zoom);
            });
        }

        [Fact]
        public void MinotroHasPlayersHudHullAndCrosshairUnderAFixedCameraPausesAndIsWon()
        {
            inMode(MinotroGameState.GAME_STATE_NAME, manager => new MinotroGameState(manager), (mode, input) =>
            {
                // After 30 frames, all four players must have settled into "OnGround".
                step(mode, 30);
                Dictionary<string, Player> players = field<PlayerManager>(mode, "playerManager").Players;
                Assert.Equal(4, players.Count);
                Assert.All(players.Values, player => Assert.Equal("OnGround", field<PlayerState>(player, "_currentState").Name));
                SortedDictionary<string, Sprite> hud = field<SortedDictionary<string, Sprite>>(mode, "_hudItems");
                Assert.Equal(24, hud.Count);
                Assert.All(hud.Values, sprite => Assert.True(sprite.Visible));
                Assert.Equal(20, field<SortedDictionary<string, Message>>(mode, "_hudMsgItems").Count);
                Dictionary<string, Sprite> hull = field<Dictionary<string, Sprite>>(SceneManager.getSingleton.getActiveScene().getLayer(3), "_sprites");
                // There are 65 hull tiles, hulltile51 is not among them, and every tile must also
                // be a sprite in layer 3 of the active scene.
                Assert.Equal(65, HullManager.getSingleton.HullTiles.Count);
                Assert.DoesNotContain("hulltile51", HullManager.getSingleton.HullTiles.Keys);
                Assert.All(HullManager.getSingleton.HullTiles.Keys, name => Assert.Contains(name, hull.Keys));

                Assert.Equal(MOUSE, field<Sprite>(mode, "mouseCursor").Position);
                Assert.Equal(new Vector3(MOUSE, 10), field<Light>(mode, "light1").Position);
                Assert.Equal(Vector2.Zero, Camera2D.getSingleton.Position);
                Assert.Equal(0.25f, Camera2D.getSingleton.Zoom);

                // Pressed now and released in the previous frame is a fresh edge, so one step
                // pushes PauseGameState, and the pause hides every HUD sprite.
                input.current[0].pause = ButtonState.Pressed;
                input.previous[0].pause = ButtonState.Released;
                step(mode, 1);
                Assert.IsType<PauseGameState>(_fixture.top());
                Assert.All(hud.Values, sprite => Assert.False(sprite.Visible));
                // The pause is popped through the manager directly, so the pause state's own input
                // is never exercised.
                _fixture.Manager.popGameState();
                Assert.Same(mode, _fixture.top());

                // The pause button is released so the next step does not pause again.
                input.current[0].pause = ButtonState.Released;
                players["player2"].Kills = MinotroGameState.WIN_COUNT;
                step(mode, 1);
                // Kills is reset before the assertion, so a failing assertion does not leave
                // player2 above WIN_COUNT for the tests that follow.
                players["player2"].Kills = 0;
                Assert.IsType<WinGameState>(_fixture.top());
                _fixture.Manager.popGameState();
                Assert.Same(mode, _fixture.top());

                // Run last because it toggles full screen on and then back off, leaving the window
                // as the body found it.
                GameFixture.assertF11TogglesOncePerPress(mode);
            });
        }

        [Fact]
        public void ObveviaShowsHealthAsTheBarsAnimationUnderAFixedCamera()
        {
            inMode(ObveviaGameState.GAME_STATE_NAME, manager => new ObveviaGameState(manager), (mode, input) =>
            {
                Dictionary<string, Player> players = field<PlayerManager>(mode, "playerManager").Players;
                // These values are set only for the 30 frames and reset before the assertions,
                // which then check what the HUD took from them: the health bar's animation is
                // named after the health value ("57"), and the kill and death messages show the
                // counts.
                players["player3"].HealthPoints = 57;
                players["player3"].Kills = 2;
                players["player3"].Deaths = 1;
                step(mode, 30);
                players["player3"].HealthPoints = 100;
                players["player3"].Kills = 0;
                players["player3"].Deaths = 0;

                Assert.Equal(4, players.Count);
                SortedDictionary<string, Sprite> hud = field<SortedDictionary<string, Sprite>>(mode, "_hudItems");
                Assert.Equal(16, hud.Count);
                Assert.All(hud.Values, sprite => Assert.True(sprite.Visible));
                Assert.Equal("57", hud["player3health"].CurrentAnimation);
                // player1 is left at 100 health, so its bar shows the "100" animation.
                Assert.Equal("100", hud["player1health"].CurrentAnimation);
                SortedDictionary<string, Message> counts = field<SortedDictionary<string, Message>>(mode, "_hudMsgItems");
                Assert.Equal("2", counts["player3kills"].text);
                Assert.Equal("1", counts["player3deaths"].text);

                Assert.Equal(MOUSE, field<Sprite>(mode, "mouseCursor").Position);
                // A fixed camera for this mode, at (-550, -350) and zoom 0.4, set by the mode
                // itself because inMode does not change the camera.
                Assert.Equal(new Vector2(-550, -350), Camera2D.getSingleton.Position);
                Assert.Equal(0.4f, Camera2D.getSingleton.Zoom);

                GameFixture.assertF11TogglesOncePerPress(mode);
            });
        }
    }
}
