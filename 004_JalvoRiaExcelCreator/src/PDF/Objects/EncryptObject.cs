// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;
using JalvoRia.ExcelCreator;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Encryption dictionary: passwords, method and permissions.
    /// </summary>
    internal class EncryptObject
    {
        internal EncryptObject()
        {
            throw new NotImplementedException();
        }

        internal string OwnerPassword
        {
            set => throw new NotImplementedException();
        }

        internal string UserPassword
        {
            set => throw new NotImplementedException();
        }

        internal PdfEncryptionType PDFEncryptionType
        {
            set => throw new NotImplementedException();
        }

        internal PdfPermit PDFPermit
        {
            set => throw new NotImplementedException();
        }

        internal void MakeKey()
        {
            throw new NotImplementedException();
        }
    }
}
