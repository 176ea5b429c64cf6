using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Properties;
using Xunit;

namespace WelsaLio.Tests
{
    /// <summary>The library through Creator, as the program drives it: licence and trial mode, error paths, styles and strings.</summary>
    public class LibraryTests
    {
        static readonly XNamespace S = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        const string TrialText = "JalvoRia Co., Ltd. の ExcelCreator 12 体験版で作成されています。";

        static string TempXlsx() => Path.Combine(Path.GetTempPath(), "hI-lib-" + Guid.NewGuid().ToString("N") + ".xlsx");

        static XElement Part(string xlsx, string name)
        {
            using (var z = ZipFile.OpenRead(xlsx))
            using (var s = z.GetEntry(name).Open())
                return XElement.Load(s);
        }

        /// <summary>A licence in the format License.Load reads, signed by a key made here and thrown away (never the embedded one).</summary>
        static Stream ForeignLicence()
        {
            byte[] signature;
            using (var rsa = new RSACryptoServiceProvider(2048))
                signature = rsa.SignData(Encoding.UTF8.GetBytes("ExcelCreator 12\nEC12-0000-0001"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var xml = "<License><SerialNumber>EC12-0000-0001</SerialNumber><LicenseKey>" + Convert.ToBase64String(signature) + "</LicenseKey></License>";
            return new MemoryStream(Encoding.UTF8.GetBytes(xml));
        }

        /// <summary>Issue 6: no licence or one not signed by the embedded key is an error code, and CloseBook then adds the trial sheet (active) and the trial footers.</summary>
        [Theory]
        [InlineData(false, ErrorNo.ER_NO_FOLDER)]   // no licence shipped: the program passes a null stream
        [InlineData(true, ErrorNo.ER_FILE_ACCESS)]  // loads, but its signature is not the embedded key's
        public void WithoutValidLicenceCloseBookAddsTrialSheetAndFooters(bool foreign, ErrorNo expected)
        {
            string path = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    creator.SetLicense(foreign ? ForeignLicence() : null);
                    Assert.Equal(expected, creator.ErrorNo);
                    Assert.Equal(0, creator.CreateBook(path, 2, xlsxVersion.ver2016));
                    creator.SheetNo = 0;
                    creator.SheetName = "F57420ZB";
                    creator.Pos(0, 0).Str = "TD";
                    creator.CloseBook(true);
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                }
                var sheets = Part(path, "xl/workbook.xml").Descendants(S + "sheet").Select(s => (string)s.Attribute("name")).ToArray();
                Assert.Equal(new[] { "F57420ZB", "Sheet2", "ExcelCreator 体験版" }, sheets);
                Assert.Equal("2", (string)Part(path, "xl/workbook.xml").Descendants(S + "workbookView").Single().Attribute("activeTab"));
                for (int i = 1; i <= 3; i++)
                {
                    var hf = Part(path, "xl/worksheets/sheet" + i + ".xml").Element(S + "headerFooter");
                    foreach (var footer in new[] { "oddFooter", "evenFooter", "firstFooter" })
                        Assert.Equal("&C" + TrialText, (string)hf.Element(S + footer));
                }
                Assert.Contains(Part(path, "xl/sharedStrings.xml").Descendants(S + "t"), t => t.Value == TrialText);
            }
            finally { File.Delete(path); }
        }

        /// <summary>Cell calls with no book open (before create, after close) give NotOpen, its message and the Error event; a second close does nothing.</summary>
        [Fact]
        public void CallsWithoutOpenBookReportNotOpenWithItsMessage()
        {
            using (var creator = new Creator())
            {
                ErrorNo raised = ErrorNo.NO_ERROR;
                creator.Error += (s, e) => raised = e.ErrorNo;
                creator.Pos(0, 0).Str = "x";
                Assert.Equal(ErrorNo.NotOpen, creator.ErrorNo);
                Assert.Equal(ErrorNo.NotOpen, raised);
                Assert.Equal(Resources.NotOpen, creator.ErrorMessage);
                Assert.False(string.IsNullOrEmpty(Resources.NotOpen));
                creator.CloseBook(true);   // nothing open: no-op

                string path = TempXlsx();
                try
                {
                    creator.CreateBook(path, 1, xlsxVersion.ver2016);
                    creator.CloseBook(true);
                    creator.Pos(0, 0).Str = "x";   // after the close
                    Assert.Equal(ErrorNo.NotOpen, creator.ErrorNo);
                }
                finally { File.Delete(path); }
            }
        }

