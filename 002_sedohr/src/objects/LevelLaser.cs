/*
 * Loads a level entity by name and damages whatever touches it. The constructor loads the entity
 * from the assets/entities/level/ path plus the name through EntityManager and attaches
 * collisionCallback to each of its geometries; update does nothing. On contact, a geometry tagged
 * player1 to player4 gets 101 damage through PlayerManager, and a Cat6 geometry whose tag is a key
 * in ObjectManager.Simples gets 201.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using rhodes.audio;
using melnefen.engine;
using rhodes.input;

using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Enums;

using sedohr.player;

namespace sedohr.objects
{
    class LevelLaser
    {

        private String _name;
        private SimpleEntity _entity;
        private PlayerManager _playerManager;
        private ObjectManager _objectManager;

        public String Name
        {
            get
            {
                return _name;
            }

            // Setting a new name does not reload the entity.
            set
            {
                _name = value;
            }
        }

        public SimpleEntity Entity
        {
            get
            {
                return _entity;
            }

            set
            {
                _entity = value;
            }
        }

        public LevelLaser(String name, PlayerManager playerManager, ObjectManager objectManager)
        {
            this._name = name;
            this._playerManager = playerManager;
            this._objectManager = objectManager;
           _entity = EntityManager.getSingleton.loadSimple("assets/entities/level/" + this._name);
            foreach (Geom geom in _entity.PhysicsBody.GeomList)
            {
                geom.CollisionHandler +=new Geom.CollisionHandlerDelegate(collisionCallback);
            }
        }

        public void update(float elapsedTime)
        {
           
        }

        /// <summary>
        /// The target is chosen by the other geometry's own tag, not its body's tag; a null tag
        /// becomes an empty string and matches neither branch. Every contact returns true.
        /// </summary>
        public bool collisionCallback(Geom g1, Geom g2, ContactList contactList)
        {
            string strName = Convert.ToString(g2.Tag);

            if (strName.Equals("player1") || strName.Equals("player2") || strName.Equals("player3") || strName.Equals("player4"))
            {
                _playerManager.Players[strName].takeDamage(101f);
            }
            else if (g2.CollisionCategories == CollisionCategories.Cat6 &&
                _objectManager.Simples.ContainsKey(strName))
            {
                _objectManager.Simples[strName].takeDamage(201f);
            }
            return true;
        }
    }
}
