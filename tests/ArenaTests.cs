/*
 * Exercises the shared arena: loading, standing on hull tiles, walking, slopes, jumping and the
 * full-screen key. Every test goes through inArena, which runs inside the fixture's run and puts
 * each player back at its initial position in the OnGround state. It then pushes the arena, runs
 * the body and pops the arena again. Tests drive player one by writing fields of input.current[0]
 * and advancing frames with the fixture's step helper. They read private members of game objects
 * by name through the fixture's field helper.
 */
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Enums;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;
using melnefen.physics;
using rhodes.input;
using sedohr.objects;
using sedohr.player;
using Xunit;
using static sedohr.tests.GameFixture;

namespace sedohr.tests
{
    /// <summary>
    /// Being in the "game" collection keeps xUnit from running these tests alongside CombatTests,
    /// which changes the same singletons and the same arena object.
    /// </summary>
    [Collection("game")]
    public class ArenaTests
    {
        /// <summary>
        /// Loaded once: every load adds another set of weapon bodies to the simulator.
        /// </summary>
        private static DemoGameState _arena;

        private readonly GameFixture _fixture;

        public ArenaTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// The arena every arena test shares, loaded on first use.
        /// </summary>
        internal static DemoGameState arena(GameStateManager manager)
        {
            // The field is static because xUnit builds a new ArenaTests for each test; an instance
            // field would load the arena again for every test.
            if (_arena == null)
            {
                _arena = new DemoGameState(manager);
                _arena.load();
            }
            // CombatTests also gets its arena here, so both classes share one loaded
            // DemoGameState.
            return _arena;
        }

        /// <summary>
        /// Pushes the arena with its players back where they start, runs the body and pops the
        /// arena, putting player one's input back as it was.
        /// </summary>
        private void inArena(Action<DemoGameState, PlayerManager, Input> body)
        {
            _fixture.run(() =>
            {
                GameStateManager manager = _fixture.Manager;
                Input input = manager.getInput();
                // Player one's input slots are saved here and written back in finally, because the
                // test bodies set buttons and the mouse directly in input.current[0].
                InputState current = input.current[0], previous = input.previous[0];
                arena(manager);
                PlayerManager players = field<PlayerManager>(_arena, "playerManager");
                foreach (Player player in players.Players.Values)
                {
                    // Resetting before the push undoes whatever an earlier test left behind, such
                    // as a dead, airborne or moving player.
                    player.changeState("OnGround");
                    player.Entity.PhysicsBody.Body.Position = field<Vector2>(player.Entity, "_initialPosition");
                    player.Entity.PhysicsBody.Body.LinearVelocity = Vector2.Zero;
                    player.Entity.Active = true;
                }
                // The pop sits in finally so a failed assertion still leaves the stack as it found
                // it for the next test.
                manager.pushGameState(_arena);
                try
                {
                    body(_arena, players, input);
                }
                finally
                {
                    manager.popGameState();
                    input.current[0] = current;
                    input.previous[0] = previous;
                }
            });
        }

        [Fact]
        public void LoadsWithPlayersOnTilesHudAndHull()
        {
            inArena((arena, players, input) =>
            {
                // The array is indexed by (int)PlayerNumber, so entry 0 must be player one's
                // colour, entry 1 player two's, and so on.
                Vector4[] colors = { PlayerManager.PLAYER_ONE_COLOR, PlayerManager.PLAYER_TWO_COLOR, PlayerManager.PLAYER_THREE_COLOR, PlayerManager.PLAYER_FOUR_COLOR };
                step(arena, 30);
                Assert.Equal(4, players.Players.Count);
                foreach (Player player in players.Players.Values)
                {
                    Assert.Equal(colors[(int)player.PlayerNumber], player.Entity.Sprite.Color);
                    Assert.Equal("OnGround", state(player));
                }

                SortedDictionary<string, Sprite> hud = field<SortedDictionary<string, Sprite>>(arena, "_hudItems");
                // 24 HUD sprites and 20 HUD messages are the counts the arena's HUD is expected to
                // build.
                Assert.Equal(24, hud.Count);
                Assert.All(hud.Values, sprite => Assert.True(sprite.Visible));
                Assert.Equal(colors[2], hud["player3avatar"].Color);
                Assert.Equal(20, field<SortedDictionary<string, Message>>(arena, "_hudMsgItems").Count);

                // 65 tiles with hulltile51 absent means the tile names are not a full run of
                // numbers.
                Assert.Equal(65, HullManager.getSingleton.HullTiles.Count);
                Assert.DoesNotContain("hulltile51", HullManager.getSingleton.HullTiles.Keys);
                Assert.True(HullManager.getSingleton.HullTiles["hulltile1"].Entity.PhysicsBody.Body.IsStatic);
            });
        }

