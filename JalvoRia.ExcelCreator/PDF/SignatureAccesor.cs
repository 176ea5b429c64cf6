using System;
using JalvoRia.PDF.Objects;

namespace JalvoRia.PDF
{
    /// <summary>
    /// Signature settings of a PDF document: the signature dictionary, and the handlers that sign
    /// or time-stamp outside the writer. A document is signed when a certificate is set or a
    /// signing handler is attached.
    /// </summary>
    internal class SignatureAccesor
    {
        private readonly SigDicObject signature = new SigDicObject();
        private PdfSignatureExternalOperationEventHandler signHandler;
        private PdfSignatureExternalOperationEventHandler timeStampHandler;
        private int widgetNumber;

        internal SigDicObject Signature
        {
            get { return signature; }
        }

        /// <summary>
        /// When true, the file ready for signing is not written to the stream before it is
        /// signed: only the signed file is written, and nothing when the signing fails.
        /// </summary>
        internal bool CreateFileWithoutSignature { get; set; }

        internal void SetSignatureExternalOperation(PdfSignatureExternalOperationEventHandler handler)
        {
            signHandler = handler;
        }

        internal void SetSignatureTimeStampExternalOperation(PdfSignatureExternalOperationEventHandler handler)
        {
            timeStampHandler = handler;
        }

        internal bool IsActive
        {
            get { return signHandler != null || signature.HasCertificate; }
        }

        /// <summary>
        /// Object number of the signature field (taken when first asked for).
        /// </summary>
        internal int WidgetNumber(Document document)
        {
            if (widgetNumber == 0)
            {
                widgetNumber = document.NewNumber();
            }
            return widgetNumber;
        }

        /// <summary>
        /// Signs the data: through the signing handler when one is attached, else with the
        /// certificate; then time-stamps the signature through the time-stamp handler or server
        /// when one is set. needForRetry tells that the handler asks to be called again with more
        /// room when its signature does not fit.
        /// </summary>
        internal byte[] Sign(byte[] data, int capacity, int retryCount, out bool needForRetry)
        {
            needForRetry = false;
            byte[] cms;
            if (signHandler != null)
            {
                PdfSignatureExternalOperationEventArgs e = new PdfSignatureExternalOperationEventArgs(data, capacity, false, retryCount);
                signHandler(this, e);
                if (e.SignedData == null)
                {
                    throw new InvalidOperationException("The signing was stopped.");
                }
                needForRetry = e.NeedForRetry;
                cms = e.SignedData;
            }
            else
            {
                cms = signature.CreateSignature(data);
            }
            if (timeStampHandler != null || signature.HasTimeStampServer)
            {
                byte[] value = SigDicObject.SignatureValue(cms);
                byte[] token;
                if (timeStampHandler != null)
                {
                    PdfSignatureExternalOperationEventArgs e = new PdfSignatureExternalOperationEventArgs(value, capacity, true, retryCount);
                    timeStampHandler(this, e);
                    if (e.SignedData == null)
                    {
                        throw new InvalidOperationException("The time stamp was stopped.");
                    }
                    token = e.SignedData;
                }
                else
                {
                    token = signature.RequestTimeStamp(value);
                }
                cms = SigDicObject.AddTimeStamp(cms, token);
            }
            return cms;
        }
    }
}