        /// <summary>The program's cell writes: one shared string per text, one custom number format and one xf per format, built-in codes by id.</summary>
        [Fact]
        public void EqualStringsAndFormatsAreStoredOnce()
        {
            string path = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    creator.CreateBook(path, 1, xlsxVersion.ver2016);
                    for (int y = 0; y < 3; y++)
                    {
                        creator.Pos(0, y).Str = "TD";
                        creator.Pos(1, y).Value = new DateTime(2024, 5, 1 + y);
                        creator.Pos(1, y).Attr.Format = "yyy年MM月dd日";
                        creator.Pos(2, y).Value = 1.5m * y;
                        creator.Pos(2, y).Attr.Format = "0.00";   // built-in format 2
                    }
                    creator.CloseBook(true);
                }
                var sst = Part(path, "xl/sharedStrings.xml").Elements(S + "si").Select(si => si.Value).ToList();
                Assert.Single(sst, "TD");
                var styles = Part(path, "xl/styles.xml");
                var numFmt = Assert.Single(styles.Descendants(S + "numFmt"), n => (string)n.Attribute("formatCode") == "yyy年MM月dd日");
                Assert.DoesNotContain(styles.Descendants(S + "numFmt"), n => (string)n.Attribute("formatCode") == "0.00");
                var xfs = styles.Element(S + "cellXfs").Elements(S + "xf").ToList();
                var rows = Part(path, "xl/worksheets/sheet1.xml").Descendants(S + "row").ToList();
                foreach (var row in rows)
                {
                    var c = row.Elements(S + "c").ToList();
                    Assert.Equal(sst.IndexOf("TD").ToString(), c[0].Element(S + "v").Value);
                    Assert.Equal((string)numFmt.Attribute("numFmtId"), (string)xfs[(int)c[1].Attribute("s")].Attribute("numFmtId"));
                    Assert.Equal("2", (string)xfs[(int)c[2].Attribute("s")].Attribute("numFmtId"));
                    Assert.Equal(1.5 * rows.IndexOf(row), double.Parse(c[2].Element(S + "v").Value, System.Globalization.CultureInfo.InvariantCulture));   // decimals are numbers
                }
                Assert.Equal(3, rows.Count);
                Assert.Single(rows.Select(r => (string)r.Elements(S + "c").ElementAt(1).Attribute("s")).Distinct());
            }
            finally { File.Delete(path); }
        }

        /// <summary>AddCanvasImage on a new book, whose sheet has no default column width, finds the picture's end cell from the book's default sizes and returns.</summary>
        [Fact]
        public async System.Threading.Tasks.Task CanvasImageOnNewBookReturns()
        {
            string path = TempXlsx();
            var png = new MemoryStream();
            using (var bitmap = new System.Drawing.Bitmap(20, 10))
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            png.Position = 0;
            try
            {
                using (var creator = new Creator())
                using (var image = new JalvoRia.Drawing.Bitmap(png))
                {
                    creator.CreateBook(path, 1, xlsxVersion.ver2016);
                    creator.Pos(1, 2).Str = "TD";
                    var add = System.Threading.Tasks.Task.Run(() => creator.AddCanvasImage(image, 0, 0, 100, 40));
                    Assert.True(add == await System.Threading.Tasks.Task.WhenAny(add, System.Threading.Tasks.Task.Delay(5000)), "AddCanvasImage did not return");
                    creator.CloseBook(true);
                }
            }
            finally { File.Delete(path); }
        }
    }
}
