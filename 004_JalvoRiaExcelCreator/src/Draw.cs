// Placeholder until the issue that owns PDF output (the view/print rendering) replaces it: only the
// members its callers use are declared, and each body throws NotImplementedException.
using System;
using System.Drawing;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// Draws cell patterns, borders, text and shapes through a ViewGraphics.
    /// </summary>
    internal class Draw
    {
        internal Document Document
        {
            set => throw new NotImplementedException();
        }

        internal ExcelFileType ExcelFileType
        {
            set => throw new NotImplementedException();
        }

        internal ViewGraphics ViewGraphics
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal double PageZoom
        {
            set => throw new NotImplementedException();
        }

        internal int Zoom
        {
            set => throw new NotImplementedException();
        }

        internal Point Offset
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal bool NoDraw
        {
            set => throw new NotImplementedException();
        }

        internal bool MetaOut
        {
            set => throw new NotImplementedException();
        }

        internal int CharWidth => throw new NotImplementedException();

        internal void SetDpi(int x, int y)
        {
            throw new NotImplementedException();
        }

        internal void SetDefaultFont(string fontName, double fontPoint, int fontStyle, int underLine, int width)
        {
            throw new NotImplementedException();
        }

        internal JalvoRia.Drawing.Bitmap GetPatternBitmap(short pattern, int foreColor, int backColor)
        {
            throw new NotImplementedException();
        }

        internal void PatternOut(Rectangle rect, short pattern, int foreColor, int backColor, bool option)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Draws a border line; style holds the border style code in its top byte.
        /// </summary>
        internal void LineOut(int x1, int y1, int x2, int y2, int style, int color, bool joinStart = false, bool joinEnd = false)
        {
            throw new NotImplementedException();
        }

        internal void TextOut(TextInfo[] textInfos, int textInfoCount, Rectangle textRect, Rectangle drawRect,
            int rotation, int alignV, int wrap, int alignH, int shrinkToFit, int indent,
            Rectangle clipRect, int option, bool isHeaderFooter, bool isMetaDraw = false)
        {
            throw new NotImplementedException();
        }

        internal void DrawShape(ViewGraphics g, Rectangle rect, ShapeInfo shapeInfo, bool option)
        {
            throw new NotImplementedException();
        }
    }
}
