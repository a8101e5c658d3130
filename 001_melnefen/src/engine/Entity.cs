using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using melnefen.physics;


namespace melnefen.engine
{
    /// <summary>
    /// This is an abstract class. It should be inherited.
    /// 
    /// Use this as a base class for your entities.
    /// 
    /// The EntityManager must be called to do updates
    /// in many cases (unless you do it yourself).
    /// </summary>
    public abstract class Entity
    {
        /// <summary>
        /// _name is the name of the entity
        /// _active is when the entity is alive or dead - true = alive, false =
        /// dead. This is used mostly when calling update.
        /// </summary>
        protected string _name;
        protected bool _active;

        /// <summary>
        /// Updates the entity.
        /// </summary>
        public abstract void update(float elapsedTime);

        /// <summary>
        /// New entities start active.
        /// </summary>
        public Entity(string name) {
            _name = name;
            _active = true;
        }

        /// <summary>
        /// Get/Set for entity name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
