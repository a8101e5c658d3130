/*
 * Creates a timed splash area: a static circular sensor body registered with the physics manager
 * and added to the caller's dictionary. Its geoms report contacts to the supplied handler. The
 * name comes from the dictionary's count at creation. update counts a timer down and asks
 * ExplosionManager to remove the explosion by that name once EXPLOSION_TIME seconds have passed.
 */
using Microsoft.Xna.Framework;
using melnefen.graphics;
using melnefen.physics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using System.Collections.Generic;
using System;


namespace sedohr.weapon
{
    class Explosion
    {
        /// <summary>
        /// Seconds an explosion lasts before update requests its removal.
        /// </summary>
        public const float EXPLOSION_TIME = 2.0f;

        protected float _timer;
        protected String _name;

        public String name
        {
            get { return _name; }
        }

        //splashBody is used to make the body, using the tag "splash_body{number}" our splash will be searchable in the ExplosionManager.
        public Explosion(Dictionary<String, PhysicsBody> splashBodies,Vector2 position,float splash, Geom.CollisionHandlerDelegate funct)
        {
            // With three bodies already in the dictionary, the name is "splash_3". It serves as
            // both the physics body name and the dictionary key.
            _name = "splash_" + splashBodies.Count;

            Body b = BodyFactory.Instance.CreateCircleBody(PhysicsManager.getSingleton.PhysicsSimulator, splash, 1);
            b.Tag = "splash_" + splashBodies.Count;
            b.IsStatic = true;
            b.Position = position;
            //splash is the "circleradius is the size of the collision,the splash is the radius of the circle
            Geom g = GeomFactory.Instance.CreateCircleGeom(PhysicsManager.getSingleton.PhysicsSimulator, b, splash, Convert.ToInt32(splash * 3));
            // The circle geom has splash * 3 vertices, 60 for a splash of 20. Enabled collision
            // without response makes it a sensor.
            g.Tag = b.Tag = "splash_" + splashBodies.Count;

            g.CollisionEnabled = true;
            g.CollisionResponseEnabled = false;


            List<Geom> geoms = new List<Geom>();
            geoms.Add(g);
            PhysicsBody body = PhysicsManager.getSingleton.addPhysicsBody("splash_" + splashBodies.Count, b, geoms);

            // The registered body's geom tags become "splash_body" plus the count, and each passes
            // its contacts to funct.
            foreach (Geom gg in body.GeomList)
            {
                gg.Tag = "splash_body" + splashBodies.Count;
                gg.CollisionHandler += funct;
            }
            splashBodies.Add(_name, body);
            _timer = EXPLOSION_TIME;
        }
        public void update(float elapsedTime)
        {
            _timer -= elapsedTime;
            // Removal is requested on every update once the timer reaches zero or below.
            if (_timer <= 0)
            {
                ExplosionManager.getSingleton.remove(_name);
            }
            
        }
    }
}
