/*
 * Caches content loaded through the GraphicsCore content manager, keyed by asset name without
 * extension, so each name is loaded once and then served from the cache. TextureResourceManager is
 * a single shared cache for Texture2D, created lazily with double-checked locking.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace melnefen.graphics
{
    public class ResourceManager<T>
    {
        protected SortedDictionary<String, T> _resources;


        public ResourceManager()
        {
            _resources = new SortedDictionary<string,T>();
        }

        public T load(String name)
        {
            T res;

            // Check if there is a period (this would mean the file has an extension
            // We don't want that, so remove it
            int loc = name.LastIndexOf('.');
            if (loc != -1)
            {
                // Removes every occurrence of the text from the last '.' onward, so "tiles.png"
                // becomes "tiles". Names with no '.' are kept as they are.
                name = name.Replace(name.Substring(loc), "");
            }

            // On a miss the asset is loaded and stored. If Content.Load throws, nothing is added.
            if (!_resources.TryGetValue(name, out res))
            {
                res = GraphicsCore.getSingleton.Content.Load<T>(name);
                _resources.Add(name, res);
            }
            return res;
        }

        /// <summary>
        /// Unlike load, get never loads and does not strip an extension. It returns default(T),
        /// which is null for textures, when the key is absent.
        /// </summary>
        public T get(String key)
        {
            T result = default(T);
            _resources.TryGetValue(key, out result);
            return result;
        }

        /// <summary>
        /// Only the cache entry is removed, so a later load of that name calls Content.Load again.
        /// </summary>
        public void remove(String key)
        {
            _resources.Remove(key);
        }

        public void removeAll()
        {
            _resources.Clear();
        }
    }

    class TextureResourceManager : ResourceManager<Texture2D>
    {
        private static object _syncRoot = new Object();
        private static volatile TextureResourceManager _instance;

        private TextureResourceManager()
        {
        }

        public static TextureResourceManager getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        // The second check inside the lock stops two threads that both saw null
                        // from creating two instances.
                        if (_instance == null)
                        {
                            _instance = new TextureResourceManager();
                        }
                    }
                }

                return _instance;
            }
        }
    }
}
