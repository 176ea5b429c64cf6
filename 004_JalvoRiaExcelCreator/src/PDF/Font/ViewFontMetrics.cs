// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;

namespace JalvoRia.PDF.Font
{
    /// <summary>
    /// Metrics of a font at a size set in pixels or points.
    /// </summary>
    public class ViewFontMetrics
    {
        internal void SetPixel(int pixel)
        {
            throw new NotImplementedException();
        }

        internal void SetPoint(float point)
        {
            throw new NotImplementedException();
        }

        internal int GetPixel()
        {
            throw new NotImplementedException();
        }

        internal int GetHeight()
        {
            throw new NotImplementedException();
        }

        internal int GetDescent()
        {
            throw new NotImplementedException();
        }

        internal int GetInternalLeading()
        {
            throw new NotImplementedException();
        }

        internal int GetExternalLeading()
        {
            throw new NotImplementedException();
        }

        internal int GetCellWidth()
        {
            throw new NotImplementedException();
        }

        internal int GetExntedCellWidth(int dpi, double fontPoint)
        {
            throw new NotImplementedException();
        }

        internal int GetCharacterWidth(int code)
        {
            throw new NotImplementedException();
        }

        internal int GetCharacterHeight(int code)
        {
            throw new NotImplementedException();
        }
    }
}
