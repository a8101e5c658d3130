using System;
using System.Collections.Generic;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;

namespace melnefen.graphics
{
    /// <summary>
    /// Hands out particle engines and updates every one it handed out. ParticleManager is a
    /// singleton object.
    /// </summary>
    public class ParticleManager
    {
        private static object _syncRoot = new Object();
        private static volatile ParticleManager _instance;

        private List<ParticleEngine> _engines;

        private ParticleManager()
        {
            _engines = new List<ParticleEngine>();
        }

        public static ParticleManager getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new ParticleManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Every call hands out a new engine whose emitters are clones of those of the file's
        /// engine (which the content manager reads once and keeps). The clones start inactive;
        /// the name only labels the engine.
        /// </summary>
        public ParticleEngine load(string name, string file)
        {
            ParticleEngine source = GraphicsCore.getSingleton.Content.Load<ParticleEngine>(file);
            List<Emitter> emitters = new List<Emitter>();

            foreach (Emitter emitter in source.Emitters)
            {
                if (emitter is PointEmitter)
                {
                    PointEmitter point = null;
                    ((PointEmitter)emitter).clone(ref point);
                    emitters.Add(point);
                }
                else if (emitter is SplineEmitter)
                {
                    SplineEmitter spline = null;
                    ((SplineEmitter)emitter).clone(ref spline);
                    emitters.Add(spline);
                }
                else if (emitter is DirectionalEmitter)
                {
                    DirectionalEmitter directional = null;
                    ((DirectionalEmitter)emitter).clone(ref directional);
                    emitters.Add(directional);
                }
                else
                {
                    SprayEmitter spray = null;
                    ((SprayEmitter)emitter).clone(ref spray);
                    emitters.Add(spray);
                }
            }

            ParticleEngine engine = new ParticleEngine(emitters);
            _engines.Add(engine);
            return engine;
        }

        public void update(float elapsedTime)
        {
            foreach (ParticleEngine engine in _engines)
            {
                engine.Update(elapsedTime);
            }
        }
    }
}
