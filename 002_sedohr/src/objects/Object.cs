/*
 * Base for game objects that carry a name and an active flag and must supply a per-frame update
 * and a Farseer collision handler.
 */
using System;
using Microsoft.Xna.Framework;
using melnefen.engine;
using FarseerGames.FarseerPhysics.Collisions;

namespace sedohr.objects
{
    abstract class Object
    {
        protected string _name;
        protected bool _active;

        public abstract void update(float elapsedTime);

        public abstract bool collisionCallback(FarseerGames.FarseerPhysics.Collisions.Geom geometry1, FarseerGames.FarseerPhysics.Collisions.Geom geometry2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList);

        public Object(string name)
        {
            _name = name;
            // New objects start active.
            _active = true;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
