/*
 * Combat, hazards and menus are tested in the same DemoGameState that ArenaTests loads, so
 * inArena's finally block undoes everything a test may change. It switches player one back to the
 * pistol while the arena can still update, then pops the arena, deactivates live projectiles, and
 * resets each player's position, state, health, score and cooldown. Finally it clears the spawn
 * timers, despawns the hole and restores player one's input. fire and pick act through player
 * one's input and the arena's update, while shoot puts projectiles straight into the
 * ProjectileManager pools without going through a weapon. GeneratorRestore snapshots the generator
 * before a test breaks it and rebuilds it on dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using melnefen.engine;
using melnefen.graphics;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;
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
    /// Fights in the "Play Game" arena, played through the arena's own update with player one's
    /// input, the projectile manager and the objects; and its pause and win screens. Each test
    /// leaves the players where they started, unhurt and with no score, the hole waiting and the
    /// title alone on the stack.
    /// </summary>
    [Collection("game")]
    public class CombatTests
    {
        /// <summary>
        /// Supplied by xUnit through the constructor; it gives access to the manager, the stack top
        /// and key presses.
        /// </summary>
        private readonly GameFixture _fixture;

        public CombatTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Steps until the condition holds, at most the given frames; returns the frames taken.
        /// </summary>
        private static int stepUntil(GameState state, Func<bool> condition, int frames)
        {
            // Checks before each update, so a condition already true returns 0. One that becomes
            // true after the third update returns 3. If it is still false after the last frame,
            // the assertion fails the test.
            for (int i = 0; i < frames; i++)
            {
                if (condition()) return i;
                state.update(GameFixture.frame());
            }
            Assert.True(condition());
            return frames;
        }

        /// <summary>
        /// Player one aims at the point with the mouse and fires for one frame.
        /// </summary>
        private static void fire(GameState arena, Input input, Vector2 at)
        {
            // Keyboard mode is set so the mouse position decides the aim. Fire is held for exactly
            // one frame, so the following frame sees it released.
            input.current[0].useKeyboard = true;
            input.current[0].mousePosition = at;
            input.current[0].fire = ButtonState.Pressed;
            step(arena, 1);
            input.current[0].fire = ButtonState.Released;
        }

        /// <summary>
        /// Player one picks a weapon with its key and waits out the switch cooldown.
        /// </summary>
        private static void pick(GameState arena, Input input, Player player, string key)
        {
            // key names an InputState field such as "gun", "missile" or "laser". SetValueDirect
            // through __makeref writes that field on input.current[0] in place, pressed for one
            // frame and then released.
            typeof(InputState).GetField(key).SetValueDirect(__makeref(input.current[0]), ButtonState.Pressed);
            step(arena, 1);
            typeof(InputState).GetField(key).SetValueDirect(__makeref(input.current[0]), ButtonState.Released);
            // A weapon switch starts the player's cooldown; waiting for it to run out, for up to
            // 60 frames, lets the next fire go through.
            stepUntil(arena, () => player.PlayerControl.cooldown <= 0, 60);
        }

        /// <summary>
        /// A pooled projectile of player one's, fired from a point at another.
        /// </summary>
        private static Projectile shoot(Weapon.weaponType genre, Vector2 from, Vector2 at)
        {
            // Atan2 gives the direction from 'from' to 'at'; for a target 1000 units straight
            // above, it is -π/2, since Y grows downward.
            float rotation = (float)Math.Atan2(at.Y - from.Y, at.X - from.X);
            // Rockets come from the rocket pool; every other genre is taken from the pistol pool.
            return genre == Weapon.weaponType.ROCKET
                ? ProjectileManager.getSingleton.createRocketProjectile(PlayerIndex.One, genre, from, rotation)
                : ProjectileManager.getSingleton.createPistolProjectile(PlayerIndex.One, genre, from, rotation);
        }

        private static bool active(ParticleEngine engine)
        {
            return engine.Emitters.Any(e => e.IsActive);
        }

        /// <summary>
        /// Pushes the arena, runs the body, and puts the players, their weapons, the projectiles,
        /// the hole, the stack and player one's input back as they were.
        /// </summary>
        private void inArena(Action<DemoGameState, PlayerManager, Input> body)
        {
            _fixture.run(() =>
            {
                GameStateManager manager = _fixture.Manager;
                Input input = manager.getInput();
                InputState current = input.current[0], previous = input.previous[0];
                DemoGameState arena = ArenaTests.arena(manager);
                PlayerManager players = field<PlayerManager>(arena, "playerManager");
                Hole hole = field<Hole>(arena, "hole");
                // An inactive duration of 30 is what the hole test relies on for its thirty-second
                // wait; finally sets it again after the despawn.
                hole.InactiveDuration = 30;
                manager.pushGameState(arena);
                try
                {
                    body(arena, players, input);
                }
                finally
                {
                    // The win test empties the stack and pushes the title, so the arena is
                    // switched back and popped only when it is still on top.
                    if (_fixture.top() == arena)
                    {
                        // pick steps the arena, so the switch back to the pistol has to happen
                        // before the pop.
                        if (players.Players["player1"].CurrentWeapon.Genre != Weapon.weaponType.PISTOL)
                        {
                            pick(arena, input, players.Players["player1"], "gun");
                        }
                        manager.popGameState();
                    }
                    // Both pools are swept so no projectile from this test is still flying in the
                    // next.
                    foreach (Projectile projectile in ProjectileManager.getSingleton.PistolProjectiles.Values.Concat(ProjectileManager.getSingleton.RocketProjectiles.Values))
                    {
                        if (projectile.Active) projectile.deactivateProjectile();
                    }
                    foreach (Player player in players.Players.Values)
                    {
                        player.changeState("OnGround");
                        player.Entity.PhysicsBody.Body.Position = field<Vector2>(player.Entity, "_initialPosition");
                        player.Entity.PhysicsBody.Body.LinearVelocity = Vector2.Zero;
                        player.HealthPoints = Player.MAX_HEALTH;
                        player.Kills = player.Deaths = 0;
                        player.PlayerControl.cooldown = 0;
                    }
                    // Zeroed timers leave every respawn point free for the next test.
                    for (int i = 0; i < players.SpawnpointTimers.Count; i++)
                    {
                        players.SpawnpointTimers[i] = 0;
                    }
                    hole.Despawn();
                    hole.InactiveDuration = 30;
                    input.current[0] = current;
                    input.previous[0] = previous;
                }
            });
        }

        [Fact]
        public void PistolShotLowersTheTargetsHealthBarNotTheShootersAndShowsItsCooldown()
        {
            inArena((arena, players, input) =>
            {
                Player shooter = players.Players["player1"], target = players.Players["player2"];
                SortedDictionary<string, Sprite> hud = field<SortedDictionary<string, Sprite>>(arena, "_hudItems");

                fire(arena, input, target.Entity.PhysicsBody.Position);
                Assert.Equal(1, ProjectileManager.getSingleton.PistolProjectiles.Values.Count(p => p.Active));
                Assert.Equal(shooter.CurrentWeapon.cooldown, shooter.PlayerControl.cooldown);
                Assert.Equal(1f, hud["player1weaponCD"].Scale.X);

                step(arena, 10);
                // One pistol hit takes 4 points: 100 becomes 96, and the health bar's X scale
                // becomes 96 / 100 = 0.96.
                Assert.Equal(96, target.HealthPoints);
                Assert.Equal(100, shooter.HealthPoints);
                Assert.Equal(0.96f, hud["player2poshealth"].Scale.X, 3);
                Assert.Equal(1f, hud["player1poshealth"].Scale.X);
                List<Sprite> drawn = field<List<Sprite>>(GuiManager.getSingleton, "_spriteList");
                // The negative bar comes earlier in the GUI manager's sprite list than the
                // positive bar.
                Assert.True(drawn.IndexOf(hud["player2neghealth"]) < drawn.IndexOf(hud["player2poshealth"]));
                // Ten frames after firing, the cooldown bar has shrunk from 1 into the 0.1 to 0.7
                // range; after ten more it is at or below zero.
                Assert.InRange(hud["player1weaponCD"].Scale.X, 0.1f, 0.7f);
                Assert.DoesNotContain(ProjectileManager.getSingleton.PistolProjectiles.Values, p => p.Active);

                step(arena, 10);
                Assert.True(hud["player1weaponCD"].Scale.X <= 0);
            });
        }

        [Fact]
        public void PistolFiresNothingWhileAllItsProjectilesAreInFlight()
        {
            inArena((arena, players, input) =>
            {
                // The shots start 100 units above player one and go straight up. The test counts
                // 20 active "player1 " projectiles as the whole pool, so the real fire that
                // follows must add none.
                Vector2 from = players.Players["player1"].Entity.PhysicsBody.Position + new Vector2(0, -100);
                for (int i = 0; i < 20; i++)
                {
                    shoot(Weapon.weaponType.PISTOL, from, from + new Vector2(0, -1000));
                }
                Func<int> flying = () => ProjectileManager.getSingleton.PistolProjectiles.Values.Count(p => p.Active && p.Name.StartsWith("player1 "));
                Assert.Equal(20, flying());

                fire(arena, input, from + new Vector2(0, -1000));
                step(arena, 1);
                Assert.Equal(20, flying());
            });
        }

        [Fact]
        public void RocketPushesItsShooterBackAcceleratesAndExplodesWithASplashAndKnockBack()
        {
            inArena((arena, players, input) =>
            {
                Player shooter = players.Players["player1"], target = players.Players["player2"];
                pick(arena, input, shooter, "missile");
                Assert.Equal(Weapon.weaponType.ROCKET, shooter.CurrentWeapon.Genre);
                // The splash-body count is taken before firing so the explosion's one new body can
                // be told apart from earlier ones.
                int splashes = field<Dictionary<string, PhysicsBody>>(ExplosionManager.getSingleton, "splashBodies").Count;

                fire(arena, input, target.Entity.PhysicsBody.Position);
                // Recoil has to throw the shooter left at more than 300 units per second, the
                // opposite way from the positive-X knockback the target gets.
                Assert.True(shooter.Entity.PhysicsBody.Body.LinearVelocity.X < -300);
                Projectile rocket = ProjectileManager.getSingleton.RocketProjectiles.Values.Single(p => p.Active);
                step(arena, 2);
                float speed = rocket.PhysicsBody.Body.LinearVelocity.Length();
                step(arena, 4);
                // Speed measured two frames after launch and again four frames later must grow by
                // more than 20, so the rocket accelerates in flight.
                Assert.True(rocket.PhysicsBody.Body.LinearVelocity.Length() > speed + 20);

                // The target's place is kept before the rocket lands, because the knockback moves
                // the target away from where it was hit.
                Vector2 hit = target.Entity.PhysicsBody.Position;
                stepUntil(arena, () => !rocket.Active, 60);
                // A rocket hit takes 30 points: 100 becomes 70. The explosion's particles and its
                // new splash body must both lie within 40 units of the hit.
                Assert.Equal(70, target.HealthPoints);
                Assert.Equal(100, shooter.HealthPoints);
                Assert.True(target.Entity.PhysicsBody.Body.LinearVelocity.X > 300);
                Assert.Contains(staticField<ParticleEngine[]>(typeof(Projectile), "_explosionParticles"),
                    e => e != null && e.Emitters.Any(m => m.IsActive && Vector2.Distance(field<Vector2>(m, "_emitterPosition"), hit) < 40));
                Dictionary<string, PhysicsBody> splash = field<Dictionary<string, PhysicsBody>>(ExplosionManager.getSingleton, "splashBodies");
                Assert.Equal(splashes + 1, splash.Count);
                Assert.InRange(Vector2.Distance(splash.Values.Last().Position, hit), 0, 40);
            });
        }

        [Fact]
        public void LaserFiresItsBeamForItsDurationThenCoolsDown()
        {
            inArena((arena, players, input) =>
            {
                Player shooter = players.Players["player1"], target = players.Players["player2"];
                pick(arena, input, shooter, "laser");
                Laser laser = (Laser)shooter.CurrentWeapon;

                // Fire stays held for the whole test, so the laser starts again by itself once its
                // cooldown ends; it is released at the end.
                input.current[0].useKeyboard = true;
                input.current[0].mousePosition = target.Entity.PhysicsBody.Position;
                input.current[0].fire = ButtonState.Pressed;
                step(arena, 1);
                Assert.True(laser.isFiring);
                // The +1 counts the frame in which the laser started. Frames times frame
                // milliseconds times 0.001 gives seconds; for example, 90 frames of 16 ms give
                // 1.44 s, which must be within 0.05 s of WeaponDuration.
                int firing = stepUntil(arena, () => !laser.isFiring, 200) + 1;
                Assert.InRange(firing * GameFixture.frame().ElapsedGameTime.Milliseconds * 0.001f, laser.WeaponDuration - 0.05f, laser.WeaponDuration + 0.05f);
                Assert.True(target.HealthPoints < 100);
                Assert.Equal(100, shooter.HealthPoints);
                // The cooldown has just started, so it sits at most 0.05 below the laser's full
                // cooldown.
                Assert.InRange(shooter.PlayerControl.cooldown, laser.cooldown - 0.05f, laser.cooldown);
                Assert.All(laser.LaserBeamDictionary.Values, beam => Assert.False(beam.Active));

                // With fire still held, the frames until the laser fires again measure the
                // cooldown, converted to seconds in the same way.
                int cooling = stepUntil(arena, () => laser.isFiring, 200);
                Assert.InRange(cooling * GameFixture.frame().ElapsedGameTime.Milliseconds * 0.001f, laser.cooldown - 0.05f, laser.cooldown + 0.05f);
                input.current[0].fire = ButtonState.Released;
            });
        }

        [Fact]
        public void KickHitsAPlayerInReachOncePerCooldown()
        {
            inArena((arena, players, input) =>
            {
                Player kicker = players.Players["player1"], target = players.Players["player2"];
                Action kick = () =>
                {
                    // Each kick puts the target 60 units to the right of the kicker at rest, so
                    // every attempt starts from the same reach.
                    target.Entity.PhysicsBody.Body.Position = kicker.Entity.PhysicsBody.Position + new Vector2(60, 0);
                    target.Entity.PhysicsBody.Body.LinearVelocity = Vector2.Zero;
                    // The first frame sees melee pressed after it was released, which is a fresh
                    // press. Setting previous to pressed for the second frame keeps that same
                    // press from being seen again.
                    input.current[0].melee = ButtonState.Pressed;
                    input.previous[0].melee = ButtonState.Released;
                    step(arena, 1);
                    input.previous[0].melee = ButtonState.Pressed;
                    step(arena, 1);
                    input.current[0].melee = ButtonState.Released;
                };

                kick();
                // A kick takes 15 points (100 to 85). A kick 30 frames later falls within the
                // cooldown and does nothing, while one 100 frames after that lands and brings
                // health to 70.
                Assert.Equal(85, target.HealthPoints);
                Assert.True(target.Entity.PhysicsBody.Body.LinearVelocity.X > 300);
                step(arena, 30);
                kick();
                Assert.Equal(85, target.HealthPoints);
                step(arena, 100);
                kick();
                Assert.Equal(70, target.HealthPoints);
                Assert.Equal(100, kicker.HealthPoints);
            });
        }

        [Fact]
        public void PlayerAtNoHealthDiesIsCountedAndRespawnsAfterFiveSecondsAtAFreePoint()
        {
            inArena((arena, players, input) =>
            {
                Player killer = players.Players["player1"], victim = players.Players["player2"];
                SortedDictionary<string, Message> hud = field<SortedDictionary<string, Message>>(arena, "_hudMsgItems");
                ParticleEngine death = field<ParticleEngine>(victim, "_deathEffect");
                ParticleEngine spawn = field<ParticleEngine>(field<Dictionary<string, PlayerState>>(victim, "_states")["Dead"], "_spawnEffect");
                for (int i = 0; i < players.SpawnpointTimers.Count; i++)
                {
                    // Only respawn point 2 has a zero timer, so it is the only free point and the
                    // victim must come back there.
                    players.SpawnpointTimers[i] = i == 2 ? 0 : 10;
                }
                // Four health points die to one pistol hit, which takes 4.
                victim.HealthPoints = 4;

                fire(arena, input, victim.Entity.PhysicsBody.Position);
                stepUntil(arena, () => state(victim) == "Dead", 20);
                Assert.Equal(1, victim.Deaths);
                Assert.Equal(1, killer.Kills);
                Assert.Equal(0, killer.Deaths);
                Assert.True(active(death));
                Assert.False(victim.Entity.Sprite.Visible);
                // One more frame passes before the HUD texts show the new kill and death counts.
                step(arena, 1);
                Assert.Equal("1", hud["player1kills"].text);
                Assert.Equal("1", hud["player2deaths"].text);

                // Still dead after 300 frames but alive within 20 more, matching the five-second
                // wait the test name gives. Respawning at point 2 then starts that point's timer.
                step(arena, 300);
                Assert.Equal("Dead", state(victim));
                stepUntil(arena, () => state(victim) != "Dead", 20);
                Assert.Equal(players.RespawnPoints[2], victim.Entity.PhysicsBody.Position);
                Assert.True(players.SpawnpointTimers[2] > 0);
                Assert.Equal(100, victim.HealthPoints);
                Assert.True(victim.Entity.Sprite.Visible);
                Assert.True(active(spawn));
            });
        }

        [Fact]
        public void RespawnPointsAreDrawnAmongAllThatAreFree()
        {
            inArena((arena, players, input) =>
            {
                Player player = players.Players["player3"];
                // Twelve die-and-respawn rounds, with the timers cleared each time, must use only
                // respawn points and more than one distinct point. Assert.Subset checks that the
                // used set lies within the RespawnPoints set.
                HashSet<Vector2> used = new HashSet<Vector2>();
                for (int i = 0; i < 12; i++)
                {
                    for (int t = 0; t < players.SpawnpointTimers.Count; t++)
                    {
                        players.SpawnpointTimers[t] = 0;
                    }
                    player.changeState("Dead");
                    player.changeState("OnGround");
                    used.Add(player.Entity.PhysicsBody.Position);
                }
                Assert.Subset(new HashSet<Vector2>(players.RespawnPoints), used);
                Assert.True(used.Count > 1);
            });
        }

        [Fact]
        public void FallingOutOfBoundsCountsAsADeath()
        {
            inArena((arena, players, input) =>
            {
                Player player = players.Players["player3"];
                // Points past the right, left, bottom and top of the level. Each one must kill
                // within one frame, adding one death per point, while the OnGround change before
                // each move brings the player back.
                Vector2[] outside = { new Vector2(3100, 1000), new Vector2(-600, 1000), new Vector2(1000, 2600), new Vector2(1000, -600) };
                for (int i = 0; i < outside.Length; i++)
                {
                    player.changeState("OnGround");
                    player.Entity.PhysicsBody.Body.Position = outside[i];
                    step(arena, 1);
                    Assert.Equal("Dead", state(player));
                    Assert.Equal(i + 1, player.Deaths);
                }
            });
        }

        [Fact]
        public void HullTileHitOftenEnoughIsKnockedOffPulledToTheCentreShrinksAndGoes()
        {
            inArena((arena, players, input) =>
            {
                Hull tile = HullManager.getSingleton.getHull("hulltile47");
                Body body = tile.Entity.PhysicsBody.Body;
                Vector2 centre = SpriteManager.getSingleton.get("background").Position;
                Func<Dictionary<string, Sprite>> layer = () => field<Dictionary<string, Sprite>>(SceneManager.getSingleton.getActiveScene().getLayer(2), "_sprites");

                // A shot from 60 units above the tile takes 4 health (200 to 196), and the tile
                // stays static.
                shoot(Weapon.weaponType.PISTOL, body.Position + new Vector2(0, -60), body.Position);
                step(arena, 4);
                Assert.Equal(196, tile.Health);
                Assert.True(body.IsStatic);

                // Health at 4 and the cooldown cleared let the next hit knock the tile loose. It
                // becomes dynamic and is still found in layer 2.
                tile.Health = 4;
                tile.Cooldown = 0;
                shoot(Weapon.weaponType.PISTOL, body.Position + new Vector2(0, -60), body.Position);
                step(arena, 4);
                Assert.False(body.IsStatic);
                Assert.True(layer().ContainsKey("hulltile47"));

                float distance = Vector2.Distance(body.Position, centre);
                step(arena, 60);
                // Once loose, the tile moves closer to the background's centre and its sprite
                // scale drops below 1, until it turns inactive and hidden within 600 frames.
                Assert.True(Vector2.Distance(body.Position, centre) < distance);
                Assert.True(tile.Entity.Sprite.Scale.X < 1);
                stepUntil(arena, () => !tile.Entity.Active, 600);
                Assert.False(tile.Entity.Sprite.Visible);
            });
        }

        [Fact]
        public void LavaLampFadesUnderHitsAndIsDestroyedWithTheExplosionItsLightFollowing()
        {
            inArena((arena, players, input) =>
            {
                SimpleObject lamp = field<ObjectManager>(arena, "objectManager").getSimple("lava_lamp_4");
                Vector2 place = lamp.SimpleEntity.PhysicsBody.Position;
                float alpha = 1;
                int shots = 0;
                // Each shot comes from 40 units to the left and gets 3 frames. While the lamp
                // lives, its sprite alpha must not rise; the 60-shot cap stops the loop if the
                // lamp never breaks.
                while (lamp.Active && shots++ < 60)
                {
                    shoot(Weapon.weaponType.PISTOL, lamp.SimpleEntity.PhysicsBody.Position + new Vector2(-40, 0), lamp.SimpleEntity.PhysicsBody.Position);
                    step(arena, 3);
                    if (lamp.Active)
                    {
                        Assert.True(lamp.SimpleEntity.Sprite.Color.W <= alpha);
                        alpha = lamp.SimpleEntity.Sprite.Color.W;
                    }
                }
                // It takes exactly 50 hits to break the lamp, and by the last one its alpha is
                // below 0.9.
                Assert.Equal(50, shots);
                Assert.True(alpha < 0.9f);
                Assert.False(lamp.SimpleEntity.Sprite.Visible);
                ParticleEngine explosion = staticField<ParticleEngine>(typeof(SimpleObject), "_destroyedEffect");
                Assert.True(active(explosion));
                // The static destroyed-effect engine fires within 30 units of where the lamp
                // stood.
                Assert.InRange(Vector2.Distance(field<Vector2>(explosion.Emitters[0], "_emitterPosition"), place), 0, 30);
                step(arena, 1);
                // One frame later, the light sits at the lamp body's position at depth 10, and
                // that body is more than 5000 units from its old place.
                Assert.Equal(new Vector3(lamp.SimpleEntity.PhysicsBody.Position, 10), lamp.Light.Position);
                Assert.True(Vector2.Distance(lamp.SimpleEntity.PhysicsBody.Position, place) > 5000);
            });
        }
            [Fact]
        public void GeneratorTopBreaksOffUnderRocketHitsAndItsSmokeStopsWhenDestroyed()
        {
            inArena((arena, players, input) =>
            {
                ObjectManager objects = field<ObjectManager>(arena, "objectManager");
                CompoundObject generator = objects.getCompound("generator");
                SimpleEntity top = generator.getSimpleEntity("generator_2");
                // Disposing at the end of the using block rebuilds the generator even when an
                // assertion fails, so later tests find it whole.
                using (new GeneratorRestore(generator, objects))
                {
                    Func<Weapon.weaponType, Projectile> hit = genre =>
                    {
                        Vector2 at = top.PhysicsBody.Position;
                        // Each hit comes from 80 units above the top part's current position and
                        // waits up to 30 frames for the projectile to end.
                        Projectile projectile = shoot(genre, at + new Vector2(0, -80), at);
                        stepUntil(arena, () => !projectile.Active, 30);
                        return projectile;
                    };

                    hit(Weapon.weaponType.PISTOL);
                    Assert.Same(top, generator.getSimpleEntity("generator_2"));
                    // Neither a pistol hit nor one rocket frees the top part; it breaks off at the
                    // second rocket, fired after a 60-frame wait.
                    hit(Weapon.weaponType.ROCKET);
                    Assert.Same(top, generator.getSimpleEntity("generator_2"));
                    step(arena, 60);
                    hit(Weapon.weaponType.ROCKET);
                    // A broken-off part leaves the compound and becomes a loose simple object with
                    // the same name and entity. Its sibling is loose too, the compound is gone
                    // from the object manager, and the generator's smoke is running.
                    Assert.Null(generator.getSimpleEntity("generator_2"));
                    SimpleObject part = objects.getSimple("generator_2");
                    Assert.Same(top, part.SimpleEntity);
                    Assert.NotNull(objects.getSimple("generator_1"));
                    Assert.Null(objects.getCompound("generator"));
                    Assert.True(active(Level._generatorSmoke));

                    int shots = 0;
                    // Pistol hits continue on the loose top, up to 60, until it is destroyed; its
                    // destruction must also stop the smoke.
                    while (part.Active && shots++ < 60)
                    {
                        hit(Weapon.weaponType.PISTOL);
                    }
                    Assert.False(part.Active);
                    Assert.False(active(Level._generatorSmoke));
                }
            });
        }

        /// <summary>
        /// Puts the generator back together as the level loaded it: parts, joints, tags, handlers,
        /// health and tension, its place in the object manager, and its smoke.
        /// </summary>
        private sealed class GeneratorRestore : IDisposable
        {
            private readonly CompoundObject _generator;
            private readonly ObjectManager _objects;
            private readonly SortedDictionary<string, SimpleEntity> _entities;
            private readonly SortedDictionary<string, List<Joint>> _joints;
            private readonly Dictionary<string, int> _health, _tension;
            /// <summary>
            /// Positions are kept by part name, so Dispose can put each part back where the level
            /// had it.
            /// </summary>
            private readonly Dictionary<string, Vector2> _positions = new Dictionary<string, Vector2>();

            public GeneratorRestore(CompoundObject generator, ObjectManager objects)
            {
                _generator = generator;
                _objects = objects;
                // The new collections copy the generator's current entries. Later removals from
                // the generator's own dictionaries and joint lists then leave this snapshot
                // intact.
                _entities = new SortedDictionary<string, SimpleEntity>(field<SortedDictionary<string, SimpleEntity>>(generator.Compound, "_entities"));
                _joints = new SortedDictionary<string, List<Joint>>();
                foreach (KeyValuePair<string, List<Joint>> part in field<SortedDictionary<string, List<Joint>>>(generator.Compound, "_joints"))
                {
                    _joints.Add(part.Key, new List<Joint>(part.Value));
                }
                _health = new Dictionary<string, int>(field<Dictionary<string, int>>(generator, "_health"));
                _tension = new Dictionary<string, int>(field<Dictionary<string, int>>(generator, "_tension"));
                foreach (SimpleEntity part in _entities.Values)
                {
                    _positions.Add(part.Name, part.PhysicsBody.Position);
                }
            }

            public void Dispose()
            {
                PhysicsSimulator simulator = PhysicsManager.getSingleton.PhysicsSimulator;
                List<Joint> joints = field<List<Joint>>(simulator, "_joints");
                foreach (SimpleEntity part in _entities.Values)
                {
                    // Clears what breaking off did: the generator's collision callback goes back
                    // on every geom, and the part leaves the loose object and entity lists. It
                    // then returns to the compound with the "compound/part" tag on its body.
                    SimpleObject loose = _objects.getSimple(part.Name);
                    foreach (FarseerGames.FarseerPhysics.Collisions.Geom geom in part.PhysicsBody.GeomList)
                    {
                        geom.CollisionHandler = _generator.collisionCallback;
                    }
                    _objects.Simples.Remove(part.Name);
                    field<SortedDictionary<string, SimpleEntity>>(EntityManager.getSingleton, "_simples").Remove(part.Name);
                    field<SortedDictionary<string, SimpleEntity>>(_generator.Compound, "_entities")[part.Name] = part;
                    part.Active = true;
                    part.PhysicsBody.Body.Tag = _generator.Compound.Name + "/" + part.Name;
                    part.PhysicsBody.Body.Position = _positions[part.Name];
                    part.PhysicsBody.Body.Rotation = 0;
                    part.PhysicsBody.Body.LinearVelocity = Vector2.Zero;
                    // The angular velocity is reset through the body's private field, next to the
                    // position, rotation and linear velocity. Without this, a part that was
                    // spinning would keep turning after the restore.
                    typeof(Body).GetField("_angularVelocity", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(part.PhysicsBody.Body, 0f);
                    // Vector4.One puts back full colour and alpha.
                    part.Sprite.Color = Vector4.One;
                }
                foreach (KeyValuePair<string, List<Joint>> part in _joints)
                {
                    field<SortedDictionary<string, List<Joint>>>(_generator.Compound, "_joints")[part.Key] = new List<Joint>(part.Value);
                    // Joints are added back to the simulator's joint list only when missing, so a
                    // joint that was never removed is not listed twice.
                    joints.AddRange(part.Value.Where(j => !joints.Contains(j)));
                }
                foreach (KeyValuePair<string, int> part in _health) field<Dictionary<string, int>>(_generator, "_health")[part.Key] = part.Value;
                foreach (KeyValuePair<string, int> part in _tension) field<Dictionary<string, int>>(_generator, "_tension")[part.Key] = part.Value;
                // The compound goes back into the object manager only when breaking it removed it;
                // the smoke emitters are switched on again.
                if (_objects.getCompound("generator") == null) _objects.Compounds.Add("generator", _generator);
                foreach (Emitter emitter in Level._generatorSmoke.Emitters) emitter.IsActive = true;
            }
        }

        [Fact]
        public void LevelLasersHurtWhoeverTouchesThem()
        {
            inArena((arena, players, input) =>
            {
                Player player = players.Players["player3"];
                foreach (string name in new[] { "level_laser1", "level_laser2" })
                {
                    player.changeState("OnGround");
                    player.HealthPoints = 100;
                    // The player is put at each level laser's position at full health and must die
                    // within one frame; two lasers give two deaths.
                    player.Entity.PhysicsBody.Body.Position = EntityManager.getSingleton.getSimple(name).PhysicsBody.Position;
                    step(arena, 1);
                    Assert.Equal("Dead", state(player));
                }
                Assert.Equal(2, player.Deaths);
            });
        }

        [Fact]
        public void UntaggedGeometryTouchingAPlayerOrALevelLaserIsPassedOver()
        {
            inArena((arena, players, input) =>
            {
                PhysicsSimulator sim = PhysicsManager.getSingleton.PhysicsSimulator;
                List<Body> untagged = new List<Body>();
                foreach (Vector2 at in new[] { players.Players["player3"].Entity.PhysicsBody.Position, EntityManager.getSingleton.getSimple("level_laser1").PhysicsBody.Position })
                {
                    // 20 by 20 bodies with untagged geometry on player three and on the first
                    // level laser. After one frame player three must still be at full health.
                    Body body = BodyFactory.Instance.CreateRectangleBody(sim, 20, 20, 1);
                    body.Position = at;
                    GeomFactory.Instance.CreateRectangleGeom(sim, body, 20, 20);
                    untagged.Add(body);
                }
                try
                {
                    step(arena, 1);
                    Assert.Equal(100, players.Players["player3"].HealthPoints);
                }
                finally
                {
                    // Disabling the bodies in finally keeps them out of later tests.
                    untagged.ForEach(body => body.Enabled = false);
                }
            });
        }

        [Fact]
        public void HoleAppearsAfterThirtySecondsPullsLiveProjectilesKillsAPlayerItTouchesAndGoes()
        {
            inArena((arena, players, input) =>
            {
                Hole hole = field<Hole>(arena, "hole");
                Dictionary<string, Sprite> objectLayer = field<Dictionary<string, Sprite>>(SceneManager.getSingleton.getActiveScene().getLayer(5), "_sprites");
                Assert.Same(hole.Entity.Sprite, objectLayer["hole"]);
                List<Vector2> spawnPoints = field<List<Vector2>>(hole, "_spawnPoints");

                // After 1850 frames the hole is still inactive; it must then appear within 40
                // frames, at one of its spawn points, with a visible sprite.
                step(arena, 1850);
                Assert.False(hole.Active);
                stepUntil(arena, () => hole.Active, 40);
                Vector2 at = hole.Entity.PhysicsBody.Position;
                Assert.Contains(at, spawnPoints);
                Assert.True(hole.Entity.Sprite.Visible);

                // Takes the first of four points 200 units from the hole where the simulator finds
                // no geometry, so the projectile starts in open space.
                Vector2 from = new[] { new Vector2(200, 0), new Vector2(-200, 0), new Vector2(0, -200), new Vector2(0, 200) }
                    .Select(offset => at + offset).First(point => PhysicsManager.getSingleton.PhysicsSimulator.Collide(point) == null);
                // The shot aims away from the hole (from + (from - at)), so any force toward the
                // hole comes from the hole's pull and not from the shot's own direction.
                Projectile projectile = shoot(Weapon.weaponType.PISTOL, from, from + from - at);
                step(arena, 1);
                Vector2 pull = projectile.PhysicsBody.Body.Force;
                Assert.True(projectile.Active);
                // After one frame the force on the projectile points at the hole within a cosine
                // of 0.99, and force over mass exceeds 1000.
                Assert.True(Vector2.Dot(Vector2.Normalize(pull), Vector2.Normalize(at - projectile.PhysicsBody.Position)) > 0.99f);
                Assert.True(pull.Length() / projectile.PhysicsBody.Body.Mass > 1000);
                projectile.deactivateProjectile();

                Player player = players.Players["player4"];
                player.Entity.PhysicsBody.Body.Position = at;
                step(arena, 1);
                Assert.Equal("Dead", state(player));

                // Within 320 frames the hole goes and is parked, hidden, at (-6000, -6000).
                stepUntil(arena, () => !hole.Active, 320);
                Assert.False(hole.Entity.Sprite.Visible);
                Assert.Equal(new Vector2(-6000, -6000), hole.Entity.PhysicsBody.Position);
            });
        }

        [Fact]
        public void PauseResumesAndItsControlsOpenHowToPlayWhoseBackReturns()
        {
            inArena((arena, players, input) =>
            {
                Func<string, Message> message = GuiManager.getSingleton.getMessage;
                SortedDictionary<string, Sprite> hud = field<SortedDictionary<string, Sprite>>(arena, "_hudItems");

                // The pause key both opens the pause menu and selects its highlighted entry. The
                // selection is shown in red, and the HUD is hidden while paused.
                _fixture.press("pause");
                Assert.IsType<PauseGameState>(_fixture.top());
                Assert.True(message("pauseresume").visible);
                Assert.Equal(Color.Red, message("pauseresume").color);
                Assert.False(hud["player1avatar"].Visible);

                _fixture.press("pause");
                Assert.Same(arena, _fixture.top());
                Assert.False(message("pauseresume").visible);
                Assert.True(hud["player1avatar"].Visible);

                // Down moves the highlight to the help entry, and pause opens how-to-play. There
                // the pause key acts on back and returns to the pause menu, where up and pause
                // resume the arena.
                _fixture.press("pause");
                _fixture.press("down");
                Assert.Equal(Color.Red, message("pausehelp").color);
                _fixture.press("pause");
                Assert.IsType<HelpGameState>(_fixture.top());
                Assert.False(message("pausehelp").visible);
                Assert.True(message("back").visible);

                _fixture.press("pause");
                Assert.IsType<PauseGameState>(_fixture.top());
                Assert.False(message("back").visible);
                Assert.True(message("pausehelp").visible);
                _fixture.press("up");
                _fixture.press("pause");
                Assert.Same(arena, _fixture.top());
            });
        }

        [Fact]
        public void TenthKillOpensTheWinScreenInTheWinnersColourAndItsExitEndsTheGame()
        {
            inArena((arena, players, input) =>
            {
                GameStateManager manager = _fixture.Manager;
                GameState title = manager.getGameState(TitleGameState.GAME_STATE_NAME);
                Player winner = players.Players["player1"], victim = players.Players["player2"];
                // At 9 kills, with the victim at 4 health, one pistol hit makes the tenth kill.
                winner.Kills = 9;
                victim.HealthPoints = 4;

                fire(arena, input, victim.Entity.PhysicsBody.Position);
                // The win screen replaces the arena on top within 20 frames. It shows player one's
                // colour on both its text and its image.
                stepUntil(arena, () => _fixture.top() != arena, 20);
                Assert.Equal(10, winner.Kills);
                Assert.IsType<WinGameState>(_fixture.top());
                Message text = GuiManager.getSingleton.getMessage("wininfo");
                Assert.True(text.visible);
                Assert.Equal("CONGRATULATIONS Player One!!!", text.text);
                Assert.Equal(new Color(PlayerManager.PLAYER_ONE_COLOR), text.color);
                Assert.Equal(PlayerManager.PLAYER_ONE_COLOR, field<SortedDictionary<string, Sprite>>(_fixture.top(), "_winItems")["winimage"].Color);
                Assert.True(GuiManager.getSingleton.getMessage("winexit").visible);

                // Pause on the win screen's exit shuts the manager down and empties its stack.
                _fixture.press("pause");
                Assert.True(manager.Shutdown);
                Assert.Empty(field<Stack<GameState>>(manager, "_stateStack"));

                // Clearing the private shutdown flag and pushing the title put the manager back to
                // the title alone. inArena's finally then finds the arena off the top and skips
                // its pop.
                typeof(GameStateManager).GetField("_shutdown", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, false);
                manager.pushGameState(title);
            });
        }
    }
}
