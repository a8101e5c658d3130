/*
 * Turns the level's list of layer descriptions into a scene, building one layer per description.
 * Each layer is filled with static geometry, simple and compound objects, lights and standalone
 * graphics. The scene is then registered under the given name and made the active one. Entities
 * come from the entity and object managers, and only their sprites are added to the layer. A
 * single statically held generator smoke particle engine is attached to every layer that contains
 * a compound part whose sprite is named generator_2.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using melnefen.physics;
using rhodes.audio;
using melnefen.engine;
using melnefen.graphics;
using SedohrProcessorLib;
using Microsoft.Xna.Framework.Input;

namespace sedohr
{
    using sedohr.objects;
    using melnefen.graphics.particles.emitters;
    using melnefen.graphics.particles;

    class Level
    {

        List<LayerInfo> _layerInfo;
        /// <summary>
        /// This field is static, so each new Level replaces the engine that every Level and every
        /// layer built afterwards refers to.
        /// </summary>
        public static ParticleEngine _generatorSmoke;

        public Level()
        {
            _layerInfo = new List<LayerInfo>();
            _generatorSmoke = ParticleManager.getSingleton.load("generatorSmoke", "assets/particles/genSmokeEffect");
        }

        /// <summary>
        /// Loads a level into a scene
        /// </summary>
        /// <param name="sceneName">The name of scene the level is loaded into.</param>
        /// <param name="objectManager">The ObjectManger for loading complex level objects.</param>
        /// <returns>true if loading is successful, false otherwise</returns>
        public bool load(string sceneName, ObjectManager objectManager)
        {
            Scene scene = new Scene();

            // An empty list still produces, registers and activates an empty scene.
            foreach (LayerInfo layerInfo in _layerInfo)
            {
                Layer l = new Layer(layerInfo.Proportion);
                foreach (string staticGeom in layerInfo.Statics)
                {
                    // Statics are listed with a .simple suffix, which is stripped before the
                    // entity manager lookup.
                    SimpleEntity simpleEntity = EntityManager.getSingleton.loadSimple(staticGeom.Replace(".simple", ""));
                    l.AddSprite(simpleEntity.Sprite.Name, simpleEntity.Sprite);
                    System.Console.Out.WriteLine("Loaded static geometry: " + staticGeom);
                }
                foreach (string dynaObj in layerInfo.SimpleObjects)
                {
                    SimpleObject simpleObject = objectManager.loadSimple(dynaObj);
                    l.AddSprite(simpleObject.SimpleEntity.Sprite.Name, simpleObject.SimpleEntity.Sprite);
                    System.Console.Out.WriteLine(dynaObj);
                }
                foreach (string cmpObj in layerInfo.CompoundObjects)
                {
                    CompoundObject compoundObject = objectManager.loadCompound(cmpObj);

                    foreach (SimpleEntity entity in compoundObject.Compound.Entities)
                    {
                        l.AddSprite(entity.Sprite.Name, entity.Sprite);
                        // Each generator_2 part registers its sprite with the smoke engine and
                        // switches all of its emitters on. The same engine is then added to the
                        // layer under the same key.
                        if (entity.Sprite.Name.Equals("generator_2"))
                        {
                            _generatorSmoke.register(entity.Sprite.Name);
                            foreach (DirectionalEmitter emitter in _generatorSmoke.Emitters)
                            {
                                emitter.IsActive = true;
                            }
                            l.AddParticle("generatorSmoke", _generatorSmoke);
                        }
                    }

                    System.Console.Out.WriteLine(cmpObj);
                }
                foreach (LightInfo lightInfo in layerInfo.LightInfo)
                {
                    System.Console.Out.WriteLine(lightInfo.Color);
                    Light light = new Light();
                    light.Position = lightInfo.Position;
                    light.Attenuation = lightInfo.Attenuation;
                    light.Color = lightInfo.Color;
                    light.IsAttenuated = lightInfo.IsAttenuated;
                    l.AddLight(light);
                }
                foreach (GraphicsInfo graphicsInfo in layerInfo.Graphics)
                {
                    // Example: assets/sprites/lamp.spritemap gives the sprite name lamp and the
                    // load path assets/sprites/lamp. A filename without a slash keeps its whole
                    // text, because LastIndexOf returns -1.
                    string name = graphicsInfo.Filename.Substring(graphicsInfo.Filename.LastIndexOf('/') + 1).Replace(".spritemap", "");
                    Sprite sprite = SpriteManager.getSingleton.load(name, graphicsInfo.Filename.Replace(".spritemap",""));
                    sprite.Position = graphicsInfo.Position;
                    l.AddSprite(sprite.Name, sprite);
                    System.Console.Out.WriteLine("Loaded graphics: " + graphicsInfo.Filename);
                }

                // The depth from the layer's description is its key in the scene.
                scene.AddLayer(layerInfo.Depth, l);
            }

            SceneManager.getSingleton.AddScene(sceneName, scene);
            SceneManager.getSingleton.setActiveScene(sceneName);

            // Always true; nothing in this method returns false.
            return true;
        }

        public List<LayerInfo> LayerInfo
        {
            get { return _layerInfo; }
            set { _layerInfo = value; }
        }
    }
}
