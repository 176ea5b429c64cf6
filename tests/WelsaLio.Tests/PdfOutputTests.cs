using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Text.RegularExpressions;
using JalvoRia.ExcelCreator;
using Xunit;

namespace WelsaLio.Tests
{
    /// <summary>PDF output at CloseBook through Creator: the pages and their text, encryption and permissions, embedded fonts, images, the signature and the error paths.</summary>
    public class PdfOutputTests
    {
        /// <summary>A throw-away self-signed test certificate (RSA 1024, password "test"), only for signing these test files.</summary>
        const string TestPfx =
            "MIIGGQIBAzCCBd8GCSqGSIb3DQEHAaCCBdAEggXMMIIFyDCCAscGCSqGSIb3DQEHBqCCArgwggK0AgEAMIICrQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMw" +
            "DgQIfUTOeWFx1agCAggAgIICgEDLbDKs5dLN7dxRmZJHgNFM7+3VvL7myxyMQ4ZokpE3KZXCU+mPNr96GnVRWN8svyTXXHcTiyX2xtcivHMEo0B00udTj9Bf" +
            "HyfUjCZ8b5rDFlPB0axyTXHb69Mu5QnBovV5j3p+5T0+7Nj8KlrRvrIy4ctUCSS/RPaN3zOTOno2OYmOZ2Kxv3x2zWYrovx/WeOOB7QA2nxjCbnVm+Xn8zp5" +
            "54PcWPRIWOSJ0mhlcCFskbHYr+H7CP8H2zGBvndiIcRFC32qcb1MXaEI/dNR73HXO8pKTQ7IREysy6pCqP/GgqmomgKgGiVmy/I/BSHMxcRr3I7vUrLU+daW" +
            "ygBwTxbJruoYi+hSp1KrTKvLM6yw6L4bXWcjKGmun4MJgmXi3xtlxUv6MHnFalYTeEMj//LA9cEqwSo3M/jW/Gfg4G3+qJT50H8vuaR1UVQ8ebxQgJ6z/sX9" +
            "+tcOe5NrXfDht5SLgazpApSBO1NyiJ8joNxhC+0rfvJ+rSGP1+iv3FLS652xf/ou76cXpAM9pYqjcaPebgHAYMwafFXpXyDzNBdBpT3jUKKnv4vZAwgL+COA" +
            "NSj1NMu3p23k3B5YdFdj5cSjVxfrx4Uw7gfflol1AtYfZM6C8zTeHLQrrImw30ZZLC+aoEQ9Zv5yI0mSV59Bjz77PHspwRsHR3LKO5jbgBia0CvlsvqJo8nR" +
            "bPrUVohzTYAnYjVZ9DcwlP2OZVWHlnD12H8vhPW3Nb3eIIYIAzgY4kXJRBjFdRQtL8/ZBgz3Fd0Jitb5SHfzBGidWifi9lh11RTaCKk94ZjDg62GbjUZoWBY" +
            "srWPzw1CHcu7FIhQ1f3zIKdLJ+M9P4CRh307Yk8wggL5BgkqhkiG9w0BBwGgggLqBIIC5jCCAuIwggLeBgsqhkiG9w0BDAoBAqCCAqYwggKiMBwGCiqGSIb3" +
            "DQEMAQMwDgQI4PbU1Wcvu0UCAggABIICgPohRQ2pBPCIOO7uE2I6uRLTr8ev4UEDPkAMOHt+3ffYWtD35mlfPEl2r/1XS3/vYath4kMYQ7E/D1KeK83UkrV0" +
            "plZJ42558PO6H9k9Y610V0VE2LHI3hTz3o25uuwLA/bx0kMmCLcB6QmG6MAe4th41GiobNPoaGw9a8z19arGXTmRkzpKZnmjgT82crFG/aO7YW/vLLi3B67Q" +
            "aOMwfRMnNZ2L4T2artWrVkl+488XuL5Pyk6lOqDy+paSwgJ4nm+k/yeetaGQn21xpUSgPgVPy5d5H4vL/hFmkBHrLc0QQmKRmfWRXdug+Dk+jZ4eu2LZX+BK" +
            "CdlVpPeKDDaod9Mn5jcqOZx4EM2g42QIRN6ZWsBVRWA3nBXgYdCVe1TG7UpI6cmxIOUw3KT2Upc3iqHbc/R3Vq3l4CA7CzUHuB2Gayh2K93uUYtlTXiJtHGj" +
            "qZmXHiKeB+vKMATU+kf2JJ2RwKHFPOJ4FbD3y+yJpStNdywTTayA36qAeX14p6NxSQnZEq2hu0q47QEQwJU1/tsJbgZzaNU4loXjxURYWAzH+I/lMC4GyraT" +
            "aSQVEa9f54CzBWZFfpaVvLcG+nvVMM6GIpjheU2sBKgieJCsMKZzJBKy6PJMTuPNQpkojCWehpHytNHN4BrHuLdsGl7o/xg2Yz3z7XJd8U0m+P2YEOlk3UyB" +
            "4J2uiyjjoEDkR0TazE+oCru078/X00KgAe/4MGEdy6dheCogB/5ajeSnb0FeEg7i8S5R949iC+/aCUVEM5C+jxpu1j6Db0R8IVBB1zUjjM6IX4e4K8yQmMGz" +
            "235U9X8nRRHH9daJNZdZi+YiwdxE9552P97oeGxsdvRRkscxJTAjBgkqhkiG9w0BCRUxFgQUuNLSA3e80m2VyZSEPXp2BUAtwKEwMTAhMAkGBSsOAwIaBQAE" +
            "FMIwnGYecCL8gJ8d0DD9Pj9mv5jKBAhorWV6y0CUawICCAA=";

