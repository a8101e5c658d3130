/*
 * Keeps one shared physics context per process: a Farseer PhysicsSimulator plus a registry of
 * PhysicsBody objects keyed by name. Callers reach it through getSingleton, call initialize to
 * build and tune the simulator, register bodies with addPhysicsBody, then call update each frame
 * to step the simulation.
 */
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace melnefen.physics
{
    public class PhysicsManager
    {
        #region Singleton 
        private static volatile PhysicsManager _instance;
        private static object _syncRoot = new Object();

        public static PhysicsManager getSingleton
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                            _instance = new PhysicsManager();
                    }
                }
                return _instance;
            }
        }
        #endregion

        private PhysicsSimulator _physicsSimulator;
        private Vector2 _gravity;
        private Dictionary<String, PhysicsBody> _physicsBodies;
        private Dictionary<String, FarseerGames.FarseerPhysics.Dynamics.Joint> _joints;

        public PhysicsManager()
        {
            _physicsBodies = new Dictionary<string, PhysicsBody>();
            _joints = new Dictionary<string, FarseerGames.FarseerPhysics.Dynamics.Joint>();
        }

        /// <summary>
        /// Must run before update, which calls into the simulator created here.
        /// </summary>
        public void initialize(Vector2 gravity)
        {
            _physicsSimulator = new PhysicsSimulator(gravity);
            _physicsSimulator.MaxContactsToDetect = 5;
            _physicsSimulator.MaxContactsToResolve = 2;
			_physicsSimulator.Iterations = 10;
			_physicsSimulator.BiasFactor = 0.4f;

            _gravity = gravity;
        }

        public PhysicsBody addPhysicsBody(String name, Body body, List<Geom> geomList)
        {
            // A repeated name returns the stored body reset to the origin, at rest, unrotated and
            // with forces cleared; the body and geometry list passed in are then ignored.
            if (!_physicsBodies.ContainsKey(name))
            {
                PhysicsBody physicsBody = new PhysicsBody(name, body, geomList);
                _physicsBodies.Add(name, physicsBody);
                return physicsBody;
            }
            else
            {
                _physicsBodies[name].Body.LinearVelocity = Vector2.Zero;
                _physicsBodies[name].Body.Position = Vector2.Zero;
                _physicsBodies[name].Body.Rotation = 0;
                _physicsBodies[name].Body.ClearForce();
                return _physicsBodies[name];
                
            }
        }

        public void update(float elapsedTime)
        {
            _physicsSimulator.Update(elapsedTime);
        }

        public PhysicsSimulator PhysicsSimulator
        {
            get { return _physicsSimulator; }
        }

        public Vector2 Gravity
        {
            get { return _gravity; }
            set { _gravity = value; }
        }
    }

}
