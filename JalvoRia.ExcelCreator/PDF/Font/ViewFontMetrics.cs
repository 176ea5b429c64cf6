using System;

namespace JalvoRia.PDF.Font
{
    /// <summary>
    /// Metrics of a font at a size set in pixels or points, computed from the font file the way
    /// GDI reports them (TEXTMETRIC): the em size is the pixel size, the height is the Windows
    /// ascent plus descent scaled to it.
    /// </summary>
    public class ViewFontMetrics
    {
        private readonly FontFile face;
        private int pixel;

        internal ViewFontMetrics(ViewFont font)
        {
            face = font.Face;
            pixel = (int)Math.Round(font.Size, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Sets the em size in pixels.
        /// </summary>
        internal void SetPixel(int pixel)
        {
            this.pixel = pixel;
        }

        /// <summary>
        /// Sets the em size in points, on a 96 dpi display (11 pt gives 15 pixels).
        /// </summary>
        internal void SetPoint(float point)
        {
            pixel = (int)Math.Round(point * 96.0 / 72.0, MidpointRounding.AwayFromZero);
        }

        internal int GetPixel()
        {
            return pixel;
        }

        private int Scale(double units, int em)
        {
            return (int)Math.Round(units * em / (face == null ? 1000 : face.UnitsPerEm), MidpointRounding.AwayFromZero);
        }

        private int Ascent
        {
            get { return Scale(face == null ? 880 : face.WinAscent, pixel); }
        }

        internal int GetDescent()
        {
            return Scale(face == null ? 120 : face.WinDescent, pixel);
        }

        internal int GetHeight()
        {
            return Math.Max(1, Ascent + GetDescent());
        }

        internal int GetInternalLeading()
        {
            return GetHeight() - pixel;
        }

        /// <summary>
        /// The line gap that the Windows ascent and descent do not already cover.
        /// </summary>
        internal int GetExternalLeading()
        {
            if (face == null)
            {
                return 0;
            }
            int gap = face.LineGap - ((face.WinAscent + face.WinDescent) - (face.Ascender + face.Descender));
            return Math.Max(0, Scale(gap, pixel));
        }

        private double DigitWidth
        {
            get
            {
                double width = 0;
                for (int c = '0'; c <= '9'; c++)
                {
                    width = Math.Max(width, ViewFont.Advance(face, c));
                }
                return width;
            }
        }

        /// <summary>
        /// The width of the widest digit, the unit of Excel's column widths.
        /// </summary>
        internal int GetCellWidth()
        {
            return (int)Math.Round(DigitWidth * pixel, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The digit width as Excel counts it, in whole pixels of a 96 dpi display, carried over
        /// to the given resolution (so columns keep Excel's proportions at any dpi); -1 when the
        /// font has no digits.
        /// </summary>
        internal int GetExntedCellWidth(int dpi, double fontPoint)
        {
            if (face == null || face.GetGlyph('0') == 0)
            {
                return -1;
            }
            int em96 = (int)Math.Round(fontPoint * 96.0 / 72.0, MidpointRounding.AwayFromZero);
            int width96 = (int)Math.Round(DigitWidth * em96, MidpointRounding.AwayFromZero);
            return width96 * dpi / 96;
        }

        internal int GetCharacterWidth(int code)
        {
            return (int)Math.Round(ViewFont.Advance(face, code) * pixel, MidpointRounding.AwayFromZero);
        }

        internal int GetCharacterHeight(int code)
        {
            return GetHeight();
        }
    }
}
