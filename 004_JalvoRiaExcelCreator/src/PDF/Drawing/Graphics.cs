// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;
using JalvoRia.ExcelCreator;
using JalvoRia.PDF.Font;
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

namespace JalvoRia.PDF.Drawing
{
    /// <summary>
    /// Draws on a PDF page, in the manner of System.Drawing.Graphics.
    /// </summary>
    public class Graphics
    {
        internal short Dpi
        {
            set => throw new NotImplementedException();
        }

        internal short PatternDpi
        {
            set => throw new NotImplementedException();
        }

        internal GraphicsUnit PageUnit
        {
            set => throw new NotImplementedException();
        }

        internal bool IsReplaceYenSign
        {
            set => throw new NotImplementedException();
        }

        internal bool IsRegacyFontStyle
        {
            set => throw new NotImplementedException();
        }

        internal Matrix Transform
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal float GetTextSize(string text, ViewFont font)
        {
            throw new NotImplementedException();
        }

        internal void FillRectangle(Brush brush, Rectangle rect)
        {
            throw new NotImplementedException();
        }

        internal void FillRectangle(Brush brush, RectangleF rect)
        {
            throw new NotImplementedException();
        }

        internal void FillRectangle(Brush brush, int x, int y, int width, int height)
        {
            throw new NotImplementedException();
        }

        internal void FillRectangle(Brush brush, float x, float y, float width, float height)
        {
            throw new NotImplementedException();
        }

        internal void FillPolygon(Brush brush, Point[] points)
        {
            throw new NotImplementedException();
        }

        internal void FillPolygon(Brush brush, PointF[] points)
        {
            throw new NotImplementedException();
        }

        internal void FillPolygon(Brush brush, Point[] points, FillMode fillMode)
        {
            throw new NotImplementedException();
        }

        internal void FillPolygon(Brush brush, PointF[] points, FillMode fillMode)
        {
            throw new NotImplementedException();
        }

        internal void DrawLine(Pen pen, Point pt1, Point pt2)
        {
            throw new NotImplementedException();
        }

        internal void DrawLine(Pen pen, PointF pt1, PointF pt2)
        {
            throw new NotImplementedException();
        }

        internal void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
        {
            throw new NotImplementedException();
        }

        internal void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
        {
            throw new NotImplementedException();
        }

        internal void DrawRectangle(Pen pen, Rectangle rect)
        {
            throw new NotImplementedException();
        }

        internal void DrawRectangle(Pen pen, int x, int y, int width, int height)
        {
            throw new NotImplementedException();
        }

        internal void DrawRectangle(Pen pen, float x, float y, float width, float height)
        {
            throw new NotImplementedException();
        }

        internal void DrawPolygon(Pen pen, Point[] points)
        {
            throw new NotImplementedException();
        }

        internal void DrawPolygon(Pen pen, PointF[] points)
        {
            throw new NotImplementedException();
        }

        internal void DrawString(string s, ViewFont font, Brush brush, PointF point)
        {
            throw new NotImplementedException();
        }

        internal void DrawString(string s, ViewFont font, Brush brush, RectangleF layoutRectangle)
        {
            throw new NotImplementedException();
        }

        internal void DrawString(string s, ViewFont font, Brush brush, PointF point, StringFormat format)
        {
            throw new NotImplementedException();
        }

        internal void DrawString(string s, ViewFont font, Brush brush, RectangleF layoutRectangle, StringFormat format)
        {
            throw new NotImplementedException();
        }

        internal void DrawString(string s, ViewFont font, Brush brush, float x, float y)
        {
            throw new NotImplementedException();
        }

        internal void DrawString(string s, ViewFont font, Brush brush, float x, float y, StringFormat format)
        {
            throw new NotImplementedException();
        }

        internal void DrawImage(ImageBinary image, Rectangle rect)
        {
            throw new NotImplementedException();
        }

        internal void DrawImage(ImageBinary image, Point point)
        {
            throw new NotImplementedException();
        }

        internal void SetClip(GraphicsPath path)
        {
            throw new NotImplementedException();
        }

        internal void SetClip(Rectangle rect)
        {
            throw new NotImplementedException();
        }

        internal void SetClip(RectangleF rect)
        {
            throw new NotImplementedException();
        }

        internal void SetClip(Region region, CombineMode combineMode)
        {
            throw new NotImplementedException();
        }

        internal void SetClip(GraphicsPath path, CombineMode combineMode)
        {
            throw new NotImplementedException();
        }

        internal void SetClip(Rectangle rect, CombineMode combineMode)
        {
            throw new NotImplementedException();
        }

        internal void SetClip(RectangleF rect, CombineMode combineMode)
        {
            throw new NotImplementedException();
        }

        internal void ResetClip()
        {
            throw new NotImplementedException();
        }

        internal void ResetGraphicsState()
        {
            throw new NotImplementedException();
        }

        internal void MultiplyTransform(DrawingMatrix matrix)
        {
            throw new NotImplementedException();
        }

        internal void MultiplyTransform(DrawingMatrix matrix, MatrixOrder order)
        {
            throw new NotImplementedException();
        }

        internal void RotateTransform(float angle)
        {
            throw new NotImplementedException();
        }

        internal void RotateTransform(float angle, MatrixOrder order)
        {
            throw new NotImplementedException();
        }

        internal void ScaleTransform(float sx, float sy)
        {
            throw new NotImplementedException();
        }

        internal void ScaleTransform(float sx, float sy, MatrixOrder order)
        {
            throw new NotImplementedException();
        }

        internal void TranslateTransform(float dx, float dy)
        {
            throw new NotImplementedException();
        }

        internal void TranslateTransform(float dx, float dy, MatrixOrder order)
        {
            throw new NotImplementedException();
        }
    }
}
