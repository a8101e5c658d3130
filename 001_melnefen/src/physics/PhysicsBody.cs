/*
 * Names a Farseer physics body together with its collision geometries. Position and Rotation read
 * straight from the body, so they follow the simulation.
 */
using System.Collections.Generic;

using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;

namespace melnefen.physics
{
    public class PhysicsBody
    {
        #region Fields
        private string _name;
        private Body _body;
        private List<Geom> _geomList;
        #endregion

        /// <summary>
        /// Leaves the name and body null and creates only the geometry list, so Position and
        /// Rotation throw a NullReferenceException on an instance made this way.
        /// </summary>
        public PhysicsBody()
        {
            _geomList = new List<Geom>();
        }

        public PhysicsBody(string name, Body body, List<Geom> geomList)
        {
            _name = name;
            _body = body;
            // The list is stored, not copied, so the caller's later changes show through GeomList.
            _geomList = geomList;
        }

        public string Name
        {
            get { return _name; }
        }

        public Vector2 Position
        {
            get { return _body.Position; }
        }

        public float Rotation
        {
            get { return _body.Rotation; }
        }

        public Body Body
        {
            get { return _body; }
        }

        public List<Geom> GeomList
        {
            get { return _geomList; }
        }
    }
}
