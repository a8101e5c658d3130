using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace SedohrProcessorLib
{
    /// <summary>
    /// A simple object: its name and the asset name of its simple entity.
    /// </summary>
    public class SimpleObjectInfo
    {
        public string Name { get; set; }
        public string Entity { get; set; }
    }

    /// <summary>
    /// Writes a simple object in the order SimpleObjectReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class SimpleObjectWriter : ContentTypeWriter<SimpleObjectInfo>
    {
        protected override void Write(ContentWriter output, SimpleObjectInfo value)
        {
            output.Write(value.Name);
            output.Write(value.Entity);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "sedohr.objects.SimpleObjectReader, sedohr";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "sedohr.objects.SimpleObject, sedohr";
        }
    }
}
