/*
 * Checks that built content, read back through the game's content pipeline, matches the XML it was
 * built from. Each test loads an asset's source XML with source and the built asset with load,
 * then compares values field by field. Where a loaded type exposes no property, it reads private
 * fields by name through field. The helpers numbers, vector and text turn XML element text into
 * values to compare. The tests share one GameFixture through the "game" collection and run their
 * bodies through its run method. Several Assert.Same checks rely on the content manager returning
 * the instance it already loaded for a repeated asset name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using melnefen.engine;
using melnefen.graphics;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;
using melnefen.physics;
using sedohr.objects;
using SedohrProcessorLib;
using Xunit;
using static sedohr.tests.GameFixture;

namespace sedohr.tests
{
    /// <summary>
    /// Each reader reads back what its writer wrote: built assets against their XML sources.
    /// </summary>
    [Collection("game")]
    public class ContentTests
    {
        /// <summary>
        /// Source XML sits four directories above the test binaries, under 002_sedohr/Content/.
        /// Asset names are appended straight to this path, so the trailing slash is required.
        /// </summary>
        private static readonly string SOURCES = Path.Combine(AppContext.BaseDirectory, "../../../../002_sedohr/Content/");

        private readonly GameFixture _fixture;

        public ContentTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Returns the Asset element under the document root, where the serialized values are. A
        /// file without one gives null, and the text lookups on it then throw.
        /// </summary>
        private static XElement source(string asset)
        {
            return XDocument.Load(SOURCES + asset + ".xml").Root.Element("Asset");
        }

        /// <summary>
        /// Loads through the game's content manager. Because it hands back the instance already
        /// loaded for a name, a nested reference can be compared with a direct load using
        /// Assert.Same.
        /// </summary>
        private static T load<T>(string asset)
        {
            return GraphicsCore.getSingleton.Content.Load<T>(asset);
        }

        /// <summary>
        /// Values must be separated by single spaces: "1 2" gives {1, 2}, but a double space yields
        /// an empty string that float.Parse rejects. InvariantCulture lets "0.5" parse under any
        /// locale.
        /// </summary>
        private static float[] numbers(XElement e)
        {
            return e.Value.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Uses only the first two numbers; fewer than two throws IndexOutOfRangeException.
        /// </summary>
        private static Vector2 vector(XElement e)
        {
            float[] v = numbers(e);
            return new Vector2(v[0], v[1]);
        }

        /// <summary>
        /// Throws NullReferenceException when the child is missing, so a renamed XML element fails
        /// the test here rather than comparing the wrong value.
        /// </summary>
        private static string text(XElement e, string name)
        {
            return e.Element(name).Value;
        }

        [Fact]
        public void SpriteMapAndFontReadBack()
        {
            _fixture.run(() =>
            {
                XElement xml = source("assets/sprites/player");
                SpriteMap map = load<SpriteMap>("assets/sprites/player");
                Assert.Equal(short.Parse(text(xml, "Width")), map.FrameWidth);
                Assert.Equal(short.Parse(text(xml, "Height")), map.FrameHeight);
                // Each Animations item has a Key and a two-number Value. The loaded map's points
                // are turned into the same {X, Y} arrays so both sides compare as name-to-pair
                // dictionaries.
                Assert.Equal(xml.Element("Animations").Elements().ToDictionary(i => text(i, "Key"), i => numbers(i.Element("Value"))),
                    map.Animations.ToDictionary(a => a.Key, a => new float[] { a.Value.X, a.Value.Y }));

                xml = source("assets/fonts/ug");
                Font font = load<Font>("assets/fonts/ug");
                // The font keeps its glyphs, page images and kernings in private dictionaries,
                // which are read here by name.
                Dictionary<char, TextCharacter> characters = field<Dictionary<char, TextCharacter>>(font, "_characters");
                // One image is expected per Pages entry.
                Assert.Equal(xml.Element("Pages").Elements().Count(), field<Dictionary<int, Microsoft.Xna.Framework.Graphics.Texture2D>>(font, "_images").Count);
                Assert.Equal(xml.Element("Characters").Elements().Count(), characters.Count);
                // Id 65 is the character code of 'A', so this XML entry must match
                // characters['A'].
                XElement a = xml.Element("Characters").Elements().First(c => text(c, "Id") == "65");
                TextCharacter glyph = characters['A'];
                // The values are compared as text: each glyph number's ToString must equal the XML
                // value exactly, e.g. "12" against 12.
                Assert.Equal(new[] { text(a, "XPosition"), text(a, "YPosition"), text(a, "Width"), text(a, "Height"), text(a, "LeftSideBearing"), text(a, "AdvancedWidth") },
                    new[] { glyph.xPosition, glyph.yPosition, glyph.width, glyph.height, glyph.leftSideBearing, glyph.advancedWidth }.Select(n => n.ToString()));
                // Kernings are nested by first and then second character. Summing the inner counts
                // gives the number of pairs, which must equal the number of XML Kernings entries.
                Assert.Equal(xml.Element("Kernings").Elements().Count(),
                    field<Dictionary<char, Dictionary<char, int>>>(font, "_kernings").Values.Sum(k => k.Count));
            });
        }

        [Fact]
        public void EntitiesObjectsAndLevelReadBack()
        {
            _fixture.run(() =>
            {
                XElement xml = source("assets/entities/level/hulltile1");
                SimpleEntity tile = load<SimpleEntity>("assets/entities/level/hulltile1");
                // Single throws unless the tile carries exactly one geometry.
                Geom geom = tile.PhysicsBody.GeomList.Single();
                Assert.Equal(text(xml, "Name"), tile.Name);
                Assert.Equal(tile.Name, tile.Sprite.Name);
                Assert.Equal(vector(xml.Element("Position")), tile.PhysicsBody.Position);
                Assert.Equal(bool.Parse(text(xml, "IsStatic")), tile.PhysicsBody.Body.IsStatic);
                Assert.Equal(int.Parse(text(xml, "CollisionCategories")), (int)geom.CollisionCategories);
                Assert.Equal(int.Parse(text(xml, "CollidesWith")), (int)geom.CollidesWith);
                // The friction text is parsed with InvariantCulture, as in numbers.
                Assert.Equal(float.Parse(text(xml, "FrictionCoefficient"), CultureInfo.InvariantCulture), geom.FrictionCoefficient);
                // Half the body's width and height: a 64 by 32 body gives (32, 16).
                Vector2 corner = new Vector2(float.Parse(text(xml.Element("Body"), "Width")), float.Parse(text(xml.Element("Body"), "Height"))) / 2;
                // A point one unit inside that corner, at Position + (31, 15) for the body above,
                // must hit this tile's own geometry.
                Assert.Same(geom, PhysicsManager.getSingleton.PhysicsSimulator.Collide(tile.PhysicsBody.Position + corner - Vector2.One));

                xml = source("assets/entities/level/generator");
                CompoundEntity generator = load<CompoundEntity>("assets/entities/level/generator");
                Assert.Equal(text(xml, "Name"), generator.Name);
                // Part names must come back in the order of the XML Parts.
                Assert.Equal(xml.Element("Parts").Elements().Select(p => text(p, "Name")), generator.Entities.Select(e => e.Name));
                // Each part's body is tagged with the compound's name, a slash, and the part's
                // name.
                Assert.All(generator.Entities, e => Assert.Equal("generator/" + e.Name, e.PhysicsBody.Body.Tag));
                // Joints are stored per part name; generator_2 must hold a revolute joint followed
                // by an angle joint, in that order.
                List<Joint> joints = field<SortedDictionary<string, List<Joint>>>(generator, "_joints")["generator_2"];
                Assert.Equal(new[] { typeof(RevoluteJoint), typeof(AngleJoint) }, joints.Select(j => j.GetType()));

                xml = source("assets/objects/lava_lamp_1");
                SimpleObject lamp = load<SimpleObject>("assets/objects/lava_lamp_1");
                Assert.Equal(text(xml, "Name"), lamp.Name);
                // The object names its entity by asset name and must hold the very instance that a
                // direct load returns.
                Assert.Same(load<SimpleEntity>(text(xml, "Entity")), lamp.SimpleEntity);

                xml = source("assets/objects/generator");
                CompoundObject building = load<CompoundObject>("assets/objects/generator");
                Assert.Equal(text(xml, "Name"), building.Name);
                // This is the same instance as the generator loaded above.
                Assert.Same(generator, building.Compound);
                // Only the first Health and Tension items are read, and each is checked against
                // the generator_2 entry.
                Assert.Equal(int.Parse(xml.Element("Health").Element("Item").Element("Value").Value), field<Dictionary<string, int>>(building, "_health")["generator_2"]);
                Assert.Equal(int.Parse(xml.Element("Tension").Element("Item").Element("Value").Value), field<Dictionary<string, int>>(building, "_tension")["generator_2"]);

                xml = source("assets/levels/space");
                List<LayerInfo> layers = load<Level>("assets/levels/space").LayerInfo;
                Assert.Equal(xml.Element("Layers").Elements().Select(l => int.Parse(text(l, "Depth"))), layers.Select(l => l.Depth));
                // The XML's last layer is compared with layers[2], so three layers are expected,
                // with the objects in the last one.
                XElement objects = xml.Element("Layers").Elements().Last();
                // The static count is a fixed expectation, not one taken from the XML.
                Assert.Equal(70, layers[1].Statics.Count);
                Assert.Equal(objects.Element("SimpleObjects").Elements().Select(e => e.Value), layers[2].SimpleObjects);
                Assert.Equal(objects.Element("CompoundObjects").Elements().Select(e => e.Value), layers[2].CompoundObjects);
                // The last LightInfo entry's colour is compared with the second light's, as X, Y,
                // Z, W.
                Assert.Equal(numbers(objects.Element("LightInfo").Elements().Last().Element("Color")), new[] { layers[2].LightInfo[1].Color.X, layers[2].LightInfo[1].Color.Y, layers[2].LightInfo[1].Color.Z, layers[2].LightInfo[1].Color.W });
                Assert.Equal(vector(xml.Element("Layers").Elements().First().Element("Graphics").Elements().First().Element("Position")), layers[0].Graphics[0].Position);
            });
        }

        [Fact]
        public void ParticleReaderPicksTheEmitterKind()
        {
            _fixture.run(() =>
            {
                // Each particle asset is mapped to the emitter class its reader must create.
                Dictionary<string, Type> kinds = new Dictionary<string, Type>
                {
                    { "smokeEffect", typeof(SplineEmitter) },
                    { "explosionEffect", typeof(PointEmitter) },
                    { "genSmokeEffect", typeof(DirectionalEmitter) },
                    { "spawnEffect", typeof(SprayEmitter) },
                };
                foreach (KeyValuePair<string, Type> kind in kinds)
                {
                    // Each of these files holds exactly one emitter; Single throws otherwise.
                    XElement emitter = source("assets/particles/" + kind.Key).Element("Emitters").Elements().Single();
                    Emitter read = load<ParticleEngine>("assets/particles/" + kind.Key).Emitters.Single();
                    Assert.IsType(kind.Value, read);
                    // The blend effect's enum name must equal the XML text.
                    Assert.Equal(text(emitter, "BlendEffect"), read.blendEffect.ToString());
                }
            });
        }
    }
}
