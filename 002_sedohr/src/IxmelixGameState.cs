/*
 * Runs one play state. load brings in the space level and adds a light to layer 5 of the active
 * scene, and enter makes this state's scene active. update moves that light to the first player's
 * mouse, handles keyboard zoom, camera pan and Escape, then steps the engine managers itself. run
 * only presents the frame, and the pause flag is set and cleared but never read in this class.
 */
using System;
using sedohr.objects;
using rhodes.input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using rhodes.audio;
using sedohr.weapon;
using sedohr.player;
using melnefen.graphics;
using melnefen.engine;
using melnefen.physics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace sedohr
{
    class IxmelixGameState : GameState
    {
        /// <summary>
        /// Passed to level.load and used as the scene name in enter.
        /// </summary>
        public static readonly String GAME_STATE_NAME = "ixmelix";

        Input input;
        Light light1;
        ObjectManager objectmanager;
        public IxmelixGameState(GameStateManager parent) : base(parent) 
        {
            input = parent.getInput();
            objectmanager = new ObjectManager();
        }

        public override void load()
        {
            Level level = GraphicsCore.getSingleton.Content.Load<Level>("assets/levels/space");
            level.load(GAME_STATE_NAME, objectmanager);

            // Layer 5 is taken from whichever scene is active when load runs.
            Layer layer = SceneManager.getSingleton.getActiveScene().getLayer(5);
            light1 = new Light();
            light1.Position = new Vector3(0, 300, 10);
            light1.Attenuation = new Vector3(1, 0, 0);
            light1.IsAttenuated = true;
            layer.AddLight(light1);
            Sprite spr = SpriteManager.getSingleton.get("background_stars");
            spr.Scale = new Vector2(4f,4f);
        }

        public override void unload()
        {
        }

        public override void run()
        {

            GraphicsCore.getSingleton.present();
        }

        public override void enter()
        {
            SceneManager.getSingleton.setActiveScene(GAME_STATE_NAME);
        }

        public override void exit()
        {
            _pause = true;
        }

        public override bool pause()
        {
            _pause = true;
            return true;
        }

        public override void resume()
        {
            _pause = false;
        }

        public override void update(GameTime gameTime)
        {
            // The light follows input slot 0's mouse at depth 10, the same depth as in load. load
            // must run before update, or light1 is null here.
            light1.Position = new Vector3(input.current[0].mousePosition.X, input.current[0].mousePosition.Y, 10);

            // Keys are read from the live keyboard state, so each action repeats on every frame
            // the key is held.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) == true)
            {
                Console.Out.WriteLine(GAME_STATE_NAME + " escape");
                _parent.popGameState();
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Add) == true)
            {
                // Each held frame changes zoom by 0.01, so 60 frames add 0.6.
                Camera2D.getSingleton.Zoom = Camera2D.getSingleton.Zoom + .01f;
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Subtract) == true)
            {
                Camera2D.getSingleton.Zoom = Camera2D.getSingleton.Zoom - .01f;
            }




            // Panning moves 10 units per held frame. Up lowers Y and Down raises it.
            if (Keyboard.GetState().IsKeyDown(Keys.Up) == true)
            {
                Camera2D.getSingleton.Position = new Vector2(Camera2D.getSingleton.Position.X, Camera2D.getSingleton.Position.Y - 10);
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Left) == true)
            {
                Camera2D.getSingleton.Position = new Vector2(Camera2D.getSingleton.Position.X - 10, Camera2D.getSingleton.Position.Y);
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Down) == true)
            {
                Camera2D.getSingleton.Position = new Vector2(Camera2D.getSingleton.Position.X, Camera2D.getSingleton.Position.Y + 10);
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Right) == true)
            {
                Camera2D.getSingleton.Position = new Vector2(Camera2D.getSingleton.Position.X + 10, Camera2D.getSingleton.Position.Y);
            }

            // base.update is not called, so this sequence replaces it, and Camera2D and
            // ParticleManager are not stepped here. Time is turned into seconds from the
            // Milliseconds part of the TimeSpan, so 16 ms gives 0.016.
            PhysicsManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
            EntityManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
            AudioManager.getSingleton.update();
            SceneManager.getSingleton.Update();
            // ExplosionManager is passed whole milliseconds rather than seconds.
            ExplosionManager.getSingleton.update(gameTime.ElapsedGameTime.Milliseconds);
        }

        public override void shutdown()
        {
        }
    }
}
