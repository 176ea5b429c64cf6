/*
 * Routes drawing, clipping and transform calls to one of three targets chosen by a mode. The
 * targets are an on-screen graphics object, a PDF graphics object, or a calculation mode (Calc)
 * that draws nothing and only grows a bounding rectangle. In Calc mode each shape becomes corner
 * points, which are mapped through the screen graphics' current transform, cut to its clip bounds
 * and merged into Bounds. So the screen graphics object must be set even in that mode, and clips
 * and transforms still go to it. A separate routine measures strings either through the drawing
 * library or through font metrics, caching single characters and the digit string per font.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using JalvoRia;
using JalvoRia.PDF;
using JalvoRia.PDF.Drawing;
using JalvoRia.PDF.Font;
using JalvoRia.Drawing;
using JalvoRia.Drawing.Drawing2D;
using JalvoRia.PDF.Objects;
namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// Each call dispatches on the mode current at that moment, and the mode can be switched at any
    /// time through GraphicsMode. With a mode outside the three handled values, drawing, clip and
    /// transform-changing calls do nothing.
    /// </summary>
    public class ViewGraphics
    {

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        static extern bool TextOut(
          IntPtr hdc,
          int nXStart,
          int nYStart,
          string lpString,
          int cbString
        );

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        static extern int SetBkMode(
          IntPtr hdc,
          int iBkMode
        );

        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteObject(IntPtr hObject);

        private JalvoRia.Drawing.Graphics viewGraphics;
        private PDF.Drawing.Graphics pdfGraphics;
        /// <summary>
        /// Selects the target for every call below. The parameterless constructor starts in
        /// Graphics mode with no graphics objects, so they must be assigned before drawing.
        /// </summary>
        private GraphicsMode graphicsMode;
        private PDF.Document document;
        /// <summary>
        /// Copied into the document's resources whenever a document is present; it starts at the
        /// enum's zero value.
        /// </summary>
        private JalvoRia.PDF.Objects.ImageObject.ImageType imageType;
        /// <summary>
        /// Union of all page-space boxes recorded in Calc mode. It is meaningful only once
        /// hasBounds is true, because the first recorded box replaces this starting zero rectangle
        /// instead of being unioned with it.
        /// </summary>
        RectangleF rcBounds = new RectangleF(0, 0, 0, 0);
        bool hasBounds = false;
        /// <summary>
        /// Pushed into the document's resources by the document constructor; nothing in this class
        /// changes it.
        /// </summary>
        bool disableTransParent = false;
        private System.Drawing.Point offset;
        /// <summary>
        /// Reused by MeasureCharacterRanges. Trailing spaces are measured, so a string ending in
        /// spaces is not reported narrower than the space it takes.
        /// </summary>
        JalvoRia.Drawing.StringFormat stringFormat = new JalvoRia.Drawing.StringFormat(JalvoRia.Drawing.StringFormatFlags.MeasureTrailingSpaces);
        /// <summary>
        /// A single range starting at index 0. Its length is overwritten on each measurement to
        /// cover the whole string, so exactly one region comes back.
        /// </summary>
        JalvoRia.Drawing.CharacterRange[] charactorRanges = new JalvoRia.Drawing.CharacterRange[]{new JalvoRia.Drawing.CharacterRange(0, 1)};
        /// <summary>
        /// A layout box large enough that measured text is not wrapped or cut by it.
        /// </summary>
        RectangleF rcLayout = new RectangleF(0, 0, 65536, 65536);
        /// <summary>
        /// Gives each font name a small index in order of first use. The index forms the top bits
        /// of the cache key built in MeasureCharacterRanges.
        /// </summary>
        Dictionary<string, ushort> fontNameDictionary = new Dictionary<string, ushort>();
        /// <summary>
        /// Measurement cache mapping a packed font key to a map from character code to measured
        /// rectangle. Only single-character strings and the digit string are stored here.
        /// </summary>
        Dictionary<uint, Dictionary<uint, RectangleF>> charactorSizeDictionary = new Dictionary<uint, Dictionary<uint, RectangleF>>();

        /// <summary>
        /// Both graphics objects and the document stay null, so callers must assign Graphics, and
        /// PDFGraphics for Pdf mode, before any drawing call.
        /// </summary>
        public ViewGraphics()
        {
            graphicsMode = GraphicsMode.Graphics;
            viewGraphics = null;
            pdfGraphics = null;
            imageType = 0;
        }

        /// <summary>
        /// Sets up screen drawing or Calc mode only. No PDF graphics or document is attached, so
        /// Pdf mode needs PDFGraphics to be assigned first.
        /// </summary>
        public ViewGraphics(JalvoRia.Drawing.Graphics g, GraphicsMode graphicsMode)
        {
            this.graphicsMode = graphicsMode;
            viewGraphics = g;
            pdfGraphics = null;
            imageType = 0;
        }

        /// <summary>
        /// Setup for PDF output. The document is dereferenced at once, so doc must not be null, and
        /// its resources receive the current image type and the transparency flag.
        /// </summary>
        public ViewGraphics(JalvoRia.Drawing.Graphics g, PDF.Drawing.Graphics pg, PDF.Document doc, GraphicsMode graphicsMode)
        {
            this.graphicsMode = graphicsMode;
            viewGraphics = g;
            pdfGraphics = pg;
            document = doc;
            imageType = 0;
            document.Resources.ImageType = imageType;
            document.Resources.DisableTransparent = disableTransParent;
        }

        public GraphicsMode GraphicsMode
        {
            get { return graphicsMode; }
            set { graphicsMode = value; }
        }

        public JalvoRia.Drawing.Graphics Graphics
        {
            get { return viewGraphics; }
            set { viewGraphics = value; }
        }

        public PDF.Drawing.Graphics PDFGraphics
        {
            get { return pdfGraphics; }
            set { pdfGraphics = value; }
        }

        /// <summary>
        /// Write-only. The value is forwarded to the document's resources when a document exists,
        /// so later image output in that document uses it.
        /// </summary>
        public PDF.Objects.ImageObject.ImageType ImageType
        {
            set
            {
                imageType = value;
                if (document != null)
                {
                    document.Resources.ImageType = imageType;
                }
            }
        }

        /// <summary>
        /// In Calc mode the screen transform is read and written, because CalculateDrawArea maps
        /// points through it. In Pdf mode the value is converted to and from the PDF matrix type.
        /// An unknown mode reads the screen transform but ignores writes.
        /// </summary>
        public JalvoRia.Drawing.Drawing2D.Matrix Transform
        {
            get
            {
                switch (graphicsMode)
                {
                    case GraphicsMode.Graphics:
                    case GraphicsMode.Calc:
                        return viewGraphics.Transform;
                    case GraphicsMode.Pdf:
                        return pdfGraphics.Transform.TransformMatrix;
                    default:
                        return viewGraphics.Transform;
                }
            }
            set
            {
                switch (graphicsMode)
                {
                    case GraphicsMode.Graphics:
                    case GraphicsMode.Calc:
                        viewGraphics.Transform = value;
                        break;
                    case GraphicsMode.Pdf:
                        pdfGraphics.Transform = new JalvoRia.PDF.Drawing.Matrix(value);
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Page-space box covering everything recorded in Calc mode so far. It stays the zero
        /// rectangle until the first shape that falls inside the clip.
        /// </summary>
        public RectangleF Bounds
        {
            get { return rcBounds; }
        }

        /// <summary>
        /// Calc mode records only the rectangle's four corners and ignores the brush.
        /// </summary>
        public void FillRectangle(JalvoRia.Drawing.Brush brush, Rectangle rect)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.FillRectangle(brush, rect);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(rect));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.FillRectangle(brush, rect);
                    break;
                default:
                    break;
            }

        }

        public void FillRectangle(JalvoRia.Drawing.Brush brush, RectangleF rect)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.FillRectangle(brush, rect);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(rect));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.FillRectangle(brush, rect);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Width and height are turned into the opposite corner before recording. For example, (10,
        /// 20, 30, 5) records corners from (10, 20) to (40, 25).
        /// </summary>
        public void FillRectangle(JalvoRia.Drawing.Brush brush, int x, int y, int width, int height)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.FillRectangle(brush, x, y, width, height);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(x, y, x + width, y + height));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.FillRectangle(brush, x, y, width, height);
                    break;
                default:
                    break;
            }

        }

        public void FillRectangle(JalvoRia.Drawing.Brush brush, float x, float y, float width, float height)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.FillRectangle(brush, x, y, width, height);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(x, y, x + width, y + height));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.FillRectangle(brush, x, y, width, height);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Calc mode records the polygon's vertices, and their transformed bounding box becomes the
        /// recorded area.
        /// </summary>
        public void FillPolygon(JalvoRia.Drawing.Brush brush, System.Drawing.Point[] pt)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.FillPolygon(brush, pt);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(pt);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.FillPolygon(brush, pt);
                    break;
                default:
                    break;
            }

        }

        public void SetLineBlockWrite()
        {
        }

        public void ResetLineBlockWrite()
        {
        }

        public void FillPolygon(JalvoRia.Drawing.Brush brush, PointF[] pt)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.FillPolygon(brush, pt);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(pt);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.FillPolygon(brush, pt);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// The fill mode only changes which interior is painted, not the bounding box, so Calc mode
        /// ignores it.
        /// </summary>
        public void FillPolygon(JalvoRia.Drawing.Brush brush, System.Drawing.Point[] pt, FillMode fillMode)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.FillPolygon(brush, pt, fillMode);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(pt);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.FillPolygon(brush, pt, fillMode);
                    break;
                default:
                    break;
            }

        }


        public void FillPolygon(JalvoRia.Drawing.Brush brush, PointF[] pt, FillMode fillMode)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.FillPolygon(brush, pt, fillMode);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(pt);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.FillPolygon(brush, pt, fillMode);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Equal end points are drawn as a 1×1 fill in the pen's colour. This goes through
        /// FillRectangle, so the current mode still applies. Otherwise Calc mode records the box
        /// spanned by the two ends, without adding the pen width.
        /// </summary>
        public void DrawLine(JalvoRia.Drawing.Pen pen, System.Drawing.Point pt1, System.Drawing.Point pt2)
        {
            if (pt1.X == pt2.X && pt1.Y == pt2.Y)
            {
                FillRectangle(new JalvoRia.Drawing.SolidBrush(pen.Color), new Rectangle(pt1.X, pt1.Y, 1, 1));
                return;
            }
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawLine(pen, pt1, pt2);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(pt1.X, pt1.Y, pt2.X, pt2.Y));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawLine(pen, pt1, pt2);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Uses the same single-point rule as the integer overload, with a 1×1 float rectangle.
        /// </summary>
        public void DrawLine(JalvoRia.Drawing.Pen pen, PointF pt1, PointF pt2)
        {
            if (pt1.X == pt2.X && pt1.Y == pt2.Y)
            {
                FillRectangle(new JalvoRia.Drawing.SolidBrush(pen.Color), new RectangleF(pt1.X, pt1.Y, 1, 1));
                return;
            }
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawLine(pen, pt1, pt2);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(pt1.X, pt1.Y, pt2.X, pt2.Y));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawLine(pen, pt1, pt2);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Here the last two arguments are the second end point, not a size: Calc mode passes them
        /// straight through as the far corner. This overload has no single-point check, so equal
        /// ends go to the target unchanged.
        /// </summary>
        public void DrawLine(JalvoRia.Drawing.Pen pen, int x, int y, int width, int height)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawLine(pen, x, y, width, height);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(x, y, width, height));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawLine(pen, x, y, width, height);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// The last two arguments are the second end point, as in the integer overload, and equal
        /// ends are not special-cased.
        /// </summary>
        public void DrawLine(JalvoRia.Drawing.Pen pen, float x, float y, float width, float height)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawLine(pen, x, y, width, height);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(x, y, width, height));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawLine(pen, x, y, width, height);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// The recorded area is the outline's corner box; the pen width is not added.
        /// </summary>
        public void DrawRectangle(JalvoRia.Drawing.Pen pen, Rectangle rect)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawRectangle(pen, rect);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(rect));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawRectangle(pen, rect);
                    break;
                default:
                    break;
            }
        }

        public void DrawRectangle(JalvoRia.Drawing.Pen pen, int x, int y, int width, int height)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawRectangle(pen, x, y, width, height);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(x, y, x + width, y + height));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawRectangle(pen, x, y, width, height);
                    break;
                default:
                    break;
            }

        }

        public void DrawRectangle(JalvoRia.Drawing.Pen pen, float x, float y, float width, float height)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawRectangle(pen, x, y, width, height);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(x, y, x + width, y + height));
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawRectangle(pen, x, y, width, height);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The outline's vertices are recorded the same way as for FillPolygon.
        /// </summary>
        public void DrawPolygon(JalvoRia.Drawing.Pen pen, System.Drawing.Point[] pt)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawPolygon(pen, pt);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(pt);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawPolygon(pen, pt);
                    break;
                default:
                    break;
            }

        }

        public void DrawPolygon(JalvoRia.Drawing.Pen pen, PointF[] pt)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawPolygon(pen, pt);
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(pt);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawPolygon(pen, pt);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Screen output uses the wrapped font's _base, while PDF output receives the ViewFont
        /// itself. In Calc mode the text is measured with no transform or clip, moved to pt and
        /// then recorded, so the current transform and clip still apply when recording.
        /// </summary>
        public void DrawString(string s, ViewFont font, JalvoRia.Drawing.Brush brush, PointF pt)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawString(s, font._base, brush, pt);
                    break;
                case GraphicsMode.Calc:
                    {
                        RectangleF rect = GetTextArea(s, font._base, null);
                        rect.X += pt.X;
                        rect.Y += pt.Y;
                        CalculateDrawArea(GetRectPoints(rect));
                    }
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawString(s, font, brush, pt);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// In Calc mode the measured text box is placed at the layout rectangle's corner and cut to
        /// it. Text lying entirely outside the rectangle records nothing.
        /// </summary>
        public void DrawString(string s, ViewFont font, JalvoRia.Drawing.Brush brush, RectangleF rect)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawString(s, font._base, brush, rect);
                    break;
                case GraphicsMode.Calc:
                    {
                        RectangleF textRect = GetTextArea(s, font._base, null);
                        textRect.X += rect.X;
                        textRect.Y += rect.Y;
                        if (!textRect.IntersectsWith(rect))
                        {
                            return;
                        }
                        textRect.Intersect(rect);
                        CalculateDrawArea(GetRectPoints(textRect));
                    }
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawString(s, font, brush, rect);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// With far alignment, GetTextArea returns a negative width. The corner points then span
        /// leftwards from pt, and GetDrawArea's min and max turn them into a box ending at pt: a
        /// width of 40 at x = 100 records x from 60 to 100.
        /// </summary>
        public void DrawString(string s, ViewFont font, JalvoRia.Drawing.Brush brush, PointF pt, JalvoRia.Drawing.StringFormat format)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawString(s, font._base, brush, pt, format);
                    break;
                case GraphicsMode.Calc:
                    {
                        RectangleF rect = GetTextArea(s, font._base, format);
                        rect.X += pt.X;
                        rect.Y += pt.Y;
                        CalculateDrawArea(GetRectPoints(rect));
                    }
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawString(s, font, brush, pt, format);
                    break;
                default:
                    break;
            }
        }

        public void DrawString(string s, ViewFont font, JalvoRia.Drawing.Brush brush, RectangleF rect, JalvoRia.Drawing.StringFormat format)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawString(s, font._base, brush, rect, format);
                    break;
                case GraphicsMode.Calc:
                    {
                        // The same clipping applies here as in the overload without a format. The
                        // format's alignment only affects the measured box through far alignment,
                        // which places it against the right edge of the layout rectangle.
                        RectangleF textRect = GetTextArea(s, font._base, format);
                        textRect.X += rect.X;
                        textRect.Y += rect.Y;
                        // Example: with rect at X 100 and width 200, and a measured width of -40,
                        // X becomes 100 + 200 - 40 = 260 and the width becomes 40. The box then
                        // runs from 260 to 300.
                        if (textRect.Width < 0)
                        {
                            textRect.X += rect.Width + textRect.Width;
                            textRect.Width = -textRect.Width;
                        }
                        if (!textRect.IntersectsWith(rect))
                        {
                            return;
                        }
                        textRect.Intersect(rect);
                        CalculateDrawArea(GetRectPoints(textRect));
                    }
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawString(s, font, brush, rect, format);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Calc mode measures without a format and records the box with its corner at (x, y).
        /// </summary>
        public void DrawString(string s, ViewFont font, JalvoRia.Drawing.Brush brush, float x, float y)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawString(s, font._base, brush, x, y);
                    break;
                case GraphicsMode.Calc:
                    {
                        RectangleF rect = GetTextArea(s, font._base, null);
                        rect.X += x;
                        rect.Y += y;
                        CalculateDrawArea(GetRectPoints(rect));
                    }
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawString(s, font, brush, x, y);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A far-aligned format gives a negative width here, so the recorded box extends left of x,
        /// as in the point overload.
        /// </summary>
        public void DrawString(string s, ViewFont font, JalvoRia.Drawing.Brush brush, float x, float y, JalvoRia.Drawing.StringFormat format)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    viewGraphics.DrawString(s, font._base, brush, x, y, format);
                    break;
                case GraphicsMode.Calc:
                    {
                        RectangleF rect = GetTextArea(s, font._base, format);
                        rect.X += x;
                        rect.Y += y;
                        CalculateDrawArea(GetRectPoints(rect));
                    }
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.DrawString(s, font, brush, x, y, format);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Delegates to the Point overload, so in Calc mode the image is decoded to learn its size.
        /// </summary>
        public void DrawImage(byte[] imageData, Type iType, int x, int y)
        {
            DrawImage(imageData, iType, new System.Drawing.Point(x, y));
        }

        /// <summary>
        /// Calc mode needs no decoding, because the rectangle already gives the area. Screen mode
        /// decodes the bytes, draws them and closes the ImageBinary. In Pdf mode the ImageBinary is
        /// handed to the PDF graphics and is not closed here.
        /// </summary>
        public void DrawImage(byte[] imageData, Type iType, Rectangle rectangle)
        {
            ImageBinary image = null;
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    image = new ImageBinary(imageData, iType);
                    viewGraphics.DrawImage(image.ReadImage(), rectangle);
                    image.CloseImage();
                    break;
                case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(rectangle));
                    break;
                case GraphicsMode.Pdf:
                    image = new ImageBinary(imageData, iType);
                    pdfGraphics.DrawImage(image, rectangle);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Without a target size, the image's own pixel size decides the area, so Calc mode decodes
        /// it. For example, a 50×30 image at (10, 10) records (10, 10) to (60, 40).
        /// </summary>
        public void DrawImage(byte[] imageData, Type iType, System.Drawing.Point point)
        {
            ImageBinary image = null;
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    image = new ImageBinary(imageData, iType);
                    viewGraphics.DrawImage(image.ReadImage(), point);
                    image.CloseImage();
                    break;
                case GraphicsMode.Calc:
                    {
                        image = new ImageBinary(imageData, iType);
                        JalvoRia.Drawing.Image img = image.ReadImage();
                        CalculateDrawArea(GetRectPoints(point.X, point.Y, point.X + img.Width, point.Y + img.Height));
                        img = null;
                        image.CloseImage();
                    }
                    break;
                case GraphicsMode.Pdf:
                    image = new ImageBinary(imageData, iType);
                    pdfGraphics.DrawImage(image, point);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Decodes the bytes, scales the picture to width × height and returns it encoded as PNG.
        /// Both bitmaps and both streams are disposed before returning.
        /// </summary>
        public static byte[] ResizeEmfToBmpBinary(byte[] imageBinary, int width, int height)
        {
            MemoryStream stream = new MemoryStream(imageBinary);
            JalvoRia.Drawing.Bitmap orgImage = new JalvoRia.Drawing.Bitmap(stream);
            JalvoRia.Drawing.Bitmap newImage = new JalvoRia.Drawing.Bitmap(orgImage, width, height);
            MemoryStream bmp = new MemoryStream();
            newImage.Save(bmp, JalvoRia.Drawing.Imaging.ImageFormat.Png);
            byte[] retVal = bmp.ToArray();
            bmp.Close();
            bmp.Dispose();
            newImage.Dispose();
            orgImage.Dispose();
            stream.Close();
            stream.Dispose();
            return retVal;
        }

        /// <summary>
        /// Only the PDF target measures here; screen and Calc modes return 0.
        /// </summary>
        public float GetTextSize(string text, ViewFont font)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                    break;
                case GraphicsMode.Pdf:
                    return pdfGraphics.GetTextSize(text, font);
                default:
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Calc mode sets the clip on the screen graphics because CalculateDrawArea reads its
        /// ClipBounds. Clipping therefore narrows what Calc mode records.
        /// </summary>
        public void SetClip(GraphicsPath path)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.SetClip(path);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.SetClip(path);
                    break;
                default:
                    break;
            }
        }

        public void SetClip(Rectangle rect)
        {

            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.SetClip(rect);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.SetClip(rect);
                    break;
                default:
                    break;
            }
        }

        public void SetClip(RectangleF rect)
        {

            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.SetClip(rect);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.SetClip(rect);
                    break;
                default:
                    break;
            }
        }

        public void SetClip(JalvoRia.Drawing.Region region, JalvoRia.Drawing.Drawing2D.CombineMode combineMode)
        {

            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.SetClip(region, combineMode);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.SetClip(region, combineMode);
                    break;
                default:
                    break;
            }
        }

        public void SetClip(GraphicsPath path, JalvoRia.Drawing.Drawing2D.CombineMode combineMode)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.SetClip(path, combineMode);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.SetClip(path, combineMode);
                    break;
                default:
                    break;
            }
        }

        public void SetClip(Rectangle rect, JalvoRia.Drawing.Drawing2D.CombineMode combineMode)
        {

            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.SetClip(rect, combineMode);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.SetClip(rect, combineMode);
                    break;
                default:
                    break;
            }
        }

        public void SetClip(RectangleF rect, JalvoRia.Drawing.Drawing2D.CombineMode combineMode)
        {

            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.SetClip(rect, combineMode);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.SetClip(rect, combineMode);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Screen and Calc modes apply the given region with the given combine mode. Pdf mode
        /// ignores both arguments and clears the clip.
        /// </summary>
        public void ResetClip(JalvoRia.Drawing.Region region, JalvoRia.Drawing.Drawing2D.CombineMode combineMode)
        {

            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.SetClip(region, combineMode);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.ResetClip();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Transforms go to the screen graphics in Calc mode too, because that transform is what
        /// maps recorded points to page space.
        /// </summary>
        public void MultiplyTransform(JalvoRia.Drawing.Drawing2D.Matrix matrix)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.MultiplyTransform(matrix);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.MultiplyTransform(matrix);
                    break;
                default:
                    break;
            }

        }

        public void MultiplyTransform(JalvoRia.Drawing.Drawing2D.Matrix matrix, MatrixOrder order)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.MultiplyTransform(matrix, order);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.MultiplyTransform(matrix, order);
                    break;
                default:
                    break;
            }

        }

        public void RotateTransform(float angle)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.RotateTransform(angle);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.RotateTransform(angle);
                    break;
                default:
                    break;
            }
        }

        public void RotateTransform(float angle, MatrixOrder order)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.RotateTransform(angle, order);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.RotateTransform(angle, order);
                    break;
                default:
                    break;
            }
        }

        public void ScaleTransform(float sx, float sy)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.ScaleTransform(sx, sy);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.ScaleTransform(sx, sy);
                    break;
                default:
                    break;
            }
        }

        public void ScaleTransform(float sx, float sy, MatrixOrder order)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.ScaleTransform(sx, sy, order);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.ScaleTransform(sx, sy, order);
                    break;
                default:
                    break;
            }
        }

        public void TranslateTransform(float dx, float dy)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.TranslateTransform(dx, dy);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.TranslateTransform(dx, dy);
                    break;
                default:
                    break;
            }
        }


        public void TranslateTransform(float dx, float dy, MatrixOrder order)
        {
            switch (graphicsMode)
            {
                case GraphicsMode.Graphics:
                case GraphicsMode.Calc:
                    viewGraphics.TranslateTransform(dx, dy, order);
                    break;
                case GraphicsMode.Pdf:
                    pdfGraphics.TranslateTransform(dx, dy, order);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Converts the string to a UVSString and uses the overload below.
        /// </summary>
        public RectangleF MeasureCharacterRanges(string value, ViewFont font)
        {
            return MeasureCharacterRanges(new UVSString(value), font);
        }

        /// <summary>
        /// Returns a rectangle whose width and height are the text's size and whose X is an offset
        /// taken either from the measurement or from the font size. Fonts with Full or Min
        /// availability are measured by the drawing library's character ranges. Other fonts add up
        /// per-character widths from their metrics. Results for single characters and for the digit
        /// string are cached per font.
        /// </summary>
        public RectangleF MeasureCharacterRanges(UVSString value, ViewFont font)
        {
            // Each code is reduced to the first element returned by GetCodeWithUVS, so only that
            // code takes part in measuring.
            StringBuilder builder = new StringBuilder();
            foreach (uint c in value)
            {
                uint[] uvsLocation = UVSString.GetCodeWithUVS(c);
                builder.Append(UVSString.ConvertFromUtf32(uvsLocation[0]));
            }
            string text = builder.ToString();
            bool usecashe = false;
            uint charactor = 0;
            Dictionary<uint, RectangleF> cacheDictionary = null;
            // A one-char string is cached under its code. The digit string is cached under code 0,
            // because charactor keeps its starting value. A surrogate pair gives two chars and is
            // not cached.
            if (text.Length == 1)
            {
                usecashe = true;
                charactor = text[0];
            }
            else if (text.Length == 10 && text == "0123456789")
            {
                usecashe = true;
            }

            if (usecashe)
            {
                // The key layout from high to low bits is: font-name index, 14 bits of size × 10,
                // a bold bit, then an italic bit. Example: index 2, size 11, bold, not italic
                // gives ((2 << 14 | 110) << 1 | 1) << 1 = 131514. Size × 10 fits its 14 bits only
                // below 16384. The ushort cast truncates tenths, so sizes 10.55 and 10.5 share a
                // key.
                uint fontkey = 0;
                if (!fontNameDictionary.ContainsKey(font.Name))
                {
                    // The index is the dictionary's count at insertion, so names get 0, 1, 2 and
                    // so on in order of first use.
                    fontNameDictionary.Add(font.Name, (ushort)fontNameDictionary.Count);
                }
                fontkey = fontNameDictionary[font.Name];
                fontkey <<= 14;
                fontkey |= (ushort)(font.Size * 10);
                fontkey <<= 1;
                if (font.Bold)
                    fontkey |= 0000001;
                fontkey <<= 1;
                if (font.Italic)
                    fontkey |= 0000001;
                if (!charactorSizeDictionary.ContainsKey(fontkey))
                {
                    // A new font key gets an empty map. Measuring continues below, and the result
                    // is stored at the end.
                    cacheDictionary = new Dictionary<uint, RectangleF>();
                    charactorSizeDictionary.Add(fontkey, cacheDictionary);
                }
                else
                {
                    cacheDictionary = charactorSizeDictionary[fontkey];
                    if (cacheDictionary.ContainsKey(charactor))
                    {
                        // A cache hit returns before any measuring, so later calls reuse the first
                        // result for that font and character.
                        return cacheDictionary[charactor];
                    }
                }
            }

            RectangleF measureStringRect;
            // Full or Min availability sends measuring through the drawing library; anything else
            // falls back to the font's own metrics.
            if (font.GetAvailable() == ExcelCreator.FontAvailable.Full || font.GetAvailable() == ExcelCreator.FontAvailable.Min)
            {
                // Setting the range length to the whole text makes the one returned region cover
                // every character.
                charactorRanges[0].Length = text.Length;
                stringFormat.SetMeasurableCharacterRanges(charactorRanges);
                JalvoRia.Drawing.Region[] measureRangeRegion = viewGraphics.MeasureCharacterRanges(text, font._base, rcLayout, stringFormat);
                // The bounds of the single returned region give the text's box within the layout
                // rectangle.
                measureStringRect = measureRangeRegion[0].GetBounds(viewGraphics);
                // An X of exactly 0 is replaced by the font-size-derived value that the metrics
                // path also uses.
                if (measureStringRect.X == 0)
                {
                    measureStringRect.X = (float)Tools.Round5(font.Size, 6);
                }
                foreach (JalvoRia.Drawing.Region region in measureRangeRegion)
                {
                    // The regions returned by the measurement are released once their bounds have
                    // been read.
                    region.Dispose();
                }
            }
            else
            {
                // The metrics are set to the font size truncated to whole pixels. Character widths
                // are summed, and the tallest character gives the height.
                ViewFontMetrics metrics = font.GetFontMetrics();
                metrics.SetPixel((int)font.Size);
                int width = 0;
                int height = 0;
                long code = 0;
                foreach (var charactor2 in text)
                {
                    int charHeight = 0;
                    // Characters below space, such as tabs and line breaks, are skipped and add no
                    // width or height.
                    if (charactor2 >= ' ')
                    {
                        // A pending high surrogate is combined with a following low surrogate into
                        // one code point. For example, 0xD842 then 0xDFB7 gives 0x42 × 0x400 +
                        // 0x3B7 + 0x10000 = 0x20BB7. If the next char is not a low surrogate, the
                        // pending value is dropped and that char is taken alone.
                        if (code >= 0xd800 && code <= 0xdbff)
                        {
                            code = (charactor2 < '\udc00') || (charactor2 > '\udfff') ? 0 : ((((code - 0xd800L) * 0x400L) + (charactor2 & 0xffffL)) - 0xdc00L) + 0x10000L;
                        }
                        if (code == 0L)
                        {
                            code = charactor2;
                        }
                        // A high surrogate fails this test and waits in code for the next char;
                        // every other code is measured and then cleared.
                        if ((code < 0xd800L) || (code > 0xdbffL))
                        {
                            // Codes in the range 0xE0100 to 0xE01EF are measured as the fixed code
                            // 0x25A1 instead.
                            if ((code >= 0xe0100L) && (code <= 0xe01efL))
                            {
                                code = 0x25A1L;
                            }
                            width += metrics.GetCharacterWidth((int)code);
                            charHeight = metrics.GetCharacterHeight((int)code);
                            if (height < charHeight)
                            {
                                height = charHeight;
                            }
                            code = 0L;
                        }
                    }
                }
                // X is the font-size-derived offset and Y is 0; the width and height come from the
                // summed metrics.
                measureStringRect = new RectangleF((float)Tools.Round5(font.Size, 6), 0, width, height);
            }
            // cacheDictionary is set whenever usecashe is true and no cache hit returned early, so
            // the store here always has a map.
            if (usecashe)
            {
                cacheDictionary.Add(charactor, measureStringRect);
            }
            return measureStringRect;
        }

        /// <summary>
        /// Converts integer points to floats and records them through the float overload. A null
        /// array records nothing.
        /// </summary>
        private void CalculateDrawArea(System.Drawing.Point[] points)
        {
            if (points == null) return;
            PointF[] pointFs = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                pointFs[i] = new PointF(points[i].X, points[i].Y);
            }
            CalculateDrawArea(pointFs);
        }

        /// <summary>
        /// Maps the points to page space with the current transform, takes their bounding box, cuts
        /// it to the clip bounds and merges it into rcBounds. A box entirely outside the clip
        /// leaves Bounds unchanged. Example: with a translation of (10, 20) and no narrower clip, a
        /// rectangle from (0, 0) to (5, 5) records (10, 20) to (15, 25).
        /// </summary>
        private void CalculateDrawArea(PointF[] points)
        {
            if (points == null) return;
            float[] affine = viewGraphics.Transform.Elements;
            RectangleF clipRect = viewGraphics.ClipBounds;
            PointF[] pagePoints = ConvertPagePoints(points, affine);
            RectangleF drawRect = GetDrawArea(pagePoints);
            if (!drawRect.IntersectsWith(clipRect))
            {
                return;
            }
            drawRect.Intersect(clipRect);
            // The first box replaces the starting zero rectangle; later boxes are unioned with it.
            if (!hasBounds)
            {
                rcBounds = drawRect;
                hasBounds = true;
            }
            else
            {
                rcBounds = RectangleF.Union(rcBounds, drawRect);
            }
        }

        private PointF[] GetRectPoints(Rectangle rect)
        {
            return GetRectPoints(rect.X, rect.Y, rect.Right, rect.Bottom);
        }

        private PointF[] GetRectPoints(RectangleF rect)
        {
            return GetRectPoints(rect.X, rect.Y, rect.Right, rect.Bottom);
        }

        /// <summary>
        /// Returns corners in the order top-left, top-right, bottom-right, bottom-left. The
        /// arguments need not be ordered, because GetDrawArea takes the min and max.
        /// </summary>
        private PointF[] GetRectPoints(float sx, float sy, float ex, float ey)
        {
            return new PointF[]{
									new PointF(sx,sy),
									new PointF(ex,sy),
									new PointF(ex,ey),
									new PointF(sx,ey)};
        }

        /// <summary>
        /// Each point goes through ConvertPagePoint using the elements of the screen graphics'
        /// current transform.
        /// </summary>
        private PointF[] ConvertPagePoints(PointF[] worldPoints, float[] affine)
        {
            PointF[] ret = new PointF[worldPoints.Length];
            float[] agr = viewGraphics.Transform.Elements;
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = ConvertPagePoint(worldPoints[i].X, worldPoints[i].Y, agr);
            }
            return ret;
        }

        /// <summary>
        /// Applies the affine map x' = x·e[0] + y·e[2] + e[4] and y' = x·e[1] + y·e[3] + e[5]. With
        /// elements [2, 0, 0, 2, 5, 0], the point (3, 4) maps to (11, 8).
        /// </summary>
        private PointF ConvertPagePoint(float wx, float wy, float[] affine)
        {
            return new PointF(wx * affine[0] + wy * affine[2] + 1 * affine[4],
                            wx * affine[1] + wy * affine[3] + 1 * affine[5]);
        }

        /// <summary>
        /// Returns the axis-aligned bounding box of the points, so rotated or reversed input still
        /// yields a positive-size box.
        /// </summary>
        private RectangleF GetDrawArea(PointF[] pagePoints)
        {
            float minX = float.MaxValue, minY = float.MaxValue;
            float maxX = float.MinValue, maxY = float.MinValue;
            foreach (PointF point in pagePoints)
            {
                if (minX > point.X)
                {
                    minX = point.X;
                }
                if (minY > point.Y)
                {
                    minY = point.Y;
                }
                if (maxX < point.X)
                {
                    maxX = point.X;
                }
                if (maxY < point.Y)
                {
                    maxY = point.Y;
                }
            }
            return new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Returns the text's size at origin (0, 0). The width is negated for far alignment so that
        /// callers can place the box to the left of the anchor. The caller's format is cloned, so
        /// disposing formatTemp leaves the original intact.
        /// </summary>
        private RectangleF GetTextArea(string message, JalvoRia.Drawing.Font font, JalvoRia.Drawing.StringFormat format)
        {
            JalvoRia.Drawing.StringFormat formatTemp = null;
            if (format == null)
            {
                formatTemp = new JalvoRia.Drawing.StringFormat();
            }
            else
            {
                formatTemp = (JalvoRia.Drawing.StringFormat)format.Clone();
            }
            // The transform and clip are saved and reset so that measuring happens in plain units.
            // Both are restored before returning, so the caller sees the graphics state unchanged.
            JalvoRia.Drawing.Drawing2D.Matrix matrix = viewGraphics.Transform;
            JalvoRia.Drawing.Region region = viewGraphics.Clip;
            viewGraphics.ResetTransform();
            viewGraphics.ResetClip();
            UVSString uvss = new UVSString(message);
            // Sequences are reduced to the first code from GetCodeWithUVS, as in
            // MeasureCharacterRanges, so the extra codes add no width.
            if (uvss.IsContainedUVS())
            {
                StringBuilder builder = new StringBuilder();
                foreach (uint c in uvss)
                {
                    uint[] uvsLocation = UVSString.GetCodeWithUVS(c);
                    builder.Append(UVSString.ConvertFromUtf32(uvsLocation[0]));
                }
                message = builder.ToString();
            }

            // The width of 65536 is the wrapping limit, so text wraps only at that width or at
            // explicit breaks.
            SizeF measure = viewGraphics.MeasureString(message, font, 65536, formatTemp);
            RectangleF drawArea = new RectangleF(0, 0, measure.Width, measure.Height);
            // A negative width marks far alignment for the callers, which either flip it against
            // the layout rectangle or let the min and max extend the box leftwards.
            if (formatTemp.Alignment == JalvoRia.Drawing.StringAlignment.Far)
            {
                drawArea.Width = -drawArea.Width;
            }
            viewGraphics.Transform = matrix;
            viewGraphics.Clip = region;
            formatTemp.Dispose();
            formatTemp = null;
            return drawArea;
        }
    }
}
