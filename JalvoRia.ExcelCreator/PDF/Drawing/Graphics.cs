/*
 * Turns drawing calls in the manner of System.Drawing into the content stream of one PDF page.
 * Calls that write operators first run EnsureState, which opens a q block holding the current clip
 * and world transform. They then write colour, alpha and line settings only where these differ
 * from the last ones written, and after that the path, text or image operators. Fonts, images,
 * tiling patterns and alpha states come from the document's shared resources and are recorded in
 * this object's name tables, which ResourceDictionary lists. GetContent wraps everything in a
 * transform from page units with the origin at the top left, so every coordinate here has y
 * growing downward.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using JalvoRia.ExcelCreator;
using JalvoRia.PDF.Font;
using JalvoRia.PDF.Objects;
using Brush = JalvoRia.Drawing.Brush;
using CombineMode = JalvoRia.Drawing.Drawing2D.CombineMode;
using DrawingMatrix = JalvoRia.Drawing.Drawing2D.Matrix;
using FillMode = JalvoRia.Drawing.FillMode;
using GraphicsPath = JalvoRia.Drawing.Drawing2D.GraphicsPath;
using GraphicsUnit = JalvoRia.Drawing.GraphicsUnit;
using MatrixOrder = JalvoRia.Drawing.Drawing2D.MatrixOrder;
using Pen = JalvoRia.Drawing.Pen;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Region = JalvoRia.Drawing.Region;
using StringFormat = JalvoRia.Drawing.StringFormat;
using SD = System.Drawing;
using SD2 = System.Drawing.Drawing2D;

namespace JalvoRia.PDF.Drawing
{
    /// <summary>
    /// Draws on a PDF page, in the manner of System.Drawing.Graphics: coordinates are in PageUnit
    /// (pixels of Dpi by default) from the top left of the page, shapes pass through the world
    /// Transform, and the clip is kept in page coordinates. Text is written with the fonts of the
    /// document's resources and measured with the same widths.
    /// </summary>
    public class Graphics
    {
        private readonly Document document;
        private readonly PageObject page;
        /// <summary>
        /// The page's operators, one per line, as written by Append. Release swaps in an empty
        /// builder.
        /// </summary>
        private StringBuilder content = new StringBuilder();
        /// <summary>
        /// UnitScale falls back to 96 when this is 0 or negative.
        /// </summary>
        private short dpi = 96;
        private short patternDpi;
        private GraphicsUnit pageUnit = GraphicsUnit.Pixel;
        private bool replaceYenSign = true;
        private bool legacyFontStyle;
        /// <summary>
        /// The world transform, kept apart from the clip. EnsureState writes it as a cm after the
        /// clip operators, because the clip is stored already transformed.
        /// </summary>
        private SD2.Matrix transform = new SD2.Matrix();
        /// <summary>
        /// Layers that intersect one another, each layer being polygons in page coordinates. Null
        /// means there is no clip, and a layer with no polygons clips everything away.
        /// </summary>
        private List<List<PointF[]>> clip;
        /// <summary>
        /// This is true while a q written by EnsureState has not yet been closed by a Q; GetContent
        /// closes it if it is still open.
        /// </summary>
        private bool stateOpen;
        /// <summary>
        /// This starts true, so the first drawing call opens a state block. It is set again
        /// whenever the clip or the transform changes.
        /// </summary>
        private bool dirty = true;
        private bool finished;
        /// <summary>
        /// These cache the last fill, stroke, line-style and alpha operators written in the current
        /// block. A Q restores the outer state, so they are cleared whenever a block closes;
        /// lastAlpha of -1 means no gs has been written since then.
        /// </summary>
        private string lastFill;
        private string lastStroke;
        private string lastLine;
        private int lastAlpha = -1;
        /// <summary>
        /// Maps the names used on this page to their object numbers; being sorted, they are listed
        /// in a stable order.
        /// </summary>
        private readonly SortedDictionary<string, int> fonts = new SortedDictionary<string, int>();
        private readonly SortedDictionary<string, int> xObjects = new SortedDictionary<string, int>();
        private readonly SortedDictionary<string, int> patterns = new SortedDictionary<string, int>();
        private readonly SortedDictionary<string, int> states = new SortedDictionary<string, int>();

        internal Graphics(Document document, PageObject page)
        {
            this.document = document;
            this.page = page;
        }

        #region settings

        /// <summary>
        /// Pixels per inch, used by UnitScale for Pixel and for any unit that it does not list.
        /// </summary>
        internal short Dpi
        {
            set { dpi = value; }
        }

        /// <summary>
        /// Resolution of the tiles of pattern fills (0 takes 96 dpi).
        /// </summary>
        internal short PatternDpi
        {
            set { patternDpi = value; }
        }

        internal GraphicsUnit PageUnit
        {
            set { pageUnit = value; }
        }

        /// <summary>
        /// Draw a backslash as the yen sign in Japanese fonts, as Japanese Windows fonts show it.
        /// </summary>
        internal bool IsReplaceYenSign
        {
            set { replaceYenSign = value; }
        }

        /// <summary>
        /// Make bold and italic from the regular face, as older versions did, instead of using the
        /// installed bold and italic faces.
        /// </summary>
        internal bool IsRegacyFontStyle
        {
            set { legacyFontStyle = value; }
        }

        /// <summary>
        /// The getter wraps a clone, so changing the result leaves this page untouched. The setter
        /// marks the state dirty, so the next drawing call writes the new matrix.
        /// </summary>
        internal Matrix Transform
        {
            get { return new Matrix(new DrawingMatrix(transform.Clone())); }
            set
            {
                transform = value.TransformMatrix.source;
                dirty = true;
            }
        }

        /// <summary> Points per page unit. </summary>
        private double UnitScale
        {
            // For example, Pixel at 96 dpi gives 72 / 96 = 0.75 point per unit, and Millimeter
            // gives 72 / 25.4, which is about 2.835.
            get
            {
                switch (pageUnit)
                {
                    case GraphicsUnit.Point: return 1;
                    case GraphicsUnit.Inch: return 72;
                    case GraphicsUnit.Millimeter: return 72 / 25.4;
                    case GraphicsUnit.Document: return 72 / 300.0;
                    case GraphicsUnit.Display: return 72 / 100.0;
                    default: return 72.0 / (dpi > 0 ? dpi : 96);
                }
            }
        }

        #endregion

        #region page content

        internal bool Finished
        {
            get { return finished; }
        }

        /// <summary>
        /// The content stream: a transform to page units from the top left, then the drawing.
        /// </summary>
        internal byte[] GetContent()
        {
            double s = UnitScale;
            // The matrix [s 0 0 -s 0 H] maps the point (x, y) to (s·x, H − s·y), which puts the
            // origin at the top edge and flips y. With s = 0.75 and H = 842, pixel (0, 0) lands at
            // (0, 842) and pixel (0, 100) at (0, 767).
            string head = "q " + Writer.Num(s) + " 0 0 " + Writer.Num(-s) + " 0 " + Writer.Num(page.PaperSize.Height) + " cm\n";
            // A state block that is still open gets its Q here, and the last Q matches the q in
            // the head, so the stream stays balanced without changing content.
            return Encoding.ASCII.GetBytes(head + content + (stateOpen ? "Q\n" : "") + "Q\n");
        }

        internal string ResourceDictionary()
        {
            // Empty categories are left out. Each entry reads /Name number 0 R, so a font named N
            // with object 7 gives /N 7 0 R.
            StringBuilder text = new StringBuilder("<< /ProcSet [ /PDF /Text /ImageB /ImageC /ImageI ]");
            string[] keys = { "Font", "XObject", "Pattern", "ExtGState" };
            SortedDictionary<string, int>[] lists = { fonts, xObjects, patterns, states };
            for (int i = 0; i < keys.Length; i++)
            {
                if (lists[i].Count == 0)
                {
                    continue;
                }
                text.Append(" /").Append(keys[i]).Append(" <<");
                foreach (KeyValuePair<string, int> pair in lists[i])
                {
                    text.Append(" /").Append(pair.Key).Append(' ').Append(pair.Value).Append(" 0 R");
                }
                text.Append(" >>");
            }
            return text.Append(" >>").ToString();
        }

        internal void Release()
        {
            content = new StringBuilder();
        }

        private void Append(string text)
        {
            content.Append(text).Append('\n');
        }

        /// <summary>
        /// Brings the written state up to the current clip and transform. Each change closes the
        /// state block written before and opens a new one.
        /// </summary>
        private void EnsureState()
        {
            if (!dirty)
            {
                return;
            }
            if (stateOpen)
            {
                Append("Q");
                stateOpen = false;
            }
            // The Q just written restored the outer colours and line settings, so the caches must
            // forget what was written inside the closed block.
            lastFill = lastStroke = lastLine = null;
            lastAlpha = -1;
            dirty = false;
            Append("q");
            stateOpen = true;
            if (clip != null)
            {
                // Each layer becomes its own W n. Clips that follow one another in PDF intersect,
                // which matches the way Combine adds layers for Intersect.
                foreach (List<PointF[]> layer in clip)
                {
                    StringBuilder path = new StringBuilder();
                    foreach (PointF[] polygon in layer)
                    {
                        AppendPolygon(path, polygon);
                    }
                    // A layer with no polygons would give an empty path, so a rectangle of zero
                    // size is written instead, and it clips everything away.
                    Append((layer.Count == 0 ? "0 0 0 0 re" : path.ToString()) + " W n");
                }
            }
            // This is written after the clip, so the clip polygons, already in page coordinates,
            // do not pass through the transform a second time.
            if (!transform.IsIdentity)
            {
                float[] m = transform.Elements;
                Append(Writer.Num(m[0]) + " " + Writer.Num(m[1]) + " " + Writer.Num(m[2]) + " " + Writer.Num(m[3]) + " " +
                    Writer.Num(m[4]) + " " + Writer.Num(m[5]) + " cm");
            }
        }

        private static void AppendPolygon(StringBuilder path, PointF[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // The first point gets m and each later point gets l; for example, three points
                // give "x0 y0 m x1 y1 l x2 y2 l h".
                path.Append(Writer.Num(points[i].X)).Append(' ').Append(Writer.Num(points[i].Y)).Append(i == 0 ? " m " : " l ");
            }
            // An empty array writes nothing, not even the h that closes the subpath.
            if (points.Length > 0)
            {
                path.Append("h ");
            }
        }

        /// <summary>
        /// Ends the page's drawing: the state goes back to no clip and no transform.
        /// </summary>
        internal void ResetGraphicsState()
        {
            if (stateOpen)
            {
                Append("Q");
                stateOpen = false;
            }
            // The dirty flag makes any later drawing open a fresh block with neither clip nor
            // transform.
            transform.Reset();
            clip = null;
            dirty = true;
            finished = true;
        }

        #endregion

        #region colours and lines

        private void SetAlpha(int alpha)
        {
            // An opaque colour writes no gs when none has been written since the caches were
            // cleared. Otherwise a gs is written only when alpha changes.
            if (alpha == lastAlpha || (lastAlpha == -1 && alpha == 255))
            {
                return;
            }
            // Alpha states are shared through the document's resources and named GS plus their
            // object number; for example, alpha 128 asks for a state of 128/255, which is about
            // 0.502.
            int number = document.Resources.GetAlphaState(alpha / 255.0);
            string name = "GS" + number;
            states[name] = number;
            Append("/" + name + " gs");
            lastAlpha = alpha;
        }

        private static string Rgb(SD.Color color)
        {
            // The components 255, 128 and 0 become 1, 128/255 and 0, since PDF colour values run
            // from 0 to 1.
            return Writer.Num(color.R / 255.0) + " " + Writer.Num(color.G / 255.0) + " " + Writer.Num(color.B / 255.0);
        }

        private void SetFillColor(SD.Color color)
        {
            SetAlpha(color.A);
            string fill = Rgb(color) + " rg";
            // rg stays in force inside the state block, so an unchanged colour is not written
            // again.
            if (fill != lastFill)
            {
                Append(fill);
                lastFill = fill;
            }
        }

        private static SD.Color BrushColor(Brush brush)
        {
            // Only a single colour is taken: the solid colour, a hatch brush's foreground, or a
            // gradient's first colour. A null brush or any other kind gives black.
            SD.Brush source = brush == null ? null : brush.source;
            if (source is SD.SolidBrush)
            {
                return ((SD.SolidBrush)source).Color;
            }
            if (source is SD2.HatchBrush)
            {
                return ((SD2.HatchBrush)source).ForegroundColor;
            }
            if (source is SD2.LinearGradientBrush)
            {
                return ((SD2.LinearGradientBrush)source).LinearColors[0];
            }
            return SD.Color.Black;
        }

        private void SetFill(Brush brush)
        {
            // Texture brushes are painted as tiling patterns, and every other brush falls back to
            // a single colour.
            SD.TextureBrush texture = brush == null ? null : brush.source as SD.TextureBrush;
            if (texture == null)
            {
                SetFillColor(BrushColor(brush));
                return;
            }
            string name = TilePattern(texture);
            Append("/Pattern cs /" + name + " scn");
            // Selecting the pattern replaced the fill colour, so the cache is cleared and the next
            // solid fill writes its rg again.
            lastFill = null;
        }

        private void SetStroke(Pen pen)
        {
            SD.Pen source = pen.source;
            SetAlpha(source.Color.A);
            string stroke = Rgb(source.Color) + " RG";
            if (stroke != lastStroke)
            {
                Append(stroke);
                lastStroke = stroke;
            }
            float width = source.Width;
            // Dash lengths are multiples of the pen width, so they are scaled by it; a pen of
            // width 0 uses 1 as the unit.
            float unit = width > 0 ? width : 1;
            string dash = "[ ] 0 d";
            float[] pattern = null;
            switch (source.DashStyle)
            {
                // For example, Dash with a pen of width 2 writes [ 6 2 ] 0 d, and Solid keeps [ ]
                // 0 d.
                case SD2.DashStyle.Dash: pattern = new float[] { 3, 1 }; break;
                case SD2.DashStyle.Dot: pattern = new float[] { 1, 1 }; break;
                case SD2.DashStyle.DashDot: pattern = new float[] { 3, 1, 1, 1 }; break;
                case SD2.DashStyle.DashDotDot: pattern = new float[] { 3, 1, 1, 1, 1, 1 }; break;
                case SD2.DashStyle.Custom: pattern = source.DashPattern; break;
            }
            if (pattern != null)
            {
                StringBuilder text = new StringBuilder("[");
                foreach (float length in pattern)
                {
                    text.Append(' ').Append(Writer.Num(length * unit));
                }
                dash = text.Append(" ] ").Append(Writer.Num(source.DashOffset * unit)).Append(" d").ToString();
            }
            // Only the start cap decides the PDF cap for the whole line: Round gives 1, Square
            // gives 2, and anything else gives the butt cap 0.
            int cap = source.StartCap == SD2.LineCap.Round ? 1 : source.StartCap == SD2.LineCap.Square ? 2 : 0;
            // Round gives 1, Bevel gives 2, and any other join gives the miter join 0.
            int join = source.LineJoin == SD2.LineJoin.Round ? 1 : source.LineJoin == SD2.LineJoin.Bevel ? 2 : 0;
            // Width, cap, join and dash make one string, so they are written together, and only
            // when any of them has changed.
            string line = Writer.Num(width) + " w " + cap + " J " + join + " j " + dash;
            if (line != lastLine)
            {
                Append(line);
                lastLine = line;
            }
        }

        /// <summary>
        /// A tiling pattern that repeats the brush's image, one image pixel being one pixel of
        /// PatternDpi on the page.
        /// </summary>
        private string TilePattern(SD.TextureBrush texture)
        {
            SD.Bitmap tile = new SD.Bitmap(texture.Image);
            string key;
            using (MD5 md5 = MD5.Create())
            {
                // The tile's pixels are read as 32-bit ARGB and hashed together with its size, so
                // identical pictures share one image object and one pattern in the document.
                SD.Imaging.BitmapData data = tile.LockBits(new SD.Rectangle(0, 0, tile.Width, tile.Height), SD.Imaging.ImageLockMode.ReadOnly, SD.Imaging.PixelFormat.Format32bppArgb);
                byte[] pixels = new byte[data.Stride * tile.Height];
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                tile.UnlockBits(data);
                key = Convert.ToBase64String(md5.ComputeHash(pixels)) + tile.Width + "x" + tile.Height;
            }
            // The tile image is looked up in the document's resources by this key, with a function
            // that writes it passed along.
            ImageObject image = document.Resources.GetImage("tile|" + key, () => ImageObject.Write(document, tile));
            // This is the number of points per tile pixel, for example 72 / 96 = 0.75 at the
            // default.
            double size = 72.0 / (patternDpi > 0 ? patternDpi : 96);
            // Page height and dpi both go into the pattern matrix, so they are part of the key as
            // well.
            string patternKey = key + "|" + Writer.Num(page.PaperSize.Height) + "|" + patternDpi;
            KeyValuePair<string, int> pattern;
            Dictionary<string, KeyValuePair<string, int>> patternCache = document.Resources.Patterns;
            {
                if (!patternCache.TryGetValue(patternKey, out pattern))
                {
                    int number = document.NewNumber();
                    // A pattern matrix maps into the page's default space, not into the current
                    // transform. So the unit cell is scaled to the tile's size in points and moved
                    // to the page height, which anchors the tiling at the top edge. For example,
                    // an 8 × 8 tile at 96 dpi makes cells 6 points square.
                    string entries = "/Type /Pattern /PatternType 1 /PaintType 1 /TilingType 1 /BBox [ 0 0 1 1 ] /XStep 1 /YStep 1" +
                        " /Matrix [ " + Writer.Num(tile.Width * size) + " 0 0 " + Writer.Num(tile.Height * size) + " 0 " + Writer.Num(page.PaperSize.Height) + " ]" +
                        " /Resources << /XObject << /" + image.Name + " " + image.Number + " 0 R >> >>";
                    // The pattern's own content draws the image once in its 1 × 1 cell, and XStep
                    // and YStep of 1 repeat it edge to edge.
                    document.Writer.WriteStream(number, entries, Encoding.ASCII.GetBytes("/" + image.Name + " Do"), false);
                    pattern = new KeyValuePair<string, int>(document.Resources.NextName("P"), number);
                    patternCache[patternKey] = pattern;
                }
            }
            // This records the pattern in the page's Pattern resources, so the name used by scn
            // resolves.
            patterns[pattern.Key] = pattern.Value;
            return pattern.Key;
        }

        #endregion

        #region shapes

        private static string Rect(float x, float y, float width, float height)
        {
            // re takes a corner and a size. Under the flipped page transform that corner is the
            // top left, as in System.Drawing.
            return Writer.Num(x) + " " + Writer.Num(y) + " " + Writer.Num(width) + " " + Writer.Num(height) + " re";
        }

        private static PointF[] ToPointF(Point[] points)
        {
            PointF[] result = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                result[i] = points[i];
            }
            return result;
        }

        internal void FillRectangle(Brush brush, Rectangle rect)
        {
            FillRectangle(brush, (float)rect.X, rect.Y, rect.Width, rect.Height);
        }

        internal void FillRectangle(Brush brush, RectangleF rect)
        {
            FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
        }

        internal void FillRectangle(Brush brush, int x, int y, int width, int height)
        {
            FillRectangle(brush, (float)x, y, width, height);
        }

        internal void FillRectangle(Brush brush, float x, float y, float width, float height)
        {
            // A size of zero or less draws nothing.
            if (width <= 0 || height <= 0)
            {
                return;
            }
            // EnsureState must come before the colour is set, because it may write a Q and clear
            // the caches, and a colour written before it would be lost.
            EnsureState();
            SetFill(brush);
            Append(Rect(x, y, width, height) + " f");
        }

        internal void FillPolygon(Brush brush, Point[] points)
        {
            FillPolygon(brush, ToPointF(points), FillMode.Alternate);
        }

        internal void FillPolygon(Brush brush, PointF[] points)
        {
            FillPolygon(brush, points, FillMode.Alternate);
        }

        internal void FillPolygon(Brush brush, Point[] points, FillMode fillMode)
        {
            FillPolygon(brush, ToPointF(points), fillMode);
        }

        internal void FillPolygon(Brush brush, PointF[] points, FillMode fillMode)
        {
            // Fewer than three points enclose no area.
            if (points == null || points.Length < 3)
            {
                return;
            }
            EnsureState();
            SetFill(brush);
            StringBuilder path = new StringBuilder();
            AppendPolygon(path, points);
            // Alternate maps to the even-odd fill f*, and Winding maps to the nonzero fill f.
            Append(path + (fillMode == FillMode.Alternate ? "f*" : "f"));
        }

        internal void DrawLine(Pen pen, Point pt1, Point pt2)
        {
            DrawLine(pen, (float)pt1.X, pt1.Y, pt2.X, pt2.Y);
        }

        internal void DrawLine(Pen pen, PointF pt1, PointF pt2)
        {
            DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
        }

        internal void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
        {
            DrawLine(pen, (float)x1, y1, x2, y2);
        }

        internal void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
        {
            EnsureState();
            SetStroke(pen);
            Append(Writer.Num(x1) + " " + Writer.Num(y1) + " m " + Writer.Num(x2) + " " + Writer.Num(y2) + " l S");
        }

        internal void DrawRectangle(Pen pen, Rectangle rect)
        {
            DrawRectangle(pen, (float)rect.X, rect.Y, rect.Width, rect.Height);
        }

        internal void DrawRectangle(Pen pen, int x, int y, int width, int height)
        {
            DrawRectangle(pen, (float)x, y, width, height);
        }

        internal void DrawRectangle(Pen pen, float x, float y, float width, float height)
        {
            EnsureState();
            SetStroke(pen);
            Append(Rect(x, y, width, height) + " S");
        }

        internal void DrawPolygon(Pen pen, Point[] points)
        {
            DrawPolygon(pen, ToPointF(points));
        }

        internal void DrawPolygon(Pen pen, PointF[] points)
        {
            // The h from AppendPolygon closes the outline back to its first point before S strokes
            // it, so two points stroke the segment out and back.
            if (points == null || points.Length < 2)
            {
                return;
            }
            EnsureState();
            SetStroke(pen);
            StringBuilder path = new StringBuilder();
            AppendPolygon(path, points);
            Append(path + "S");
        }

        #endregion

        #region text

        /// <summary>
        /// One stretch of text drawn with one font resource.
        /// </summary>
        private sealed class Run
        {
            /// <summary>
            /// The font resource and the face its glyphs come from; WriteLine compares the face's
            /// own bold and italic with the requested style.
            /// </summary>
            internal FontObject Font;
            internal FontFile Face;
            /// <summary>
            /// This opens a TJ array and a hex string. Layout adds glyph codes through the font
            /// resource and breaks the string for adjustments, and WriteLine closes it with &gt;].
            /// </summary>
            internal StringBuilder Text = new StringBuilder("[<");
            /// <summary>
            /// This is the sum of measured widths in 1/1000 of the font size, and it places the
            /// next run.
            /// </summary>
            internal double Width;
        }

        private static IEnumerable<int> CodePoints(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                // A valid surrogate pair yields one code point above U+FFFF, while a lone
                // surrogate is yielded as its own code unit.
                if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
                {
                    yield return char.ConvertToUtf32(text[i], text[i + 1]);
                    i++;
                }
                else
                {
                    yield return text[i];
                }
            }
        }

        /// <summary>
        /// Splits text into runs of one font each and works out the width (in 1/1000 of the
        /// size). Characters the font lacks are drawn with the fallback face, private-use
        /// characters with the EUDC font set for the font. Where the reader's width of a
        /// character differs from the measured one, the difference is written as a kerning
        /// adjustment, so text lands where it was measured.
        /// </summary>
        private double Layout(string text, ViewFont font, List<Run> runs)
        {
            // With legacy styles on, WriteLine makes bold and italic itself, so the regular face
            // is used.
            FontFile primary = legacyFontStyle ? font.RegularFace : font.Face;
            bool embed = document.Resources.IsEmbedded(font.Name, primary);
            double total = 0;
            Run run = null;
            foreach (int c in CodePoints(text))
            {
                int code = c;
                // Control characters, tabs and line breaks included, take no space and are not
                // drawn.
                if (code < 0x20)
                {
                    continue;
                }
                // For example, in a Japanese face '\' (U+005C) becomes U+00A5 and is measured and
                // drawn with that glyph.
                if (replaceYenSign && code == '\\' && primary != null && primary.Japanese)
                {
                    code = 0xa5;
                }
                // An EUDC face is found only for U+E000 to U+F8FF, when the font has one with a
                // glyph for the character. Otherwise the primary face or its fallback is used.
                FontFile eudc = document.EudcFace(font.Name, code);
                FontFile face = eudc ?? ViewFont.FaceFor(primary, code);
                double width = ViewFont.Advance(face, code) * 1000;
                total += width;
                // When only measuring (runs is null), widths are summed and no font resources are
                // touched.
                if (runs == null)
                {
                    continue;
                }
                // A character drawn with the fallback face goes to a font named after that face:
                // under the cell font's name a reader would look for the cell font's glyphs.
                FontObject resource = document.Resources.GetFont(face == primary ? font.Name : null, face, embed || eudc != null, code, font.Bold, font.Italic);
                // A new run starts whenever the resource changes, for example when a character
                // falls back to another face in the middle of a line.
                if (run == null || run.Font != resource)
                {
                    run = new Run { Font = resource, Face = face };
                    runs.Add(run);
                }
                double viewer = resource.Add(code, run.Text);
                run.Width += width;
                // In TJ a number moves the next glyph left by number/1000 of the size, so the
                // reader's advance minus (viewer − width) comes to exactly the measured width. For
                // example, a reader width of 600 against a measured 500 writes 100. Differences up
                // to 0.05 are ignored.
                if (Math.Abs(viewer - width) > 0.05)
                {
                    run.Text.Append("> ").Append(Writer.Num(viewer - width)).Append(" <");
                }
            }
            return total;
        }

        /// <summary>
        /// The width of text in this font, as DrawString writes it (in page units).
        /// </summary>
        internal float GetTextSize(string text, ViewFont font)
        {
            // For example, 2000 units in total at size 12 give 24 page units; a null string is
            // measured as empty.
            return (float)(Layout(text ?? "", font, null) * font.Size / 1000);
        }

        private double Ascent(ViewFont font)
        {
            FontFile face = font.Face;
            // WinAscent is scaled from font units to the size. With no face, 0.88 of the size is
            // assumed.
            return face == null ? font.Size * 0.88 : (double)face.WinAscent * font.Size / face.UnitsPerEm;
        }

        private double LineHeight(ViewFont font)
        {
            FontFile face = font.Face;
            // The line height is WinAscent plus WinDescent, scaled the same way, or the plain size
            // when there is no face.
            return face == null ? font.Size : (double)(face.WinAscent + face.WinDescent) * font.Size / face.UnitsPerEm;
        }

        /// <summary>
        /// Writes one line of text with its left end at x and its baseline at y.
        /// </summary>
        private void WriteLine(string text, ViewFont font, Brush brush, double x, double y)
        {
            List<Run> runs = new List<Run>();
            double width = Layout(text, font, runs) * font.Size / 1000;
            // Nothing is drawn when every character was a control character or the size is not
            // positive.
            if (runs.Count == 0 || font.Size <= 0)
            {
                return;
            }
            EnsureState();
            SD.Color color = BrushColor(brush);
            SetFillColor(color);
            StringBuilder text2 = new StringBuilder("BT\n");
            double offset = 0;
            foreach (Run run in runs)
            {
                fonts[run.Font.Name] = run.Font.Number;
                // Bold is faked when the face in use has no bold of its own, or when legacy styles
                // are on. The outlines are then stroked as well as filled (Tr 2) with a line width
                // of size/30.
                bool synthBold = font.Bold && (legacyFontStyle || run.Face == null || !run.Face.Bold);
                bool synthItalic = font.Italic && (legacyFontStyle || run.Face == null || !run.Face.Italic);
                text2.Append('/').Append(run.Font.Name).Append(' ').Append(Writer.Num(font.Size)).Append(" Tf ");
                // The -1 in Tm undoes the page's flipped y axis so that glyphs stand upright, and
                // 0.2 slants faked italics to the right. Each run starts at x plus the widths of
                // the runs before it.
                text2.Append("1 0 ").Append(synthItalic ? "0.2" : "0").Append(" -1 ").Append(Writer.Num(x + offset)).Append(' ').Append(Writer.Num(y)).Append(" Tm ");
                if (synthBold)
                {
                    text2.Append(Rgb(color)).Append(" RG ").Append(Writer.Num(font.Size / 30.0)).Append(" w 2 Tr ");
                    // The RG and w written inside the text object change the stroke state, so the
                    // stroke and line caches are cleared.
                    lastStroke = lastLine = null;
                }
                else
                {
                    // Tr 0 is written each time, because an earlier run may have set Tr 2.
                    text2.Append("0 Tr ");
                }
                text2.Append(run.Text).Append(">] TJ\n");
                offset += run.Width * font.Size / 1000;
            }
            text2.Append("ET");
            Append(text2.ToString());

            FontFile face = font.Face;
            if ((font.Underline || font.Strikeout) && face != null)
            {
                double thickness = (double)face.UnderlineThickness * font.Size / face.UnitsPerEm;
                string line = Rgb(color) + " rg ";
                if (font.Underline)
                {
                    double position = y - (double)face.UnderlinePosition * font.Size / face.UnitsPerEm;
                    // The rectangle is centred on the line position, so its top is at position −
                    // thickness/2.
                    line += Writer.Num(x) + " " + Writer.Num(position - thickness / 2) + " " + Writer.Num(width) + " " + Writer.Num(thickness) + " re f ";
                }
                if (font.Strikeout)
                {
                    double position = y - (double)face.StrikeoutPosition * font.Size / face.UnitsPerEm;
                    double size = (double)face.StrikeoutSize * font.Size / face.UnitsPerEm;
                    line += Writer.Num(x) + " " + Writer.Num(position - size / 2) + " " + Writer.Num(width) + " " + Writer.Num(size) + " re f";
                }
                Append(line);
            }
        }

        /// <summary>
        /// Draws text at a point: the point is the top left of the line, moved by the format's
        /// alignment (centre or far end) and line alignment.
        /// </summary>
        private void DrawAt(string s, ViewFont font, Brush brush, float x, float y, StringFormat format)
        {
            if (string.IsNullOrEmpty(s))
            {
                return;
            }
            SD.StringFormat source = format == null ? null : format.source;
            // \r\n is folded to \n first, so each line is split once and no \r is left behind.
            string[] lines = s.Replace("\r\n", "\n").Split('\n');
            double height = LineHeight(font);
            double top = y;
            if (source != null && source.LineAlignment != SD.StringAlignment.Near)
            {
                // Center starts half the block's height above y, and Far starts its full height
                // above. For example, 3 lines of height 14 with Center start 21 above y.
                top -= height * lines.Length / (source.LineAlignment == SD.StringAlignment.Center ? 2 : 1);
            }
            for (int i = 0; i < lines.Length; i++)
            {
                double left = x;
                if (source != null && source.Alignment != SD.StringAlignment.Near)
                {
                    double width = GetTextSize(lines[i], font);
                    left -= source.Alignment == SD.StringAlignment.Center ? width / 2 : width;
                }
                // Each baseline lies one ascent below the top of its line, and the lines are one
                // line height apart.
                WriteLine(lines[i], font, brush, left, top + height * i + Ascent(font));
            }
        }

        /// <summary>
        /// Draws text in a rectangle: aligned by the format inside it, wrapped at its width (unless
        /// the format says NoWrap) and clipped to it (unless NoClip).
        /// </summary>
        private void DrawIn(string s, ViewFont font, Brush brush, RectangleF rect, StringFormat format)
        {
            if (string.IsNullOrEmpty(s))
            {
                return;
            }
            SD.StringFormat source = format == null ? null : format.source;
            SD.StringFormatFlags flags = source == null ? 0 : source.FormatFlags;
            List<string> lines = new List<string>();
            foreach (string paragraph in s.Replace("\r\n", "\n").Split('\n'))
            {
                string rest = paragraph;
                // While the rest is wider than the rectangle, the longest prefix that fits is
                // found one character at a time, keeping at least one. The cut then moves to just
                // after the last space at or before it. A single character is never wrapped, so a
                // character wider than the rectangle still moves on.
                while ((flags & SD.StringFormatFlags.NoWrap) == 0 && rest.Length > 1 && GetTextSize(rest, font) > rect.Width)
                {
                    int cut = rest.Length - 1;
                    while (cut > 1 && GetTextSize(rest.Substring(0, cut), font) > rect.Width)
                    {
                        cut--;
                    }
                    int space = rest.LastIndexOf(' ', cut);
                    if (space > 0)
                    {
                        cut = space + 1;
                    }
                    // TrimEnd drops the trailing space, and the next line starts after it.
                    lines.Add(rest.Substring(0, cut).TrimEnd());
                    rest = rest.Substring(cut);
                }
                lines.Add(rest);
            }
            double height = LineHeight(font);
            double top = rect.Y;
            if (source != null && source.LineAlignment != SD.StringAlignment.Near)
            {
                // For example, a rectangle 100 high with 3 lines of 14 starts Center text 29 below
                // its top and Far text 58 below it. Text taller than the rectangle starts above
                // it.
                top += (rect.Height - height * lines.Count) / (source.LineAlignment == SD.StringAlignment.Center ? 2 : 1);
            }
            bool clipped = (flags & SD.StringFormatFlags.NoClip) == 0;
            if (clipped)
            {
                EnsureState();
                // The rectangle clip goes in its own q block nested inside the state block. The
                // WriteLine calls find the state clean, so they write no Q inside it, and closing
                // it keeps the current clip and transform.
                Append("q " + Rect(rect.X, rect.Y, rect.Width, rect.Height) + " W n");
            }
            for (int i = 0; i < lines.Count; i++)
            {
                double left = rect.X;
                if (source != null && source.Alignment != SD.StringAlignment.Near)
                {
                    left += (rect.Width - GetTextSize(lines[i], font)) / (source.Alignment == SD.StringAlignment.Center ? 2 : 1);
                }
                WriteLine(lines[i], font, brush, left, top + height * i + Ascent(font));
            }
            if (clipped)
            {
                Append("Q");
                // The Q undoes the colours and alpha set for the text, so the caches are cleared.
                lastFill = lastStroke = lastLine = null;
                lastAlpha = -1;
            }
        }

        /// <summary>
        /// The point overloads place text through DrawAt, and the rectangle overloads wrap and clip
        /// it through DrawIn.
        /// </summary>
        internal void DrawString(string s, ViewFont font, Brush brush, PointF point)
        {
            DrawAt(s, font, brush, point.X, point.Y, null);
        }

        internal void DrawString(string s, ViewFont font, Brush brush, RectangleF layoutRectangle)
        {
            DrawIn(s, font, brush, layoutRectangle, null);
        }

        internal void DrawString(string s, ViewFont font, Brush brush, PointF point, StringFormat format)
        {
            DrawAt(s, font, brush, point.X, point.Y, format);
        }

        internal void DrawString(string s, ViewFont font, Brush brush, RectangleF layoutRectangle, StringFormat format)
        {
            DrawIn(s, font, brush, layoutRectangle, format);
        }

        internal void DrawString(string s, ViewFont font, Brush brush, float x, float y)
        {
            DrawAt(s, font, brush, x, y, null);
        }

        internal void DrawString(string s, ViewFont font, Brush brush, float x, float y, StringFormat format)
        {
            DrawAt(s, font, brush, x, y, format);
        }

        #endregion

        #region images

        /// <summary>
        /// The image as a stored XObject. The same picture is stored once per document; a
        /// metafile is turned into a bitmap of the size it is drawn at (300 dpi).
        /// </summary>
        private ImageObject Store(ImageBinary image, float width, float height)
        {
            string key;
            using (MD5 md5 = MD5.Create())
            {
                // The key is the hash of the encoded image bytes, so the same picture drawn again
                // is stored only once.
                key = Convert.ToBase64String(md5.ComputeHash(image.imageData));
            }
            bool metafile = image.imageType != null && typeof(JalvoRia.Drawing.Imaging.Metafile).IsAssignableFrom(image.imageType);
            int pixelWidth = 0, pixelHeight = 0;
            if (metafile)
            {
                // This is image pixels per page unit at 300 dpi. At 96 dpi pixel units it is 0.75
                // × 300 / 72 = 3.125, so a metafile 200 units wide becomes 625 pixels. Each side
                // is kept between 1 and 4000 pixels.
                double pixels = UnitScale * 300 / 72;
                pixelWidth = Math.Max(1, Math.Min(4000, (int)Math.Round(width * pixels)));
                pixelHeight = Math.Max(1, Math.Min(4000, (int)Math.Round(height * pixels)));
                // The drawn size goes into the key, because the same metafile at another size
                // needs another bitmap.
                key += "|" + pixelWidth + "x" + pixelHeight;
            }
            return document.Resources.GetImage(key, () =>
            {
                try
                {
                    SD.Image picture = image.ReadImage().source;
                    SD.Bitmap bitmap = picture as SD.Bitmap;
                    // Metafiles and images that are not bitmaps are rendered into a new bitmap;
                    // bitmaps are written as they are.
                    if (metafile || bitmap == null)
                    {
                        bitmap = new SD.Bitmap(metafile ? pixelWidth : picture.Width, metafile ? pixelHeight : picture.Height);
                        using (SD.Graphics g = SD.Graphics.FromImage(bitmap))
                        {
                            g.DrawImage(picture, 0, 0, bitmap.Width, bitmap.Height);
                        }
                    }
                    return ImageObject.Write(document, bitmap);
                }
                finally
                {
                    // CloseImage runs even when reading or writing fails.
                    image.CloseImage();
                }
            });
        }

        internal void DrawImage(ImageBinary image, Rectangle rect)
        {
            // Only a width or height of zero is skipped.
            if (rect.Width == 0 || rect.Height == 0)
            {
                return;
            }
            ImageObject stored = Store(image, rect.Width, rect.Height);
            EnsureState();
            xObjects[stored.Name] = stored.Number;
            // The cm maps the image's unit square to the rectangle. The negative height and the y
            // of the bottom edge undo the page's flipped axis, so the picture stands upright.
            Append("q " + rect.Width + " 0 0 " + (-rect.Height) + " " + rect.X + " " + (rect.Y + rect.Height) + " cm /" + stored.Name + " Do Q");
        }

        /// <summary>
        /// Draws an image at its own size (its pixels at its own resolution).
        /// </summary>
        internal void DrawImage(ImageBinary image, Point point)
        {
            SD.Image picture = image.ReadImage().source;
            // The picture's resolution (96 when unset) turns its pixels into inches, and units per
            // inch turn those into page units. For example, 300 pixels at 150 dpi in Pixel units
            // at 96 dpi give 192 units.
            double inches = 72 / UnitScale;
            float width = (float)(picture.Width / (picture.HorizontalResolution > 0 ? picture.HorizontalResolution : 96) * inches);
            float height = (float)(picture.Height / (picture.VerticalResolution > 0 ? picture.VerticalResolution : 96) * inches);
            // The image is closed before Store, which may read it again when it is not stored yet.
            image.CloseImage();
            ImageObject stored = Store(image, width, height);
            EnsureState();
            xObjects[stored.Name] = stored.Number;
            Append("q " + Writer.Num(width) + " 0 0 " + Writer.Num(-height) + " " + point.X + " " + Writer.Num(point.Y + height) + " cm /" + stored.Name + " Do Q");
        }

        #endregion

        #region clip and transform

        private PointF[] Transformed(RectangleF rect)
        {
            PointF[] points = { new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Bottom), new PointF(rect.Left, rect.Bottom) };
            // The corners pass through the world transform, so a rotated rectangle clips as a
            // rotated quadrilateral in page coordinates.
            transform.TransformPoints(points);
            return points;
        }

        private List<PointF[]> Polygons(GraphicsPath path)
        {
            List<PointF[]> polygons = new List<PointF[]>();
            using (SD2.GraphicsPath flat = (SD2.GraphicsPath)path.source.Clone())
            {
                // Flattening with the transform turns curves into segments (tolerance 0.25) that
                // are already in page coordinates.
                flat.Flatten(transform, 0.25f);
                if (flat.PointCount == 0)
                {
                    return polygons;
                }
                PointF[] points = flat.PathPoints;
                byte[] types = flat.PathTypes;
                List<PointF> current = new List<PointF>();
                for (int i = 0; i < points.Length; i++)
                {
                    // Type bits of 0 under mask 7 mark the start of a figure, so each start ends
                    // the polygon gathered so far.
                    if ((types[i] & 7) == 0 && current.Count > 0)
                    {
                        polygons.Add(current.ToArray());
                        current.Clear();
                    }
                    current.Add(points[i]);
                }
                polygons.Add(current.ToArray());
            }
            return polygons;
        }

        private static SD.Region ToRegion(List<List<PointF[]>> layers)
        {
            // A new Region is infinite, so having no layers means no clip.
            SD.Region region = new SD.Region();
            if (layers == null)
            {
                return region;
            }
            foreach (List<PointF[]> layer in layers)
            {
                // Winding matches the nonzero rule of the W operator that EnsureState writes; the
                // layers are intersected as in the PDF.
                SD2.GraphicsPath path = new SD2.GraphicsPath(SD2.FillMode.Winding);
                foreach (PointF[] polygon in layer)
                {
                    path.AddPolygon(polygon);
                }
                region.Intersect(path);
            }
            return region;
        }

        /// <summary>
        /// Combines the clip (kept in page coordinates) with the given area. Replace and
        /// Intersect keep the shapes; the other modes are worked out as regions.
        /// </summary>
        private void Combine(List<PointF[]> area, CombineMode mode)
        {
            switch (mode)
            {
                case CombineMode.Replace:
                    // Replace drops every earlier layer.
                    clip = new List<List<PointF[]>> { area };
                    break;
                case CombineMode.Intersect:
                    if (clip == null)
                    {
                        clip = new List<List<PointF[]>>();
                    }
                    // Intersect only adds a layer, and EnsureState writes one W n for each layer.
                    clip.Add(area);
                    break;
                default:
                    {
                        SD.Region current = ToRegion(clip);
                        SD.Region other = ToRegion(new List<List<PointF[]>> { area });
                        switch (mode)
                        {
                            case CombineMode.Union: current.Union(other); break;
                            case CombineMode.Xor: current.Xor(other); break;
                            case CombineMode.Exclude: current.Exclude(other); break;
                            // Every other mode is treated as Complement, which leaves the given
                            // area minus the current clip.
                            default: current.Complement(other); break;
                        }
                        List<PointF[]> scans = new List<PointF[]>();
                        // The result is reduced to its scan rectangles, taken with an identity
                        // matrix because the layers are already in page coordinates, and they
                        // become the only layer.
                        foreach (RectangleF scan in current.GetRegionScans(new SD2.Matrix()))
                        {
                            scans.Add(new[] { new PointF(scan.Left, scan.Top), new PointF(scan.Right, scan.Top), new PointF(scan.Right, scan.Bottom), new PointF(scan.Left, scan.Bottom) });
                        }
                        clip = new List<List<PointF[]>> { scans };
                    }
                    break;
            }
            dirty = true;
        }

        internal void SetClip(GraphicsPath path)
        {
            Combine(Polygons(path), CombineMode.Replace);
        }

        internal void SetClip(Rectangle rect)
        {
            SetClip((RectangleF)rect, CombineMode.Replace);
        }

        internal void SetClip(RectangleF rect)
        {
            SetClip(rect, CombineMode.Replace);
        }

        internal void SetClip(Region region, CombineMode combineMode)
        {
            List<PointF[]> area = new List<PointF[]>();
            // Scans are taken through the world transform, so a rotated region becomes a staircase
            // of upright rectangles in page coordinates.
            foreach (RectangleF scan in region.source.GetRegionScans(transform))
            {
                area.Add(new[] { new PointF(scan.Left, scan.Top), new PointF(scan.Right, scan.Top), new PointF(scan.Right, scan.Bottom), new PointF(scan.Left, scan.Bottom) });
            }
            Combine(area, combineMode);
        }

        internal void SetClip(GraphicsPath path, CombineMode combineMode)
        {
            Combine(Polygons(path), combineMode);
        }

        internal void SetClip(Rectangle rect, CombineMode combineMode)
        {
            SetClip((RectangleF)rect, combineMode);
        }

        internal void SetClip(RectangleF rect, CombineMode combineMode)
        {
            Combine(new List<PointF[]> { Transformed(rect) }, combineMode);
        }

        internal void ResetClip()
        {
            clip = null;
            dirty = true;
        }

        internal void MultiplyTransform(DrawingMatrix matrix)
        {
            // Prepend means the new matrix applies to the coordinates before the existing
            // transform does.
            MultiplyTransform(matrix, MatrixOrder.Prepend);
        }

        internal void MultiplyTransform(DrawingMatrix matrix, MatrixOrder order)
        {
            // The order is cast by value, so both MatrixOrder enums must keep the same numbers.
            transform.Multiply(matrix.source, (SD2.MatrixOrder)order);
            dirty = true;
        }

        internal void RotateTransform(float angle)
        {
            RotateTransform(angle, MatrixOrder.Prepend);
        }

        internal void RotateTransform(float angle, MatrixOrder order)
        {
            transform.Rotate(angle, (SD2.MatrixOrder)order);
            dirty = true;
        }

        internal void ScaleTransform(float sx, float sy)
        {
            ScaleTransform(sx, sy, MatrixOrder.Prepend);
        }

        internal void ScaleTransform(float sx, float sy, MatrixOrder order)
        {
            transform.Scale(sx, sy, (SD2.MatrixOrder)order);
            dirty = true;
        }

        internal void TranslateTransform(float dx, float dy)
        {
            TranslateTransform(dx, dy, MatrixOrder.Prepend);
        }

        internal void TranslateTransform(float dx, float dy, MatrixOrder order)
        {
            transform.Translate(dx, dy, (SD2.MatrixOrder)order);
            dirty = true;
        }

        #endregion
    }
}
