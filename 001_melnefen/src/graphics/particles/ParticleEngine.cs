using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using melnefen.graphics.particles.emitters;


namespace melnefen.graphics.particles
{
    /// <summary>
    /// Drives a shared list of emitters. It renders them, updates them by concrete type, and can
    /// move them to follow a sprite.
    /// </summary>
    public class ParticleEngine
    {

        private Sprite.PositionChangedDelegate _positionDelegate;

        /// <summary>
        /// _emitterList is the emitter list of every emitter created thus far.
        /// 
        /// This can be used to loop over the particle engine's list to
        /// read/updates each emitter individually.
        /// </summary>
        private List<Emitter> _emitterList;

        /// <summary>
        /// Retrieves the current emitter list.
        /// </summary>
        public List<Emitter> Emitters
        {
            get { return _emitterList; }
        }

        /// <summary>
        /// The list is kept by reference, so emitters the caller adds or removes later are seen
        /// here.
        /// </summary>
        public ParticleEngine(List<Emitter> emitterList)
        {
            // Keeps a reference to the given emitter list
            _emitterList = emitterList;
        }


        /// <summary>
        /// Renders the particle emitters
        /// 
        /// (draws the particles)
        /// </summary>
        /// <param name="type">Usage type of the render call - controls how the graphics are drawn and what can overlap with them</param>
        /// <param name="effect">Drawn using a shader - if one exists. Should only be used for special circumstances as no mode checking is provided.</param>
        public void render(byte type, Effect effect, Vector2 offset, Vector2 zoom)
        {
            SpriteBatch spriteBatch = GraphicsCore.getSingleton.SpriteBatch;
            foreach (Emitter emitter in _emitterList)
            {
                // With an effect, every batch uses alpha blending. Without one, each emitter's own
                // blend mode is used.
                if (effect != null) {
                    // Each emitter gets its own Begin/End pair so that its blend mode applies only
                    // to its own particles.
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                } else {
                    spriteBatch.Begin(emitter.blendEffect);
                }
                emitter.render(type, effect, offset, zoom);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Updates the emitter. Is a generalized call because it has to work with all emitters.
        /// </summary>
        /// <param name="elapsedTime">Time since last call</param>
        public void Update(float elapsedTime)
        {
            foreach (Emitter emitter in _emitterList)
            {
                // Dispatch is by concrete type. Any emitter that is not point, spline or
                // directional is cast to SprayEmitter, and that cast throws for any other
                // subclass.
                if (emitter is PointEmitter)
                {
                    ((PointEmitter)emitter).Update(elapsedTime);
                }
                else if (emitter is SplineEmitter)
                {
                    ((SplineEmitter)emitter).Update(elapsedTime);
                }
                else if (emitter is DirectionalEmitter)
                {
                    ((DirectionalEmitter)emitter).Update(elapsedTime);
                }
                else
                {
                    ((SprayEmitter)emitter).Update(elapsedTime);
                }
            }
        }


        /// <summary>
        /// register() registers this engine as a handler for the
        /// position changed event of the named sprite.
        /// 
        /// Thus, the particle engine's emitters can remain in the right
        /// positions as sprites are updated (emitters move as the
        /// sprites they are associated with move).
        /// 
        /// </summary>
        /// <param name="spriteName"></param>
        public void register(String spriteName)
        {
            // A name that is not loaded gives null here, and the subscription below then throws.
            Sprite registrant = SpriteManager.getSingleton.get(spriteName);
            this._positionDelegate = new Sprite.PositionChangedDelegate(this.notifyPosition);
            // Each call adds another handler, so registering twice moves the emitters twice per
            // position change.
            registrant.PositionChangedEvent += _positionDelegate;
        }

        /// <summary>
        /// reRegister() makes this engine the only handler for the
        /// position changed event of the named sprite, replacing any
        /// handlers registered before.
        /// </summary>
        /// <param name="spriteName"></param>
        public void reRegister(String spriteName)
        {
            Sprite registrant = SpriteManager.getSingleton.get(spriteName);
            this._positionDelegate = new Sprite.PositionChangedDelegate(this.notifyPosition);
            // Assignment replaces every handler registered earlier, including those of other
            // listeners.
            registrant.PositionChangedEvent = _positionDelegate;
        }

        /// <summary>
        /// This is the actual callback method for sprite position updates
        /// 
        /// When the sprite calls back to the ParticleEngine object, this
        /// object loops through all active emitters and moves them to
        /// the sprite's position.
        /// </summary>
        /// <param name="spriteName">Name of the sprite that moved</param>
        /// <param name="sprite">The sprite that moved</param>
        public void notifyPosition(String spriteName, Sprite sprite)
        {
            foreach (Emitter emitter in _emitterList)
            {
                // Inactive emitters keep their old position and do not catch up when they are
                // reactivated.
                if (emitter.IsActive)
                {
                    if (emitter is PointEmitter)
                    {
                        ((PointEmitter)emitter).EmitterPosition = sprite.Position;
                    }
                    else if (emitter is SplineEmitter)
                    {
                        ((SplineEmitter)emitter).EmitterPosition = sprite.Position;
                    }
                    else if (emitter is DirectionalEmitter)
                    {
                        ((DirectionalEmitter)emitter).EmitterPosition = sprite.Position;
                    }
                    else
                    {
                        ((SprayEmitter)emitter).EmitterPosition = sprite.Position;
                    }
                }
            }
        }

    }
}
