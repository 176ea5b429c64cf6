// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;

namespace JalvoRia.PDF
{
    /// <summary>
    /// Data to sign and the signed result of an external signing operation.
    /// </summary>
    public class PdfSignatureExternalOperationEventArgs : EventArgs
    {
        internal byte[] Data => throw new NotImplementedException();

        internal int Capacity => throw new NotImplementedException();

        internal bool IsTimeStamp => throw new NotImplementedException();

        internal int RetryCount => throw new NotImplementedException();

        internal void SetSignedData(byte[] value, bool needForRetry)
        {
            throw new NotImplementedException();
        }
    }
}
