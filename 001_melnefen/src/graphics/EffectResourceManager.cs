/*
 * Keeps one lazily created, process-wide cache of effects, and its constructor seeds it with a
 * BasicEffect under "BasicEffect". That effect needs GraphicsCore's device, so the first access
 * must come after the device exists.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    class EffectResourceManager : ResourceManager<Effect>
    {
        private static volatile EffectResourceManager _instance;
        private static object _syncRoot = new Object( );

        private EffectResourceManager( )
        {
            _resources.Add( "BasicEffect", new BasicEffect( GraphicsCore.getSingleton.Graphics.GraphicsDevice ) );
        }

        public static EffectResourceManager getSingleton
        {
            get
            {
                // The outer test skips the lock once the instance is built, and the inner test
                // stops two racing threads from each constructing one. Volatile publishes the
                // finished reference to other threads.
                if ( _instance == null )
                {
                    
                        lock ( _syncRoot )
                        {
                            if ( _instance == null )
                            {
                                _instance = new EffectResourceManager( );
                            }
                        }
                    
                }

                return _instance;
            }
        }
    }
}
