/*
 * Holds the signing settings and produces the signature bytes. CreateSignature builds a detached
 * CMS over the given data, and SignatureValue pulls the first signer's signature value out of such
 * a CMS. RequestTimeStamp posts an RFC 3161 request for that value and returns the server's token,
 * and AddTimeStamp re-encodes the CMS with the token attached. The small DER helpers (Der to
 * encode, Element and Children to walk) do all of this class's parsing and rebuilding. The signing
 * time is fixed on its first read, so Entries and CreateSignature share one value whichever runs
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Signature dictionary: certificate, signer details and time-stamp server. The signature is
    /// a detached PKCS#7 (CMS) signature with SHA-256 (adbe.pkcs7.detached); a time stamp from
    /// the server (RFC 3161) is added to it as an unsigned attribute.
    /// </summary>
    internal class SigDicObject
    {
        /// <summary>
        /// Kept as a whole encoded element, tag and length included, so RequestTimeStamp drops it
        /// straight into the algorithm identifier next to its NULL parameters.
        /// </summary>
        private static readonly byte[] sha256Oid = { 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01 };
        /// <summary>
        /// Also a whole encoded element; AddTimeStamp uses it as the attribute type ahead of the
        /// SET holding the token.
        /// </summary>
        private static readonly byte[] timeStampTokenOid = { 0x06, 0x0B, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x0E };

        private byte[] certificateData;
        private string certificatePassword;
        private X509Certificate2 windowsCertificate;
        private string contactInfo;
        private string reason;
        private string location;
        private DateTime date = DateTime.MinValue;
        private DateTime signingTime = DateTime.MinValue;
        private string timeStampUrl;
        private string timeStampUser;
        private string timeStampPassword;

        /// <summary> Bytes reserved in the file for the signature. </summary>
        internal int Capacity { get; set; } = 16384;

        internal void SetCertificateData(byte[] data)
        {
            certificateData = data;
        }

        internal void SetCertificatePassword(string password)
        {
            certificatePassword = password;
        }

        internal void SetWindowsCertificate(X509Certificate2 certificate)
        {
            windowsCertificate = certificate;
        }

        internal void SetContactInfo(string contactInfo)
        {
            this.contactInfo = contactInfo;
        }

        /// <summary>
        /// The signing time; DateTime.MinValue takes the time the file is signed.
        /// </summary>
        internal void SetDate(DateTime date)
        {
            this.date = date;
        }

        internal void SetReason(string reason)
        {
            this.reason = reason;
        }

        internal void SetLocation(string location)
        {
            this.location = location;
        }

        internal void SetTimeStampUrl(string url)
        {
            timeStampUrl = url;
        }

        internal void SetTimeStampUser(string user)
        {
            timeStampUser = user;
        }

        internal void SetTimeStampPassword(string password)
        {
            timeStampPassword = password;
        }

        /// <summary> A certificate to sign with has been given. </summary>
        internal bool HasCertificate
        {
            get { return (certificateData != null && certificateData.Length > 0) || windowsCertificate != null; }
        }

        internal bool HasTimeStampServer
        {
            get { return !string.IsNullOrEmpty(timeStampUrl); }
        }

        private DateTime SigningTime
        {
            get
            {
                // Computed on the first read and kept, so the /M entry and the CMS signing-time
                // attribute match; a SetDate call after that first read changes neither.
                if (signingTime == DateTime.MinValue)
                {
                    signingTime = date == DateTime.MinValue ? DateTime.Now : date;
                }
                return signingTime;
            }
        }

        /// <summary>
        /// The dictionary entries besides Type, Filter, SubFilter, ByteRange and Contents.
        /// </summary>
        internal string Entries(Writer writer, int number)
        {
            // /M is always written; reason, location and contact info are added only when
            // non-empty, each text passed through writer.Text with the object number.
            string entries = " /M " + writer.Text(Writer.Date(SigningTime), number);
            if (!string.IsNullOrEmpty(reason))
            {
                entries += " /Reason " + writer.Text(reason, number);
            }
            if (!string.IsNullOrEmpty(location))
            {
                entries += " /Location " + writer.Text(location, number);
            }
            if (!string.IsNullOrEmpty(contactInfo))
            {
                entries += " /ContactInfo " + writer.Text(contactInfo, number);
            }
            return entries;
        }

        /// <summary>
        /// Signs the data (the file without the /Contents value) with the certificate.
        /// </summary>
        internal byte[] CreateSignature(byte[] data)
        {
            // A certificate object given through SetWindowsCertificate wins over certificate bytes
            // when both are set.
            X509Certificate2 certificate = windowsCertificate ??
                new X509Certificate2(certificateData, certificatePassword, X509KeyStorageFlags.Exportable);
            // Passing true makes the signature detached: the data is hashed but not embedded, as
            // adbe.pkcs7.detached requires.
            SignedCms cms = new SignedCms(new ContentInfo(data), true);
            CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate);
            // The dotted identifier of SHA-256 chooses the digest.
            signer.DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1");
            signer.IncludeOption = X509IncludeOption.EndCertOnly;
            signer.SignedAttributes.Add(new Pkcs9SigningTime(SigningTime));
            // silent is true, so no user prompt is shown while the private key is used.
            cms.ComputeSignature(signer, true);
            return cms.Encode();
        }

        /// <summary>
        /// Asks the time-stamp server to stamp the signature value; returns the time-stamp token.
        /// </summary>
        internal byte[] RequestTimeStamp(byte[] signatureValue)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                // The message imprint is the SHA-256 hash of the signature value, not of the file.
                hash = sha.ComputeHash(signatureValue);
            }
            byte[] nonce = new byte[8];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(nonce);
            }
            // Clearing the top bit keeps the nonce a positive DER INTEGER; with it set, the eight
            // bytes would read as a negative number.
            nonce[0] &= 0x7f;
            // TimeStampReq in RFC 3161 order: version 1, messageImprint (algorithm identifier with
            // NULL parameters, then the hash as an OCTET STRING), the nonce, and a ready-encoded
            // final element in the certReq position.
            byte[] request = Der(0x30,
                Der(0x02, new byte[] { 1 }),
                Der(0x30, Der(0x30, sha256Oid, new byte[] { 0x05, 0x00 }), Der(0x04, hash)),
                Der(0x02, nonce),
                new byte[] { 0x01, 0x01, 0xff });

            HttpWebRequest web = (HttpWebRequest)WebRequest.Create(timeStampUrl);
            web.Method = "POST";
            web.ContentType = "application/timestamp-query";
            web.ContentLength = request.Length;
            // Basic authentication is sent only when a user is set; a null password leaves nothing
            // after the colon.
            if (!string.IsNullOrEmpty(timeStampUser))
            {
                string credential = Convert.ToBase64String(Encoding.UTF8.GetBytes(timeStampUser + ":" + timeStampPassword));
                web.Headers.Add("Authorization", "Basic " + credential);
            }
            using (Stream body = web.GetRequestStream())
            {
                body.Write(request, 0, request.Length);
            }
            byte[] response;
            using (WebResponse answer = web.GetResponse())
            using (Stream body = answer.GetResponseStream())
            using (MemoryStream buffer = new MemoryStream())
            {
                body.CopyTo(buffer);
                response = buffer.ToArray();
            }
            // TimeStampResp: status (granted 0 or with modifications 1), then the token.
            List<byte[]> parts = Children(response, 0);
            List<byte[]> status = Children(parts[0], 0);
            // Only the last byte of the status INTEGER is read; for the encoding 02 01 00 that
            // gives 0, granted.
            int granted = status[0][status[0].Length - 1];
            // A status of 2 or above, or a response holding no token, ends in an exception rather
            // than an unstamped signature.
            if (granted > 1 || parts.Count < 2)
            {
                throw new InvalidOperationException("The time-stamp server refused the request.");
            }
            // The token is returned whole, with its own tag and length, ready to sit in the
            // attribute SET.
            return parts[1];
        }

        #region DER

        private static byte[] Der(int tag, params byte[][] contents)
        {
            int length = 0;
            foreach (byte[] part in contents)
            {
                length += part.Length;
            }
            MemoryStream s = new MemoryStream();
            s.WriteByte((byte)tag);
            // Definite length: the short form below 128, else 0x80 plus the count of length bytes,
            // then the length big-endian; for 300 that gives 82 01 2C.
            if (length < 0x80)
            {
                s.WriteByte((byte)length);
            }
            else
            {
                int bytes = length < 0x100 ? 1 : length < 0x10000 ? 2 : length < 0x1000000 ? 3 : 4;
                s.WriteByte((byte)(0x80 | bytes));
                for (int i = bytes - 1; i >= 0; i--)
                {
                    s.WriteByte((byte)(length >> (8 * i)));
                }
            }
            foreach (byte[] part in contents)
            {
                s.Write(part, 0, part.Length);
            }
            return s.ToArray();
        }

        /// <summary>
        /// The element at p: its content start and its end.
        /// </summary>
        private static int[] Element(byte[] data, int p)
        {
            // Assumes a one-byte tag. The short form gives the length directly; the long form,
            // e.g. 30 82 01 2C, reads two bytes into 300, so the content runs from p+4 to p+304.
            int length = data[p + 1];
            int start = p + 2;
            if ((length & 0x80) != 0)
            {
                int bytes = length & 0x7f;
                length = 0;
                for (int i = 0; i < bytes; i++)
                {
                    length = (length << 8) | data[p + 2 + i];
                }
                start += bytes;
            }
            return new[] { start, start + length };
        }

        /// <summary>
        /// The encoded elements inside the constructed element at p.
        /// </summary>
        private static List<byte[]> Children(byte[] data, int p)
        {
            List<byte[]> children = new List<byte[]>();
            // Steps from the content start to the content end, copying each child with its own tag
            // and length so it can be re-encoded unchanged.
            int[] range = Element(data, p);
            int q = range[0];
            while (q < range[1])
            {
                int end = Element(data, q)[1];
                byte[] child = new byte[end - q];
                Array.Copy(data, q, child, 0, child.Length);
                children.Add(child);
                q = end;
            }
            return children;
        }

        /// <summary>
        /// The path ContentInfo / [0] / SignedData / signerInfos / first SignerInfo.
        /// </summary>
        private static List<byte[]> SignerInfo(byte[] cms, out List<byte[]> signedData)
        {
            List<byte[]> contentInfo = Children(cms, 0);
            // contentInfo[1] is the [0] wrapper; its first child is the SignedData sequence, whose
            // children are handed back through signedData.
            signedData = Children(Children(contentInfo[1], 0)[0], 0);
            // signerInfos is the last SignedData field, so its SET is the last child; the fields
            // of its first SignerInfo are returned as encoded elements.
            return Children(Children(signedData[signedData.Count - 1], 0)[0], 0);
        }

        /// <summary>
        /// The signature value (encryptedDigest) of the first signer of a CMS signature.
        /// </summary>
        internal static byte[] SignatureValue(byte[] cms)
        {
            List<byte[]> signedData;
            foreach (byte[] part in SignerInfo(cms, out signedData))
            {
                // The signature value is the one top-level OCTET STRING of a SignerInfo; signed
                // attributes are tagged [0] and unsigned ones [1], so they never match.
                if (part[0] == 0x04)
                {
                    int[] range = Element(part, 0);
                    byte[] value = new byte[range[1] - range[0]];
                    Array.Copy(part, range[0], value, 0, value.Length);
                    return value;
                }
            }
            throw new InvalidOperationException("No signature value.");
        }

        /// <summary>
        /// Adds a time-stamp token to the first signer as the unsigned attribute
        /// id-aa-timeStampToken.
        /// </summary>
        internal static byte[] AddTimeStamp(byte[] cms, byte[] token)
        {
            List<byte[]> signedData;
            List<byte[]> signer = SignerInfo(cms, out signedData);
            byte[] attribute = Der(0x30, timeStampTokenOid, Der(0x31, token));
            List<byte[]> attributes = new List<byte[]>();
            // unsignedAttrs, tagged [1], is the last SignerInfo field; when present, its
            // attributes are kept and the token is appended after them, otherwise a new set is
            // started.
            if (signer[signer.Count - 1][0] == 0xA1)
            {
                attributes = Children(signer[signer.Count - 1], 0);
                signer.RemoveAt(signer.Count - 1);
            }
            attributes.Add(attribute);
            signer.Add(Der(0xA1, attributes.ToArray()));
            // Rebuilt from the bottom up because every enclosing length grows: first the signer
            // sequence, then a signerInfos SET holding just this signer, which replaces the last
            // SignedData field.
            signedData[signedData.Count - 1] = Der(0x31, Der(0x30, signer.ToArray()));
            List<byte[]> contentInfo = Children(cms, 0);
            // The contentType element is reused as it is; the [0] wrapper and SignedData are
            // re-encoded around the new fields.
            return Der(0x30, contentInfo[0], Der(0xA0, Der(0x30, signedData.ToArray())));
        }

        #endregion
    }
}
