using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalvoRia.ExcelCreator;
using JalvoRia.Xls;
using Xunit;

namespace WelsaLio.Tests
{
    /// <summary>The xls (BIFF8) book job through Creator, and the rules of the BIFF8 writer and reader.</summary>
    public class XlsBookTests
    {
        static string TempXls() => Path.Combine(Path.GetTempPath(), "hL-xls-" + Guid.NewGuid().ToString("N") + ".xls");

        /// <summary>Create an xls book through Creator, write a string, numbers and a dated cell with its format, name the sheets, close; read it back.</summary>
        [Fact]
        public void XlsBookIsWrittenAndReadBack()
        {
            string path = TempXls();
            var date = new DateTime(2024, 5, 17);
            try
            {
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.CreateBook(path, 2, xlsVersion.ver2003));
                    Assert.Equal(ExcelFileType.Xls, creator.ExcelFileType);
                    creator.SheetNo = 0;
                    creator.SheetName = "F57420ZB";
                    creator.Cell("A1").Str = "発注番号 TD2405001";
                    creator.Cell("B2").Value = 1234.5;
                    creator.Cell("B3").Value = 42;
                    creator.Cell("C3").Value = date;
                    creator.Cell("C3").Attr.Format = "yyyy/mm/dd";
                    creator.SheetNo = 1;
                    creator.SheetName = "TDC専用";
                    creator.Pos(51, 9).Str = "発注番号 TD2405001";
                    creator.CloseBook(true);
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                }
                Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, File.ReadAllBytes(path).Take(4).ToArray());
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.ReadBook(path));
                    // No licence: CloseBook added the trial sheet at the end and made it active.
                    Assert.Equal(3, creator.SheetCount);
                    Assert.Equal(2, creator.ActiveSheet);
                    creator.SheetNo = 0;
                    Assert.Equal("F57420ZB", creator.SheetName);
                    Assert.Equal("発注番号 TD2405001", creator.Cell("A1").Str);
                    Assert.Equal(1234.5, creator.Cell("B2").Value);
                    Assert.Equal(42, creator.Cell("B3").Value);
                    Assert.Equal(date.ToOADate(), creator.Cell("C3").Value);
                    Assert.Equal("yyyy/mm/dd", creator.Cell("C3").Attr.Format);
                    Assert.Equal((int)DataType.DATE, creator.Cell("C3").DataType);
                    creator.SheetNo = 1;
                    Assert.Equal("TDC専用", creator.SheetName);
                    Assert.Equal("発注番号 TD2405001", creator.Cell("AZ10").Str);
                    creator.CloseBook(false);
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                }
            }
            finally { File.Delete(path); }
        }

        /// <summary>Equal strings share one SST entry; a string longer than a record goes on in CONTINUE records, each starting with the option byte again, and reads back whole.</summary>
        [Fact]
        public void SstSharesEqualStringsAndContinuesLongOnes()
        {
            string wide = string.Concat(Enumerable.Repeat("長い文字列", 1000)) + "END";   // 5003 chars, 10006 bytes
            string narrow = new string('x', 9000);
            var book = new XlsBookInfo();
            XlsFile.InitNewBook(book, 1, "Arial", 10);
            var sheet = book.sheets[0];
            sheet.GetOrAddCell(0, 0).value = "same";
            sheet.GetOrAddCell(1, 0).value = wide;
            sheet.GetOrAddCell(2, 0).value = "same";
            sheet.GetOrAddCell(3, 0).value = narrow;

            byte[] stream = XlsFile.BuildWorkbookStream(book);
            var records = Records(stream);
            int sst = records.FindIndex(r => r.Item1 == XlsFile.SST);
            var segments = records.Skip(sst).TakeWhile((r, i) => i == 0 || r.Item1 == XlsFile.CONTINUE).Select(r => r.Item2).ToList();
            Assert.True(segments.Count >= 3);
            Assert.All(segments, s => Assert.True(s.Length <= XlsFile.MAX_RECORD_DATA));
            Assert.Equal(4, BitConverter.ToInt32(segments[0], 0));   // four cells
            Assert.Equal(3, BitConverter.ToInt32(segments[0], 4));   // three different strings
            Assert.Equal(0x01, segments[1][0]);                      // the wide string goes on 16-bit
            Assert.Equal(new List<string> { "same", wide, narrow }, XlsFile.ReadSst(segments));

            var back = new XlsBookInfo();
            Assert.Equal(ErrorNo.NO_ERROR, XlsFile.ReadWorkbookStream(stream, back));
            Assert.Equal(narrow, back.sheets[0].GetCell(3, 0).value);
            Assert.Equal("same", back.sheets[0].GetCell(2, 0).value);
        }

        /// <summary>Numbers go as RK when the 30-bit integer or the top 30 bits of the double (maybe times 100) hold them exactly, else as NUMBER; both read back to the same value and type.</summary>
        [Theory]
        [InlineData(7, true)]
        [InlineData(-536870912, true)]
        [InlineData(536870912, false)]   // past 30 bits
        [InlineData(1234.5, true)]
        [InlineData(0.07, true)]        // 7 / 100
        [InlineData(1.0 / 3, false)]
        public void NumbersUseRkOnlyWhenExact(object value, bool rk)
        {
            var book = new XlsBookInfo();
            XlsFile.InitNewBook(book, 1, "Arial", 10);
            book.sheets[0].GetOrAddCell(0, 0).value = value;
            byte[] stream = XlsFile.BuildWorkbookStream(book);
            Assert.Equal(rk ? XlsFile.RK : XlsFile.NUMBER, Records(stream).First(r => r.Item1 == XlsFile.RK || r.Item1 == XlsFile.NUMBER).Item1);

            var back = new XlsBookInfo();
            XlsFile.ReadWorkbookStream(stream, back);
            object read = back.sheets[0].GetCell(0, 0).value;
            if (value is int && rk) Assert.Equal(value, read);
            else Assert.Equal(Convert.ToDouble(value), Convert.ToDouble(read));
        }

        /// <summary>A file that is no compound file, a second book in the default slot and a call without a book are errors, not exceptions.</summary>
        [Fact]
        public void BadFileSecondBookAndNoBookAreErrors()
        {
            string bad = TempXls();
            string path = TempXls();
            File.WriteAllText(bad, "not a workbook");
            try
            {
                using (var core = new XlsCore())
                {
                    Assert.Equal(-1, core.ReadBook(bad));
                    Assert.Equal(ErrorNo.FILE_OPEN_ERR, core.ErrorNo);
                    core.SetError(ErrorNo.NO_ERROR);
                    Assert.Equal("", core.Pos(0, 0).Str);
                    Assert.Equal(ErrorNo.NotOpenBook, core.ErrorNo);
                    Assert.Equal(0, core.CreateBook(path, 1, xlsVersion.ver2003));
                    Assert.Equal(-1, core.CreateBook(path, 1, xlsVersion.ver2003));
                    Assert.Equal(ErrorNo.ALREADY, core.ErrorNo);
                    core.CloseBook(false);
                }
                Assert.False(File.Exists(path));
            }
            finally { File.Delete(bad); File.Delete(path); }
        }

        /// <summary>Formula tokens as LibreOffice writes them read back as text: an area with tAttrSum, and operators over references and an integer.</summary>
        [Theory]
        [InlineData("25 00 00 01 00 01 C0 01 C0 19 10 00 00", "SUM(B1:B2)")]
        [InlineData("44 00 00 01 C0 1E 02 00 05 44 01 00 02 C0 03", "B1*2+C2")]
        [InlineData("44 00 00 01 00 1E 03 00 06 1E 02 00 41 1B 00", "ROUND($B$1/3,2)")]   // no relative bits: absolute
        public void FormulaTokensReadBackAsText(string hex, string text)
        {
            byte[] rgce = hex.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
            Assert.Equal(text, XlsFormula.Decompile(rgce, 0, 0, new XlsBookInfo(), new List<XlsRecord>()));
        }

        /// <summary>A Pos or Cell that finds no cell (unknown variable, bad reference, past column IV) makes the next write an error that changes nothing, as in the xlsx engine; before, it went to the cell selected earlier.</summary>
        [Fact]
        public void WriteToNoCellChangesNothing()
        {
            string path = TempXls();
            using (var creator = new Creator())
            {
                creator.CreateBook(path, 1, xlsVersion.ver2003);
                creator.Cell("B2").Value = "keep";
                creator.Cell("**nope").Value = 1;
                Assert.Equal(ErrorNo.NOT_FIND, creator.ErrorNo);
                creator.Cell("ZZZ").Str = "x";
                Assert.Equal(ErrorNo.CELL_POS, creator.ErrorNo);
                creator.Pos(256, 0).Value = 2;
                Assert.Equal(ErrorNo.CELL_POS, creator.ErrorNo);
                Assert.Equal("keep", creator.Cell("B2").Str);
                creator.CloseBook(false);
            }
        }

        /// <summary>GetMaxArea / GetMaxData give the last row with the column of its last cell (TOP_LEFT) or the last column (BOTTOM_RIGHT), and a General cell has no format text, as in the xlsx engine.</summary>
        [Fact]
        public void MaxDataAndGeneralFormatFollowXlsx()
        {
            string path = TempXls();
            using (var creator = new Creator())
            {
                creator.CreateBook(path, 1, xlsVersion.ver2003);
                creator.Cell("D1").Value = 1;
                creator.Cell("B5").Value = 2;
                Assert.Equal(new System.Drawing.Point(1, 4), creator.GetMaxArea());
                Assert.Equal(new System.Drawing.Point(3, 4), creator.GetMaxData());
                Assert.Equal("", creator.Cell("B5").Attr.Format);
                creator.CloseBook(false);
            }
        }

        /// <summary>Inserted rows and columns move the "**" variables and the hyperlinks of a template with their cells; a copied sheet keeps its own.</summary>
        [Fact]
        public void InsertMovesVariablesAndHyperlinks()
        {
            string template = TempXls(), path = TempXls();
            var book = new XlsBookInfo();
            XlsFile.InitNewBook(book, 1, "Arial", 10);
            book.sheets[0].GetOrAddCell(0, 2).value = "**qty";
            byte[] url = System.Text.Encoding.Unicode.GetBytes("https://example.com/\0");
            byte[] link = new byte[8 + 16 + 8 + 16 + 4 + url.Length];
            link[0] = link[2] = 3; link[4] = link[6] = 1;                      // B4
            link[24] = 2; link[28] = 3;                                          // version, hasMoniker | isAbsolute
            new Guid("79EAC9E0-BAF9-11CE-8C82-00AA004BA90B").ToByteArray().CopyTo(link, 32);
            BitConverter.GetBytes(url.Length).CopyTo(link, 48);
            url.CopyTo(link, 52);
            book.sheets[0].featureRecords.Add(new XlsRecord(XlsFile.HLINK, link));
            XlsFile.Write(template, book);
            try
            {
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.OpenBook(path, template));
                    creator.CopySheet(0, 1, "Copy");
                    creator.SheetNo = 0;
                    creator.RowInsert(1, 2);
                    creator.ColumnInsert(0, 1);
                    Assert.Equal(new System.Drawing.Point(1, 4), creator.GetVarNamePos("**qty", 0));
                    var moved = creator.GetHyperlink(0).cellPosition;
                    Assert.Equal(new[] { 2, 5 }, new[] { moved.sx, moved.sy });
                    creator.SheetNo = 1;
                    Assert.Equal(new System.Drawing.Point(0, 2), creator.GetVarNamePos("**qty", 0));
                    Assert.Equal(3, creator.GetHyperlink(0).cellPosition.sy);
                    creator.CloseBook(false);
                }
            }
            finally { File.Delete(template); File.Delete(path); }
        }

        static List<Tuple<ushort, byte[]>> Records(byte[] stream)
        {
            var list = new List<Tuple<ushort, byte[]>>();
            for (int pos = 0; pos + 4 <= stream.Length;)
            {
                int len = BitConverter.ToUInt16(stream, pos + 2);
                list.Add(Tuple.Create(BitConverter.ToUInt16(stream, pos), stream.Skip(pos + 4).Take(len).ToArray()));
                pos += 4 + len;
            }
            return list;
        }
    }
}
