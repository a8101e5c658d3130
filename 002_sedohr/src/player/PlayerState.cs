

/*
 * Abstract base for one player state: each subclass keeps a back-reference to its Player and a
 * name, and implements update, handle, enter and exit, plus callbacks for physics collisions and
 * animation events.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics.Collisions;

namespace sedohr.player
{
    abstract class PlayerState
    {
        protected Player _player;
        /// <summary>
        /// Not set by the constructor, so it stays null until Name is assigned.
        /// </summary>
        protected string _name;
        
        abstract public void update(float elapsedTime);
        abstract public void handle();
        abstract public void enter();
        abstract public void exit();

        /// <summary>
        /// Takes the two colliding geometries and their contact list, and returns a bool to the
        /// caller.
        /// </summary>
        abstract public bool collisionCallback(Geom g1, Geom g2, ContactList cl);
        abstract public void animationCallback(string animation);

        public PlayerState(Player player)
        {
            _player = player;
        }

        public Player Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }        
    }
}
