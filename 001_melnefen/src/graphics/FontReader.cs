/*
 * Rebuilds a Font from the stream FontWriter produces: page textures fetched through
 * TextureResourceManager, glyphs keyed by character, and kerning amounts in a table keyed by left
 * then right character. Each section starts with its own count, so the three must be read in
 * exactly this order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    /// <summary>
    /// Reads a bitmap font: the page count, each page's texture asset name; the glyph count, each
    /// glyph's character and TextCharacter fields; the kerning count, each kerning's left and
    /// right characters and amount. Pages are numbered in the order read.
    /// </summary>
    public class FontReader : ContentTypeReader<Font>
    {
        protected override Font Read(ContentReader input, Font existingInstance)
        {
            Dictionary<int, Texture2D> images = new Dictionary<int, Texture2D>();
            int pageCount = input.ReadInt32();
            for (int i = 0; i < pageCount; i++)
            {
                // The key i is the page index that each glyph's imageID refers to, so the first
                // name read is page 0.
                images.Add(i, TextureResourceManager.getSingleton.load(input.ReadString()));
            }

            Dictionary<char, TextCharacter> characters = new Dictionary<char, TextCharacter>();
            int charCount = input.ReadInt32();
            for (int i = 0; i < charCount; i++)
            {
                // ReadChar matches the char FontWriter wrote from the glyph's int id; Add throws
                // if the same character appears twice.
                char id = input.ReadChar();
                TextCharacter ch = new TextCharacter();
                ch.imageID = input.ReadInt32();
                ch.xPosition = input.ReadInt32();
                ch.yPosition = input.ReadInt32();
                ch.width = input.ReadInt32();
                ch.height = input.ReadInt32();
                ch.leftSideBearing = input.ReadInt32();
                ch.advancedWidth = input.ReadInt32();
                characters.Add(id, ch);
            }

            Dictionary<char, Dictionary<char, int>> kernings = new Dictionary<char, Dictionary<char, int>>();
            int kerningCount = input.ReadInt32();
            for (int i = 0; i < kerningCount; i++)
            {
                char left = input.ReadChar();
                char right = input.ReadChar();
                int amount = input.ReadInt32();
                // A left character gets its inner table the first time it appears; a repeated left
                // and right pair makes Add throw.
                if (!kernings.ContainsKey(left))
                {
                    kernings.Add(left, new Dictionary<char, int>());
                }
                kernings[left].Add(right, amount);
            }

            return new Font(input.AssetName, images, characters, kernings);
        }
    }
}
