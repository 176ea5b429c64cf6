// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;
using JalvoRia.PDF.Objects;

namespace JalvoRia.PDF
{
    /// <summary>
    /// PDF document: pages, resources, information, encryption and signature.
    /// </summary>
    public class Document : IDisposable
    {
        public Document()
        {
            throw new NotImplementedException();
        }

        internal InfoObject Info => throw new NotImplementedException();

        internal PagesObject Pages => throw new NotImplementedException();

        internal ResourcesObject Resources => throw new NotImplementedException();

        internal SignatureAccesor SignatureAccesor => throw new NotImplementedException();

        internal EncryptObject Encrypt
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal string Version
        {
            set => throw new NotImplementedException();
        }

        internal string[][] EUDCFiles
        {
            set => throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
