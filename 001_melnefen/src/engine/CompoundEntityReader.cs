using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using melnefen.physics;
using RhodesProcessorLib;

namespace melnefen.engine
{
    /// <summary>
    /// Content pipeline reader that builds a CompoundEntity: its parts are simple entities read
    /// like any other, then joined. Both dictionaries are keyed by the part's short name, and each
    /// part's body tag is "compound/part", as CompoundEntity.seperate expects.
    /// </summary>
    public class CompoundEntityReader : ContentTypeReader<CompoundEntity>
    {
        protected override CompoundEntity Read(ContentReader input, CompoundEntity existingInstance)
        {
            String name = input.ReadString();
            SortedDictionary<String, SimpleEntity> entities = new SortedDictionary<String, SimpleEntity>();
            SortedDictionary<String, List<Joint>> joints = new SortedDictionary<String, List<Joint>>();

            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // The part keeps its short name for its sprite and physics body; only the body tag
                // carries the compound path until the part is separated.
                SimpleEntity simple = input.ReadObject<SimpleEntity>();
                simple.PhysicsBody.Body.Tag = name + "/" + simple.Name;
                entities.Add(simple.Name, simple);
            }

            List<JointInfo> jointInfoList = input.ReadObject<List<JointInfo>>();
            foreach (JointInfo jointInfo in jointInfoList)
            {
                Body body1 = entities[jointInfo.Body1].PhysicsBody.Body;
                Body body2 = entities[jointInfo.Body2].PhysicsBody.Body;

                Joint joint;
                if (jointInfo.Type == JointInfo.JointType.REVOLUTE)
                {
                    joint = JointFactory.Instance.CreateRevoluteJoint(PhysicsManager.getSingleton.PhysicsSimulator, body1, body2, jointInfo.Anchor);
                }
                else
                {
                    joint = JointFactory.Instance.CreateAngleJoint(PhysicsManager.getSingleton.PhysicsSimulator, body1, body2);
                }

                // Each joint is listed under both parts it connects.
                foreach (String part in new String[] { jointInfo.Body1, jointInfo.Body2 })
                {
                    if (!joints.ContainsKey(part))
                    {
                        joints.Add(part, new List<Joint>());
                    }
                    joints[part].Add(joint);
                }
            }

            return new CompoundEntity(name, entities, joints);
        }
    }
}
