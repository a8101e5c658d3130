using System.Collections.Generic;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace SedohrProcessorLib
{
    /// <summary>
    /// A compound object: its name, the asset name of its compound entity, and the tension
    /// threshold and health of each breakable part, keyed by the part's short name.
    /// </summary>
    public class CompoundObjectInfo
    {
        public string Name { get; set; }
        public string Entity { get; set; }
        public Dictionary<string, int> Tension { get; set; }
        public Dictionary<string, int> Health { get; set; }
    }

    /// <summary>
    /// Writes a compound object in the order CompoundObjectReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class CompoundObjectWriter : ContentTypeWriter<CompoundObjectInfo>
    {
        protected override void Write(ContentWriter output, CompoundObjectInfo value)
        {
            output.Write(value.Name);
            output.Write(value.Entity);
            output.WriteObject(value.Tension);
            output.WriteObject(value.Health);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "sedohr.objects.CompoundObjectReader, sedohr";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "sedohr.objects.CompoundObject, sedohr";
        }
    }
}
