using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using JalvoRia.PDF.Objects;

namespace JalvoRia.PDF
{
    /// <summary>
    /// PDF document: pages, resources, information, encryption and signature. The Writer made
    /// for it writes the objects; object numbers 1 and 2 are the catalog and the page tree.
    /// </summary>
    public class Document : IDisposable
    {
        private readonly InfoObject info = new InfoObject();
        private readonly PagesObject pages;
        private readonly ResourcesObject resources;
        private readonly SignatureAccesor signatureAccesor = new SignatureAccesor();
        private EncryptObject encrypt;
        private string version = "1.4";
        private int lastNumber = 2;
        private readonly Dictionary<string, List<Font.FontFile>> eudcFaces = new Dictionary<string, List<Font.FontFile>>();

        /// <summary> First part of the file identifier (trailer /ID), also used by the encryption. </summary>
        internal readonly byte[] FileId;

        public Document()
        {
            pages = new PagesObject(this);
            resources = new ResourcesObject(this);
            using (MD5 md5 = MD5.Create())
            {
                FileId = md5.ComputeHash(Encoding.UTF8.GetBytes(Guid.NewGuid().ToString() + DateTime.Now.Ticks));
            }
        }

        internal InfoObject Info
        {
            get { return info; }
        }

        internal PagesObject Pages
        {
            get { return pages; }
        }

        internal ResourcesObject Resources
        {
            get { return resources; }
        }

        internal SignatureAccesor SignatureAccesor
        {
            get { return signatureAccesor; }
        }

        /// <summary>
        /// Standard security handler settings; the document's file identifier goes into the key.
        /// </summary>
        internal EncryptObject Encrypt
        {
            get { return encrypt; }
            set
            {
                encrypt = value;
                if (encrypt != null)
                {
                    encrypt.FileId = FileId;
                }
            }
        }

        /// <summary>
        /// The PDF version written in the file header (1.4 unless set).
        /// </summary>
        internal string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// End-user-defined character fonts: each entry is a font name and its EUDC font files
        /// separated by '|'. Characters of the private use area drawn in that font take their
        /// glyphs from these files.
        /// </summary>
        internal string[][] EUDCFiles
        {
            set
            {
                eudcFaces.Clear();
                if (value == null)
                {
                    return;
                }
                foreach (string[] entry in value)
                {
                    if (entry == null || entry.Length < 2 || string.IsNullOrEmpty(entry[1]))
                    {
                        continue;
                    }
                    List<Font.FontFile> faces = new List<Font.FontFile>();
                    foreach (string file in entry[1].Split('|'))
                    {
                        Font.FontFile face = Font.FontFile.Open(file.Trim());
                        if (face != null)
                        {
                            faces.Add(face);
                        }
                    }
                    eudcFaces[Font.FontFile.Normalize(entry[0])] = faces;
                }
            }
        }

        /// <summary>
        /// The EUDC face that has a glyph for a private-use character in the named font, or null.
        /// </summary>
        internal Font.FontFile EudcFace(string fontName, int code)
        {
            List<Font.FontFile> faces;
            if (code < 0xe000 || code > 0xf8ff || !eudcFaces.TryGetValue(Font.FontFile.Normalize(fontName), out faces))
            {
                return null;
            }
            foreach (Font.FontFile face in faces)
            {
                if (face.GetGlyph(code) != 0)
                {
                    return face;
                }
            }
            return null;
        }

        /// <summary> The writer that writes this document (set by the Writer). </summary>
        internal Writer Writer { get; set; }

        /// <summary>
        /// The number of object numbers given so far, object 0 included (the trailer's /Size).
        /// </summary>
        internal int Size
        {
            get { return lastNumber + 1; }
        }

        /// <summary>
        /// Takes the next object number.
        /// </summary>
        internal int NewNumber()
        {
            return ++lastNumber;
        }

        /// <summary>
        /// Releases the drawn page contents and the image data still held.
        /// </summary>
        public void Dispose()
        {
            pages.Release();
            resources.Release();
        }
    }
}