        static string TempPath(string ext) => Path.Combine(Path.GetTempPath(), "hJ-pdf-" + Guid.NewGuid().ToString("N") + ext);

        static string Hex(string text) => string.Concat(Encoding.BigEndianUnicode.GetBytes(text).Select(b => b.ToString("X2")));

        /// <summary>A one-sheet book with the program's kind of data, closed to a PDF after setup; the PDF bytes (null when no file) and what the Error event raised.</summary>
        static byte[] Pdf(Action<Creator> setup, out bool saved, out List<ErrorNo> errors)
        {
            string xlsx = TempPath(".xlsx"), pdf = TempPath(".pdf");
            var raised = new List<ErrorNo>();
            try
            {
                using (var creator = new Creator())
                {
                    creator.Error += (s, e) => raised.Add(e.ErrorNo);
                    creator.CreateBook(xlsx, 1, xlsxVersion.ver2016);
                    creator.DefaultFontName = "ＭＳ Ｐゴシック";
                    creator.SheetNo = 0;
                    creator.SheetName = "F57420ZB";
                    creator.Pos(0, 0).Str = "発注番号";
                    creator.Pos(1, 0).Str = "数量";
                    creator.Pos(0, 1).Str = "TD2405001";
                    creator.Pos(1, 1).Long = 1200;
                    setup(creator);
                    creator.CloseBook(true, pdf, true);
                    saved = creator.IsPdfSaved;
                }
                errors = raised;
                return File.Exists(pdf) ? File.ReadAllBytes(pdf) : null;
            }
            finally
            {
                File.Delete(pdf);
                File.Delete(xlsx);
            }
        }

        static string Text(byte[] pdf) => Encoding.GetEncoding(28591).GetString(pdf);

        /// <summary>The raw data of stream object number.</summary>
        static byte[] RawStream(byte[] pdf, int number)
        {
            var m = new Regex(@"(?m)^" + number + @" 0 obj\n<<(.*?)/Length (\d+) >>\nstream\n", RegexOptions.Singleline).Match(Text(pdf));
            return pdf.Skip(m.Index + m.Length).Take(int.Parse(m.Groups[2].Value)).ToArray();
        }

        static string Inflate(byte[] data)
        {
            using (var z = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
            using (var r = new StreamReader(z, Encoding.GetEncoding(28591)))
                return r.ReadToEnd();
        }

        /// <summary>The content streams of the pages, inflated.</summary>
        static string[] Contents(byte[] pdf, Func<byte[], int, byte[]> decrypt = null) =>
            Regex.Matches(Text(pdf), @"/Contents (\d+) 0 R").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value))
                .Select(n => Inflate(decrypt == null ? RawStream(pdf, n) : decrypt(RawStream(pdf, n), n))).ToArray();

