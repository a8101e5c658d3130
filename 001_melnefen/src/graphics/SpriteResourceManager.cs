/*
 * Supplies one shared sprite-map manager, built on first use of getSingleton; GuiManager fetches
 * its sprites' maps through it.
 */
using System;

namespace melnefen.graphics
{
    /// <summary>
    /// Cache of sprite maps by asset name.
    /// </summary>
    public class SpriteResourceManager : ResourceManager<SpriteMap>
    {
        private static object _syncRoot = new Object();
        private static volatile SpriteResourceManager _instance;

        private SpriteResourceManager()
        {
        }

        public static SpriteResourceManager getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        // Rechecked under the lock so that two threads that both saw null build
                        // only one instance.
                        if (_instance == null)
                        {
                            _instance = new SpriteResourceManager();
                        }
                    }
                }

                return _instance;
            }
        }
    }
}
