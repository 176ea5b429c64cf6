using System;

namespace JalvoRia.PDF
{
    /// <summary>
    /// Data to sign and the signed result of an external signing operation. For a signature,
    /// Data is the file without its signature value and the result is a detached PKCS#7 (CMS)
    /// signature; for a time stamp, Data is the signature value and the result the time-stamp
    /// token. Capacity is the room reserved for the signature, RetryCount counts earlier calls.
    /// </summary>
    public class PdfSignatureExternalOperationEventArgs : EventArgs
    {
        private readonly byte[] data;
        private readonly int capacity;
        private readonly bool isTimeStamp;
        private readonly int retryCount;

        internal PdfSignatureExternalOperationEventArgs(byte[] data, int capacity, bool isTimeStamp, int retryCount)
        {
            this.data = data;
            this.capacity = capacity;
            this.isTimeStamp = isTimeStamp;
            this.retryCount = retryCount;
        }

        internal byte[] Data
        {
            get { return data; }
        }

        internal int Capacity
        {
            get { return capacity; }
        }

        internal bool IsTimeStamp
        {
            get { return isTimeStamp; }
        }

        internal int RetryCount
        {
            get { return retryCount; }
        }

        /// <summary> The signed data given by the handler; null when it gave none. </summary>
        internal byte[] SignedData { get; private set; }

        /// <summary> The handler asks to be called again when its data did not fit. </summary>
        internal bool NeedForRetry { get; private set; }

        internal void SetSignedData(byte[] value, bool needForRetry)
        {
            SignedData = value;
            NeedForRetry = needForRetry;
        }
    }
}
