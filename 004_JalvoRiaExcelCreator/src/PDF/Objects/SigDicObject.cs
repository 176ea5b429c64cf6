// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;
using System.Security.Cryptography.X509Certificates;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Signature dictionary: certificate, signer details and time-stamp server.
    /// </summary>
    internal class SigDicObject
    {
        internal int Capacity
        {
            set => throw new NotImplementedException();
        }

        internal void SetCertificateData(byte[] data)
        {
            throw new NotImplementedException();
        }

        internal void SetCertificatePassword(string password)
        {
            throw new NotImplementedException();
        }

        internal void SetWindowsCertificate(X509Certificate2 certificate)
        {
            throw new NotImplementedException();
        }

        internal void SetContactInfo(string contactInfo)
        {
            throw new NotImplementedException();
        }

        internal void SetDate(DateTime date)
        {
            throw new NotImplementedException();
        }

        internal void SetReason(string reason)
        {
            throw new NotImplementedException();
        }

        internal void SetLocation(string location)
        {
            throw new NotImplementedException();
        }

        internal void SetTimeStampUrl(string url)
        {
            throw new NotImplementedException();
        }

        internal void SetTimeStampUser(string user)
        {
            throw new NotImplementedException();
        }

        internal void SetTimeStampPassword(string password)
        {
            throw new NotImplementedException();
        }
    }
}
