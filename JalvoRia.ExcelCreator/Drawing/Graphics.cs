/*
 * Wraps a System.Drawing.Graphics and forwards each drawing, clipping, transform and measuring
 * call to it. Arguments of the library's own types (Pen, Brush, Font, Image, Region, Matrix,
 * GraphicsPath, StringFormat) are unwrapped through their internal source fields. Enums are
 * converted by numeric cast, so each pair of enum types must share values. The Transform and Clip
 * getters build new wrappers around values GDI+ copies out, so changes made to them must be
 * written back through the setter. This object owns the wrapped Graphics and releases it in
 * Dispose.
 */
using System;
using System.Drawing;
using JalvoRia.Drawing.Drawing2D;
using JalvoRia.Drawing.Text;
using SrcGraphics     = System.Drawing.Graphics;
using SrcPen          = System.Drawing.Pen;
using SrcBrush        = System.Drawing.Brush;
using SrcImage        = System.Drawing.Image;
using SrcStringFormat = System.Drawing.StringFormat;

namespace JalvoRia.Drawing
{
    public sealed class Graphics
    :
        System.IDisposable
    {
        /// <summary>
        /// Region.GetBounds reads this field to measure a region against this surface.
        /// </summary>
        internal SrcGraphics source;

        /// <summary>
        /// Takes ownership of the given Graphics; disposing this wrapper disposes it.
        /// </summary>
        public Graphics(
            SrcGraphics source
        )
        {
            this.source = source;
        }

        static public Graphics
        FromHwnd(
            System.IntPtr hwnd
        )
        {
            // Each factory creates a new GDI+ Graphics inside a new wrapper, which the caller
            // should dispose.
            return( new Graphics( SrcGraphics.FromHwnd( hwnd ) ) );
        }

        static public Graphics
        FromHdc(
            System.IntPtr hdc
        )
        {
            return( new Graphics( SrcGraphics.FromHdc( hdc ) ) );
        }

        static public Graphics
        FromImage(
            Image image
        )
        {
            // Drawing on the result changes the image's pixels directly. GDI+ throws for images
            // with an indexed pixel format.
            return( new Graphics( SrcGraphics.FromImage( image.source ) ) );
        }

        public Matrix Transform
        {
            get{
                // GDI+ returns a copy of the current world transform. Editing the returned Matrix
                // has no effect until it is assigned back; the Multiply, Rotate, Scale and
                // Translate methods below change the transform directly.
                return( new Matrix( source.Transform ) );
            }
            set{
                 source.Transform = value.source;
            }
        }

        public System.Drawing.RectangleF ClipBounds
        {
            get{
                return( source.ClipBounds );
            }
        }

        public Region Clip
        {
            get{
                // Wraps a copy of the clip; disposing it is the caller's job and leaves the clip
                // unchanged.
                return( new Region( source.Clip ) );
            }
            set{
                source.Clip = value.source;
            }
        }

        public float DpiX
        {
            get{
                return( source.DpiX );
            }
        }

        public float DpiY
        {
            get{
                return( source.DpiY );
            }
        }

        public JalvoRia.Drawing.Drawing2D.InterpolationMode InterpolationMode
        {
            get{
                return( (JalvoRia.Drawing.Drawing2D.InterpolationMode)source.InterpolationMode );
            }
            set{
                // Cast by number; the library's InterpolationMode must keep System.Drawing's
                // values.
                source.InterpolationMode = (System.Drawing.Drawing2D.InterpolationMode)value;
            }
        }

        public System.Drawing.RectangleF VisibleClipBounds
        {
            get{
                // Unlike ClipBounds, this is also limited to the visible area of the surface.
                return( source.VisibleClipBounds );
            }
        }

        public JalvoRia.Drawing.GraphicsUnit PageUnit
        {
            get{
                return( (JalvoRia.Drawing.GraphicsUnit)source.PageUnit );
            }
            set{
                // Changing the unit changes how every later coordinate and pen width is read.
                source.PageUnit = (System.Drawing.GraphicsUnit)value;
            }
        }

        public JalvoRia.Drawing.Text.TextRenderingHint TextRenderingHint
        {
            get{
                return( (JalvoRia.Drawing.Text.TextRenderingHint)source.TextRenderingHint );
            }
            set{
                source.TextRenderingHint = (System.Drawing.Text.TextRenderingHint)value;
            }
        }

        public System.IntPtr
        GetHdc()
        {
            // While the device context is held, this Graphics should not be used for drawing.
            // Every GetHdc needs a matching ReleaseHdc with the same handle.
            return( source.GetHdc() );
        }

        public void
        ReleaseHdc(
            System.IntPtr hdc
        )
        {
            this.source.ReleaseHdc( hdc );
        }

        public void
        FillClosedCurve(
            Brush          brush,
            PointF[]       points,
            FillMode       fillmode,
            float tension
        )
        {
            // Tension comes after the fill mode here, while DrawClosedCurve takes it before,
            // following GDI+'s own order. A tension of 0 gives straight segments; larger values
            // bend the curve more.
            this.source.FillClosedCurve(
                brush.source, 
                points,
                (System.Drawing.Drawing2D.FillMode)fillmode,
                tension
            );
        }

        public void
        FillEllipse(
            Brush brush,
            float x,
            float y,
            float width,
            float height
        )
        {
            this.source.FillEllipse(
                brush.source, x, y, width, height 
            );
        }

        public void FillPie(
            Brush  brush,
            float  x,
            float  y,
            float  width,
            float  height,
            float  startAngle,
            float  sweepAngle
            )
        {
            // Angles are in degrees, measured clockwise from the x-axis. The pie is cut from the
            // ellipse that fits the given bounds.
            this.source.FillPie(
                brush.source,
                x,
                y,
                width,
                height,
                startAngle,
                sweepAngle
            );
        }

        public void FillRectangle(
            Brush  brush,
            System.Drawing.RectangleF rect
        )
        {
            this.source.FillRectangle(
                brush.source,
                rect
            );
        }

        public void
        FillRectangle(
            Brush brush,
            float x,
            float y,
            float width,
            float height
        )
        {
            this.source.FillRectangle(
                brush.source,
                x,
                y,
                width,
                height
            );
        }

        public void
        FillPolygon(
            Brush       brush,
            Point[]     points
        )
        {
            // The polygon is closed from the last point back to the first. Without a fill mode,
            // GDI+ uses alternate filling.
            this.source.FillPolygon(
                brush.source,
                points
            );
        }

        public void
        FillPolygon(
            Brush    brush,
            PointF[] points
        )
        {
            this.source.FillPolygon(
                brush.source,
                points
            );
        }

        public void FillPolygon(
            Brush  brush,
            Point[]       points,
            FillMode      fillMode
        )
        {
            // Winding fills every area inside the outline, while Alternate leaves holes where a
            // ray from the point crosses an even number of edges.
            this.source.FillPolygon(
                brush.source,
                points,
                (System.Drawing.Drawing2D.FillMode)fillMode
            );
        }

        public void
        FillPolygon(
            Brush      brush,
            PointF[] points,
            FillMode fillMode
        )
        {
            this.source.FillPolygon(
                brush.source,
                points,
                (System.Drawing.Drawing2D.FillMode)fillMode
            );
        }

        // 描画の呼び出し
        public void
        DrawArc(
            Pen   pen,
            float x,
            float y,
            float width,
            float height,
            float startAngle,
            float sweepAngle
        )
        {
            // Uses the same angle rules as FillPie, but strokes only the curved edge.
            this.source.DrawArc(
                pen.source,
                x,
                y,
                width,
                height,
                startAngle,
                sweepAngle
            );
        }

        public void
        DrawLine(
            Pen         pen,
            Point       pt1,
            Point       pt2
        )
        {
            this.source.DrawLine(
                pen.source,
                pt1,
                pt2
            );
        }

        public void DrawBezier(
            Pen    pen,
            float  x1,
            float  y1,
            float  x2,
            float  y2,
            float  x3,
            float  y3,
            float  x4,
            float  y4
        )
        {
            // Draws one cubic Bezier. x1,y1 and x4,y4 are the end points; the middle two pairs are
            // control points that the curve does not pass through.
            this.source.DrawBezier(
                pen.source,
                x1,
                y1,
                x2,
                y2,
                x3,
                y3,
                x4,
                y4
            );
        }

        public void
        DrawClosedCurve(
            Pen      pen,
            PointF[] points,
            float      tension,
            FillMode fillmode
        )
        {
            this.source.DrawClosedCurve(
                pen.source,
                points,
                tension,
                (System.Drawing.Drawing2D.FillMode)fillmode
            );
        }

        public void
        DrawCurve(
            Pen      pen,
            PointF[] points,
            float    tension
        )
        {
            this.source.DrawCurve(
                pen.source,
                points,
                tension
            );
        }

        public void
        DrawCurve(
            Pen      pen,
            PointF[] points,
            int      offset,
            int      numberOfSegments,
            float    tension
        )
        {
            // Draws numberOfSegments segments, starting at points[offset].
            this.source.DrawCurve(
                pen.source,
                points,
                offset,
                numberOfSegments,
                tension
            );
        }

        public void
        DrawEllipse(
            Pen   pen,
            float x,
            float y,
            float width,
            float height
        )
        {
            this.source.DrawEllipse(
                pen.source,
                x,
                y,
                width,
                height
            ) ;
        }

        public void
        DrawPath(
            Pen          pen,
            GraphicsPath path
        )
        {
            // The path is drawn in its current state; path.source is passed directly, not copied.
            this.source.DrawPath(
                pen.source,
                path.source
            );
        }

        public void
        DrawPie(
            Pen   pen,
            float x,
            float y,
            float width,
            float height,
            float startAngle,
            float sweepAngle
        )
        {
            this.source.DrawPie(
                pen.source,
                x,
                y,
                width,
                height,
                startAngle,
                sweepAngle
            );
        }

        public void
        DrawLine(
            Pen    pen,
            PointF pt1,
            PointF pt2
        )
        {
            this.source.DrawLine(
                pen.source,
                pt1,
                pt2
            );
        }

        public void
        DrawLine(
            Pen pen,
            int x1,
            int y1,
            int x2,
            int y2
        )
        {
            this.source.DrawLine(
                pen.source,
                x1,
                y1,
                x2,
                y2
            );
        }

        public void
        DrawLine(
            Pen  pen,
            float x1,
            float y1,
            float x2,
            float y2
        )
        {
            this.source.DrawLine(
                pen.source,
                x1,
                y1,
                x2,
                y2
            );
        }

        public void
        DrawRectangle( 
            Pen              pen,
            System.Drawing.Rectangle rect
        )
        {
            // The pen is centered on the edges, so a wider pen spills outside the rectangle.
            this.source.DrawRectangle(
                pen.source,
                rect
            );
        }

        public void
        DrawRectangle(
            Pen   pen,
            float x,
            float y,
            float width,
            float height
        )
        {
            this.source.DrawRectangle(
                pen.source,
                x,
                y,
                width,
                height
            );
        }

        public void
        DrawPolygon(
            Pen pen,
            System.Drawing.Point[] points
        )
        {
            // The last point is joined back to the first, which is what sets this apart from
            // drawing the same points as separate lines.
            this.source.DrawPolygon( pen.source, points );
        }

        public void
        DrawPolygon(
            Pen pen,
            System.Drawing.PointF[] points
        )
        {
            this.source.DrawPolygon( pen.source, points );
        }

        #region テキスト描画

        // テキスト表示（浮動小数点）
        public void DrawString(
            string  s,       //  表示する文字列
            Font    font,    //  描画に使用する Font
            Brush   brush,   //  描画に使用する Brush
            float   x,       //  描画する矩形の左上隅の x 座標
            float   y        //  描画する矩形の左上隅の y 座標
        )
        {
            // With no format, GDI+ lays the text out with its default settings, starting at x,y.
            this.source.DrawString( s, font.source, brush.source, x, y );
        }

        // テキスト表示（浮動小数点）
        public void DrawString(
            string  s,      //  表示する文字列
            Font    font,   //  描画に使用する Font
            Brush   brush,  //  描画に使用する Brush
            PointF  point   //  文字列の左上の座標
        )
        {
            this.source.DrawString( s, font.source, brush.source, point );
        }

        // テキスト表示（浮動小数点）
        public void DrawString(
            string  s,      //  表示する文字列
            Font    font,   //  描画に使用する Font
            Brush   brush,  //  描画に使用する Brush
            RectangleF  rect   //  描画先の矩形
        )
        {
            // The text wraps within the rectangle and is cut off at its edges.
            this.source.DrawString( s, font.source, brush.source, rect );
        }

        // テキスト表示（浮動小数点、描画形式指定）
        public void DrawString(
            string s,         //  表示する文字列
            Font font,        //  描画に使用する Font
            Brush brush,      //  描画に使用する Brush
            float x,          //  描画する矩形の左上隅の x 座標
            float y,          //  描画する矩形の左上隅の y 座標
            StringFormat format
        )
        {
            // A null format is passed on as null, so GDI+ falls back to its default layout.
            this.source.DrawString(
                s,
                font.source,
                brush.source,
                x,
                y,
                (format!=null) ? format.source : null 
            );
        }

        // テキスト表示（浮動小数点、描画形式指定）
        public void DrawString(
            string s,           //  表示する文字列
            Font font,          //  描画に使用する Font
            Brush brush,        //  描画に使用する Brush
            PointF point,       //  文字列の左上の座標
            StringFormat format
        )
        {
            this.source.DrawString(
                s,
                font.source,
                brush.source,
                point,
                (format!=null) ? format.source : null
            );
        }

        // テキスト表示（浮動小数点、描画形式指定）
        public void DrawString(
            string s,           //  表示する文字列
            Font font,          //  描画に使用する Font
            Brush brush,        //  描画に使用する Brush
            RectangleF rect,   //  描画先の矩形
            StringFormat format
        )
        {
            this.source.DrawString(
                s,
                font.source,
                brush.source,
                rect,
                (format!=null) ? format.source : null
             );
        }
        #endregion

        public void DrawImage(
            Image           image,
            Point           point
        )
        {
            // GDI+ draws at the image's physical size using its resolution, so the pixel size on
            // the surface depends on both DPI values.
            this.source.DrawImage(
                image.source,
                point
            );
        }

        public void
        DrawImage(
            Image image,
            int x,
            int y,
            int width,
            int height
        )
        {
            // The image is stretched to width by height using the current InterpolationMode.
            this.source.DrawImage(
                image.source,
                x,
                y,
                width,
                height
            );
        }

        public void
        DrawImage(
            Image image,
            Rectangle rect
        )
        {
            this.source.DrawImage(
                image.source,
                rect
            );
        }

        public void
        DrawImage(
            Image image,
            RectangleF rect
        )
        {
            this.source.DrawImage(
                image.source,
                rect
            );
        }

        public void
        DrawImage(
            Image image,
            RectangleF destRect,
            RectangleF srcRect,
            GraphicsUnit srcUnit
        )
        {
            // srcRect picks part of the image, measured in srcUnit, and that part is stretched to
            // fill destRect.
            this.source.DrawImage(
                image.source,
                destRect,
                srcRect,
                (System.Drawing.GraphicsUnit)srcUnit
            );
        }

        // クリッピングの設定
        public void
        SetClip(
            GraphicsPath path
        )
        {
            // Without a combine mode, the given shape replaces the current clip outright.
            this.source.SetClip(path.source);
        }

        public void
        SetClip(
            Rectangle rect
        )
        {
            this.source.SetClip(rect);
        }

        public void
        SetClip(
            RectangleF rect
        )
        {
            this.source.SetClip(rect);
        }

        public void
        SetClip(
            Region     region,
            CombineMode combineMode
        )
        {
            // combineMode merges the shape with the existing clip: Intersect narrows it, Union
            // widens it, and Replace discards the old clip.
            this.source.SetClip(region.source, (System.Drawing.Drawing2D.CombineMode)combineMode);
        }

        public void
        SetClip(
            GraphicsPath path,
            CombineMode  combineMode
        )
        {
            this.source.SetClip(path.source, (System.Drawing.Drawing2D.CombineMode)combineMode);
        }

        public void
        SetClip(
            Rectangle   rect,
            CombineMode combineMode
        )
        {
            this.source.SetClip(rect, (System.Drawing.Drawing2D.CombineMode)combineMode);
        }

        public void
        SetClip(
            RectangleF  rect,
            CombineMode combineMode
        )
        {
            this.source.SetClip(rect, (System.Drawing.Drawing2D.CombineMode)combineMode);
        }

        // クリッピングの解除
        public void
        ResetClip()
        {
            // Makes the clip unlimited again.
            this.source.ResetClip();
        }

        public void
        IntersectClip(
            RectangleF rect
        )
        {
            // Acts like SetClip with Intersect, so the clip can only shrink.
            this.source.IntersectClip(rect);
        }

        // 座標系の変更
        public void
        MultiplyTransform(
            Matrix matrix
        )
        {
            // Without an order, GDI+ prepends, so the new matrix acts on points before the
            // existing transform. After TranslateTransform(10,0), a RotateTransform(90) in this
            // order rotates each point first and then moves it 10 along x.
            this.source.MultiplyTransform(matrix.source);
        }

        public void
        MultiplyTransform(
            Matrix      matrix,
            MatrixOrder matrixOrder
        )
        {
            // Append applies the new matrix after the existing one instead.
            this.source.MultiplyTransform(matrix.source, (System.Drawing.Drawing2D.MatrixOrder)matrixOrder);
        }

        public void
        RotateTransform(
            float angle
        )
        {
            // angle is in degrees, clockwise in the y-down coordinate space.
            this.source.RotateTransform(angle);
        }

        public void
        RotateTransform(
            float       angle,
            MatrixOrder matrixOrder
        )
        {
            this.source.RotateTransform(angle, (System.Drawing.Drawing2D.MatrixOrder)matrixOrder);
        }

        public void
        ScaleTransform(
            float sx,
            float sy
        )
        {
            this.source.ScaleTransform(sx, sy);
        }

        public void
        ScaleTransform(
            float       sx,
            float       sy,
            MatrixOrder matrixOrder
        )
        {
            this.source.ScaleTransform(sx, sy, (System.Drawing.Drawing2D.MatrixOrder)matrixOrder);
        }

        public void
        TranslateTransform(
            float dx,
            float dy
        )
        {
            this.source.TranslateTransform(dx, dy);
        }

        public void
        TranslateTransform(
            float       dx,
            float       dy,
            MatrixOrder matrixOrder
        )
        {
            this.source.TranslateTransform(dx, dy, (System.Drawing.Drawing2D.MatrixOrder)matrixOrder);
        }

        public void
        ResetTransform()
        {
            // Sets the transform back to identity; the clip and page unit stay as they are.
            this.source.ResetTransform();
        }

        // 測定
        public System.Drawing.SizeF
        MeasureString(
            string       text,
            Font         font,
            int          width,
            StringFormat format
        )
        {
            // format is used without a null check, so unlike DrawString it must be given. width
            // caps the layout width, and the returned height grows as the text wraps.
            return this.source.MeasureString(
                text,
                font.source,
                width,
                format.source
            );
        }

        public Region[]
        MeasureCharacterRanges(
            string        text,
            Font          font,
            RectangleF layoutRect,
            StringFormat      stringFormat
        )
        {
            // GDI+ returns one region per character range set on stringFormat through
            // SetMeasurableCharacterRanges, in the same order. Each region is wrapped, and the
            // caller owns the results.
            System.Drawing.Region[] source =
                this.source.MeasureCharacterRanges(
                    text,
                    font.source,
                    layoutRect,
                    stringFormat.source
                );

            Region[] result = new Region[ source.Length ];

            for( int i = 0; i < result.Length; i++ ){
                result[i] = new Region( source[i] );
            }

            return( result );
        }


        // 描画の消去
        public void
        Clear(
            System.Drawing.Color color
        )
        {
            this.source.Clear( color );
        }

        // 現在の状態を保存
        public GraphicsState
        Save()
        {
            // Save returns a token. Restore with that token brings back the transform, clip and
            // other settings, and discards states saved after it.
            return(  new GraphicsState( this.source.Save() ) );
        }

        // 保存した状態を復元
        public void
        Restore(
            GraphicsState gstate
        )
        {
            this.source.Restore( gstate.source );
        }

        public void Dispose()
        {
            // For a wrapper made by FromImage, the image stays valid and must be disposed
            // separately.
            this.source.Dispose();
        }

        /// <summary>
        /// Copies the text, turning each UTF-16 surrogate pair into a single '□'. For example, "a",
        /// a pair, then "b" (4 chars) becomes "a□b" (3 chars). A lone high surrogate also becomes
        /// '□', and a lone low one is dropped. The buffer is text.Length long because the output is
        /// never longer than the input.
        /// </summary>
        private string ReplaceSurrogateToSquare(string text)
        {
            char[] textBuffer = new char[text.Length];
            int    pos        = 0;

            for( int i = 0; i < text.Length; i++ )
            {
                if (char.IsHighSurrogate(text[i])) // サロゲートペアの先行文字の場合
                {
                    textBuffer[pos] = '□';
                    pos++;
                    continue;
                }
                else if (char.IsLowSurrogate(text[i])) // サロゲートペアの後続文字の場合（先行文字を描画したのでスキップ）
                {
                    // Skipping the low half is what leaves one square per pair instead of two.
                    continue;
                }
                else
                {
                    textBuffer[pos] = text[i];
                    pos++;
                }
            }

            // Only the first pos characters were filled, so the unused tail of the buffer is left
            // out.
            return new string(textBuffer,0,pos);
        }
    }
}
