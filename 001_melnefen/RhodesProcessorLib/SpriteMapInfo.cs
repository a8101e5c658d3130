using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace RhodesProcessorLib
{
    /// <summary>
    /// A sprite map: its two textures, the frame size, the grid cell of every frame and the named
    /// animations (X first frame, Y end frame, exclusive).
    /// </summary>
    public class SpriteMapInfo
    {
        public string BgElements { get; set; }
        public string FgElements { get; set; }
        public short Width { get; set; }
        public short Height { get; set; }
        public int DefaultId { get; set; }
        public List<Point> FrameCells { get; set; }
        public Dictionary<string, Point> Animations { get; set; }
    }

    /// <summary>
    /// Writes a sprite map in the order SpriteMapReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class SpriteMapWriter : ContentTypeWriter<SpriteMapInfo>
    {
        protected override void Write(ContentWriter output, SpriteMapInfo value)
        {
            output.Write(value.BgElements);
            output.Write(value.FgElements);
            output.Write(value.Width);
            output.Write(value.Height);
            output.Write(value.DefaultId);
            output.WriteObject(value.FrameCells);
            output.WriteObject(value.Animations);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "melnefen.graphics.SpriteMapReader, melnefen";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "melnefen.graphics.SpriteMap, melnefen";
        }
    }
}
