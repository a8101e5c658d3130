using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace melnefen.graphics
{
    /// <summary>
    /// This class keeps tracks of sprites.
    /// SpriteManager is a singleton object.
    /// </summary>
    public class SpriteManager
    {
        /// <summary>
        /// The lock object and volatile instance back the double-checked singleton below.
        /// </summary>
        private static object _syncRoot = new Object();
        private static volatile SpriteManager _instance;

        /// <summary>
        /// _sprites is the sorted dictionary of all the sprites that are
        /// actually loaded.
        /// </summary>
        private SortedDictionary<string, Sprite> _sprites;

        /// <summary>
        /// Constructor
        /// </summary>
        private SpriteManager()
        {
            // Sprite names are unique keys, so one name always maps to one shared Sprite instance.
            _sprites = new SortedDictionary<string, Sprite>();
        }

        /// <summary>
        /// Gets the reference of the SpriteManager object. This is the only way to reference the
        /// SpriteManager since it is a singleton object.
        /// </summary>
        public static SpriteManager getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new SpriteManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Loads the sprite. This must be called before any sprite method can be called.
        /// </summary>
        /// <param name="spriteName">The name given to the sprite object.</param>
        /// <param name="spriteMapFilename">The name of the file/SpriteMap object</param>
        /// <returns>Returns the sprite object that was either just created or loaded previously.</returns>
        public Sprite load(string spriteName, string spriteMapFilename)
        {
            // When the name is already loaded, the map filename argument is ignored and the
            // existing sprite is returned.
            Sprite tempSprite = null;

            // First check to see if the sprite has been previously loaded.
            if (_sprites.ContainsKey(spriteName))
            {
                tempSprite = _sprites[spriteName];
            }
            else
            {
                // Otherwise we will load both and the sprite now.
                SpriteMap tempSpriteMap = SpriteResourceManager.getSingleton.load(spriteMapFilename);

                // If the resource manager hands back a null map, null is returned and nothing is
                // cached.
                if (tempSpriteMap != null)
                {
                    tempSprite = new Sprite(spriteName, tempSpriteMap);
                    _sprites.Add(spriteName, tempSprite);
                }
            }

            return tempSprite;
        }

        /// <summary>
        /// Same as the other overload but takes an already loaded map. A null map with an unknown
        /// name returns null.
        /// </summary>
        public Sprite load(string spriteName, SpriteMap spriteMap)
        {
            Sprite tempSprite = null;

            // First check to see if the sprite has been previously loaded.
            if (_sprites.ContainsKey(spriteName))
            {
                tempSprite = _sprites[spriteName];
            }
            else if (spriteMap != null)
            {
                tempSprite = new Sprite(spriteName, spriteMap);
                _sprites.Add(spriteName, tempSprite);
            }

            return tempSprite;
        }

        public void renderAll(byte type, Effect effect)
        {
            foreach (Sprite sprite in _sprites.Values)
            {
            }
        }

        public void update(float elapsedTime)
        {
        }

        public Sprite get(string name)
        {
            // Returns null for unknown names, so callers must check the result.
            if (_sprites.ContainsKey(name))
            {
                return _sprites[name];
            }
            return null;
        }

        /// <summary>
        /// Removes all sprites
        /// </summary>
        public void removeAll()
        {
            _sprites.Clear();
        }
    }
}
