using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    /// <summary>
    /// Keeps the screen-space sprites and messages of the menus and HUDs, by name, apart from
    /// the scene's sprites in the SpriteManager. GuiManager is a singleton object.
    /// </summary>
    public class GuiManager
    {
        private static object _syncRoot = new Object();
        private static volatile GuiManager _instance;

        /// <summary>
        /// Sprites are drawn first, in name order, so a HUD's bars lie as their names rank them (a
        /// player's "neghealth" under its "poshealth"); messages over them in the order loaded.
        /// Every message loaded is drawn, while a name looks up the first message loaded under it.
        /// </summary>
        private Dictionary<string, Sprite> _sprites;
        private List<Sprite> _spriteList;
        private Dictionary<string, Message> _messages;
        private List<Message> _messageList;

        private GuiManager()
        {
            _sprites = new Dictionary<string, Sprite>();
            _spriteList = new List<Sprite>();
            _messages = new Dictionary<string, Message>();
            _messageList = new List<Message>();
        }

        public static GuiManager getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new GuiManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// A name already loaded returns its sprite and the map file is ignored, as in
        /// SpriteManager.load.
        /// </summary>
        public Sprite load(string name, string spriteMapFile)
        {
            Sprite sprite = null;
            if (!_sprites.TryGetValue(name, out sprite))
            {
                sprite = new Sprite(name, SpriteResourceManager.getSingleton.load(spriteMapFile));
                _sprites.Add(name, sprite);
                int after = _spriteList.FindIndex(s => string.CompareOrdinal(s.Name, name) > 0);
                _spriteList.Insert(after < 0 ? _spriteList.Count : after, sprite);
            }
            return sprite;
        }

        /// <summary>
        /// A name already loaded keeps its message for getMessage; the new one is drawn as well.
        /// </summary>
        public void load(string name, Message message)
        {
            if (!_messages.ContainsKey(name))
            {
                _messages.Add(name, message);
            }
            _messageList.Add(message);
        }

        /// <summary>
        /// Returns null for a name not loaded.
        /// </summary>
        public Message getMessage(string name)
        {
            Message message = null;
            _messages.TryGetValue(name, out message);
            return message;
        }

        /// <summary>
        /// Forgets every GUI sprite and message.
        /// </summary>
        public void removeAll()
        {
            _sprites.Clear();
            _spriteList.Clear();
            _messages.Clear();
            _messageList.Clear();
        }

        public void update(float elapsedTime)
        {
            foreach (Sprite sprite in _spriteList)
            {
                sprite.update(elapsedTime);
            }
        }

        /// <summary>
        /// Draws the visible sprites and messages in screen space, with no camera.
        /// </summary>
        public void render()
        {
            SpriteBatch spriteBatch = GraphicsCore.getSingleton.SpriteBatch;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            foreach (Sprite sprite in _spriteList)
            {
                sprite.render(SpriteMap.DIFFUSE, null, Vector2.Zero, Vector2.One);
            }
            foreach (Message message in _messageList)
            {
                if (message.visible)
                {
                    message.render();
                }
            }
            spriteBatch.End();
        }
    }
}
