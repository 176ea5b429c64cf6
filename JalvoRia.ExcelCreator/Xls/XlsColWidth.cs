/*
 * Picks a per-font width table, matching the name directly or with style words removed, else the
 * default table, and returns its entry for the point size.
 */
namespace JalvoRia.Xls
{
    using System;
    using System.Collections.Generic;

    public static partial class XlsColWidth
    {
        private static Dictionary<string, byte[]> fontWidthDictionary = null;

        private static Dictionary<string, string> fontNameDictionary = null;

        private static string[] styleNames = null;

        private static byte[] defaultColWidthArray = null;

        /// <summary>
        /// The name maps and the style list must be set before the first call, or the lookups
        /// throw.
        /// </summary>
        public static int GetDefaultCharactor9Width(string fontName, double defaultFontPoint)
        {
            byte[] byteArray = defaultColWidthArray;
            int fPoint;

            if (fontNameDictionary.ContainsKey(fontName))
            {
                byteArray = fontWidthDictionary[fontNameDictionary[fontName]];
            }
            else
            {
                string thisfontName = fontName;

                // Stripping stops once no space remains, so a single-word name is left whole.
                for (int i = 0; (thisfontName.Contains(" ") && (i < styleNames.Length)); i++)
                {
                    string styleName = styleNames[i];

                    if (thisfontName.EndsWith(" " + styleName) || thisfontName.Contains(" " + styleName + " "))
                    {
                        thisfontName = thisfontName.Replace(" " + styleName, "");
                    }
                }

                if (fontNameDictionary.ContainsKey(thisfontName))
                {
                    byteArray = fontWidthDictionary[fontNameDictionary[thisfontName]];
                }
            }

            // Sizes outside 6 to 72 use 11 points.
            if (defaultFontPoint < 6 || defaultFontPoint > 72)
            {
                defaultFontPoint = 11;
            }

            // Half-point steps from 6: 11 gives 22 - 12 = 10, 72 gives 132, and 10.75 truncates to
            // index 9.
            fPoint = (int)(defaultFontPoint * 2) - 12;

            return byteArray[fPoint];
        }
    }
}
