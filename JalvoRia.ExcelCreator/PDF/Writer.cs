/*
 * Serializes a document into PDF syntax and writes it in one pass, recording the byte offset of
 * each object it begins so that the cross-reference table can be written at the end. Pages go out
 * in list order as they finish, through Flush. Close then adds the fonts, the information and
 * encryption dictionaries, the page tree as object 2, the catalog as object 1 and the trailer. The
 * first write fixes the target: the caller's stream normally, or a memory buffer when a signature
 * is active, because Sign must patch the byte range and signature bytes into the finished file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using JalvoRia.PDF.Objects;

namespace JalvoRia.PDF
{
    /// <summary>
    /// Writes a PDF document to a stream: finished pages when flushed, and at Close the rest
    /// (pages, fonts, information, encryption dictionary, page tree, catalog, cross-reference
    /// table). A signed document is built in memory, so that the signature covers the whole file.
    /// </summary>
    internal class Writer
    {
        private readonly Document document;
        private readonly Stream output;
        /// <summary>
        /// Chosen by Start on the first write and not changed afterwards; it stays null until then,
        /// which Flush checks.
        /// </summary>
        private Stream target;
        /// <summary>
        /// Bytes written to target so far, counted from the header; these are the offsets the
        /// cross-reference table needs, whatever the caller's stream position was.
        /// </summary>
        private long position;
        /// <summary>
        /// Maps an object number to the offset of its obj line. Rewriting the same number, as
        /// Sign's retries do, replaces its offset.
        /// </summary>
        private readonly SortedDictionary<int, long> offsets = new SortedDictionary<int, long>();
        /// <summary>
        /// Pages already written, which is also the index of the next page to write.
        /// </summary>
        private int pagesWritten;

        internal Writer(Document document, Stream stream)
        {
            this.document = document;
            output = stream;
            document.Writer = this;
        }

        #region syntax

        internal static string Num(double value)
        {
            // Rounds to four decimals with no exponent or group separators: 1.23456 gives 1.2346,
            // 2.50 gives 2.5 and 3 gives 3. A tiny negative such as -0.00001 can come out as -0,
            // hence the check.
            string text = Math.Round(value, 4).ToString("0.####", CultureInfo.InvariantCulture);
            return text == "-0" ? "0" : text;
        }

        /// <summary>
        /// A PDF name; bytes outside the regular characters are written as #xx.
        /// </summary>
        internal static string Name(string name)
        {
            StringBuilder builder = new StringBuilder("/");
            // Works on UTF-8 bytes, so a non-ASCII character becomes several escapes; for example
            // "A B" gives /A#20B, because a space is below 0x21.
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                if (b < 0x21 || b > 0x7e || "#()<>[]{}/%".IndexOf((char)b) >= 0)
                {
                    builder.Append('#').Append(b.ToString("X2"));
                }
                else
                {
                    builder.Append((char)b);
                }
            }
            return builder.ToString();
        }

        internal static string Hex(byte[] data)
        {
            StringBuilder builder = new StringBuilder(data.Length * 2 + 2);
            builder.Append('<');
            foreach (byte b in data)
            {
                builder.Append(b.ToString("X2"));
            }
            return builder.Append('>').ToString();
        }

        /// <summary>
        /// A text string of object number: ASCII text as is, other text in UTF-16 with a byte
        /// order mark; encrypted when the document is.
        /// </summary>
        internal string Text(string value, int number)
        {
            value = value ?? "";
            bool ascii = true;
            foreach (char c in value)
            {
                // Any character at or above 0x80 switches the whole string to UTF-16.
                if (c >= 0x80)
                {
                    ascii = false;
                }
            }
            byte[] data;
            if (ascii)
            {
                data = Encoding.ASCII.GetBytes(value);
            }
            else
            {
                byte[] text = Encoding.BigEndianUnicode.GetBytes(value);
                data = new byte[text.Length + 2];
                // The big-endian byte order mark tells readers the string is UTF-16.
                data[0] = 0xfe;
                data[1] = 0xff;
                text.CopyTo(data, 2);
            }
            if (document.Encrypt != null)
            {
                // Encryption uses this object's number and comes before hex encoding, so the hex
                // digits carry the encrypted bytes.
                data = document.Encrypt.Crypt(data, number);
            }
            return Hex(data);
        }

        internal static string Date(DateTime time)
        {
            // The offset is looked up for this particular time, so daylight saving applies; an
            // offset of -5:30 is written as -05'30'.
            TimeSpan zone = TimeZoneInfo.Local.GetUtcOffset(time);
            string sign = zone < TimeSpan.Zero ? "-" : "+";
            zone = zone.Duration();
            return "D:" + time.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + sign + zone.Hours.ToString("00") + "'" + zone.Minutes.ToString("00") + "'";
        }

        /// <summary>
        /// Compresses data in the zlib format that FlateDecode reads.
        /// </summary>
        internal static byte[] Deflate(byte[] data)
        {
            MemoryStream buffer = new MemoryStream();
            // Two-byte zlib header, because DeflateStream writes raw deflate data with no header
            // or checksum.
            buffer.WriteByte(0x78);
            buffer.WriteByte(0x9c);
            // leaveOpen is true, so disposing the deflater flushes its last block without closing
            // buffer.
            using (DeflateStream deflate = new DeflateStream(buffer, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            // Adler-32 of the uncompressed data, with a starting at 1 and b at 0, both kept modulo
            // 65521. For the data {1} this gives a 2, b 2 and checksum 0x00020002, appended
            // big-endian.
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = (b << 16) | a;
            buffer.WriteByte((byte)(adler >> 24));
            buffer.WriteByte((byte)(adler >> 16));
            buffer.WriteByte((byte)(adler >> 8));
            buffer.WriteByte((byte)adler);
            return buffer.ToArray();
        }

        #endregion

        #region objects

        private void Start()
        {
            // Only the first call picks the target and writes the header, so every writing path
            // can call it.
            if (target != null)
            {
                return;
            }
            target = document.SignatureAccesor.IsActive ? new MemoryStream() : output;
            Write("%PDF-" + document.Version + "\n");
            Write(new byte[] { (byte)'%', 0xe2, 0xe3, 0xcf, 0xd3, (byte)'\n' });
        }

        private void Write(string text)
        {
            Write(Encoding.ASCII.GetBytes(text));
        }

        private void Write(byte[] data)
        {
            target.Write(data, 0, data.Length);
            position += data.Length;
        }

        private void Begin(int number)
        {
            Start();
            // The offset of the obj line itself, which is what the cross-reference table lists.
            offsets[number] = position;
            Write(number + " 0 obj\n");
        }

        /// <summary>
        /// Writes an object whose value is the given text.
        /// </summary>
        internal void WriteObject(int number, string value)
        {
            Begin(number);
            Write(value);
            Write("\nendobj\n");
        }

        /// <summary>
        /// Writes a stream object; entries is the dictionary without Length and Filter. The data
        /// is compressed when asked and encrypted when the document is.
        /// </summary>
        internal void WriteStream(int number, string entries, byte[] data, bool compress)
        {
            if (compress)
            {
                // Compression comes first and encryption after, so Length is the size of the final
                // bytes and a reader decrypts before it inflates.
                data = Deflate(data);
                entries += " /Filter /FlateDecode";
            }
            if (document.Encrypt != null)
            {
                data = document.Encrypt.Crypt(data, number);
            }
            Begin(number);
            Write("<< " + entries + " /Length " + data.Length + " >>\nstream\n");
            Write(data);
            Write("\nendstream\nendobj\n");
        }

        #endregion

        /// <summary>
        /// Writes the pages whose drawing has finished.
        /// </summary>
        internal void Flush()
        {
            WritePages(false);
            if (target != null)
            {
                target.Flush();
            }
        }

        private void WritePages(bool all)
        {
            List<PageObject> pages = document.Pages.List;
            // Stops at the first unfinished page even if later ones are done, which keeps pages in
            // list order. When all is true, the rest are written regardless.
            while (pagesWritten < pages.Count && (all || pages[pagesWritten].Finished))
            {
                pages[pagesWritten].Write(this, document, pagesWritten == 0);
                pagesWritten++;
            }
        }

        internal void Close()
        {
            // Ensures the header is written even when no page was flushed earlier.
            Start();
            WritePages(true);
            document.Resources.WriteFonts(this);

            int infoNumber = document.NewNumber();
            WriteObject(infoNumber, document.Info.Dictionary(this, infoNumber));
            int encryptNumber = 0;
            if (document.Encrypt != null)
            {
                encryptNumber = document.NewNumber();
                WriteObject(encryptNumber, document.Encrypt.Dictionary());
            }

            SignatureAccesor signature = document.SignatureAccesor;
            int signatureNumber = 0;
            StringBuilder kids = new StringBuilder();
            foreach (PageObject page in document.Pages.List)
            {
                kids.Append(page.Number).Append(" 0 R ");
            }
            // Written after every page, so that Kids holds every page number.
            WriteObject(2, "<< /Type /Pages /Kids [ " + kids + "] /Count " + document.Pages.Count + " >>");
            string catalog = "<< /Type /Catalog /Pages 2 0 R";
            if (signature.IsActive)
            {
                // The number is reserved here because the widget refers to it, but Sign writes
                // this object last.
                signatureNumber = document.NewNumber();
                int widget = signature.WidgetNumber(document);
                catalog += " /AcroForm << /Fields [ " + widget + " 0 R ] /SigFlags 3 >>";
                // Refers to the first page, so signing needs at least one page.
                WriteObject(widget, "<< /Type /Annot /Subtype /Widget /FT /Sig /T " + Text("Signature1", widget) +
                    " /V " + signatureNumber + " 0 R /P " + document.Pages.List[0].Number + " 0 R /Rect [ 0 0 0 0 ] /F 132 >>");
            }
            WriteObject(1, catalog + " >>");

            if (!signature.IsActive)
            {
                WriteTrailer(infoNumber, encryptNumber);
                target.Flush();
                return;
            }
            Sign(signature, signatureNumber, infoNumber, encryptNumber);
        }

        private void WriteTrailer(int infoNumber, int encryptNumber)
        {
            // startxref must point at the xref keyword, so the position is taken before the table
            // is written.
            long xref = position;
            int size = document.Size;
            StringBuilder table = new StringBuilder();
            // Entry 0 heads the free list with generation 65535; every entry is exactly 20 bytes.
            table.Append("xref\n0 ").Append(size).Append("\n0000000000 65535 f \n");
            for (int i = 1; i < size; i++)
            {
                long offset;
                // Numbers below Size that were never begun are listed as free entries, so the
                // table has no gaps.
                table.Append(offsets.TryGetValue(i, out offset) ? offset.ToString("D10") + " 00000 n \n" : "0000000000 00000 f \n");
            }
            string id = Hex(document.FileId);
            table.Append("trailer\n<< /Size ").Append(size).Append(" /Root 1 0 R /Info ").Append(infoNumber).Append(" 0 R /ID [ ")
                .Append(id).Append(' ').Append(id).Append(" ]");
            if (encryptNumber != 0)
            {
                table.Append(" /Encrypt ").Append(encryptNumber).Append(" 0 R");
            }
            table.Append(" >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            Write(table.ToString());
        }

        /// <summary>
        /// Writes the signature dictionary last (so that a larger signature only rewrites the
        /// end of the file), works out the signed byte range, has the data signed and puts the
        /// signature into the reserved /Contents. Unless CreateFileWithoutSignature is set, the
        /// file ready for signing is written to the stream first, so it is there even when the
        /// signing is stopped.
        /// </summary>
        private void Sign(SignatureAccesor signature, int signatureNumber, int infoNumber, int encryptNumber)
        {
            MemoryStream buffer = (MemoryStream)target;
            // End of the catalog; each try truncates back to here and rewrites the signature
            // object and the trailer.
            long tail = position;
            // At least 1024 bytes are reserved, which is 2048 hex digits.
            int capacity = Math.Max(signature.Signature.Capacity, 1024);
            // -1 for a stream that cannot seek, which turns off the early unsigned write, since
            // that copy could not be overwritten.
            long outputStart = output.CanSeek ? output.Position : -1;
            bool presigned = false;
            for (int retry = 0; ; retry++)
            {
                buffer.SetLength(tail);
                position = tail;
                string head = "<< /Type /Sig /Filter /Adobe.PPKLite /SubFilter /adbe.pkcs7.detached /ByteRange [";
                // Forty spaces reserve room for the byte range, which is patched in once the file
                // length is known; rangeAt is the offset of the first space.
                string rangeSpace = new string(' ', 40);
                Begin(signatureNumber);
                long rangeAt = position + Encoding.ASCII.GetByteCount(head);
                Write(head + rangeSpace + "] /Contents ");
                long contentsAt = position;
                // Placeholder of capacity * 2 zero digits; a shorter signature leaves trailing
                // zeros as padding.
                Write("<" + new string('0', capacity * 2) + ">");
                Write(signature.Signature.Entries(this, signatureNumber) + " >>\nendobj\n");
                WriteTrailer(infoNumber, encryptNumber);

                byte[] pdf = buffer.ToArray();
                // contentsEnd includes both angle brackets. For example, contentsAt 1000 and
                // capacity 1024 give contentsEnd 3050, and a 4000-byte file gives the range 0 1000
                // 3050 950.
                long contentsEnd = contentsAt + capacity * 2 + 2;
                string range = "0 " + contentsAt + " " + contentsEnd + " " + (pdf.Length - contentsEnd);
                Encoding.ASCII.GetBytes(range, 0, range.Length, pdf, (int)rangeAt);
                // The signed data is the file without the Contents string, copied after the range
                // is patched so that the range itself is covered.
                byte[] signed = new byte[pdf.Length - (contentsEnd - contentsAt)];
                Array.Copy(pdf, 0, signed, 0, (int)contentsAt);
                Array.Copy(pdf, (int)contentsEnd, signed, (int)contentsAt, (int)(pdf.Length - contentsEnd));

                if (!signature.CreateFileWithoutSignature && outputStart >= 0 && !presigned)
                {
                    output.Write(pdf, 0, pdf.Length);
                    output.Flush();
                    presigned = true;
                }

                bool needForRetry;
                byte[] value = signature.Sign(signed, capacity, retry, out needForRetry);
                if (value.Length > capacity)
                {
                    // Up to three enlargements, each to the signature length plus 512, rebuild the
                    // tail with a larger placeholder; otherwise an oversized signature throws.
                    if (needForRetry && retry < 3)
                    {
                        capacity = value.Length + 512;
                        continue;
                    }
                    throw new InvalidOperationException("The signature is larger than the space reserved for it.");
                }
                byte[] hex = Encoding.ASCII.GetBytes(Hex(value).Trim('<', '>'));
                // Starts just after the opening '<' and overwrites zeros from the left.
                Array.Copy(hex, 0, pdf, (int)contentsAt + 1, hex.Length);
                if (presigned)
                {
                    // Rewinds to overwrite the unsigned copy written earlier.
                    output.Position = outputStart;
                }
                output.Write(pdf, 0, pdf.Length);
                // Cuts off whatever is left of a longer earlier copy.
                if (presigned && output.Length > output.Position)
                {
                    output.SetLength(output.Position);
                }
                output.Flush();
                return;
            }
        }
    }
}
