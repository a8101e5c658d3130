/*
 * Pins down engine behaviour the game relies on. It covers sprite frame stepping and animation
 * handlers, point emitter slots and particle blending, name-keyed resource caches, splitting a
 * compound entity at one part, and re-registering a physics body name. Sprites and emitters are
 * built in code rather than loaded, so their frame ranges and slot counts are known. Their private
 * state is read through reflection via field. Physics tests create bodies in the shared simulator
 * from PhysicsManager. Names registered with the singleton managers carry an enginetest prefix,
 * and the resource test removes its map first so that its load starts uncached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using melnefen.engine;
using melnefen.graphics;
using melnefen.graphics.particles.emitters;
using melnefen.graphics.sprites;
using melnefen.physics;
using Xunit;

namespace sedohr.tests
{
    /// <summary>
    /// The engine's rules the game rests on, each test run on the game's thread.
    /// </summary>
    [Collection("game")]
    public class EngineTests
    {
        /// <summary>
        /// This sprite map asset is used by the hand-built sprites, the emitters and the resource
        /// test.
        /// </summary>
        private const string MAP = "assets/sprites/crosshair";
        private readonly GameFixture _fixture;

        public EngineTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// type must be the class that declares the field, e.g. Emitter for _particles on a
        /// PointEmitter. A wrong name makes GetField return null, and the GetValue call then
        /// throws.
        /// </summary>
        private static T field<T>(Type type, object o, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Gets the index of the frame the sprite is showing.
        /// </summary>
        private static int frame(Sprite sprite)
        {
            return field<int>(typeof(Sprite), sprite, "_currentFrame");
        }

        /// <summary>
        /// The built content has only one-frame animations, so the frame ranges are made here:
        /// "walk" plays 2, 3, 4 and "once" 0, 1.
        /// </summary>
        private static Sprite sprite(string name)
        {
            // Six cells in row 0, one per frame index from 0 to 5. Each animation's Point gives
            // its first frame and the frame after its last.
            List<Point> cells = Enumerable.Range(0, 6).Select(i => new Point(i, 0)).ToList();
            Dictionary<string, Point> animations = new Dictionary<string, Point>
            {
                { "default", new Point(0, 1) }, { "walk", new Point(2, 5) }, { "once", new Point(0, 2) }
            };
            return new Sprite(name, new SpriteMap(8, 8, 0, null, null, cells, animations));
        }

        [Fact]
        public void SpriteStepsOneFramePerDelayCarriesTheRestAndWraps()
        {
            _fixture.run(() =>
            {
                Sprite s = sprite("enginetest_walk");
                List<string> calls = new List<string>();
                // Records every animation name passed to the handler; none are expected while the
                // animation cycles.
                s._animationHandler = calls.Add;
                // 0.25 s per frame. Setting the animation jumps straight to its first frame, 2.
                s.setAnimation("walk", 0.25f);
                Assert.Equal(2, frame(s));
                // 0.75 s covers three delays but advances only one frame; the 0.5 s left over is
                // carried.
                s.update(0.75f);
                Assert.Equal(3, frame(s));
                // With no new time, the carried 0.5 s still pays for one step, to frame 4, leaving
                // 0.25 s.
                s.update(0f);
                Assert.Equal(4, frame(s));
                // 0.25 + 0.125 = 0.375 s steps past frame 4, the last one, so the cycling
                // animation wraps to 2 and carries 0.125 s.
                s.update(0.125f);
                Assert.Equal(2, frame(s));

                // An unknown name is ignored: the animation, its delay and its cycling all stay as
                // they were.
                s.setAnimation("nosuch", 1f, false);
                Assert.Equal("walk", s.CurrentAnimation);
                // 0.125 + 0.25 s passes the unchanged 0.25 s delay, so the frame moves to 3. With
                // a 1 s delay it would have stayed at 2.
                s.update(0.25f);
                Assert.Equal(3, frame(s));
                Assert.Empty(calls);
            });
        }

        [Fact]
        public void NonCyclingAnimationCallsItsHandlerOnceAndPauses()
        {
            _fixture.run(() =>
            {
                Sprite s = sprite("enginetest_once");
                List<string> calls = new List<string>();
                s._animationHandler = calls.Add;
                // Non-cycling, over frames 0 and 1, at 0.25 s each.
                s.setAnimation("once", 0.25f, false);
                // 0.5 s steps once, to frame 1, and carries 0.25 s.
                s.update(0.5f);
                Assert.Equal(1, frame(s));
                Assert.Empty(calls);
                // 0.25 + 0.5 s steps past frame 1, the end of the range. The handler gets the
                // animation's name once, and the frame returns to 0.
                s.update(0.5f);
                Assert.Equal(new[] { "once" }, calls);
                Assert.Equal(0, frame(s));
                // Once the animation has finished, an unknown name changes nothing, and further
                // updates neither step nor call the handler again.
                s.setAnimation("nosuch");
                s.update(0.5f);
                Assert.Equal(new[] { "once" }, calls);
                Assert.Equal(0, frame(s));
            });
        }

        /// <summary>
        /// Particles live 10 s, one size and colour, not moving.
        /// </summary>
        private static PointEmitter emitter(float particlesPerSec, short particleAmount, float emitLifetime)
        {
            Vector2 size = Vector2.One;
            Vector4 color = Vector4.One;
            // Only particlesPerSec, particleAmount and emitLifetime vary between tests; every
            // argument after them is fixed.
            return new PointEmitter(Vector2.Zero, SpriteBlendMode.Additive, MAP, 1, particlesPerSec, particleAmount, emitLifetime,
                                    10f, 0, 0, 0, 0, 0, 0, size, size, size, size, 0, 0, 0, 0, color, color, color, color);
        }

        private static Particle[] particles(Emitter e)
        {
            // _particles is looked up on Emitter, the base class, even though the object passed is
            // a PointEmitter.
            return field<Particle[]>(typeof(Emitter), e, "_particles");
        }

        [Fact]
        public void PointEmitterWritesItsRateIntoTheRingAndWraps()
        {
            _fixture.run(() =>
            {
                // 64 particles per second into six slots. An emit lifetime of -1 keeps this
                // emitter emitting across both updates.
                PointEmitter e = emitter(64, 6, -1);
                // Without this the emitter writes nothing, as the idle emitter below shows.
                e.IsActive = true;
                Particle[] p = particles(e);
                // 64 × 1/16 s = 4 particles, written to slots 0 to 3.
                e.Update(1 / 16f);
                Assert.Equal(new[] { true, true, true, true, false, false }, p.Select(x => x.Alive));
                // Four more fill slots 4 and 5, then 0 and 1 again; 2 and 3 keep aging.
                e.Update(1 / 16f);
                // Slots are not aged in the update that writes them. So only slots 2 and 3,
                // written in the first update, show 1/16.
                Assert.Equal(new[] { 0f, 0f, 1 / 16f, 1 / 16f, 0f, 0f }, p.Select(x => x.currentLife));
            });
        }

        [Fact]
        public void InactiveOrExpiredEmittersEmitNothing()
        {
            _fixture.run(() =>
            {
                PointEmitter idle = emitter(64, 6, -1);
                // An emit lifetime of 0.05 s is used up within the first 1/16 s update, so this
                // emitter writes nothing even while active.
                PointEmitter expired = emitter(64, 6, 0.05f);
                expired.IsActive = true;
                // The idle emitter was never activated.
                idle.Update(1 / 16f);
                expired.Update(1 / 16f);
                Assert.DoesNotContain(particles(idle), x => x.Alive);
                Assert.DoesNotContain(particles(expired), x => x.Alive);
            });
        }

        [Fact]
        public void ParticlesBlendFromStartToEndOverTheirLifeAndDie()
        {
            _fixture.run(() =>
            {
                // Never activated, so the two hand-made particles are the only ones updated.
                PointEmitter e = emitter(64, 2, -1);
                Particle[] p = particles(e);
                // Life 0.5 of 2 s. The start and end values differ so that the blend factor shows
                // in every field.
                p[0] = new Particle { currentLife = 0.5f, lifetime = 2f, startVelocity = new Vector2(8, 0), endVelocity = new Vector2(0, 8),
                                      startSize = new Vector2(4, 8), endSize = new Vector2(8, 0),
                                      startColor = new Vector4(1, 0, 0, 1), endColor = new Vector4(0, 1, 0, 0) };
                // Half a second from the end of its 1 s lifetime.
                p[1] = new Particle { currentLife = 0.5f, lifetime = 1f };

                // A quarter of the life gone: three quarters start, one quarter end.
                e.Update(0.5f);
                // The blend factor is currentLife / lifetime before the step: 0.5 / 2 = 0.25.
                // Velocity is 0.75·(8, 0) + 0.25·(0, 8) = (6, 2), and 0.5 s of it from (0, 0)
                // gives (3, 1).
                Assert.Equal(new Vector2(3, 1), p[0].position);
                // 0.75·(4, 8) + 0.25·(8, 0) = (5, 6).
                Assert.Equal(new Vector2(5, 6), p[0].size);
                // 0.75·(1, 0, 0, 1) + 0.25·(0, 1, 0, 0).
                Assert.Equal(new Vector4(0.75f, 0.25f, 0, 0.75f), p[0].color);
                // Life advances by the step after blending: 0.5 + 0.5.
                Assert.Equal(1f, p[0].currentLife);
                // 0.5 + 0.5 reaches its 1 s lifetime, so the particle dies.
                Assert.False(p[1].Alive);

                e.Update(0.5f);
                // A dead particle is not aged any further.
                Assert.Equal(1f, p[1].currentLife);
            });
        }

        [Fact]
        public void ResourceNamesDropTheExtensionAndSpriteNamesAreKept()
        {
            _fixture.run(() =>
            {
                SpriteResourceManager maps = SpriteResourceManager.getSingleton;
                // Removing the map first means the load below reads it rather than finding a
                // cached copy.
                maps.remove(MAP);
                // Loading with the .spritemap extension stores the map under the name without it.
                SpriteMap map = maps.load(MAP + ".spritemap");
                Assert.Same(map, maps.get(MAP));
                // A second load by the bare name returns the cached map.
                Assert.Same(map, maps.load(MAP));
                Assert.Null(maps.get("assets/sprites/enginetest_nosuch"));

                Sprite named = SpriteManager.getSingleton.load("enginetest_sprite", MAP);
                // Sprites are cached by sprite name: a later load under the same name with a
                // different map returns the first sprite.
                Assert.Same(named, SpriteManager.getSingleton.load("enginetest_sprite", "assets/sprites/healthbartest"));
            });
        }

        [Fact]
        public void SeperateReleasesNeighboursLeftWithoutJoints()
        {
            _fixture.run(() =>
            {
                PhysicsSimulator sim = PhysicsManager.getSingleton.PhysicsSimulator;
                SpriteMap map = SpriteResourceManager.getSingleton.load(MAP);
                SortedDictionary<string, SimpleEntity> entities = new SortedDictionary<string, SimpleEntity>();
                Dictionary<string, Body> bodies = new Dictionary<string, Body>();
                // Five static one-by-one bodies, each tagged with the compound's name and the
                // part, the same form loaded compounds use.
                foreach (string part in new[] { "etHull", "etWing", "etHullFin", "etGun", "etTail" })
                {
                    Body body = BodyFactory.Instance.CreateRectangleBody(sim, 1, 1, 1);
                    body.IsStatic = true;
                    body.Tag = "enginetestShip/" + part;
                    bodies[part] = body;
                    // Each part gets its own sprite on the shared map and no geometries.
                    entities[part] = new SimpleEntity(part, new PhysicsBody(part, body, new List<Geom>()), new Sprite(part, map));
                }
                // The hull is the first body of one joint of each kind and the second of the other;
                // the fin's name holds the hull's.
                Joint hullWing = JointFactory.Instance.CreateRevoluteJoint(sim, bodies["etHull"], bodies["etWing"], Vector2.Zero);
                Joint finHull = JointFactory.Instance.CreateAngleJoint(sim, bodies["etHullFin"], bodies["etHull"]);
                Joint hullGun = JointFactory.Instance.CreateAngleJoint(sim, bodies["etHull"], bodies["etGun"]);
                Joint tailHull = JointFactory.Instance.CreateRevoluteJoint(sim, bodies["etTail"], bodies["etHull"], Vector2.Zero);
                Joint gunTail = JointFactory.Instance.CreateRevoluteJoint(sim, bodies["etGun"], bodies["etTail"], Vector2.Zero);
                // Each part lists every joint it takes part in, so a joint between two parts
                // appears in both lists.
                SortedDictionary<string, List<Joint>> joints = new SortedDictionary<string, List<Joint>>
                {
                    { "etHull", new List<Joint> { hullWing, finHull, hullGun, tailHull } },
                    { "etWing", new List<Joint> { hullWing } },
                    { "etHullFin", new List<Joint> { finHull } },
                    { "etGun", new List<Joint> { hullGun, gunTail } },
                    { "etTail", new List<Joint> { gunTail, tailHull } }
                };
                CompoundEntity ship = new CompoundEntity("enginetestShip", entities, joints);

                // Splitting at the hull cuts its four joints. The wing and fin, joined only to the
                // hull, come loose with it, while the gun and tail stay joined by gunTail.
                List<SimpleEntity> loose = ship.seperate("etHull");

                // Expected order: the wing and fin in the order of the hull's joints that reach
                // them, then the hull itself.
                Assert.Equal(new[] { "etWing", "etHullFin", "etHull" }, loose.Select(x => x.Name));
                foreach (SimpleEntity simple in loose)
                {
                    // Loose bodies lose the compound prefix from their tags and are registered
                    // with EntityManager as simple entities.
                    Assert.Equal(simple.Name, simple.PhysicsBody.Body.Tag);
                    Assert.Same(simple, EntityManager.getSingleton.getSimple(simple.Name));
                }
                // The ship keeps only the parts that are still joined.
                Assert.Equal(new[] { "etGun", "etTail" }, ship.Entities.Select(x => x.Name));
                // Parts that stay in the ship are not registered as simple entities.
                Assert.Null(EntityManager.getSingleton.getSimple("etGun"));
                // The joint table passed in is edited in place. The loose parts' keys are removed,
                // and the hull's joints are dropped from the remaining lists.
                Assert.Equal(new[] { "etGun", "etTail" }, joints.Keys);
                Assert.All(joints.Values, list => Assert.Equal(new[] { gunTail }, list));
                // The simulator's private joint list must still hold gunTail and none of the four
                // cut joints.
                List<Joint> simulated = field<List<Joint>>(typeof(PhysicsSimulator), sim, "_joints");
                Assert.Equal(new[] { gunTail }, simulated.Intersect(new[] { hullWing, finHull, hullGun, tailHull, gunTail }));
            });
        }

        [Fact]
        public void RepeatedPhysicsBodyNameResetsTheStoredBody()
        {
            _fixture.run(() =>
            {
                PhysicsSimulator sim = PhysicsManager.getSingleton.PhysicsSimulator;
                // kept is registered first; passed is used only for the second registration under
                // the same name.
                Body kept = BodyFactory.Instance.CreateRectangleBody(sim, 1, 1, 1);
                Body passed = BodyFactory.Instance.CreateRectangleBody(sim, 1, 1, 1);
                kept.IsStatic = passed.IsStatic = true;
                PhysicsBody first = PhysicsManager.getSingleton.addPhysicsBody("enginetest_body", kept, new List<Geom>());
                kept.Position = new Vector2(5, 6);
                kept.Rotation = 1;
                kept.LinearVelocity = new Vector2(3, 4);
                kept.ApplyForce(new Vector2(7, 8));
                passed.Position = new Vector2(9, 9);

                // A second registration under an existing name returns the stored PhysicsBody
                // rather than wrapping passed.
                PhysicsBody again = PhysicsManager.getSingleton.addPhysicsBody("enginetest_body", passed, new List<Geom>());

                Assert.Same(first, again);
                // The stored body is reset: its position, rotation, velocity and applied force all
                // return to zero.
                Assert.Equal(Vector2.Zero, kept.Position);
                Assert.Equal(0f, kept.Rotation);
                Assert.Equal(Vector2.Zero, kept.LinearVelocity);
                Assert.Equal(Vector2.Zero, kept.Force);
                // passed is left as it was.
                Assert.Equal(new Vector2(9, 9), passed.Position);
            });
        }
    }
}
