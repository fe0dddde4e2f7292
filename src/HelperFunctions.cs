using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using XELibrary;
using Microsoft.Xna.Framework.GamerServices;

namespace Motoblast
{
    /// <summary>
    /// Text helpers for fitting strings to a width.
    /// </summary>
    public static class HelperFunctions
    {
        /// <summary>
        /// Inserts indicator symbols (enter) in a given text, so that the text does not exceed a given width
        /// </summary>
        /// <param name="text">The text that shall be parsed</param>
        /// <param name="font">The font of that text</param>
        /// <param name="textWidth">The maximal width</param>
        public static void BreakString(ref String text, ref SpriteFont font, float textWidth)
        {
            // The sample string has 40 characters, so 0.025 times its width is one average
            // character; e.g. an 800 px sample gives 20 px per character, and 400 px fits 20.
            float charsPerLine = textWidth / (0.025f * font.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZ!1234567890?+-").X);

            int lineLength = (int)(charsPerLine);
            int widthLeft = lineLength;

            int length = text.Length;

            // Scanning starts at index 1, so the first character is never a break point.
            for (int charCount = 0; ++charCount < length; widthLeft--)
            {
                if (text[charCount] == '\n')
                    widthLeft = lineLength;
                // Breaks only at a space once fewer than 3 columns remain; a word running past
                // that point is not split.
                if (widthLeft < 3)
                {
                    if (text[charCount] == ' ')
                    {
                        // Replacing one character with one keeps the length, so length stays
                        // valid.
                        text = text.Remove(charCount, 1);
                        text = text.Insert(charCount, "\n");
                        widthLeft = lineLength;
                    }

                    else if (text[charCount] == '\n')
                        widthLeft = lineLength;
                }
            }
        }

        /// <summary>
        /// Inserts indicator symbols (enter) in a given text, so that the text does not exceed a given width
        /// </summary>
        /// <param name="text">The text that shall be parsed</param>
        /// <param name="font">The font of that text</param>
        /// <param name="textWidth">The maximal width</param>
        /// <returns>The text incl. linebreaks</returns>
        public static string BreakString(string text, SpriteFont font, float textWidth)
        {
            // Only the local copy is rewritten; the caller's string is unchanged.
            BreakString(ref text, ref font, textWidth);
            return text;
        }
    }
}
