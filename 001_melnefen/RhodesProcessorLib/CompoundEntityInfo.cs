using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace RhodesProcessorLib
{
    /// <summary>
    /// A joint between two parts of a compound entity, named by the parts' short names. Anchor is
    /// the world position a revolute joint turns about; an angle joint has none.
    /// </summary>
    public class JointInfo
    {
        public enum JointType { REVOLUTE, ANGLE }

        public JointType Type { get; set; }
        public string Body1 { get; set; }
        public string Body2 { get; set; }
        [ContentSerializer(Optional = true)]
        public Vector2 Anchor { get; set; }
    }

    /// <summary>
    /// A compound entity: simple entities as parts, each named by its short name, and the joints
    /// holding them together.
    /// </summary>
    public class CompoundEntityInfo
    {
        public string Name { get; set; }
        public List<SimpleEntityInfo> Parts { get; set; }
        public List<JointInfo> Joints { get; set; }
    }

    /// <summary>
    /// Writes a compound entity in the order CompoundEntityReader reads it: the name, the part
    /// count, each part as a simple entity object, then the joint list.
    /// </summary>
    [ContentTypeWriter]
    public class CompoundEntityWriter : ContentTypeWriter<CompoundEntityInfo>
    {
        protected override void Write(ContentWriter output, CompoundEntityInfo value)
        {
            output.Write(value.Name);
            output.Write(value.Parts.Count);
            foreach (SimpleEntityInfo part in value.Parts)
            {
                output.WriteObject(part);
            }
            output.WriteObject(value.Joints);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "melnefen.engine.CompoundEntityReader, melnefen";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "melnefen.engine.CompoundEntity, melnefen";
        }
    }
}
