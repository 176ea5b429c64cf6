using System;
using JalvoRia.ExcelCreator;

namespace JalvoRia.PDF.Font
{
    /// <summary>
    /// Font used for drawing and measuring, both on screen and in PDF. The name is looked up among
    /// the installed font files (FontFile); a font that is not installed is drawn and measured
    /// with a stand-in face of the same kind. Size is in the drawing's units (pixels).
    /// </summary>
    public class ViewFont
    {
        private readonly string name;
        private readonly float size;
        private readonly JalvoRia.Drawing.FontStyle style;
        private JalvoRia.Drawing.Font font;
        private bool resolved;
        private FontFile face;
        private bool exact;

        internal ViewFont(string name, float size, JalvoRia.Drawing.FontStyle style)
        {
            this.name = name;
            this.size = size;
            this.style = style;
        }

        internal ViewFont(JalvoRia.Drawing.Font font)
        {
            this.font = font;
            // The requested name, not the family the system chose in its place.
            this.name = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
            this.size = font.Size;
            this.style = font.Style;
        }

        /// <summary>
        /// The font as a JalvoRia.Drawing.Font (made when first asked for, in pixels).
        /// </summary>
        internal JalvoRia.Drawing.Font _base
        {
            get
            {
                if (font == null)
                {
                    font = new JalvoRia.Drawing.Font(name, size, style, JalvoRia.Drawing.GraphicsUnit.Pixel, 1);
                }
                return font;
            }
        }

        internal string Name
        {
            get { return name; }
        }

        internal float Size
        {
            get { return size; }
        }

        internal bool Bold
        {
            get { return (style & JalvoRia.Drawing.FontStyle.Bold) != 0; }
        }

        internal bool Italic
        {
            get { return (style & JalvoRia.Drawing.FontStyle.Italic) != 0; }
        }

        internal bool Underline
        {
            get { return (style & JalvoRia.Drawing.FontStyle.Underline) != 0; }
        }

        internal bool Strikeout
        {
            get { return (style & JalvoRia.Drawing.FontStyle.Strikeout) != 0; }
        }

        private void Resolve()
        {
            if (!resolved)
            {
                face = FontFile.Find(name, Bold, Italic, out exact);
                resolved = true;
            }
        }

        /// <summary>
        /// The installed face that draws this font (null when no font file is installed at all).
        /// </summary>
        internal FontFile Face
        {
            get
            {
                Resolve();
                return face;
            }
        }

        /// <summary>
        /// The face for a legacy-style font: the regular face of the family, bold and italic being
        /// made by the drawing (as older versions did) instead of taken from the bold or italic
        /// font files.
        /// </summary>
        internal FontFile RegularFace
        {
            get
            {
                bool found;
                return (Bold || Italic) ? FontFile.Find(name, false, false, out found) : Face;
            }
        }

        /// <summary>
        /// How the font can be used (a FontAvailable value): Full when a font of this name is
        /// installed, Min when another face stands in for it, None when no font file is
        /// installed. Gdi (3, measured through GDI only) is not given here, as every face is read
        /// from its file.
        /// </summary>
        internal int GetAvailable()
        {
            Resolve();
            if (face == null)
            {
                return FontAvailable.None;
            }
            return exact ? FontAvailable.Full : FontAvailable.Min;
        }

        internal ViewFontMetrics GetFontMetrics()
        {
            return new ViewFontMetrics(this);
        }

        /// <summary>
        /// The face that has a glyph for a character: the font's own face, else the Japanese
        /// face that stands in for missing characters (as Windows links fonts), else the own face.
        /// </summary>
        internal static FontFile FaceFor(FontFile face, int code)
        {
            if (face == null || face.GetGlyph(code) != 0 || code < 0x20)
            {
                return face;
            }
            FontFile fallback = FontFile.JapaneseFallback;
            if (fallback != null && fallback.GetGlyph(code) != 0)
            {
                return fallback;
            }
            return face;
        }

        /// <summary>
        /// The advance of a character in em units (1.0 = the font size), the face that draws it
        /// included. Without any font file, Latin characters are taken as half and others as full
        /// width.
        /// </summary>
        internal static double Advance(FontFile face, int code)
        {
            FontFile drawing = FaceFor(face, code);
            if (drawing == null)
            {
                return code < 0x2e80 || (code >= 0xff61 && code <= 0xff9f) ? 0.5 : 1.0;
            }
            return (double)drawing.GetAdvance(drawing.GetGlyph(code)) / drawing.UnitsPerEm;
        }
    }
}
