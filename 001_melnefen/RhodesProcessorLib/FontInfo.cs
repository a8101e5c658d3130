using System.Collections.Generic;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace RhodesProcessorLib
{
    /// <summary>
    /// A glyph: its character code, the page it is on, its rectangle there, its bearing and its
    /// advance.
    /// </summary>
    public class FontCharacterInfo
    {
        public int Id { get; set; }
        public int ImageID { get; set; }
        public int XPosition { get; set; }
        public int YPosition { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int LeftSideBearing { get; set; }
        public int AdvancedWidth { get; set; }
    }

    /// <summary>
    /// The pen moves by Amount between the character codes Left and Right.
    /// </summary>
    public class FontKerningInfo
    {
        public int Left { get; set; }
        public int Right { get; set; }
        public int Amount { get; set; }
    }

    /// <summary>
    /// A bitmap font: the texture asset of each page (page index = ImageID), the glyphs and the
    /// kerning pairs.
    /// </summary>
    public class FontInfo
    {
        public List<string> Pages { get; set; }
        public List<FontCharacterInfo> Characters { get; set; }
        public List<FontKerningInfo> Kernings { get; set; }
    }

    /// <summary>
    /// Writes a font in the order FontReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class FontWriter : ContentTypeWriter<FontInfo>
    {
        protected override void Write(ContentWriter output, FontInfo value)
        {
            output.Write(value.Pages.Count);
            foreach (string page in value.Pages)
            {
                output.Write(page);
            }
            output.Write(value.Characters.Count);
            foreach (FontCharacterInfo c in value.Characters)
            {
                output.Write((char)c.Id);
                output.Write(c.ImageID);
                output.Write(c.XPosition);
                output.Write(c.YPosition);
                output.Write(c.Width);
                output.Write(c.Height);
                output.Write(c.LeftSideBearing);
                output.Write(c.AdvancedWidth);
            }
            output.Write(value.Kernings.Count);
            foreach (FontKerningInfo k in value.Kernings)
            {
                output.Write((char)k.Left);
                output.Write((char)k.Right);
                output.Write(k.Amount);
            }
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "melnefen.graphics.FontReader, melnefen";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "melnefen.graphics.Font, melnefen";
        }
    }
}
