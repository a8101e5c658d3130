/*
 * Holds a level as its list of layers and turns it into compiled content: LevelWriter writes the
 * layer list as one object and names the runtime reader and type that load it in the game.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace SedohrProcessorLib
{
    /// <summary>
    /// A level: the list of its layers.
    /// </summary>
    public class LevelInfo
    {
        public List<LayerInfo> Layers { get; set; }
    }

    /// <summary>
    /// Writes the layer list LevelReader reads.
    /// </summary>
    [ContentTypeWriter]
    public class LevelWriter : ContentTypeWriter<LevelInfo>
    {
        protected override void Write(ContentWriter output, LevelInfo value)
        {
            // Only this list is written, so the runtime reader must read back exactly one list.
            output.WriteObject(value.Layers);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            // Each name is "type, assembly" and must match the game's classes.
            return "sedohr.LevelReader, sedohr";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "sedohr.Level, sedohr";
        }
    }
}
