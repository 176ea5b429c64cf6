namespace JalvoRia.PDF.Drawing
{
    /// <summary>
    /// Transformation matrix of PDF graphics: a copy of a JalvoRia.Drawing matrix, so that later
    /// changes to the given matrix do not reach the graphics.
    /// </summary>
    public class Matrix
    {
        private readonly JalvoRia.Drawing.Drawing2D.Matrix matrix;

        internal Matrix(JalvoRia.Drawing.Drawing2D.Matrix matrix)
        {
            this.matrix = matrix.Clone();
        }

        internal JalvoRia.Drawing.Drawing2D.Matrix TransformMatrix
        {
            get { return matrix.Clone(); }
        }
    }
}
