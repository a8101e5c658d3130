using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System;

namespace melnefen.graphics
{
    /// <summary>
    /// A singleton that keeps track of all Scenes.
    /// </summary>
	public class SceneManager
	{
        private static object _syncRoot = new Object();
        private static volatile SceneManager _instance;

        /// <summary>
        /// Scenes are stored by name. Only one of them is active at a time.
        /// </summary>
        protected Dictionary<string, Scene> _scenes;
        private Scene _activeScene;

        /// <summary>
        /// This constructor is public, so instances other than the singleton can be created.
        /// </summary>
        public SceneManager()
        {
            _scenes = new Dictionary<string, Scene>();
        }

        /// <summary>
        /// Gets the one and only SceneManager instance (Singleton)
        /// </summary>
        public static SceneManager getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new SceneManager();
                        }
                    }
                }

                return _instance;
            }
        }


        /// <summary>
        /// Updates the current scene data. Only the current will be updated; others will not
        /// </summary>
        public void Update()
        {
            if (_activeScene != null)
            {
                _activeScene.Update();
            }
        }


        /// <summary>
        /// Renders the current scene
        /// </summary>
        public void Render(byte type, Effect effect)
        {
            if (_activeScene != null)
            {
                _activeScene.Render(type, effect);
            }
        }

        public Scene getActiveScene()
        {
            return _activeScene;
        }

        /// <summary>
        /// Makes the new scene the current Active Scene
        /// </summary>
        /// <param name="newActiveScene"></param>
        public void setActiveScene(String newActiveScene)
        {
            // An unknown name leaves the current active scene unchanged, and nothing signals the
            // failure.
            if (_scenes.ContainsKey(newActiveScene))
            {
                _activeScene = _scenes[newActiveScene];
            }
        }

        /// <summary>
        /// Adding a name that is already present keeps the existing scene and returns it; the new
        /// scene is dropped.
        /// </summary>
        public Scene AddScene(string sceneName, Scene newScene)
        {
            Scene scene = null;

            if (_scenes.ContainsKey(sceneName))
            {
                scene = _scenes[sceneName];
            }
            else
            {
                scene = newScene;
                _scenes.Add(sceneName, newScene);
            }

            return scene;
        }

        /// <summary>
        /// This is private, so scenes cannot be removed from outside the class.
        /// </summary>
        private void RemoveScene(string sceneName)
        {
            _scenes.Remove(sceneName);
        }

        /// <summary>
        /// Gets a reference of the defined scene
        /// </summary>
        /// <param name="sceneName">defined scene name</param>
        /// <returns>scene instance</returns>
        public Scene getScene(String sceneName)
        {
            // Returns null when no scene has this name.
            if (_scenes.ContainsKey(sceneName))
            {
                return _scenes[sceneName];
            }

            return null;
        }
    }
}
