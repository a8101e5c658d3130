using System;
using System.Collections.Generic;

namespace melnefen.graphics
{
    /// <summary>
    /// Keeps the loaded fonts by name. FontManager is a singleton object.
    /// </summary>
    public class FontManager
    {
        private static object _syncRoot = new Object();
        private static volatile FontManager _instance;

        private SortedDictionary<string, Font> _fonts;

        private FontManager()
        {
            _fonts = new SortedDictionary<string, Font>();
        }

        public static FontManager getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new FontManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Loads the font asset "assets/fonts/" + name (read by FontReader) under that name; a
        /// name already loaded is kept.
        /// </summary>
        public void load(string name)
        {
            if (!_fonts.ContainsKey(name))
            {
                _fonts.Add(name, GraphicsCore.getSingleton.Content.Load<Font>("assets/fonts/" + name));
            }
        }

        /// <summary>
        /// Returns null for a name not loaded.
        /// </summary>
        public Font get(string name)
        {
            Font font = null;
            _fonts.TryGetValue(name, out font);
            return font;
        }
    }
}
