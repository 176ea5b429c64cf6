using System;
using System.Collections.Generic;
using System.Globalization;
using JalvoRia.PDF.Font;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Resources shared by the pages: the fonts (and which of them are embedded), the images with
    /// the format they are stored in, and the transparency states.
    /// </summary>
    internal class ResourcesObject
    {
        private readonly Document document;
        private readonly List<string> embedFonts = new List<string>();
        private ImageObject.ImageType imageType;
        private bool disableTransparent;
        private readonly Dictionary<string, FontObject> fonts = new Dictionary<string, FontObject>();
        private readonly List<FontObject> fontList = new List<FontObject>();
        private readonly Dictionary<string, ImageObject> images = new Dictionary<string, ImageObject>();
        private readonly Dictionary<string, int> states = new Dictionary<string, int>();
        private int names;

        /// <summary> Tiling patterns written so far: name and object number by tile and page height. </summary>
        internal readonly Dictionary<string, KeyValuePair<string, int>> Patterns = new Dictionary<string, KeyValuePair<string, int>>();

        internal ResourcesObject(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Names of the fonts to embed (the font names of the sheet, e.g. ＭＳ ゴシック).
        /// </summary>
        internal string[] EmbedFonts
        {
            set
            {
                embedFonts.Clear();
                if (value != null)
                {
                    foreach (string name in value)
                    {
                        embedFonts.Add(FontFile.Normalize(name));
                    }
                }
            }
        }

        internal ImageObject.ImageType ImageType
        {
            get { return imageType; }
            set { imageType = value; }
        }

        /// <summary>
        /// When true, images are stored without their transparency (laid on white).
        /// </summary>
        internal bool DisableTransparent
        {
            get { return disableTransparent; }
            set { disableTransparent = value; }
        }

        internal string NextName(string prefix)
        {
            return prefix + (++names).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Whether text in the named font is embedded: the font name (or the family drawn with)
        /// is among EmbedFonts and the face's licence allows it.
        /// </summary>
        internal bool IsEmbedded(string fontName, FontFile face)
        {
            if (face == null || !face.Embeddable)
            {
                return false;
            }
            return embedFonts.Contains(FontFile.Normalize(fontName)) || face.FamilyKeys.Exists(key => embedFonts.Contains(key));
        }

        /// <summary>
        /// The font resource that draws a character of the named font with the given face.
        /// </summary>
        internal FontObject GetFont(string fontName, FontFile face, bool embed, int code, bool bold, bool italic)
        {
            FontObject.FontKind kind;
            if (embed && face != null)
            {
                kind = FontObject.FontKind.Embedded;
            }
            else if (face != null && !face.Japanese && FontObject.IsWinAnsi(code))
            {
                kind = FontObject.FontKind.Latin;
            }
            else
            {
                kind = FontObject.FontKind.Japanese;
            }
            string key = kind + "|" + (kind == FontObject.FontKind.Embedded ? "" : fontName + "|" + bold + "|" + italic) + "|" +
                (face == null ? "" : face.Path + "|" + face.PostScriptName);
            FontObject font;
            if (!fonts.TryGetValue(key, out font))
            {
                font = new FontObject(kind, face, fontName, bold, italic, NextName("F"), document.NewNumber());
                fonts[key] = font;
                fontList.Add(font);
            }
            return font;
        }

        /// <summary>
        /// The image already stored under key, or the one write stores (and keeps) under it.
        /// </summary>
        internal ImageObject GetImage(string key, Func<ImageObject> write)
        {
            ImageObject image;
            if (!images.TryGetValue(key, out image))
            {
                image = write();
                images[key] = image;
            }
            return image;
        }

        /// <summary>
        /// An ExtGState with the given fill and stroke opacity; returns its object number.
        /// </summary>
        internal int GetAlphaState(double alpha)
        {
            string key = Writer.Num(alpha);
            int number;
            if (!states.TryGetValue(key, out number))
            {
                number = document.NewNumber();
                document.Writer.WriteObject(number, "<< /Type /ExtGState /ca " + key + " /CA " + key + " >>");
                states[key] = number;
            }
            return number;
        }

        /// <summary>
        /// Writes every font with the glyphs the pages used.
        /// </summary>
        internal void WriteFonts(Writer writer)
        {
            foreach (FontObject font in fontList)
            {
                font.Write(writer, document);
            }
        }

        internal void Release()
        {
            images.Clear();
        }
    }
}
