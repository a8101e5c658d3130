/*
 * Draws a string with a bitmap font. Each character is looked up in a glyph table and shifted by
 * the kerning amount for the pair it forms with the previous character. It is then drawn from its
 * region of one of the font's page textures and the pen moves on by its width.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using melnefen.graphics;

namespace melnefen.graphics
{
    public class Font
    {

        private Dictionary<int, Texture2D> _images;
        private Dictionary<char, TextCharacter> _characters;
        private Dictionary<char, Dictionary<char, int>> _kernings;
        private bool kerning = true;

        public Font(string name, Dictionary<int, Texture2D> images, Dictionary<char, TextCharacter> characters, Dictionary<char, Dictionary<char, int>> kernings)
        {
            this._images = images;
            this._characters = characters;
            this._kernings = kernings;
        }

        /// <summary>
        /// Returns the kerning offset for the pair left-then-right, or 0 when either character has
        /// no entry; the first character of a string is paired with the null character.
        /// </summary>
        private int CalcKern(char chLeft, char chRight)
        {
            if(_kernings.ContainsKey(chLeft)  )
            {
                Dictionary<char, int> futureKernings = _kernings[chLeft];
                if(futureKernings.ContainsKey(chRight) )
                {
                    return futureKernings[chRight];
                }
            }
            return 0;
        }

        
        public void render(Vector2 origin, Color color, string message, float scale)
        {
            
            SpriteBatch spriteBatch = GraphicsCore.getSingleton.SpriteBatch;
            Vector2 Position = origin;

            int nTotalWidth = 0;
            char chPrev = '\0';

            // Characters missing from the glyph table are skipped entirely, without moving the
            // pen.
            foreach (char c in message)
            {
                if (_characters.ContainsKey(c))
                {
                    TextCharacter ch = _characters[c];
                    if (kerning)
                    {
                        int nKern = CalcKern(chPrev, c);
                        Position.X += nKern;
                        nTotalWidth += nKern;
                        chPrev = c;
                    }
                    Position.X += ch.leftSideBearing;
                    // Zero-size glyphs are not drawn but still move the pen.
                    if (ch.width != 0 && ch.height != 0)
                    {
                        Rectangle rect = new Rectangle(ch.xPosition, ch.yPosition, ch.width, ch.height);
                        // The pen position and the glyph are both multiplied by scale, so the
                        // origin is scaled too: origin (100, 50) at scale 2 draws the first glyph
                        // at (200, 100).
                        spriteBatch.Draw(_images[ch.imageID], Position * scale, rect, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                    }
                    nTotalWidth += ch.advancedWidth;
                    // The bearing was already added before drawing, so subtracting it here leaves
                    // the net advance equal to advancedWidth.
                    Position.X += ch.advancedWidth - ch.leftSideBearing;                
                }
            }
        }
    }

}
