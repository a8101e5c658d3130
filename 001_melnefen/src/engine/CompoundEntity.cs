/*
 * Groups named SimpleEntity parts joined by physics joints so they can be updated, switched on or
 * off, and broken apart as one unit. Each part name keys both the entity map and a list of the
 * joints touching that part, so a joint linking two parts appears in both parts' lists. seperate
 * uses those lists to detach a piece and to release any neighbour left with no joints. Released
 * parts are handed to EntityManager, and their joints are taken out of the physics simulator.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using melnefen.physics;


namespace melnefen.engine
{
    public class CompoundEntity : Entity
    {   
        private SortedDictionary<String, SimpleEntity> _entities;
        /// <summary>
        /// Per part name, the joints attached to that part. seperate looks up the list of the other
        /// part of each revolute or angle joint, so a linking joint must be listed under both
        /// parts.
        /// </summary>
        private SortedDictionary<String, List<Joint>> _joints;

        public CompoundEntity(String name) : base(name) {
            _entities = new SortedDictionary<String, SimpleEntity>();
            _joints = new SortedDictionary<String, List<Joint>>();
        }

        /// <summary>
        /// Keeps the given dictionaries themselves rather than copies, so changes made by the
        /// caller or by this entity are seen by both.
        /// </summary>
        public CompoundEntity(String name, SortedDictionary<String, SimpleEntity> entities, SortedDictionary<String, List<Joint>> joints)
            : base(name)
        {
            _entities = entities;
            _joints = joints;
        }

        /// <summary>
        /// Returns null rather than throwing when no part has that name.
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
            // An inactive compound updates nothing, and parts whose body is static are skipped
            // below.
            if (!_active) return;

            foreach (SimpleEntity e in _entities.Values)
            {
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
            List<SimpleEntity> l = new List<SimpleEntity>();

            // Throws KeyNotFoundException if the named part has no joint list, for example when it
            // has already been separated.
            List<Joint> pieceJoints = _joints[name];
            _joints.Remove(name);
            foreach (Joint j in pieceJoints)
            {
                if (j.GetType() == typeof(RevoluteJoint))
                {
                    String neighbourTag = (String)((RevoluteJoint)j).Body1.Tag;
                    // Body tags may hold a path, and only the text after the last '/' is the part
                    // name, so "car/wheel" yields "wheel". If Body1 is the piece itself, the
                    // neighbour is Body2.
                    if (neighbourTag.Substring(neighbourTag.LastIndexOf('/') + 1) == name)
                    {
                        neighbourTag = (String)((RevoluteJoint)j).Body2.Tag;
                    }
                    String neighbourName = neighbourTag.Substring(neighbourTag.LastIndexOf('/') + 1);
                    List<Joint> jlist = _joints[neighbourName];
                    jlist.Remove(j);
                    // A neighbour whose last joint is gone is released: its body tag becomes the
                    // bare name, it is registered with EntityManager, added to the result and
                    // dropped from this compound.
                    if (jlist.Count == 0)
                    {
                        _joints.Remove(neighbourName);
                        _entities[neighbourName].PhysicsBody.Body.Tag = neighbourName;
                        EntityManager.getSingleton.addSimple(_entities[neighbourName]);
                        l.Add(_entities[neighbourName]);
                        _entities.Remove(neighbourName);
                    }
                }
                else if (j.GetType() == typeof(AngleJoint))
                {
                    String neighbourTag = (String)((AngleJoint)j).Body1.Tag;
                    if (neighbourTag.Substring(neighbourTag.LastIndexOf('/') + 1) == name)
                    {
                        neighbourTag = (String)((AngleJoint)j).Body2.Tag;
                    }
                    String neighbourName = neighbourTag.Substring(neighbourTag.LastIndexOf('/') + 1);
                    List<Joint> alist = _joints[neighbourName];
                    alist.Remove(j);
                    if (alist.Count == 0)
                    {
                        _joints.Remove(neighbourName);
                        _entities[neighbourName].PhysicsBody.Body.Tag = neighbourName;
                        EntityManager.getSingleton.addSimple(_entities[neighbourName]);
                        l.Add(_entities[neighbourName]);
                        _entities.Remove(neighbourName);
                    }
                }
                // Every joint of the piece leaves the simulator, including joint types other than
                // RevoluteJoint and AngleJoint, which are not removed from neighbour lists.
                PhysicsManager.getSingleton.PhysicsSimulator.Remove(j);
            }
            // The named piece itself is released last, so it is the final element of the returned
            // list.
            _entities[name].PhysicsBody.Body.Tag = name;
            EntityManager.getSingleton.addSimple(_entities[name]);
            l.Add(_entities[name]);
            _entities.Remove(name);

            return l;
        }

        public SortedDictionary<String, SimpleEntity>.ValueCollection Entities
        {
            get { return _entities.Values; }
        }

        public bool Active
        {
            get { return _active; }
            // Setting the flag also sets it on every current part.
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
