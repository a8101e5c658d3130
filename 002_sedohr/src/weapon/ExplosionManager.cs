/*
 * Keeps all live explosions keyed by name and updates them each frame, with a lazily created
 * shared instance. Every explosion is built with the same dictionary of splash physics bodies,
 * which the manager uses to disable a body by name. Removal by name is deferred to the end of
 * update, while removal by object takes effect immediately.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using melnefen.graphics;
using melnefen.physics;

namespace sedohr.weapon
{
    class ExplosionManager
    {
        // -------------------------------
        // singleton stuff 
        private static volatile ExplosionManager instance;
        private static object syncRoot = new Object();
        // -------------------------------
        SortedDictionary<string, Explosion> explosions;
        protected Dictionary<string, PhysicsBody> splashBodies;
        private List<string> removeExplosions;

        public ExplosionManager()
        {
            explosions = new SortedDictionary<string, Explosion>();
            splashBodies = new Dictionary<string, PhysicsBody>();
            removeExplosions = new List<string>();
        }

        public static ExplosionManager getSingleton
        {
            get
            {
                if (instance == null)
                {
                    // Double-checked locking: the volatile field lets the second null check see a
                    // fully constructed instance.
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ExplosionManager();
                    }
                }
                return instance;
            }
        }

        public Explosion createExplosion(Vector2 position, float splash, Geom.CollisionHandlerDelegate funct)
        {
            Explosion explosion = new Explosion(splashBodies, position, splash, funct);
            // SortedDictionary.Add throws ArgumentException if an explosion with the same name is
            // already held.
            explosions.Add(explosion.name, explosion);
            return explosion;
        }


        public void remove(Explosion expl)
        {
            deactivate(expl.name);
            explosions.Remove(expl.name);
        }

        public void remove(string name)
        {
            deactivate(name);
            // The name is queued rather than removed, so this can be called while update
            // enumerates explosions without changing the dictionary mid-loop.
            removeExplosions.Add(name);
        }

        protected void deactivate(string name)
        {
            // The name must be a key in splashBodies, or the indexer throws KeyNotFoundException.
            splashBodies[name].Body.Enabled = false;
        }

        public void update(long elapsedTime)
        {
            foreach (Explosion e in explosions.Values)
            {
                e.update(elapsedTime);
            }

            foreach (string name in removeExplosions)
            {
                explosions.Remove(name);
            }
            removeExplosions.Clear();
        }
    }
}
