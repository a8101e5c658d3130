using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using melnefen.physics;


namespace melnefen.engine
{
    /// <summary>
    /// Groups named SimpleEntities joined by Farseer joints. Both dictionaries are keyed by the
    /// short piece name, and each joint is listed under every piece it connects.
    /// </summary>
    public class CompoundEntity : Entity
    {   
        private SortedDictionary<String, SimpleEntity> _entities;
        private SortedDictionary<String, List<Joint>> _joints;

        public CompoundEntity(String name) : base(name) {
            _entities = new SortedDictionary<String, SimpleEntity>();
            _joints = new SortedDictionary<String, List<Joint>>();
        }

        /// <summary>
        /// The given dictionaries are kept by reference, not copied, so changes made by seperate
        /// are visible to the caller.
        /// </summary>
        public CompoundEntity(String name, SortedDictionary<String, SimpleEntity> entities, SortedDictionary<String, List<Joint>> joints)
            : base(name)
        {
            _entities = entities;
            _joints = joints;
        }

        /// <summary>
        /// Returns null when no piece has this name.
        /// </summary>
        public SimpleEntity getSimple(String name)
        {
            SimpleEntity simple = null;
            if (_entities.ContainsKey(name))
            {
                simple = _entities[name];
            }

            return simple;
        }
        public override void update(float elapsedTime)
        {
            if (!_active) return;

            foreach (SimpleEntity e in _entities.Values)
            {
                // Static pieces are skipped entirely during update.
                if (!e.PhysicsBody.Body.IsStatic) {
                    e.update(elapsedTime);
                }
            }
        }

        /// <summary>
        /// Breaks up the compoundEntity into smaller entities.
        /// </summary>
        /// <param name="name">The name of the piece you want left.</param>
        public List<SimpleEntity> seperate(String name)
        {
            // Detaches the named piece from every joint it holds. Any neighbour left with no
            // joints becomes a standalone entity. The named piece always ends up in the result
            // list, and it is added last.
            List<SimpleEntity> l = new List<SimpleEntity>();

            String s = name;
            // Throws KeyNotFoundException if the piece has no joint list, and that includes a
            // piece already separated.
            List<Joint> tjoint = _joints[s];
            _joints.Remove(s);
            foreach (Joint j in tjoint)
            {
                if (j.GetType() == typeof(RevoluteJoint))
                {
                    String f = (String)((RevoluteJoint)j).Body1.Tag;
                    // Body tags may hold a longer path. The text after the last '/' is taken as
                    // the neighbour's key; for example, a tag of "ship/wing" gives "wing".
                    if (f.Substring(f.LastIndexOf('/') + 1) == s)
                    {
                        f = (String)((RevoluteJoint)j).Body2.Tag;
                    }
                    String firstName = f.Substring(f.LastIndexOf('/') + 1);
                    List<Joint> jlist = _joints[firstName];
                    jlist.Remove(j);
                    if (jlist.Count == 0)
                    {
                        _joints.Remove(firstName);
                        // The tag is reset to the short name so the piece no longer carries the
                        // compound path once it stands alone.
                        _entities[firstName].PhysicsBody.Body.Tag = firstName;
                        EntityManager.getSingleton.addSimple(_entities[firstName]);
                        l.Add(_entities[firstName]);
                        _entities.Remove(firstName);
                    }
                }
                else if (j.GetType() == typeof(AngleJoint))
                {
                    String sec = (String)((AngleJoint)j).Body1.Tag;
                    if (sec.Substring(sec.LastIndexOf('/') + 1) == s)
                    {
                        sec = (String)((AngleJoint)j).Body2.Tag;
                    }
                    String secName = sec.Substring(sec.LastIndexOf('/') + 1);
                    List<Joint> alist = _joints[secName];
                    alist.Remove(j);
                    if (alist.Count == 0)
                    {
                        _joints.Remove(secName);
                        _entities[secName].PhysicsBody.Body.Tag = secName;
                        EntityManager.getSingleton.addSimple(_entities[secName]);
                        l.Add(_entities[secName]);
                        _entities.Remove(secName);
                    }
                }
                // Every joint is removed from the simulator, whatever its type. Joint types other
                // than revolute and angle do not release their neighbour.
                PhysicsManager.getSingleton.PhysicsSimulator.Remove(j);
            }
            _entities[s].PhysicsBody.Body.Tag = s;
            EntityManager.getSingleton.addSimple(_entities[s]);
            l.Add(_entities[s]);
            _entities.Remove(s);

            return l;
        }

        public SortedDictionary<String, SimpleEntity>.ValueCollection Entities
        {
            get { return _entities.Values; }
        }

        public bool Active
        {
            get { return _active; }
            // Setting Active cascades to every piece that is still part of the compound.
            set
            {
                _active = value;
                foreach (SimpleEntity simple in _entities.Values)
                {
                    simple.Active = value;
                }
            }
        }
    }
}