        [Fact]
        public void PlayerOnATileStaysOnIt()
        {
            inArena((arena, players, input) =>
            {
                Player player = players.Players["player1"];
                Vector2 start = player.Entity.PhysicsBody.Position;
                step(arena, 60);
                Vector2 end = player.Entity.PhysicsBody.Position;
                Assert.InRange(Vector2.Distance(start, end), 0f, 1f);
                Assert.Equal("OnGround", state(player));
                // Probes the point 45 units below the player, which is lower on screen since Y
                // grows downward. It expects the geometry found there to be tagged as a hull tile.
                string below = (string)PhysicsManager.getSingleton.PhysicsSimulator.Collide(end + new Vector2(0, 45)).Tag;
                Assert.StartsWith("hulltile", below);
            });
        }

        [Fact]
        public void WalksBothWaysWhenPushed()
        {
            inArena((arena, players, input) =>
            {
                Player player = players.Players["player1"];
                float start = player.Entity.PhysicsBody.Position.X;
                input.current[0].useKeyboard = true;
                // With the mouse 500 units to the right the player faces right, so holding right
                // must play "forward" and holding left "backward".
                input.current[0].mousePosition = player.Entity.PhysicsBody.Position + new Vector2(500, 0);

                input.current[0].right = ButtonState.Pressed;
                step(arena, 20);
                // Holding left for 40 frames must undo the 30-plus units gained to the right and
                // then carry the player more than 30 units past the start.
                Assert.True(player.Entity.PhysicsBody.Position.X > start + 30);
                Assert.Equal("forward", player.Entity.Sprite.CurrentAnimation);

                input.current[0].right = ButtonState.Released;
                input.current[0].left = ButtonState.Pressed;
                step(arena, 40);
                Assert.True(player.Entity.PhysicsBody.Position.X < start - 30);
                Assert.Equal("backward", player.Entity.Sprite.CurrentAnimation);
                Assert.Equal("OnGround", state(player));
            });
        }

        [Fact]
        public void HeldF11TogglesFullScreenOncePerPress()
        {
            inArena((arena, players, input) => assertF11TogglesOncePerPress(arena));
        }

        [Fact]
        public void WalksAlongASlopeNotIntoIt()
        {
            inArena((arena, players, input) =>
            {
                PhysicsSimulator sim = PhysicsManager.getSingleton.PhysicsSimulator;
                // A static 300 by 40 slab tilted 0.08 rad, put in collision category 5 and tagged
                // with a string, so code reading the tag finds a string.
                Body slope = BodyFactory.Instance.CreateRectangleBody(sim, 300, 40, 1);
                slope.IsStatic = true;
                slope.Position = new Vector2(1100, 1100);
                slope.Rotation = 0.08f;
                Geom surface = GeomFactory.Instance.CreateRectangleGeom(sim, slope, 300, 40);
                surface.CollisionCategories = CollisionCategories.Cat5;
                surface.Tag = "arenatest_slope";
                try
                {
                    Player player = players.Players["player1"];
                    player.Entity.PhysicsBody.Body.Position = new Vector2(1100, 1030);
                    step(arena, 60);
                    Assert.Equal("OnGround", state(player));

                    input.current[0].right = ButtonState.Pressed;
                    // Calling handle directly applies one frame of walking force. The force is
                    // read off the body and cleared so a later step does not integrate it.
                    player.handle();
                    Vector2 force = player.Entity.PhysicsBody.Body.Force;
                    player.Entity.PhysicsBody.Body.ClearForce();
                    // The slope's surface normal for rotation r is (sin r, -cos r) with Y
                    // downward; for r = 0.08 it is about (0.080, -0.997). A dot product within
                    // 0.01 of zero means the walking force runs along the surface.
                    Vector2 up = new Vector2((float)Math.Sin(slope.Rotation), -(float)Math.Cos(slope.Rotation));
                    Assert.True(force.X > 0);
                    Assert.InRange(Vector2.Dot(Vector2.Normalize(force), up), -0.01f, 0.01f);
                }
                finally
                {
                    // Disabling the slab in finally keeps it from touching later tests even when
                    // an assertion fails.
                    slope.Enabled = false;
                }
            });
        }

        [Fact]
        public void JumpsIntoTheAirAndLands()
        {
            inArena((arena, players, input) =>
            {
                Player player = players.Players["player1"];
                // Y grows downward, so the highest point reached is the smallest Y, tracked by
                // Math.Min.
                float ground = player.Entity.PhysicsBody.Position.Y;
                float top = ground;
                bool inAir = false;

                input.current[0].jump = ButtonState.Pressed;
                step(arena, 1);
                input.current[0].jump = ButtonState.Released;
                for (int i = 0; i < 120; i++)
                {
                    step(arena, 1);
                    inAir |= state(player) == "InAir";
                    top = Math.Min(top, player.Entity.PhysicsBody.Position.Y);
                }

                Assert.True(inAir);
                // After 121 frames the player must have risen more than 100 units and come back to
                // within 1 unit of its starting height.
                Assert.True(top < ground - 100);
                Assert.Equal("OnGround", state(player));
                Assert.InRange(player.Entity.PhysicsBody.Position.Y, ground - 1, ground + 1);
            });
        }
    }
}
