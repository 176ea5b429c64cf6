/*
 * Renders spreadsheet page content (cell fill patterns, border lines, rich cell text and preset
 * shapes) onto a ViewGraphics surface. Each incoming rectangle carries right and bottom in its
 * Width and Height, and Offset is subtracted before drawing. The caller sets state first: the
 * surface, SetDpi, Zoom, SetDefaultFont, Offset, NoDraw, MetaOut and ExcelFileType. The drawing
 * methods read these fields, so setting them late changes the results. Text goes from TextInfo
 * runs through Lines into Piece lists, optionally through Wrap and Join, then LineHeight sizes
 * each line and DrawLine draws it inside a clip that TextOut restores. Shapes go from a type name
 * to an outline polygon, are flipped and rotated, then filled and stroked with a pen from
 * ShapePen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using JalvoRia.PDF.Font;
using JalvoRia.Xlsx;
using CombineMode = JalvoRia.Drawing.Drawing2D.CombineMode;
using DashStyle = JalvoRia.Drawing.Drawing2D.DashStyle;
using FillMode = JalvoRia.Drawing.FillMode;
using Pen = JalvoRia.Drawing.Pen;
using SolidBrush = JalvoRia.Drawing.SolidBrush;
using TextureBrush = JalvoRia.Drawing.TextureBrush;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// Draws cell patterns, borders, text and shapes through a ViewGraphics. Positions are page
    /// pixels of the resolution set by SetDpi (less Offset), rectangles are given as left, top,
    /// right and bottom (X, Y, Width, Height), colours as 0x00BBGGRR, border styles and patterns
    /// as the xls codes, and Zoom (in percent, the sheet scale included) scales fonts and lines.
    /// </summary>
    internal class Draw
    {
        /// <summary>
        /// The 8 x 8 tiles of the cell fill patterns 2 to 18 (one byte a row, high bit left).
        /// </summary>
        private static readonly byte[][] tiles =
        {
            new byte[] { 0xAA, 0x55, 0xAA, 0x55, 0xAA, 0x55, 0xAA, 0x55 },
            new byte[] { 0x77, 0xDD, 0x77, 0xDD, 0x77, 0xDD, 0x77, 0xDD },
            new byte[] { 0x88, 0x22, 0x88, 0x22, 0x88, 0x22, 0x88, 0x22 },
            new byte[] { 0xFF, 0xFF, 0x00, 0x00, 0xFF, 0xFF, 0x00, 0x00 },
            new byte[] { 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC },
            new byte[] { 0xCC, 0x66, 0x33, 0x99, 0xCC, 0x66, 0x33, 0x99 },
            new byte[] { 0x33, 0x66, 0xCC, 0x99, 0x33, 0x66, 0xCC, 0x99 },
            new byte[] { 0xCC, 0xCC, 0x33, 0x33, 0xCC, 0xCC, 0x33, 0x33 },
            new byte[] { 0xFF, 0x66, 0xFF, 0x99, 0xFF, 0x66, 0xFF, 0x99 },
            new byte[] { 0xFF, 0x00, 0x00, 0x00, 0xFF, 0x00, 0x00, 0x00 },
            new byte[] { 0x88, 0x88, 0x88, 0x88, 0x88, 0x88, 0x88, 0x88 },
            new byte[] { 0x88, 0x44, 0x22, 0x11, 0x88, 0x44, 0x22, 0x11 },
            new byte[] { 0x11, 0x22, 0x44, 0x88, 0x11, 0x22, 0x44, 0x88 },
            new byte[] { 0xFF, 0x88, 0x88, 0x88, 0xFF, 0x88, 0x88, 0x88 },
            new byte[] { 0x88, 0x55, 0x22, 0x55, 0x88, 0x55, 0x22, 0x55 },
            new byte[] { 0x88, 0x00, 0x22, 0x00, 0x88, 0x00, 0x22, 0x00 },
            new byte[] { 0x80, 0x00, 0x00, 0x00, 0x08, 0x00, 0x00, 0x00 }
        };

        /// <summary>
        /// Border styles 1 to 13: width in screen pixels, and the dash pattern in pixels.
        /// </summary>
        private static readonly float[] borderWidths = { 1, 2, 1, 1, 3, 1, 1, 2, 1, 2, 1, 2, 2 };
        /// <summary>
        /// Indexed by style code minus 1, parallel to borderWidths; null means a solid line.
        /// LineOut divides each entry by the style's width before giving it to the pen, so code 8
        /// (width 2) turns {9, 3} into {4.5, 1.5}.
        /// </summary>
        private static readonly float[][] borderDashes =
        {
            null, null, new float[] { 3, 1 }, new float[] { 1, 1 }, null, null, new float[] { 1, 1 },
            new float[] { 9, 3 }, new float[] { 9, 3, 3, 3 }, new float[] { 9, 3, 3, 3 },
            new float[] { 9, 3, 3, 3, 3, 3 }, new float[] { 9, 3, 3, 3, 3, 3 }, new float[] { 11, 1, 5, 1 }
        };

        /// <summary>
        /// PatternOut, LineOut and TextOut return without drawing when this is null; DrawShape
        /// draws on the surface passed to it instead.
        /// </summary>
        private ViewGraphics viewGraphics;
        /// <summary>
        /// Read only by DrawShape, to choose between xlsx shape-type names and the legacy numeric
        /// codes.
        /// </summary>
        private ExcelFileType excelFileType;
        private double pageZoom = 96;
        /// <summary>
        /// Percent; scales Unit, font sizes, indents and shape line widths, with 100 meaning
        /// unscaled.
        /// </summary>
        private int zoom = 100;
        /// <summary>
        /// Subtracted from every page coordinate (rectangles, line ends, clip) before drawing.
        /// </summary>
        private Point offset;
        /// <summary>
        /// Read only by DrawLine.
        /// </summary>
        private bool noDraw;
        /// <summary>
        /// Read only by PatternOut.
        /// </summary>
        private bool metaOut;
        /// <summary>
        /// Horizontal resolution: scales Unit (border widths and double-line spacing) and shape pen
        /// widths.
        /// </summary>
        private int dpiX = 96;
        /// <summary>
        /// Vertical resolution: font sizes are point * dpiY / 72.
        /// </summary>
        private int dpiY = 96;
        /// <summary>
        /// Used by FontOf when a run has no font name, and by LineHeight to size empty lines.
        /// </summary>
        private string defFontName = "MS UI Gothic";
        /// <summary>
        /// Used when a run's point size is zero or less.
        /// </summary>
        private double defFontPoint = 11;
        /// <summary>
        /// Style bits and underline apply only to a run that sets no name, no size and no style or
        /// underline of its own.
        /// </summary>
        private int defFontStyle;
        private int defFontULine;
        /// <summary>
        /// TextOut multiplies this by 1.5 and the zoom for each indent level.
        /// </summary>
        private int charWidth;

        internal Document Document { get; set; }

        /// <summary>
        /// The book's format, which tells how shape types are numbered.
        /// </summary>
        internal ExcelFileType ExcelFileType
        {
            set { excelFileType = value; }
        }

        internal ViewGraphics ViewGraphics
        {
            get { return viewGraphics; }
            set { viewGraphics = value; }
        }

        /// <summary>
        /// The page scale as a resolution (96 at 100 %); shape lines, given in points, use it.
        /// </summary>
        internal double PageZoom
        {
            set { pageZoom = value; }
        }

        internal int Zoom
        {
            set { zoom = value; }
        }

        /// <summary>
        /// The page position drawn at the device origin.
        /// </summary>
        internal Point Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        /// <summary>
        /// Set during the measuring passes: text is then given as the boxes of its lines (which
        /// is all a measuring surface needs) instead of its glyphs.
        /// </summary>
        internal bool NoDraw
        {
            set { noDraw = value; }
        }

        /// <summary>
        /// Set while drawing into a metafile: fill patterns are then drawn as their mean colour
        /// instead of a tiled bitmap.
        /// </summary>
        internal bool MetaOut
        {
            set { metaOut = value; }
        }

        /// <summary>
        /// The width of a digit of the default font, in pixels of the resolution.
        /// </summary>
        internal int CharWidth
        {
            get { return charWidth; }
        }

        /// <summary>
        /// The defaults are 96 by 96, so this must be called before drawing for any other
        /// resolution.
        /// </summary>
        internal void SetDpi(int x, int y)
        {
            dpiX = x;
            dpiY = y;
        }

        /// <summary>
        /// width is the digit width in pixels at the current resolution and is kept as charWidth
        /// for indents.
        /// </summary>
        internal void SetDefaultFont(string fontName, double fontPoint, int fontStyle, int underLine, int width)
        {
            defFontName = fontName;
            defFontPoint = fontPoint;
            defFontStyle = fontStyle;
            defFontULine = underLine;
            charWidth = width;
        }

        /// <summary>
        /// The low byte is red and the third byte blue, so 0x0000FF gives pure red and 0xFF0000
        /// pure blue. Alpha is forced to 255, so the top byte is ignored.
        /// </summary>
        private static Color ColorOf(int bgr)
        {
            return Color.FromArgb(255, bgr & 0xff, (bgr >> 8) & 0xff, (bgr >> 16) & 0xff);
        }

        /// <summary> One screen pixel (at 96 dpi and 100 %) in drawing units. </summary>
        private float Unit
        {
            // Example: dpiX 192 at zoom 150 gives 192 / 96 * 150 / 100 = 3.0 units per screen
            // pixel.
            get { return (float)(dpiX / 96.0 * zoom / 100.0); }
        }

        #region patterns

        /// <summary>
        /// Builds a square bitmap 8 * scale pixels wide in which each tile bit becomes a
        /// scale-by-scale block. The pattern is clamped to 2..18 so any short maps to a row of
        /// tiles, at index pattern - 2.
        /// </summary>
        private static JalvoRia.Drawing.Bitmap Tile(short pattern, Color fore, Color back, int scale)
        {
            byte[] rows = tiles[Math.Min(Math.Max(pattern, (short)2), (short)18) - 2];
            // Pixels are set on a System.Drawing bitmap, which is then wrapped in the library's
            // own Bitmap type.
            Bitmap bitmap = new Bitmap(8 * scale, 8 * scale, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            for (int y = 0; y < 8 * scale; y++)
            {
                for (int x = 0; x < 8 * scale; x++)
                {
                    // Column x / scale selects bit 0x80 >> column, so column 0 is the high bit.
                    // With scale 2, pixel (5, 3) reads row 1 with mask 0x80 >> 2 = 0x20.
                    bool on = (rows[y / scale] & (0x80 >> (x / scale))) != 0;
                    bitmap.SetPixel(x, y, on ? fore : back);
                }
            }
            return new JalvoRia.Drawing.Bitmap(bitmap);
        }

        /// <summary>
        /// The 8 x 8 tile of a fill pattern in its two colours.
        /// </summary>
        internal JalvoRia.Drawing.Bitmap GetPatternBitmap(short pattern, int foreColor, int backColor)
        {
            // Scale 1 gives an 8 x 8 pixel tile, whatever the zoom.
            return Tile(pattern, ColorOf(foreColor), ColorOf(backColor), 1);
        }

        /// <summary>
        /// Fills a cell: with option (the base pass) its background colour, without option the
        /// pattern's dots in the pattern colour over it. Pattern 1 is a plain background.
        /// </summary>
        internal void PatternOut(Rectangle rect, short pattern, int foreColor, int backColor, bool option)
        {
            // Width and Height hold right and bottom, so the size is their difference from X and
            // Y. Example: (10, 20, 110, 45) with offset (5, 0) gives area 5, 20, 100, 25.
            RectangleF area = new RectangleF(rect.X - offset.X, rect.Y - offset.Y, rect.Width - rect.X, rect.Height - rect.Y);
            // Pattern 0 or less means no fill. An empty or inverted rectangle is skipped.
            if (pattern <= 0 || viewGraphics == null || area.Width <= 0 || area.Height <= 0)
            {
                return;
            }
            // The base pass paints the back colour for any pattern of 1 or more. A patterned cell
            // therefore needs two calls, first with option set and then without, so the dots land
            // over the background.
            if (option)
            {
                viewGraphics.FillRectangle(new SolidBrush(ColorOf(backColor)), area);
                return;
            }
            // Pattern 1 has no dots; its colour was laid down in the base pass.
            if (pattern < 2)
            {
                return;
            }
            Color fore = ColorOf(foreColor);
            if (metaOut)
            {
                // Counts the set bits of the 64-bit tile, so the flat fill carries the pattern's
                // coverage as alpha. For example, 16 set bits gives alpha 16 * 255 / 64 = 63. The
                // pattern is at least 2 here, so it indexes the same row that Tile would.
                int bits = 0;
                foreach (byte row in tiles[Math.Min((int)pattern, 18) - 2])
                {
                    for (int b = row; b != 0; b >>= 1)
                    {
                        bits += b & 1;
                    }
                }
                // FromArgb with a base colour keeps fore's red, green and blue and replaces only
                // the alpha.
                viewGraphics.FillRectangle(new SolidBrush(Color.FromArgb(bits * 255 / 64, fore)), area);
                return;
            }
            // A PDF draws the tile at its own pattern resolution; other targets need it in pixels.
            int scale = viewGraphics.GraphicsMode == GraphicsMode.Pdf ? 1 : Math.Max(1, (int)Math.Round(Unit));
            // The tile's back is transparent so the background from the base pass shows between
            // the dots. Off PDF, Unit 1.5 rounds to scale 2 and gives a 16 x 16 tile; scale is
            // never below 1.
            viewGraphics.FillRectangle(new TextureBrush(Tile(pattern, fore, Color.Transparent, scale)), area);
        }

        #endregion

        #region borders

        /// <summary>
        /// Draws a border line; style holds the border style code in its top byte (0 or less is
        /// no line). A double line is two thin lines; at an end joined to another double border
        /// both reach over the corner.
        /// </summary>
        internal void LineOut(int x1, int y1, int x2, int y2, int style, int color, bool joinStart = false, bool joinEnd = false)
        {
            // style >> 24 is an arithmetic shift, so a style with its top bit set gives a negative
            // code and no line. Example: 0x02000000 gives code 2, width 2.
            int code = style >> 24;
            if (code <= 0 || code > 13 || viewGraphics == null)
            {
                return;
            }
            float unit = Unit;
            // Width is scaled by Unit with a floor of 0.5, so thin styles stay visible at small
            // zooms. Code 5 (width 3) at Unit 0.5 gives 1.5.
            Pen pen = new Pen(ColorOf(color), Math.Max(borderWidths[code - 1] * unit, 0.5f));
            float[] dashes = borderDashes[code - 1];
            if (dashes != null)
            {
                // A new array is built so the shared static table is never changed by scaling.
                float[] pattern = new float[dashes.Length];
                for (int i = 0; i < dashes.Length; i++)
                {
                    pattern[i] = dashes[i] / borderWidths[code - 1];
                }
                pen.DashPattern = pattern;
            }
            float ax = x1 - offset.X, ay = y1 - offset.Y, bx = x2 - offset.X, by = y2 - offset.Y;
            // Only code 6 takes the two-stroke path; every other code is a single stroke along the
            // given line.
            if (code != 6)
            {
                viewGraphics.DrawLine(pen, ax, ay, bx, by);
                return;
            }
            float length = (float)Math.Sqrt((bx - ax) * (bx - ax) + (by - ay) * (by - ay));
            // A zero-length line has no direction, and the normal below would divide by zero.
            if (length == 0)
            {
                return;
            }
            // (dx, dy) is the unit direction and (-dy, dx) its normal. Each side shifts the stroke
            // by one unit, so the two strokes lie two units apart, centred on the given line.
            // Example: (0, 0) to (10, 0) with unit 1 draws at y = -1 and y = 1.
            float dx = (bx - ax) / length, dy = (by - ay) / length;
            // At a joined end both strokes reach one unit past the end, so they cross the corner
            // and meet the other border's strokes.
            float startExtend = joinStart ? unit : 0, endExtend = joinEnd ? unit : 0;
            foreach (int side in new[] { -1, 1 })
            {
                float nx = -dy * unit * side, ny = dx * unit * side;
                viewGraphics.DrawLine(pen, ax + nx - dx * startExtend, ay + ny - dy * startExtend, bx + nx + dx * endExtend, by + ny + dy * endExtend);
            }
        }

        #endregion

        #region text

        /// <summary>
        /// A stretch of text in one font and colour, with its measured width.
        /// </summary>
        private sealed class Piece
        {
            internal string Text;
            internal ViewFont Font;
            internal Color Color;
            /// <summary>
            /// Vertical shift from the line's baseline: negative raises (superscript), positive
            /// lowers (subscript).
            /// </summary>
            internal double Rise;
            /// <summary>
            /// Measured at the piece's font size; Join adds the widths when it merges units.
            /// </summary>
            internal double Width;
        }

        /// <summary>
        /// Name and size fall back to the defaults separately, but style and underline fall back
        /// only when the run sets nothing. Size is point * dpiY / 72 * zoom / 100 * factor, so 11
        /// pt at 96 dpi, zoom 100 and factor 1 gives about 14.67 units.
        /// </summary>
        private ViewFont FontOf(TextInfo info, double factor, out double rise)
        {
            string name = info.fontName ?? defFontName;
            double point = info.fontPoint > 0 ? info.fontPoint : defFontPoint;
            int style = info.fontName == null && info.fontPoint <= 0 && info.fontStyle == 0 ? defFontStyle : info.fontStyle;
            int underline = info.fontName == null && info.fontPoint <= 0 && info.fontULine == 0 ? defFontULine : info.fontULine;
            double size = point * dpiY / 72.0 * zoom / 100.0 * factor;
            rise = 0;
            // Superscript and subscript: two thirds of the size, raised or lowered.
            if ((style & 8) != 0)
            {
                // The rise comes from the full size before shrinking. At 14.67 a superscript rises
                // 4.89 and a subscript drops 2.44, both drawn at 9.78.
                rise = -size / 3;
                size = size * 2 / 3;
            }
            else if ((style & 16) != 0)
            {
                rise = size / 6;
                size = size * 2 / 3;
            }
            // Style bit 1 is bold, 2 italic and 4 strikeout; any nonzero underline value gives a
            // plain underline.
            JalvoRia.Drawing.FontStyle fontStyle = JalvoRia.Drawing.FontStyle.Regular;
            if ((style & 1) != 0)
            {
                fontStyle |= JalvoRia.Drawing.FontStyle.Bold;
            }
            if ((style & 2) != 0)
            {
                fontStyle |= JalvoRia.Drawing.FontStyle.Italic;
            }
            if ((style & 4) != 0)
            {
                fontStyle |= JalvoRia.Drawing.FontStyle.Strikeout;
            }
            if (underline != 0)
            {
                fontStyle |= JalvoRia.Drawing.FontStyle.Underline;
            }
            // The floor of 0.1 keeps a strong shrink-to-fit factor from producing a zero size.
            return new ViewFont(name, (float)Math.Max(size, 0.1), fontStyle);
        }

        /// <summary>
        /// On PDF the surface measures the text. Otherwise each code point's advance from the font
        /// face is summed and multiplied by the font size. A surrogate pair is read as one code
        /// point by stepping i past its low half, and a lone high surrogate at the end is measured
        /// as itself.
        /// </summary>
        private double Measure(string text, ViewFont font)
        {
            if (viewGraphics.GraphicsMode == GraphicsMode.Pdf)
            {
                return viewGraphics.GetTextSize(text, font);
            }
            double width = 0;
            for (int i = 0; i < text.Length; i++)
            {
                int code = char.IsHighSurrogate(text[i]) && i + 1 < text.Length ? char.ConvertToUtf32(text[i], text[++i]) : text[i];
                width += ViewFont.Advance(font.Face, code);
            }
            return width * font.Size;
        }

        /// <summary>
        /// How far below the point given to DrawString the baseline lies (the Windows ascent).
        /// </summary>
        private static double Ascent(ViewFont font)
        {
            // Scales WinAscent by size / UnitsPerEm; with WinAscent 880, UnitsPerEm 1000 and size
            // 20 this is 17.6. Without a face it is 0.88 of the size.
            FontFile face = font.Face;
            return face == null ? font.Size * 0.88 : (double)face.WinAscent * font.Size / face.UnitsPerEm;
        }

        /// <summary>
        /// Ascent of the line box: the typographic ascender, so that a font standing in for
        /// another keeps to the em box the rows were made for.
        /// </summary>
        private static double LineAscent(ViewFont font)
        {
            FontFile face = font.Face;
            // Uses TypoAscender, unlike Ascent, which uses WinAscent.
            return face == null ? font.Size * 0.88 : (double)face.TypoAscender * font.Size / face.UnitsPerEm;
        }

        private static double Height(ViewFont font)
        {
            FontFile face = font.Face;
            // Sum of the face's TypoAscender and TypoDescender scaled to the size; without a face
            // it is the size itself.
            return face == null ? font.Size : (double)(face.TypoAscender + face.TypoDescender) * font.Size / face.UnitsPerEm;
        }

        /// <summary>
        /// Splits the text pieces into lines at their line breaks.
        /// </summary>
        private List<List<Piece>> Lines(TextInfo[] textInfos, int count, double factor)
        {
            // Starts with one empty line so text before the first break has somewhere to go. Each
            // break opens a new line, and runs continue the current one. Runs "ab\ncd" and "ef"
            // give lines [ab] and [cd, ef]. Only the first count runs are read, and null runs are
            // skipped.
            List<List<Piece>> lines = new List<List<Piece>> { new List<Piece>() };
            for (int i = 0; i < count && i < textInfos.Length; i++)
            {
                TextInfo info = textInfos[i];
                if (info == null || info.text == null)
                {
                    continue;
                }
                double rise;
                ViewFont font = FontOf(info, factor, out rise);
                // A colour of -1 means automatic and draws black.
                Color color = info.fontColor == -1 ? Color.Black : ColorOf(info.fontColor);
                // CRLF and lone CR are both turned into LF before splitting. Empty segments add no
                // piece, so "a\n\nb" leaves an empty middle line, which LineHeight sizes with the
                // default font.
                string[] parts = info.text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
                for (int p = 0; p < parts.Length; p++)
                {
                    if (p > 0)
                    {
                        lines.Add(new List<Piece>());
                    }
                    if (parts[p].Length > 0)
                    {
                        lines[lines.Count - 1].Add(new Piece { Text = parts[p], Font = font, Color = color, Rise = rise, Width = Measure(parts[p], font) });
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Sum of the measured piece widths, without any distribution gap.
        /// </summary>
        private static double Width(List<Piece> line)
        {
            double width = 0;
            foreach (Piece piece in line)
            {
                width += piece.Width;
            }
            return width;
        }

        /// <summary>
        /// Breaks lines longer than width: after the last space that fits, or else before the
        /// first character that does not (as Japanese text breaks).
        /// </summary>
        private List<List<Piece>> Wrap(List<List<Piece>> lines, double width)
        {
            // Each line is split into one Piece per character (a surrogate pair stays together),
            // then packed greedily into lines no wider than width.
            List<List<Piece>> result = new List<List<Piece>>();
            foreach (List<Piece> line in lines)
            {
                List<Piece> units = new List<Piece>();
                foreach (Piece piece in line)
                {
                    for (int i = 0; i < piece.Text.Length; i++)
                    {
                        string c = char.IsHighSurrogate(piece.Text[i]) && i + 1 < piece.Text.Length ? piece.Text.Substring(i++, 2) : piece.Text.Substring(i, 1);
                        units.Add(new Piece { Text = c, Font = piece.Font, Color = piece.Color, Rise = piece.Rise, Width = Measure(c, piece.Font) });
                    }
                }
                int start = 0;
                while (start < units.Count)
                {
                    double used = 0;
                    int end = start;
                    // The first unit of a line is always taken, even when wider than width, so the
                    // loop always advances. With width 0, as TextOut passes for stacked text, each
                    // line holds one character.
                    while (end < units.Count && (end == start || used + units[end].Width <= width))
                    {
                        used += units[end].Width;
                        end++;
                    }
                    if (end < units.Count)
                    {
                        // The search for a space runs from end - 1 down to start + 1, and the
                        // break goes after it, so the space ends the line. Example: "ab cd" at 10
                        // per character and width 35 packs "ab " (30); adding c would exceed 35,
                        // so the lines are "ab " and "cd".
                        for (int s = end - 1; s > start; s--)
                        {
                            if (units[s].Text == " ")
                            {
                                end = s + 1;
                                break;
                            }
                        }
                    }
                    result.Add(Join(units, start, end));
                    start = end;
                }
                // An empty source line still yields one empty output line, so blank lines keep
                // their height.
                if (units.Count == 0)
                {
                    result.Add(new List<Piece>());
                }
            }
            return result;
        }

        /// <summary>
        /// Merges neighbouring units whose Font (compared with ==) and colour match, so a line is
        /// drawn in as few calls as possible. Merging changes only the new Pieces, never the units.
        /// A merged piece keeps the Rise of its first unit.
        /// </summary>
        private List<Piece> Join(List<Piece> units, int start, int end)
        {
            List<Piece> line = new List<Piece>();
            for (int i = start; i < end; i++)
            {
                Piece last = line.Count > 0 ? line[line.Count - 1] : null;
                if (last != null && last.Font == units[i].Font && last.Color == units[i].Color)
                {
                    last.Text += units[i].Text;
                    last.Width += units[i].Width;
                }
                else
                {
                    line.Add(new Piece { Text = units[i].Text, Font = units[i].Font, Color = units[i].Color, Rise = units[i].Rise, Width = units[i].Width });
                }
            }
            return line;
        }

        /// <summary>
        /// Height and ascent are the largest found among the pieces and may come from different
        /// pieces. The ascent is returned through the out parameter, and the height is the result.
        /// </summary>
        private double LineHeight(List<Piece> line, out double ascent)
        {
            double height = 0;
            ascent = 0;
            foreach (Piece piece in line)
            {
                height = Math.Max(height, Height(piece.Font));
                ascent = Math.Max(ascent, LineAscent(piece.Font));
            }
            if (line.Count == 0)
            {
                // An empty line takes the height of the default font at regular style and factor
                // 1, using the same size formula as FontOf.
                ViewFont font = new ViewFont(defFontName, (float)(defFontPoint * dpiY / 72.0 * zoom / 100.0), JalvoRia.Drawing.FontStyle.Regular);
                height = Height(font);
                ascent = LineAscent(font);
            }
            return height;
        }

        /// <summary>
        /// Draws one line from x with its top at y; gap is the extra space after each character
        /// (distributed alignment).
        /// </summary>
        private void DrawLine(List<Piece> line, double x, double y, double ascent, double gap)
        {
            foreach (Piece piece in line)
            {
                SolidBrush brush = new SolidBrush(piece.Color);
                // DrawString places text by its top, and Ascent runs from that top to the
                // baseline. Subtracting it from the line's ascent puts the baselines of mixed
                // fonts on one line, and Rise then shifts superscripts and subscripts.
                double top = y + ascent - Ascent(piece.Font) + piece.Rise;
                if (noDraw)
                {
                    // In measuring mode a transparent box of the piece's size stands in for the
                    // glyphs. It includes one gap per UTF-16 unit of the text.
                    double width = piece.Width + gap * piece.Text.Length;
                    viewGraphics.FillRectangle(new SolidBrush(Color.Transparent), (float)x, (float)top, (float)width, (float)Height(piece.Font));
                    x += width;
                    continue;
                }
                // Without a gap the whole piece is drawn in one call and x advances by its
                // measured width.
                if (gap == 0)
                {
                    viewGraphics.DrawString(piece.Text, piece.Font, brush, new PointF((float)x, (float)top));
                    x += piece.Width;
                    continue;
                }
                // With a gap each character is drawn separately and x advances by its measured
                // width plus the gap.
                for (int i = 0; i < piece.Text.Length; i++)
                {
                    string c = char.IsHighSurrogate(piece.Text[i]) && i + 1 < piece.Text.Length ? piece.Text.Substring(i++, 2) : piece.Text.Substring(i, 1);
                    viewGraphics.DrawString(c, piece.Font, brush, new PointF((float)x, (float)top));
                    x += Measure(c, piece.Font) + gap;
                }
            }
        }

        /// <summary>
        /// Draws the text of a cell, a header or footer section, or a shape. textRect is the
        /// layout area at 100 %, drawRect the same area as drawn. Horizontal alignment: 0 general
        /// and 1 left, 2 centre, 3 right, 4 fill (repeated), 5 justify, 6 centre across, 7
        /// distributed; vertical: 0 top, 1 centre, 2 bottom, 3 justify, 4 distributed. Rotation
        /// is 1 to 90 degrees up, 91 to 180 down (less 90), 255 stacked. The text is clipped to
        /// clipRect.
        /// </summary>
        internal void TextOut(TextInfo[] textInfos, int textInfoCount, Rectangle textRect, Rectangle drawRect,
            int rotation, int alignV, int wrap, int alignH, int shrinkToFit, int indent,
            Rectangle clipRect, int option, bool isHeaderFooter, bool isMetaDraw = false)
        {
            if (viewGraphics == null || textInfos == null || textInfoCount <= 0)
            {
                return;
            }
            // drawRect holds right and bottom in Width and Height.
            double left = drawRect.X - offset.X, top = drawRect.Y - offset.Y;
            double right = drawRect.Width - offset.X, bottom = drawRect.Height - offset.Y;
            // Example: indent 2, charWidth 7 and zoom 100 give 2 * 7 * 1.5 = 21. The indent shifts
            // the left edge for general, left and fill, and the right edge for right alignment;
            // other alignments ignore it.
            double indentWidth = indent * charWidth * 1.5 * zoom / 100.0;
            if (alignH <= 1 || alignH == 4)
            {
                left += indentWidth;
            }
            else if (alignH == 3)
            {
                right -= indentWidth;
            }
            double width = right - left, height = bottom - top;
            bool vertical = rotation == 255;
            // Rotations 0 to 90 are kept, and 91 to 180 become negative: 135 gives -45. For 255,
            // vertical is tested before angle wherever layout depends on it.
            double angle = rotation <= 90 ? rotation : 90 - rotation;
            // Justify and distributed alignments, horizontal or vertical, wrap even when wrap is
            // off; header and footer text never wraps.
            bool wrapping = !isHeaderFooter && (wrap != 0 || alignH == 5 || alignH == 7 || alignV == 3 || alignV == 4);

            // Fonts are built at factor 1; only shrink-to-fit rebuilds them smaller.
            List<List<Piece>> lines = Lines(textInfos, textInfoCount, 1);
            if (vertical)
            {
                // Wrap with width 0 gives one character per line, and the first piece of each
                // becomes its own line. Empty lines become null and are dropped, so stacked text
                // has no blank rows.
                List<List<Piece>> stacked = new List<List<Piece>>();
                foreach (Piece unit in Wrap(lines, 0).ConvertAll(l => l.Count > 0 ? l[0] : null))
                {
                    if (unit != null)
                    {
                        stacked.Add(new List<Piece> { unit });
                    }
                }
                lines = stacked;
            }
            else if (wrapping && !vertical && (angle == 0 || Math.Abs(angle) == 90))
            {
                // At 90 degrees either way the lines run along the box's height, so that becomes
                // the wrap length. Other angles are not wrapped.
                lines = Wrap(lines, Math.Abs(angle) == 90 ? height : width);
            }
            else if (shrinkToFit != 0 && angle == 0)
            {
                // Reached only when the text is not wrapping and is upright. If the widest line
                // overflows, all fonts are rebuilt at width / widest: widest 150 in width 100
                // gives factor 0.667.
                double widest = 0;
                lines.ForEach(l => widest = Math.Max(widest, Width(l)));
                if (widest > width && width > 0)
                {
                    lines = Lines(textInfos, textInfoCount, width / widest);
                }
            }
            if (alignH == 4 && lines.Count == 1 && angle == 0)
            {
                // Fill: the text is repeated as often as it fits.
                double once = Width(lines[0]);
                // Example: text 30 wide in a width of 100 repeats 3 times. Text wider than the
                // cell gives 0 copies, and nothing is drawn.
                int times = once > 0 ? (int)(width / once) : 0;
                List<Piece> filled = new List<Piece>();
                for (int t = 0; t < times; t++)
                {
                    filled.AddRange(lines[0]);
                }
                lines[0] = filled;
            }

            // total is the block's height and widest2 its width after wrapping, shrinking and
            // filling; the rotated layout uses both.
            double[] heights = new double[lines.Count];
            double[] ascents = new double[lines.Count];
            double total = 0, widest2 = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                heights[i] = LineHeight(lines[i], out ascents[i]);
                total += heights[i];
                widest2 = Math.Max(widest2, Width(lines[i]));
            }

            // The current clip is saved off PDF when a Graphics exists. Otherwise the finally
            // block replaces the clip with a new Region.
            JalvoRia.Drawing.Region saved = viewGraphics.GraphicsMode != GraphicsMode.Pdf && viewGraphics.Graphics != null ? viewGraphics.Graphics.Clip : null;
            // clipRect is also in right-and-bottom form and is intersected with the existing clip,
            // so the text can only shrink the drawable area.
            viewGraphics.SetClip(new Rectangle(clipRect.X - offset.X, clipRect.Y - offset.Y, clipRect.Width - clipRect.X, clipRect.Height - clipRect.Y), CombineMode.Intersect);
            // The try/finally restores the clip after the early return from the upright branch as
            // well as after an exception.
            try
            {
                if (angle == 0 || vertical)
                {
                    // Centre and distributed centre the block: height 60 with total 40 starts at
                    // top + 10. Bottom starts at bottom - total; top and justify start at top.
                    double y = alignV == 1 || alignV == 4 ? top + (height - total) / 2 : alignV == 2 ? bottom - total : top;
                    for (int i = 0; i < lines.Count; i++)
                    {
                        double lineWidth = Width(lines[i]);
                        double x = left, gap = 0;
                        // Stacked text under general or left alignment is centred, each line being
                        // one character.
                        if (alignH == 2 || alignH == 6 || vertical && alignH <= 1)
                        {
                            x = left + (width - lineWidth) / 2;
                        }
                        else if (alignH == 3)
                        {
                            x = right - lineWidth;
                        }
                        else if (alignH == 7)
                        {
                            // The gap spreads the spare width between characters so the last one
                            // ends at the right edge: width 100, lineWidth 70 and 4 characters
                            // give a gap of 10. A single character or an overflowing line is
                            // centred instead. Characters are counted in UTF-16 units.
                            int characters = 0;
                            lines[i].ForEach(p => characters += p.Text.Length);
                            if (characters > 1 && lineWidth < width)
                            {
                                gap = (width - lineWidth) / (characters - 1);
                            }
                            else
                            {
                                x = left + (width - lineWidth) / 2;
                            }
                        }
                        // General, left, fill and justify start at left with no gap.
                        DrawLine(lines[i], x, y, ascents[i], gap);
                        y += heights[i];
                    }
                    return;
                }

                // Rotated text: the turned block is placed by the alignment, then drawn about its
                // centre.
                double radians = angle * Math.PI / 180;
                // The bounding box of the turned block is w|cos| + h|sin| wide and w|sin| + h|cos|
                // high. Widest 100 and total 20 at 90 degrees give a box 20 wide and 100 high.
                double boxWidth = Math.Abs(widest2 * Math.Cos(radians)) + Math.Abs(total * Math.Sin(radians));
                double boxHeight = Math.Abs(widest2 * Math.Sin(radians)) + Math.Abs(total * Math.Cos(radians));
                double boxLeft = alignH == 3 ? right - boxWidth : alignH == 2 || alignH == 6 ? left + (width - boxWidth) / 2 : left;
                // Top starts at the top; centre and distributed centre; bottom and justify end at
                // the bottom.
                double boxTop = alignV == 0 ? top : alignV == 1 || alignV == 4 ? top + (height - boxHeight) / 2 : bottom - boxHeight;
                // The transform is saved so it can be restored after the lines are drawn. The
                // origin is moved to the box centre and rotated by the negated angle.
                JalvoRia.Drawing.Drawing2D.Matrix transform = viewGraphics.Transform;
                viewGraphics.TranslateTransform((float)(boxLeft + boxWidth / 2), (float)(boxTop + boxHeight / 2));
                viewGraphics.RotateTransform((float)-angle);
                // The block is laid out centred on the new origin: lines stack from -total / 2,
                // and x sits within a block widest2 wide, so right-aligned lines end at widest2 /
                // 2.
                double lineTop = -total / 2;
                for (int i = 0; i < lines.Count; i++)
                {
                    double lineWidth = Width(lines[i]);
                    double x = alignH == 3 ? widest2 / 2 - lineWidth : alignH == 2 || alignH == 6 ? -lineWidth / 2 : -widest2 / 2;
                    DrawLine(lines[i], x, lineTop, ascents[i], 0);
                    lineTop += heights[i];
                }
                // Restores the saved transform so later drawing is not rotated.
                viewGraphics.Transform = transform;
            }
            finally
            {
                // Restores the saved clip, or a new Region when none was saved.
                viewGraphics.ResetClip(saved ?? new JalvoRia.Drawing.Region(), CombineMode.Replace);
            }
        }

        #endregion

        #region shapes

        /// <summary>
        /// Takes alternating x and y values; an odd trailing value is ignored.
        /// </summary>
        private static PointF[] Polygon(params double[] xy)
        {
            PointF[] points = new PointF[xy.Length / 2];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new PointF((float)xy[i * 2], (float)xy[i * 2 + 1]);
            }
            return points;
        }

        /// <summary>
        /// The outline of a preset shape in the box; adjust is the first adjust value (0 to
        /// 21600, 0 for the shape's default).
        /// </summary>
        private static PointF[] Outline(string kind, double l, double t, double w, double h, int adjust)
        {
            double r = l + w, b = t + h, cx = l + w / 2, cy = t + h / 2;
            // Maps the adjust value, or the shape's default when adjust is 0 or less, from the
            // 0..21600 range to a fraction: 5400 gives 0.25.
            Func<int, double> a = defaultValue => (adjust > 0 ? adjust : defaultValue) / 21600.0;
            switch (kind)
            {
                case "ellipse":
                case "flowChartConnector":
                    {
                        // 72 points, one every 5 degrees (pi / 36).
                        PointF[] points = new PointF[72];
                        for (int i = 0; i < 72; i++)
                        {
                            double angle = i * Math.PI / 36;
                            points[i] = new PointF((float)(cx + w / 2 * Math.Cos(angle)), (float)(cy + h / 2 * Math.Sin(angle)));
                        }
                        return points;
                    }
                case "roundRect":
                case "flowChartAlternateProcess":
                    {
                        // The default radius is 3600 / 21600, a sixth of the shorter side: 10 for
                        // a 120 x 60 box. Each corner adds 10 points over 90 degrees, starting at
                        // the top right and running round the box.
                        double radius = a(3600) * Math.Min(w, h);
                        List<PointF> points = new List<PointF>();
                        double[][] corners = { new[] { r - radius, t + radius, -90.0 }, new[] { r - radius, b - radius, 0.0 }, new[] { l + radius, b - radius, 90.0 }, new[] { l + radius, t + radius, 180.0 } };
                        foreach (double[] corner in corners)
                        {
                            for (int i = 0; i <= 9; i++)
                            {
                                double angle = (corner[2] + i * 10) * Math.PI / 180;
                                points.Add(new PointF((float)(corner[0] + radius * Math.Cos(angle)), (float)(corner[1] + radius * Math.Sin(angle))));
                            }
                        }
                        return points.ToArray();
                    }
                case "triangle":
                case "flowChartExtract":
                    // The apex lies at a(10800) of the width, the middle by default.
                    return Polygon(l + w * a(10800), t, r, b, l, b);
                case "rtTriangle":
                    return Polygon(l, t, r, b, l, b);
                case "diamond":
                case "flowChartDecision":
                    return Polygon(cx, t, r, cy, cx, b, l, cy);
                case "parallelogram":
                case "flowChartInputOutput":
                    {
                        // The slant is a(5400) of the shorter side, a quarter by default: 20 for a
                        // 200 x 80 box.
                        double d = Math.Min(w, h) * a(5400);
                        return Polygon(l + d, t, r, t, r - d, b, l, b);
                    }
                case "trapezoid":
                    {
                        double d = Math.Min(w, h) * a(5400);
                        return Polygon(l + d, t, r - d, t, r, b, l, b);
                    }
                case "hexagon":
                    {
                        double d = Math.Min(w, h) * a(5400);
                        return Polygon(l + d, t, r - d, t, r, cy, r - d, b, l + d, b, l, cy);
                    }
                case "octagon":
                    {
                        // The corner cut defaults to 6326 / 21600, about 0.293 of the shorter
                        // side.
                        double d = Math.Min(w, h) * a(6326);
                        return Polygon(l + d, t, r - d, t, r, t + d, r, b - d, r - d, b, l + d, b, l, b - d, l, t + d);
                    }
                case "pentagon":
                    // Fixed proportions; the adjust value is not used.
                    return Polygon(cx, t, r, t + h * 0.382, l + w * 0.809, b, l + w * 0.191, b, l, t + h * 0.382);
                case "plus":
                    {
                        double d = Math.Min(w, h) * a(5400);
                        return Polygon(l + d, t, r - d, t, r - d, t + d, r, t + d, r, b - d, r - d, b - d, r - d, b, l + d, b, l + d, b - d, l, b - d, l, t + d, l + d, t + d);
                    }
                // Arrows ignore the adjust value. The shaft is inset a quarter of the cross size
                // on each side, and the head runs from the shaft's end to a tip at the middle.
                case "rightArrow":
                    {
                        double head = Math.Min(w, h / 2 * 2) / 2;
                        return Polygon(l, t + h / 4, r - head, t + h / 4, r - head, t, r, cy, r - head, b, r - head, b - h / 4, l, b - h / 4);
                    }
                case "leftArrow":
                    {
                        double head = Math.Min(w, h) / 2;
                        return Polygon(r, t + h / 4, l + head, t + h / 4, l + head, t, l, cy, l + head, b, l + head, b - h / 4, r, b - h / 4);
                    }
                case "upArrow":
                    {
                        double head = Math.Min(w, h) / 2;
                        return Polygon(l + w / 4, b, l + w / 4, t + head, l, t + head, cx, t, r, t + head, r - w / 4, t + head, r - w / 4, b);
                    }
                case "downArrow":
                    {
                        double head = Math.Min(w, h) / 2;
                        return Polygon(l + w / 4, t, l + w / 4, b - head, l, b - head, cx, b, r, b - head, r - w / 4, b - head, r - w / 4, t);
                    }
                default:
                    // Any other name, rect included, draws the box itself.
                    return Polygon(l, t, r, t, r, b, l, b);
            }
        }

        private Pen ShapePen(ShapeInfo shapeInfo)
        {
            // Returns null for a zero width or a fully transparent colour, and callers then draw
            // no outline.
            if (shapeInfo.shapeLine.width <= 0 || shapeInfo.shapeLine.foreColor.A == 0)
            {
                return null;
            }
            // Hundredths of a point to drawing units.
            float width = (float)(shapeInfo.shapeLine.width / 100.0 / 72.0 * dpiX * zoom / 100.0);
            // Example: a width of 75 (0.75 pt) at 96 dpi and zoom 100 gives 1 unit. The floor of
            // 0.5 keeps very thin lines visible.
            Pen pen = new Pen(shapeInfo.shapeLine.foreColor, Math.Max(width, 0.5f));
            // A style with no name, or one not listed below, keeps the pen's default dash style.
            string dash = ST_PresetLineDashValues.GetName((int)shapeInfo.shapeLine.style) ?? "solid";
            switch (dash)
            {
                case "dot":
                case "sysDot":
                    pen.DashStyle = DashStyle.Dot;
                    break;
                case "dash":
                case "sysDash":
                case "lgDash":
                    pen.DashStyle = DashStyle.Dash;
                    break;
                case "dashDot":
                case "sysDashDot":
                case "lgDashDot":
                    pen.DashStyle = DashStyle.DashDot;
                    break;
                case "lgDashDotDot":
                case "sysDashDotDot":
                    pen.DashStyle = DashStyle.DashDotDot;
                    break;
            }
            return pen;
        }

        /// <summary>
        /// A filled arrowhead at the end (x, y) of a line coming from (fromX, fromY).
        /// </summary>
        private void ArrowHead(ViewGraphics g, Pen pen, float fromX, float fromY, float x, float y, int style, int size)
        {
            // Every end type other than none draws the same filled triangle.
            if (ST_LineEndTypes.GetName(style) == null || ST_LineEndTypes.GetName(style) == "none")
            {
                return;
            }
            double length = Math.Sqrt((x - fromX) * (x - fromX) + (y - fromY) * (y - fromY));
            if (length == 0)
            {
                return;
            }
            double dx = (x - fromX) / length, dy = (y - fromY) / length;
            // Length comes from size % 3 and half-width from size / 3. With pen width 2 and size
            // 4, the length is 2 * 3 * 1.5 = 9 and the half-width 2 * 3 * 0.75 = 4.5, giving a
            // base 9 wide.
            double headLength = pen.Width * (2 + size % 3) * 1.5;
            double headWidth = pen.Width * (2 + size / 3) * 0.75;
            double baseX = x - dx * headLength, baseY = y - dy * headLength;
            // The tip is at (x, y); the two base corners sit on either side of the line, one
            // half-width from the point a head length back.
            g.FillPolygon(new SolidBrush(pen.Color), Polygon(x, y, baseX - dy * headWidth, baseY + dx * headWidth, baseX + dy * headWidth, baseY - dx * headWidth));
        }

        /// <summary>
        /// Draws a shape (its line and fill, not its picture or text) in rect (left, top, right,
        /// bottom), turned by its angle about its centre and mirrored by its flips. With option
        /// the shape is outlined only.
        /// </summary>
        internal void DrawShape(ViewGraphics g, Rectangle rect, ShapeInfo shapeInfo, bool option)
        {
            if (g == null || shapeInfo == null)
            {
                return;
            }
            // rect holds right and bottom in Width and Height.
            float x1 = rect.X - offset.X, y1 = rect.Y - offset.Y, x2 = rect.Width - offset.X, y2 = rect.Height - offset.Y;
            string kind;
            // Xlsx shape types are looked up by name, with unknown ones drawn as rectangles. Other
            // formats know only 3 (line) and 4 (ellipse), and anything else is a rectangle.
            if (excelFileType == ExcelFileType.Xlsx)
            {
                kind = ST_ShapeType.GetName(shapeInfo.shapeType) ?? "rect";
            }
            else
            {
                kind = shapeInfo.shapeType == 3 ? "line" : shapeInfo.shapeType == 4 ? "ellipse" : "rect";
            }
            Pen pen = ShapePen(shapeInfo);
            // Lines and connectors are drawn as one segment from corner to corner. They ignore the
            // angle and fill, and nothing is drawn without a pen.
            if (kind == "line" || kind == "lineInv" || kind.IndexOf("Connector", StringComparison.Ordinal) >= 0)
            {
                if (pen == null)
                {
                    return;
                }
                if (shapeInfo.flipH)
                {
                    float swap = x1;
                    x1 = x2;
                    x2 = swap;
                }
                // lineInv runs the other diagonal, so it starts with its y ends swapped, and a
                // vertical flip swaps them back.
                if (shapeInfo.flipV ^ kind == "lineInv")
                {
                    float swap = y1;
                    y1 = y2;
                    y2 = swap;
                }
                g.DrawLine(pen, x1, y1, x2, y2);
                // The start head points at (x1, y1), coming from the end, and the end head at (x2,
                // y2).
                ArrowHead(g, pen, x2, y2, x1, y1, shapeInfo.shapeLine.arrowStyleS, shapeInfo.shapeLine.arrowSizeS);
                ArrowHead(g, pen, x1, y1, x2, y2, shapeInfo.shapeLine.arrowStyleE, shapeInfo.shapeLine.arrowSizeE);
                return;
            }
            // The box is normalised so an inverted rect still gives a positive width and height.
            double l = Math.Min(x1, x2), t = Math.Min(y1, y2), w = Math.Abs(x2 - x1), h = Math.Abs(y2 - y1);
            PointF[] outline = Outline(kind, l, t, w, h, shapeInfo.yellowPoint1);
            // Flips mirror each point within the box: x becomes 2l + w - x, so with l = 10 and w =
            // 100 a point at x = 20 moves to 100.
            for (int i = 0; i < outline.Length; i++)
            {
                if (shapeInfo.flipH)
                {
                    outline[i].X = (float)(2 * l + w - outline[i].X);
                }
                if (shapeInfo.flipV)
                {
                    outline[i].Y = (float)(2 * t + h - outline[i].Y);
                }
            }
            JalvoRia.Drawing.Drawing2D.Matrix transform = null;
            // The angle is in tenths of a degree, so 450 turns the shape 45 degrees. Multiples of
            // 3600 are a full turn and skip the transform. The shape turns about its box centre by
            // translating there, rotating and translating back.
            if (shapeInfo.angle % 3600 != 0)
            {
                transform = g.Transform;
                g.TranslateTransform((float)(l + w / 2), (float)(t + h / 2));
                g.RotateTransform(shapeInfo.angle / 10f);
                g.TranslateTransform((float)-(l + w / 2), (float)-(t + h / 2));
            }
            // With option set the shape is only outlined. Otherwise it is filled only for fill
            // style 1 with a visible colour, using the winding rule so overlapping outline parts
            // stay filled.
            if (!option && shapeInfo.shapeFill.style == 1 && shapeInfo.shapeFill.foreColor.A > 0)
            {
                g.FillPolygon(new SolidBrush(shapeInfo.shapeFill.foreColor), outline, FillMode.Winding);
            }
            if (pen != null)
            {
                g.DrawPolygon(pen, outline);
            }
            // Restores the transform saved before rotating, so later drawing on g is not turned.
            if (transform != null)
            {
                g.Transform = transform;
            }
        }

        #endregion
    }
}
