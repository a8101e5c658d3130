/*
 * Builds a SimpleEntity from compiled content by reading its fields in a fixed order, so the read
 * sequence here must match the order in which the content was written. It first creates the sprite
 * through SpriteManager, then a rectangle or circle Body, and then one collision Geom per
 * CollisionInfo. All the geoms share the same collision settings and are tagged with the entity
 * name. The body and geoms are registered with PhysicsManager, and the resulting PhysicsBody and
 * sprite are wrapped in the entity, whose active flag is applied last.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Enums;
using melnefen.graphics;
using melnefen.physics;
using RhodesProcessorLib;

namespace melnefen.engine
{
    public class SimpleEntityReader : ContentTypeReader<SimpleEntity>
    {
        protected override SimpleEntity Read(ContentReader input, SimpleEntity existingInstance)
        {
            SimpleEntity simple;
            String name = input.ReadString();
            Vector2 pos = input.ReadObject<Vector2>();
            float rot = input.ReadSingle();
            bool active = input.ReadBoolean();
            // Writes the active flag to the console output.
            System.Console.Out.WriteLine(active);
            String spriteMapName = input.ReadString();
            // Strips every ".spritemap" occurrence from the name before it is passed to
            // SpriteManager.
            spriteMapName = spriteMapName.Replace(".spritemap", "");
            bool cycle = input.ReadBoolean();
            String playAnimation = input.ReadString();

            // SpriteManager keys sprites by the entity name, so a name that is already loaded
            // returns the existing sprite and the sprite map name is ignored. Its cycle,
            // animation, position and rotation are then overwritten here.
            Sprite sprite = SpriteManager.getSingleton.load(name, spriteMapName);
            sprite.Cycle = cycle;
            sprite.setAnimation(playAnimation);
            sprite.Position = pos;
            sprite.Rotation = rot;

            float mass = input.ReadSingle();
            // This float is read and discarded so that the following fields stay aligned with the
            // stream.
            input.ReadSingle();

            bool ignoreGravity = input.ReadBoolean();
            bool isStatic = input.ReadBoolean();
            BodyInfo bodyInfo = input.ReadObject<BodyInfo>();

            Body body;
            // Only rectangle and circle bodies are built, with the mass read above. Any other
            // BodyInfo type throws.
            if (bodyInfo.Type == BodyInfo.BodyType.RECTANGLE)
            {
                RectangleBodyInfo rectangleBodyInfo = (RectangleBodyInfo)bodyInfo;
                body = BodyFactory.Instance.CreateRectangleBody(PhysicsManager.getSingleton.PhysicsSimulator, rectangleBodyInfo.Width, rectangleBodyInfo.Height, mass);
            }
            else if (bodyInfo.Type == BodyInfo.BodyType.CIRCLE)
            {
                CircleBodyInfo circleBodyInfo = (CircleBodyInfo)bodyInfo;
                body = BodyFactory.Instance.CreateCircleBody(PhysicsManager.getSingleton.PhysicsSimulator, circleBodyInfo.Radius, mass);
            }
            else
            {
                throw new System.Exception("EntityReader::Read - Invalid BodyInfo type");
            }

            body.Tag = name;
            // The body starts at the same position and rotation as the sprite.
            body.Position = pos;
            body.Rotation = rot;
            body.IsStatic = isStatic;
            body.IgnoreGravity = ignoreGravity;

            bool collisionEnabled = input.ReadBoolean();
            CollisionCategories collisionCategories = input.ReadObject<CollisionCategories>();
            CollisionCategories collidesWith = input.ReadObject<CollisionCategories>();
            bool collisionResponseEnabled = input.ReadBoolean();
            float frictionCoefficient = input.ReadSingle();
            List<CollisionInfo> collisionInfoList = input.ReadObject<List<CollisionInfo>>();

            List<Geom> geomList = new List<Geom>();

            Geom geom;
            foreach (CollisionInfo collisionInfo in collisionInfoList)
            {
                // The shape is chosen by exact runtime type, so a subclass of these infos falls
                // through to the exception.
                if (collisionInfo.GetType() == typeof(RectangleCollisionInfo))
                {
                    RectangleCollisionInfo rectInfo = (RectangleCollisionInfo)collisionInfo;
                    geom = GeomFactory.Instance.CreateRectangleGeom(PhysicsManager.getSingleton.PhysicsSimulator, body, rectInfo.Width, rectInfo.Height, collisionInfo.Offset, collisionInfo.RotationOffset);
                }
                else if (collisionInfo.GetType() == typeof(CircleCollisionInfo))
                {
                    CircleCollisionInfo circleInfo = (CircleCollisionInfo)collisionInfo;
                    geom = GeomFactory.Instance.CreateCircleGeom(PhysicsManager.getSingleton.PhysicsSimulator, body, circleInfo.Radius, circleInfo.Edges, collisionInfo.Offset, collisionInfo.RotationOffset);
                }
                else if (collisionInfo.GetType() == typeof(PolygonCollisionInfo))
                {
                    PolygonCollisionInfo polygonInfo = (PolygonCollisionInfo)collisionInfo;
                    geom = GeomFactory.Instance.CreatePolygonGeom(PhysicsManager.getSingleton.PhysicsSimulator, body, new Vertices(polygonInfo.Vertices.ToArray()), collisionInfo.Offset, collisionInfo.RotationOffset, polygonInfo.CollisionGridCellSize);
                }
                else
                {
                    throw new System.Exception("EntityReader::Read - Invalid CollisionInfo type");
                }

                // Each geom gets the same tag and the collision settings read once above for the
                // whole entity. An empty list leaves the body with no geoms.
                geom.Tag = name;
                geom.CollisionEnabled = collisionEnabled;
                geom.CollisionCategories = collisionCategories;
                geom.CollidesWith = collidesWith;
                geom.CollisionResponseEnabled = collisionResponseEnabled;
                geom.FrictionCoefficient = frictionCoefficient;

                geomList.Add(geom);
            }

            // The body is registered under the entity name only after all of its geoms exist.
            PhysicsBody physicsBody = PhysicsManager.getSingleton.addPhysicsBody(name, body, geomList);


            simple = new SimpleEntity(name, physicsBody, sprite);
            // The active flag is applied after construction, through the SimpleEntity property.
            simple.Active = active;

            return simple;
        }
    }
}
