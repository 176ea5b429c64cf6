// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;

namespace JalvoRia.PDF.Font
{
    /// <summary>
    /// Font used for drawing and measuring, both on screen and in PDF.
    /// </summary>
    public class ViewFont
    {
        internal ViewFont(string name, float size, JalvoRia.Drawing.FontStyle style)
        {
            throw new NotImplementedException();
        }

        internal ViewFont(JalvoRia.Drawing.Font font)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The font as a JalvoRia.Drawing.Font.
        /// </summary>
        internal JalvoRia.Drawing.Font _base => throw new NotImplementedException();

        internal string Name => throw new NotImplementedException();

        internal float Size => throw new NotImplementedException();

        internal bool Bold => throw new NotImplementedException();

        internal bool Italic => throw new NotImplementedException();

        /// <summary>
        /// How the font can be used (a FontAvailable value; 3 = through GDI only).
        /// </summary>
        internal int GetAvailable()
        {
            throw new NotImplementedException();
        }

        internal ViewFontMetrics GetFontMetrics()
        {
            throw new NotImplementedException();
        }
    }
}
