// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Page tree of a document.
    /// </summary>
    internal class PagesObject
    {
        internal int Count => throw new NotImplementedException();

        internal PageObject CreatePage()
        {
            throw new NotImplementedException();
        }
    }
}