        /// <summary>The PDF job: CloseBook with a PDF name writes one page per sheet (the book's and the trial sheet, A4) showing the cells' text, unencrypted.</summary>
        [Fact]
        public void CloseBookWithPdfNameWritesPagesShowingTheCells()
        {
            byte[] pdf = Pdf(c => { }, out bool saved, out var errors);
            string text = Text(pdf);
            Assert.True(saved);
            Assert.Empty(errors);
            Assert.StartsWith("%PDF-1.", text);
            Assert.EndsWith("%%EOF\n", text);
            Assert.Contains("/Count 2", text);
            Assert.Contains("/MediaBox [ 0 0 595.2756 841.8898 ]", text);
            Assert.DoesNotContain("/Encrypt", text);
            string[] pages = Contents(pdf);
            foreach (string cell in new[] { "発注番号", "数量", "TD2405001", "1200" })
                Assert.Contains(Hex(cell), pages[0]);
            Assert.Contains(Hex("体験版"), pages[1]);
        }

        /// <summary>Passwords turn on the standard security handler (RC4, 40 or 128 bit; 128 when no type is chosen); the user password gives the key that decrypts the pages, and the permit clears its /P bits.</summary>
        [Theory]
        [InlineData(PdfEncryptionType.RC4_40BIT, 2, 5)]
        [InlineData(PdfEncryptionType.RC4_128, 3, 16)]
        [InlineData(null, 3, 16)]
        public void PasswordsEncryptWithThePermissionsGiven(PdfEncryptionType? type, int revision, int keyLength)
        {
            byte[] pdf = Pdf(c =>
            {
                c.Pdf.UserPassword = "user";
                c.Pdf.OwnerPassword = "owner";
                if (type != null) c.Pdf.EncryptionType = type.Value;
                c.Pdf.Permit = new PdfPermit { Print = false, Copy = false };
            }, out bool saved, out _);
            string text = Text(pdf);
            Assert.True(saved);
            Assert.Matches(@"/Encrypt \d+ 0 R", text);
            var dict = Regex.Match(text, @"/Filter /Standard /V (\d) /R (\d) /Length (\d+) /O <(\w+)> /U <\w+> /P (-?\d+)");
            Assert.Equal(revision, int.Parse(dict.Groups[2].Value));
            Assert.Equal(keyLength * 8, int.Parse(dict.Groups[3].Value));
            int p = int.Parse(dict.Groups[5].Value);
            Assert.Equal(0, p & 4);    // print
            Assert.Equal(0, p & 16);   // copy
            Assert.Equal(8 | 32, p & (8 | 32));   // modify and annotate stay allowed
            string[] undecrypted = null;
            try { undecrypted = Contents(pdf); } catch (Exception) { }   // not Flate data until decrypted
            Assert.False(undecrypted != null && undecrypted[0].Contains(Hex("発注番号")));

            // PDF reference algorithm 3.2 (file key from the user password) and 3.1 (object key), RC4.
            byte[] Bytes(string hex) => Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            byte[] pad = Bytes("28BF4E5E4E758A4164004E56FFFA01082E2E00B6D0683E802F0CA9FE6453697A");
            byte[] id = Bytes(Regex.Match(text, @"/ID \[ <(\w+)>").Groups[1].Value);
            var md5 = MD5.Create();
            byte[] key = md5.ComputeHash(Encoding.ASCII.GetBytes("user").Concat(pad).Take(32).Concat(Bytes(dict.Groups[4].Value)).Concat(BitConverter.GetBytes(p)).Concat(id).ToArray());
            for (int i = 0; revision == 3 && i < 50; i++)
                key = md5.ComputeHash(key.Take(keyLength).ToArray());
            key = key.Take(keyLength).ToArray();
            byte[] Rc4(byte[] k, byte[] data)
            {
                byte[] s = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
                for (int i = 0, j = 0; i < 256; i++) { j = (j + s[i] + k[i % k.Length]) & 255; (s[i], s[j]) = (s[j], s[i]); }
                var result = new byte[data.Length];
                for (int n = 0, i = 0, j = 0; n < data.Length; n++) { i = (i + 1) & 255; j = (j + s[i]) & 255; (s[i], s[j]) = (s[j], s[i]); result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]); }
                return result;
            }
            string[] pages = Contents(pdf, (data, n) => Rc4(md5.ComputeHash(key.Concat(new byte[] { (byte)n, (byte)(n >> 8), (byte)(n >> 16), 0, 0 }).ToArray()).Take(Math.Min(keyLength + 5, 16)).ToArray(), data));
            Assert.Contains(Hex("発注番号"), pages[0]);
        }

        /// <summary>A font named in EmbedFonts is embedded as a subset (Identity-H, with a ToUnicode map); others are referred to by name in Unicode (UniJIS-UCS2-H).</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EmbedFontsEmbedsTheNamedFont(bool embed)
        {
            byte[] pdf = Pdf(c => { if (embed) c.Pdf.EmbedFonts = new[] { "ＭＳ Ｐゴシック" }; }, out bool saved, out _);
            string text = Text(pdf);
            Assert.True(saved);
            Assert.Equal(embed, Regex.IsMatch(text, "/FontFile[23] "));
            Assert.Equal(embed, text.Contains("/Identity-H"));
            Assert.Equal(!embed, text.Contains("/UniJIS-UCS2-H /DescendantFonts"));
            if (embed)
            {
                string toUnicode = Inflate(RawStream(pdf, int.Parse(Regex.Match(text, @"/ToUnicode (\d+) 0 R").Groups[1].Value)));
                Assert.Contains("<767A>", toUnicode);   // 発
            }
        }

        /// <summary>Japanese in a cell set to Arial, which lacks it, is drawn with the Japanese fallback face through a font named after that face (under Arial's name a reader looks for Arial's glyphs and draws nothing).</summary>
        [Fact]
        public void JapaneseInALatinFontIsDrawnWithTheFallbackFace()
        {
            byte[] pdf = Pdf(c => { c.Pos(0, 2).Str = "ABC日本語123"; c.CoreComponent.XlsxCore.FontName = "Arial"; }, out _, out _);
            string text = Text(pdf);
            string resource = Regex.Match(Contents(pdf)[0], @"/(F\d+) [^\n]*\[<" + Hex("日本語") + ">").Groups[1].Value;
            string number = Regex.Match(text, "/" + resource + @" (\d+) 0 R").Groups[1].Value;
            Assert.Contains("\n" + number + " 0 obj\n<< /Type /Font /Subtype /Type0 /BaseFont /" + JalvoRia.PDF.Font.FontFile.JapaneseFallback.PostScriptName + " ", text);
        }

        /// <summary>Image type and quality: a picture added with AddCanvasImage at the current cell is stored with the PNG predictor or as plain samples, and the page is laid out at the quality's resolution.</summary>
        [Theory]
        [InlineData(ImageType.PNG, 960, true)]
        [InlineData(ImageType.Bmp, 480, false)]
        public void ImageTypeAndQualityShapeTheOutput(ImageType type, int quality, bool predictor)
        {
            var png = new MemoryStream();
            using (var bitmap = new System.Drawing.Bitmap(20, 10))
            {
                bitmap.SetPixel(3, 3, System.Drawing.Color.Red);
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            png.Position = 0;
            byte[] pdf = Pdf(c =>
            {
                c.Pdf.ImageType = type;
                c.Pdf.Quality = quality;
                c.Pos(0, 2);
                using (var image = new JalvoRia.Drawing.Bitmap(png))
                    c.AddCanvasImage(image, 0, 0, 40, 20);
            }, out bool saved, out _);
            string text = Text(pdf);
            Assert.True(saved);
            Assert.Contains("/Subtype /Image /Width 20 /Height 10", text);
            Assert.Equal(predictor, text.Contains("/Predictor 15"));
            Assert.StartsWith("q " + (72.0 / quality).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0 0 -", Contents(pdf)[0]);
        }

        /// <summary>A box around a merged range is drawn with all four edges: the bottom and right come from cells read after the top-left one.</summary>
        [Fact]
        public void MergedRangeBoxHasAllFourEdges()
        {
            byte[] pdf = Pdf(c =>
            {
                c.XlsxCore.Pos(0, 3, 1, 4).MergeCells = true;
                c.XlsxCore.Pos(0, 3, 1, 4).Box(JalvoRia.ExcelCreator.Xlsx.BorderStyle.Thin, JalvoRia.ExcelCreator.Xlsx.BoxType.Box, System.Drawing.Color.Black);
                c.Pos(0, 3).Str = "結合";
            }, out bool saved, out _);
            Assert.True(saved);
            Assert.Equal(4, Regex.Matches(Contents(pdf)[0], @" l S\n").Count);
        }

        /// <summary>A Quality so low (1 dpi) that font heights round to nothing still writes the PDF instead of dividing by zero.</summary>
        [Fact]
        public void TinyQualityStillWritesThePdf()
        {
            Pdf(c => c.Pdf.Quality = 1, out bool saved, out _);
            Assert.True(saved);
        }

        /// <summary>An xls book closed with a PDF name is read back through the xls engine: one page per sheet showing the cells' text.</summary>
        [Fact]
        public void XlsBookClosedWithPdfNameShowsTheCells()
        {
            string xls = TempPath(".xls"), pdf = TempPath(".pdf");
            try
            {
                using (var creator = new Creator())
                {
                    creator.CreateBook(xls, 1, xlsVersion.ver2003);
                    creator.Pos(0, 0).Str = "発注番号";
                    creator.Pos(0, 1).Str = "TD2405001";
                    creator.Pos(1, 1).Long = 1200;
                    creator.CloseBook(true, pdf, true);
                    Assert.True(creator.IsPdfSaved);
                }
                byte[] bytes = File.ReadAllBytes(pdf);
                Assert.Contains("/Count 2", Text(bytes));
                string[] pages = Contents(bytes);
                foreach (string cell in new[] { "発注番号", "TD2405001", "1200" })
                    Assert.Contains(Hex(cell), pages[0]);
            }
            finally
            {
                File.Delete(pdf);
                File.Delete(xls);
            }
        }

        /// <summary>A template written by LibreOffice (cols and rows say hidden="false") is read back with its widths and heights: the cells show, a hidden="true" row does not.</summary>
        [Fact]
        public void LibreOfficeTemplateShowsTheCells()
        {
            string template = TempPath(".xlsx"), xlsx = TempPath(".xlsx"), pdf = TempPath(".pdf");
            try
            {
                File.WriteAllBytes(template, XlsxModelTests.MakeBook(
                    "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetFormatPr defaultColWidth=\"11.53515625\" defaultRowHeight=\"12.8\" zeroHeight=\"false\"/>" +
                    "<cols><col collapsed=\"false\" customWidth=\"true\" hidden=\"false\" max=\"2\" min=\"1\" style=\"0\" width=\"14.22\"/></cols><sheetData>" +
                    "<row r=\"1\" customFormat=\"false\" ht=\"12.8\" hidden=\"false\" customHeight=\"false\"><c r=\"A1\" t=\"inlineStr\"><is><t>日本語テキスト</t></is></c><c r=\"B1\"><v>45.5</v></c></row>" +
                    "<row r=\"2\" ht=\"12.8\" hidden=\"true\"><c r=\"A2\" t=\"inlineStr\"><is><t>非表示</t></is></c></row></sheetData></worksheet>"));
                using (var creator = new Creator())
                {
                    creator.OpenBook(xlsx, template);
                    creator.Pos(0, 3).Str = "発注番号";
                    creator.CloseBook(true, pdf, false);
                    Assert.True(creator.IsPdfSaved);
                }
                string page = Contents(File.ReadAllBytes(pdf))[0];
                foreach (string cell in new[] { "日本語テキスト", "発注番号" })
                    Assert.Contains(Hex(cell), page);
                Assert.DoesNotContain(Hex("非表示"), page);
            }
            finally
            {
                File.Delete(pdf);
                File.Delete(xlsx);
                File.Delete(template);
            }
        }

        /// <summary>With ApplyConditionalFormat, a matching rule's dxf fill as Excel and LibreOffice write it (no patternType, the colour in bgColor)
        /// is drawn as a solid fill in that colour (the cell stayed white).</summary>
        [Fact]
        public void ConditionalFillWithoutPatternTypeIsDrawnSolid()
        {
            const string Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            string template = LibraryTests.Template("<worksheet xmlns=\"" + Main + "\"><sheetData><row r=\"2\"><c r=\"B2\"><v>5</v></c></row></sheetData>" +
                "<conditionalFormatting sqref=\"B2\"><cfRule type=\"cellIs\" dxfId=\"0\" priority=\"1\" operator=\"greaterThan\"><formula>4</formula></cfRule></conditionalFormatting></worksheet>",
                ("xl/styles.xml", "<styleSheet xmlns=\"" + Main + "\"><fonts count=\"1\"><font><sz val=\"11\"/><name val=\"Calibri\"/></font></fonts><fills count=\"2\"><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill></fills>" +
                    "<borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders><cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs><cellXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"/></cellXfs>" +
                    "<dxfs count=\"1\"><dxf><fill><patternFill><bgColor rgb=\"FFFF0000\"/></patternFill></fill></dxf></dxfs></styleSheet>"));
            string xlsx = TempPath(".xlsx"), pdf = TempPath(".pdf");
            try
            {
                using (var creator = new Creator())
                {
                    creator.ApplyConditionalFormat = true;
                    Assert.Equal(0, creator.OpenBook(xlsx, template));
                    creator.CloseBook(true, pdf, false);
                    Assert.True(creator.IsPdfSaved);
                }
                Assert.Matches(@"1 0 0 rg\n[-\d. ]+ re f", Contents(File.ReadAllBytes(pdf))[0]);
            }
            finally
            {
                File.Delete(pdf);
                File.Delete(xlsx);
                File.Delete(template);
            }
        }

        /// <summary>With a certificate the file is signed (adbe.pkcs7.detached): the byte range is the whole file but the signature, and the CMS signature verifies over it.</summary>
        [Fact]
        public void SignatureCoversTheWholeFile()
        {
            byte[] pdf = Pdf(c =>
            {
                c.Pdf.Signature.CertificateData = Convert.FromBase64String(TestPfx);
                c.Pdf.Signature.CertificatePassword = "test";
                c.Pdf.Signature.Reason = "承認";
            }, out bool saved, out _);
            string text = Text(pdf);
            Assert.True(saved);
            Assert.Contains("/SubFilter /adbe.pkcs7.detached", text);
            var range = Regex.Match(text, @"/ByteRange \[(\d+) (\d+) (\d+) (\d+) *\]").Groups.Cast<Group>().Skip(1).Select(g => int.Parse(g.Value)).ToArray();
            Assert.Equal(new[] { 0, pdf.Length }, new[] { range[0], range[2] + range[3] });
            Assert.Equal('<', (char)pdf[range[1]]);
            Assert.Equal('>', (char)pdf[range[2] - 1]);
            string hex = text.Substring(range[1] + 1, range[2] - range[1] - 2).TrimEnd('0');
            byte[] signature = Enumerable.Range(0, (hex.Length + 1) / 2).Select(i => Convert.ToByte(hex.PadRight(hex.Length + hex.Length % 2, '0').Substring(i * 2, 2), 16)).ToArray();
            var cms = new SignedCms(new ContentInfo(pdf.Take(range[1]).Concat(pdf.Skip(range[2])).ToArray()), true);
            cms.Decode(signature);
            cms.CheckSignature(true);
            Assert.Equal("CN=WelsaLio test signer", cms.SignerInfos[0].Certificate.Subject);
        }

        /// <summary>When the signing fails (here a wrong certificate password) the save fails; the file ready for signing stays unless CreateFileWithoutSignature is set.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StoppedSigningKeepsTheFileReadyForSigningUnlessAskedNot(bool withoutSignature)
        {
            byte[] pdf = Pdf(c =>
            {
                c.Pdf.Signature.CertificateData = Convert.FromBase64String(TestPfx);
                c.Pdf.Signature.CertificatePassword = "wrong";
                c.Pdf.CreateFileWithoutSignature = withoutSignature;
            }, out bool saved, out var errors);
            Assert.False(saved);
            Assert.Contains(ErrorNo.PDF_STREAM_READY, errors);
            if (withoutSignature)
                Assert.Empty(pdf);
            else
            {
                Assert.Contains("/Contents <0000", Text(pdf));
                Assert.EndsWith("%%EOF\n", Text(pdf));
            }
        }

        /// <summary>A PDF name in a folder that does not exist: no file, NOPDFFILE through the Error event, the book still saved.</summary>
        [Fact]
        public void PdfInMissingFolderIsReportedAsNoPdfFile()
        {
            string xlsx = TempPath(".xlsx");
            try
            {
                using (var creator = new Creator())
                {
                    var raised = new List<ErrorNo>();
                    creator.Error += (s, e) => raised.Add(e.ErrorNo);
                    creator.CreateBook(xlsx, 1, xlsxVersion.ver2016);
                    creator.Pos(0, 0).Str = "TD";
                    creator.CloseBook(true, Path.Combine(TempPath(""), "out.pdf"), false);
                    Assert.False(creator.IsPdfSaved);
                    Assert.Contains(ErrorNo.NOPDFFILE, raised);
                }
                Assert.True(new FileInfo(xlsx).Length > 0);
            }
            finally { File.Delete(xlsx); }
        }
    }
}
