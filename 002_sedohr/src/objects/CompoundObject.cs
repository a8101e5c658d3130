/*
 * Wraps a CompoundEntity as a game object that loses parts to projectile hits. The constructor
 * attaches collisionCallback to every geometry of every part. Each hit is filtered, measured as
 * force along the line between the two bodies, and compared with that part's tension threshold.
 * When hits wear a part's health down to zero or below, EntityManager splits the part off, and the
 * fragments go to the ObjectManager set through Parent as new SimpleObjects. The tension and
 * health dictionaries are the caller's own instances and are changed in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using melnefen.engine;
using FarseerGames.FarseerPhysics.Collisions;

namespace sedohr.objects
{
    class CompoundObject : Object
    {
        private CompoundEntity _compound;
        /// <summary>
        /// Per-part thresholds keyed by the second segment of a body tag; collisionCallback ignores
        /// any part that has no entry here.
        /// </summary>
        private Dictionary<string, int> _tension;
        /// <summary>
        /// Per-part health under the same keys as _tension; each hit above the threshold takes 20.
        /// </summary>
        private Dictionary<string, int> _health;
        /// <summary>
        /// Set only through Parent; it must be assigned before any part's health reaches zero,
        /// because that path calls into it.
        /// </summary>
        private ObjectManager _parent;

        public CompoundObject(string name, CompoundEntity compound,
            Dictionary<string, int> tension, Dictionary<string, int> health)
            : base(name)
        {
            _tension = tension;
            _health = health;
            _compound = compound;
            foreach (SimpleEntity simple in _compound.Entities)
            {
                foreach (Geom geom in simple.PhysicsBody.GeomList)
                {
                    geom.CollisionHandler += new Geom.CollisionHandlerDelegate(collisionCallback);
                }
            }
        }

        public override void update(float elapsedTime)
        {

        }

        public override bool collisionCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            // check that something hit the object
            Vector2 vForce = geometry2.Body.Force;
            // If the other body carries no force, the contact is not treated as a hit.
            if (vForce.Length() == 0)
            {
                return true;
            }

            // check that it is a projectile
            if (!Convert.ToString(geometry2.Body.Tag).Contains("projectile"))
            {
                return true;
            }

            // Body tags are split on '/'; only tags with exactly two segments go on, and the
            // second segment names the part, so a tag a/b looks up b.
            String[] vNames = ((String)geometry1.Body.Tag).Split('/');

            Console.Out.WriteLine((String)geometry1.Body.Tag + " - " + (String)geometry2.Body.Tag);

            if (vNames.Length != 2)
            {
                return true;
            }

            if (!_tension.ContainsKey(vNames[1]))
            {
                return true;
            }

            // tension calculations
            Vector2 vVelDir = geometry2.Body.Force;
            vVelDir.Normalize();
            Vector2 vSurfaceNorm = geometry2.Body.Position - geometry1.Body.Position;
            vSurfaceNorm.Normalize();
            float fHitTension = Math.Abs(geometry2.Body.Force.Length() *
                Vector2.Dot(vVelDir, vSurfaceNorm));

            Console.Out.WriteLine(fHitTension);
            if (_tension[vNames[1]] < fHitTension)
            {
                // Health drops by a fixed 20 per qualifying hit; starting at 50 it goes to 30, 10,
                // then -10, and the part is separated on that third hit.
                _health[vNames[1]] -= 20;
                if (_health[vNames[1]] <= 0)
                {
                    // health is now 0, this block seperates and removes the simple under attack
                    List<SimpleEntity> fragments = EntityManager.getSingleton.seperateCompound(
                        (String) geometry1.Body.Tag);

                    foreach (SimpleEntity simple in fragments)
                    {
                        foreach (Geom geom in simple.PhysicsBody.GeomList)
                        {
                            // Removing a new delegate with the same method and target detaches the
                            // handler added in the constructor, so the fragments stop calling this
                            // object.
                            geom.CollisionHandler -= new Geom.CollisionHandlerDelegate(collisionCallback);
                        }


                        _parent.addSimple(new SimpleObject(simple.Name, simple));
                    }

                    // Once every part has been split off, the whole object is removed from the
                    // parent under its own name.
                    if (_compound.Entities.Count == 0)
                    {
                        _parent.removeCompound(_name);
                    }

                    // Dropping the keys makes later hits on this part stop at the ContainsKey
                    // check.
                    _tension.Remove(vNames[1]);
                    _health.Remove(vNames[1]);
                }
            }

            return true;
        }

        public SimpleEntity getSimpleEntity(String name)
        {
            return _compound.getSimple(name);
        }

        public bool Active
        {
            get
            {
                return _active;
            }

            // The value goes to the entity and is kept for the getter.
            set
            {
                _active = value;
                _compound.Active = value;
            }
        }

        public ObjectManager Parent
        {
            set { _parent = value; }
        }

        public CompoundEntity Compound
        {
            get
            {
                return _compound;
            }
        }

    }
}
