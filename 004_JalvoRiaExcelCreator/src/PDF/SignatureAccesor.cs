// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;
using JalvoRia.PDF.Objects;

namespace JalvoRia.PDF
{
    /// <summary>
    /// Signature settings of a PDF document.
    /// </summary>
    internal class SignatureAccesor
    {
        internal SigDicObject Signature => throw new NotImplementedException();

        internal bool CreateFileWithoutSignature
        {
            set => throw new NotImplementedException();
        }

        internal void SetSignatureExternalOperation(PdfSignatureExternalOperationEventHandler handler)
        {
            throw new NotImplementedException();
        }

        internal void SetSignatureTimeStampExternalOperation(PdfSignatureExternalOperationEventHandler handler)
        {
            throw new NotImplementedException();
        }
    }
}
