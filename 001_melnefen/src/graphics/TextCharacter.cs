namespace melnefen.graphics
{
    /// <summary>
    /// One glyph of a bitmap font: its rectangle on a texture page, and its spacing.
    /// </summary>
    public class TextCharacter
    {
        /// <summary>
        /// Index of the font's texture page holding the glyph.
        /// </summary>
        public int imageID;
        public int xPosition;
        public int yPosition;
        public int width;
        public int height;
        /// <summary>
        /// Offset of the glyph from the pen position.
        /// </summary>
        public int leftSideBearing;
        /// <summary>
        /// How far the pen moves past the glyph.
        /// </summary>
        public int advancedWidth;
    }
}
