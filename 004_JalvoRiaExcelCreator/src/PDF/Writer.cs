// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;
using System.IO;

namespace JalvoRia.PDF
{
    /// <summary>
    /// Writes a PDF document to a stream.
    /// </summary>
    internal class Writer
    {
        internal Writer(Document document, Stream stream)
        {
            throw new NotImplementedException();
        }

        internal void Flush()
        {
            throw new NotImplementedException();
        }

        internal void Close()
        {
            throw new NotImplementedException();
        }
    }
}
