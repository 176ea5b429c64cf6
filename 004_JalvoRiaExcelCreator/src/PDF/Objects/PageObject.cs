// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;
using System.Drawing;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// One page: its paper size in points and the graphics that draw on it.
    /// </summary>
    internal class PageObject
    {
        internal SizeF PaperSize
        {
            set => throw new NotImplementedException();
        }

        internal Drawing.Graphics GetGraphics()
        {
            throw new NotImplementedException();
        }
    }
}
