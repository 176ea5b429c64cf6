// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;

namespace JalvoRia.PDF.Drawing
{
    /// <summary>
    /// Transformation matrix of PDF graphics.
    /// </summary>
    public class Matrix
    {
        internal Matrix(JalvoRia.Drawing.Drawing2D.Matrix matrix)
        {
            throw new NotImplementedException();
        }

        internal JalvoRia.Drawing.Drawing2D.Matrix TransformMatrix => throw new NotImplementedException();
    }
}
