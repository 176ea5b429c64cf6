/*
 * Drives the spreadsheet library through its Creator class and checks the workbooks it writes.
 * Each test creates, opens or reads a book in a temporary .xlsx path, makes Creator calls and
 * checks ErrorNo or the returned data. Where the saved package is inspected, it is reopened as a
 * zip after CloseBook(true), and single XML parts are parsed with Part. Template builds input
 * books by adding or replacing zip entries in a one-sheet package from XlsxModelTests.MakeBook.
 * ForeignLicence makes a licence signed by a key that exists only inside it. The tests share only
 * these static helpers, and each deletes its own files in a finally block.
 */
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
        /// <summary>
        /// SpreadsheetML main namespace: every element looked up in the saved parts (sheet, row, c,
        /// numFmt, xf, pageSetup) must be qualified with it, or the lookups find nothing.
        /// </summary>
        static readonly XNamespace S = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        /// <summary>
        /// Compared with plain string equality in footers and shared strings, so the library's text
        /// must match it character for character, including spaces and punctuation.
        /// </summary>
        const string TrialText = "JalvoRia Co., Ltd. の ExcelCreator 12 体験版で作成されています。";

        /// <summary>
        /// Only builds a name and does not create the file; the GUID in "N" form (32 hex digits, no
        /// hyphens) keeps concurrently running tests from sharing a path.
        /// </summary>
        static string TempXlsx() => Path.Combine(Path.GetTempPath(), "welsalio-lib-" + Guid.NewGuid().ToString("N") + ".xlsx");

        /// <summary>
        /// Relationships namespace: used for the r:id attributes in sheet and drawing XML, and as
        /// the prefix of every relationship Type that Rels writes.
        /// </summary>
        const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>
        /// Builds a .rels part with exactly one relationship, always Id rId1, whose Type is R + "/"
        /// + type; for example Rels("chart", "../charts/chart1.xml") gives Type
        /// ".../relationships/chart". The single fixed Id is why each test part refers to its
        /// related part as r:id="rId1".
        /// </summary>
        static string Rels(string type, string target) =>
            "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + R + "/" + type + "\" Target=\"" + target + "\"/></Relationships>";

        /// <summary>A one-sheet template (XlsxModelTests.MakeBook) with more parts, or parts replaced; text parts are UTF-8.</summary>
        internal static string Template(string sheetXml, params (string name, object data)[] parts)
        {
            // The path is returned only after the whole package has been written to it.
            string path = TempXlsx();
            using (var ms = new MemoryStream())
            {
                // MakeBook supplies the base package, which the zip archive below edits in memory.
                byte[] book = XlsxModelTests.MakeBook(sheetXml);
                ms.Write(book, 0, book.Length);
                // leaveOpen is true so ms survives the archive's disposal; the archive writes its
                // central directory when this using ends, which must happen before ms.ToArray
                // below or the file would be truncated.
                using (var z = new ZipArchive(ms, ZipArchiveMode.Update, true))
                    foreach (var (name, data) in parts)
                        using (var s = (z.GetEntry(name) ?? z.CreateEntry(name)).Open())
                        {
                            // A byte[] is written as it is (the DEVMODE blob in the SizeFree
                            // test); anything else is cast to string and UTF-8 encoded, so a value
                            // of another type throws InvalidCastException.
                            byte[] bytes = data as byte[] ?? Encoding.UTF8.GetBytes((string)data);
                            // Truncates a replaced entry such as xl/styles.xml, so a shorter
                            // replacement leaves none of the old bytes after it.
                            s.SetLength(0);
                            s.Write(bytes, 0, bytes.Length);
                        }
                File.WriteAllBytes(path, ms.ToArray());
            }
            return path;
        }

        /// <summary>
        /// Opens the package read-only and parses one entry; a missing entry makes GetEntry return
        /// null, so the test fails with an exception rather than an assertion.
        /// </summary>
        static XElement Part(string xlsx, string name)
        {
            using (var z = ZipFile.OpenRead(xlsx))
            using (var s = z.GetEntry(name).Open())
                return XElement.Load(s);
        }

        /// <summary>A licence in the format License.Load reads, signed by a key made here and thrown away (never the embedded one).</summary>
        static Stream ForeignLicence()
        {
            // The RSA key lives only inside this using block, so nothing else holds it and no
            // other key can verify the signature.
            byte[] signature;
            using (var rsa = new RSACryptoServiceProvider(2048))
                signature = rsa.SignData(Encoding.UTF8.GetBytes("ExcelCreator 12\nEC12-0000-0001"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // SerialNumber and the Base64 signature in LicenseKey are the two elements this
            // licence format carries.
            var xml = "<License><SerialNumber>EC12-0000-0001</SerialNumber><LicenseKey>" + Convert.ToBase64String(signature) + "</LicenseKey></License>";
            // Returned at position 0, so SetLicense reads it from the start.
            return new MemoryStream(Encoding.UTF8.GetBytes(xml));
        }

        /// <summary>No licence or one not signed by the embedded key is an error code, and CloseBook then adds the trial sheet (active) and the trial footers.</summary>
        [Theory]
        [InlineData(false, ErrorNo.ER_NO_FOLDER)]   // no licence shipped: the program passes a null stream
        [InlineData(true, ErrorNo.ER_FILE_ACCESS)]  // loads, but its signature is not the embedded key's
        public void WithoutValidLicenceCloseBookAddsTrialSheetAndFooters(bool foreign, ErrorNo expected)
        {
            // The file is deleted in finally whether or not an assertion fails.
            string path = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    // Case false passes null, as when no licence is shipped; case true passes a
                    // well-formed licence whose signature fails.
                    creator.SetLicense(foreign ? ForeignLicence() : null);
                    // The error code is set by SetLicense itself, before any book exists.
                    Assert.Equal(expected, creator.ErrorNo);
                    // CreateBook still succeeds with two sheets, so an invalid licence does not
                    // block creating books.
                    Assert.Equal(0, creator.CreateBook(path, 2, xlsxVersion.ver2016));
                    creator.SheetNo = 0;
                    creator.SheetName = "F57420ZB";
                    creator.Pos(0, 0).Str = "TD";
                    // After CloseBook the error code is NO_ERROR again, so adding the trial sheet
                    // itself reports no error.
                    creator.CloseBook(true);
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                }
                // Order matters: the renamed first sheet, the untouched default "Sheet2", then the
                // trial sheet appended last.
                var sheets = Part(path, "xl/workbook.xml").Descendants(S + "sheet").Select(s => (string)s.Attribute("name")).ToArray();
                Assert.Equal(new[] { "F57420ZB", "Sheet2", "ExcelCreator 体験版" }, sheets);
                // activeTab is zero-based, so "2" selects the third sheet, the trial sheet.
                Assert.Equal("2", (string)Part(path, "xl/workbook.xml").Descendants(S + "workbookView").Single().Attribute("activeTab"));
                // Sheets 1 to 3 include the trial sheet, so every sheet, added or not, must carry
                // the footers.
                for (int i = 1; i <= 3; i++)
                {
                    // The headerFooter element must exist on each sheet, or the Element calls
                    // below throw.
                    var hf = Part(path, "xl/worksheets/sheet" + i + ".xml").Element(S + "headerFooter");
                    foreach (var footer in new[] { "oddFooter", "evenFooter", "firstFooter" })
                        Assert.Equal("&C" + TrialText, (string)hf.Element(S + footer));
                }
                // The trial text must also be stored among the shared strings, not only in the
                // footers.
                Assert.Contains(Part(path, "xl/sharedStrings.xml").Descendants(S + "t"), t => t.Value == TrialText);
            }
            finally { File.Delete(path); }
        }

        /// <summary>Cell calls with no book open (before create, after close) give NotOpen, its message and the Error event; a second close does nothing.</summary>
        [Fact]
        public void CallsWithoutOpenBookReportNotOpenWithItsMessage()
        {
            // One Creator serves both halves: before any book is created and after one is closed.
            using (var creator = new Creator())
            {
                ErrorNo raised = ErrorNo.NO_ERROR;
                // The handler keeps the last code raised, so the check on raised proves the event
                // fired with NotOpen.
                creator.Error += (s, e) => raised = e.ErrorNo;
                // A cell write with no book open: the call must not throw, only set the code.
                creator.Pos(0, 0).Str = "x";
                Assert.Equal(ErrorNo.NotOpen, creator.ErrorNo);
                Assert.Equal(ErrorNo.NotOpen, raised);
                Assert.Equal(Resources.NotOpen, creator.ErrorMessage);
                // Guards against a vacuous check: if both the resource and ErrorMessage were
                // empty, the equality above would still pass.
                Assert.False(string.IsNullOrEmpty(Resources.NotOpen));
                // A close with nothing open must neither throw nor change state.
                creator.CloseBook(true);   // nothing open: no-op

                string path = TempXlsx();
                try
                {
                    creator.CreateBook(path, 1, xlsxVersion.ver2016);
                    creator.CloseBook(true);
                    creator.Pos(0, 0).Str = "x";   // after the close
                    // After a close the book counts as not open again, the same as before the
                    // first create.
                    Assert.Equal(ErrorNo.NotOpen, creator.ErrorNo);
                }
                finally { File.Delete(path); }
            }
        }

        /// <summary>An open or create that fails reports its own error (not NotOpen from the name-address mode handed on after it), for xlsx and xls;
        /// a successful open still passes the mode to the engine.</summary>
        [Fact]
        public void FailedOpenOrCreateReportsItsOwnError()
        {
            // Neither path is created here, so missing names a file that does not exist.
            string missing = TempXlsx(), output = TempXlsx();
            using (var creator = new Creator())
            {
                // Every raised code is kept, so an extra NotOpen after the real error would show
                // up in the list.
                var raised = new System.Collections.Generic.List<ErrorNo>();
                creator.Error += (s, e) => raised.Add(e.ErrorNo);
                // Set before any open, so the library must carry it across failed opens and hand
                // it to the engine of the next book that opens.
                creator.ChangeNameAddressMode = true;
                // Argument order is output path first, template second; -1 means failure.
                Assert.Equal(-1, creator.OpenBook(output, missing));
                Assert.Equal(ErrorNo.FILE_OPEN_ERR, creator.ErrorNo);
                Assert.Equal(Resources.CannotOpen, creator.ErrorMessage);
                // Same failure through the .xls path, chosen by the changed extensions.
                Assert.Equal(-1, creator.OpenBook(Path.ChangeExtension(output, ".xls"), Path.ChangeExtension(missing, ".xls")));
                Assert.Equal(ErrorNo.FILE_OPEN_ERR, creator.ErrorNo);
                // An empty file name fails on create with InvalidFileName, not with a file error.
                Assert.Equal(-1, creator.CreateBook("", 1, xlsxVersion.ver2016));
                Assert.Equal(ErrorNo.InvalidFileName, creator.ErrorNo);
                // None of the three failures may also raise NotOpen, even though the mode is
                // passed on after each.
                Assert.DoesNotContain(ErrorNo.NotOpen, raised);
                try
                {
                    Assert.Equal(0, creator.CreateBook(output, 1, xlsxVersion.ver2016));
                    // XlsxCore is the engine of the open book; the mode set before the failures
                    // must now be on it.
                    Assert.True(creator.XlsxCore.ChangeNameAddressMode);
                    creator.CloseBook(false);
                }
                finally { File.Delete(output); }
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
                    // Three rows, y = 0, 1, 2; Pos takes the column first, so each row writes
                    // columns A, B and C.
                    for (int y = 0; y < 3; y++)
                    {
                        creator.Pos(0, y).Str = "TD";
                        // Dates 1, 2 and 3 May, each given the same custom format on the next
                        // line.
                        creator.Pos(1, y).Value = new DateTime(2024, 5, 1 + y);
                        // Not a built-in format, so it needs exactly one numFmt entry however many
                        // cells use it.
                        creator.Pos(1, y).Attr.Format = "yyy年MM月dd日";
                        // Decimal values 0, 1.5 and 3.0.
                        creator.Pos(2, y).Value = 1.5m * y;
                        creator.Pos(2, y).Attr.Format = "0.00";   // built-in format 2
                    }
                    creator.CloseBook(true);
                }
                // Shared strings in index order, so a cell's stored index can be checked with
                // IndexOf.
                var sst = Part(path, "xl/sharedStrings.xml").Elements(S + "si").Select(si => si.Value).ToList();
                // The text was written three times but must be stored once.
                Assert.Single(sst, "TD");
                var styles = Part(path, "xl/styles.xml");
                var numFmt = Assert.Single(styles.Descendants(S + "numFmt"), n => (string)n.Attribute("formatCode") == "yyy年MM月dd日");
                // "0.00" is built-in format 2, so it must not be added as a custom numFmt.
                Assert.DoesNotContain(styles.Descendants(S + "numFmt"), n => (string)n.Attribute("formatCode") == "0.00");
                // Cells point into this list through their s attribute, which is an index.
                var xfs = styles.Element(S + "cellXfs").Elements(S + "xf").ToList();
                var rows = Part(path, "xl/worksheets/sheet1.xml").Descendants(S + "row").ToList();
                foreach (var row in rows)
                {
                    var c = row.Elements(S + "c").ToList();
                    // A string cell's value is its shared-string index, not the text.
                    Assert.Equal(sst.IndexOf("TD").ToString(), c[0].Element(S + "v").Value);
                    // The date cell's xf must use the custom format's id.
                    Assert.Equal((string)numFmt.Attribute("numFmtId"), (string)xfs[(int)c[1].Attribute("s")].Attribute("numFmtId"));
                    Assert.Equal("2", (string)xfs[(int)c[2].Attribute("s")].Attribute("numFmtId"));
                    // For row 2 this is 1.5 × 2 = 3, parsed with the invariant culture because the
                    // file uses "." as the decimal point.
                    Assert.Equal(1.5 * rows.IndexOf(row), double.Parse(c[2].Element(S + "v").Value, System.Globalization.CultureInfo.InvariantCulture));   // decimals are numbers
                }
                Assert.Equal(3, rows.Count);
                // All three date cells share one s value, so equal formats produce a single xf.
                Assert.Single(rows.Select(r => (string)r.Elements(S + "c").ElementAt(1).Attribute("s")).Distinct());
            }
            finally { File.Delete(path); }
        }

        /// <summary>AddCanvasImage on a new book, whose sheet has no default column width, finds the picture's end cell from the book's default sizes and returns.</summary>
        [Fact]
        public async System.Threading.Tasks.Task CanvasImageOnNewBookReturns()
        {
            string path = TempXlsx();
            // A 20×10 PNG drawn with System.Drawing, used only as image input.
            var png = new MemoryStream();
            using (var bitmap = new System.Drawing.Bitmap(20, 10))
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            // Rewinds after Save so the library's Bitmap reads the PNG from its first byte.
            png.Position = 0;
            try
            {
                using (var creator = new Creator())
                using (var image = new JalvoRia.Drawing.Bitmap(png))
                {
                    creator.CreateBook(path, 1, xlsxVersion.ver2016);
                    // A text cell is written before the picture is added.
                    creator.Pos(1, 2).Str = "TD";
                    // Run on the thread pool so a hang can be detected: WhenAny returns whichever
                    // task finishes first, and a 5000 ms delay winning fails the assertion.
                    var add = System.Threading.Tasks.Task.Run(() => creator.AddCanvasImage(image, 0, 0, 100, 40));
                    Assert.True(add == await System.Threading.Tasks.Task.WhenAny(add, System.Threading.Tasks.Task.Delay(5000)), "AddCanvasImage did not return");
                    creator.CloseBook(true);
                }
            }
            finally { File.Delete(path); }
        }

        /// <summary>GetChartData on a template's chart: title, series, a data label's value field and anchor, and the size in pixels from the columns'
        /// widths times the default font's digit width, which the library measures through GDI (here the stand-in, stubs/Win32).</summary>
        [Fact]
        public void ChartDataOfTemplateChartGivesSeriesAndPosition()
        {
            const string C = "http://schemas.openxmlformats.org/drawingml/2006/chart", A = "http://schemas.openxmlformats.org/drawingml/2006/main";
            // Columns 1 to 6 (A to F) have a custom width of 10; the drawing is reached through
            // rId1.
            string sheet = "<worksheet xmlns=\"" + S.NamespaceName + "\" xmlns:r=\"" + R + "\"><cols><col min=\"1\" max=\"6\" width=\"10\" customWidth=\"1\"/></cols><sheetData/><drawing r:id=\"rId1\"/></worksheet>";
            // One two-cell anchor from column 1 (B), offset 95250 EMU, row 2, to column 5 (E) and
            // row 12; 95250 EMU at 9525 EMU per pixel is 10 pixels.
            string drawing = "<xdr:wsDr xmlns:xdr=\"http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing\" xmlns:a=\"" + A + "\" xmlns:r=\"" + R + "\"><xdr:twoCellAnchor>" +
                "<xdr:from><xdr:col>1</xdr:col><xdr:colOff>95250</xdr:colOff><xdr:row>2</xdr:row><xdr:rowOff>0</xdr:rowOff></xdr:from><xdr:to><xdr:col>5</xdr:col><xdr:colOff>0</xdr:colOff><xdr:row>12</xdr:row><xdr:rowOff>0</xdr:rowOff></xdr:to>" +
                "<xdr:graphicFrame macro=\"\"><xdr:nvGraphicFramePr><xdr:cNvPr id=\"2\" name=\"Chart 1\"/><xdr:cNvGraphicFramePr/></xdr:nvGraphicFramePr><xdr:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"0\" cy=\"0\"/></xdr:xfrm>" +
                "<a:graphic><a:graphicData uri=\"" + C + "\"><c:chart xmlns:c=\"" + C + "\" r:id=\"rId1\"/></a:graphicData></a:graphic></xdr:graphicFrame><xdr:clientData/></xdr:twoCellAnchor></xdr:wsDr>";
            // A bar chart with a rich-text title, one series whose name comes from a cached string
            // reference, a data label holding a VALUE field, three cached values in format
            // #,##0.0, and a category axis titled from a cell reference with no cache.
            string chart = "<c:chartSpace xmlns:c=\"" + C + "\" xmlns:a=\"" + A + "\"><c:roundedCorners val=\"0\"/><c:chart><c:title><c:tx><c:rich><a:bodyPr/><a:p><a:r><a:t>月別売上</a:t></a:r></a:p></c:rich></c:tx><c:overlay val=\"0\"/></c:title>" +
                "<c:plotArea><c:barChart><c:barDir val=\"col\"/><c:grouping val=\"clustered\"/><c:ser><c:idx val=\"0\"/><c:order val=\"0\"/><c:tx><c:strRef><c:f>Sheet1!$B$1</c:f><c:strCache><c:ptCount val=\"1\"/><c:pt idx=\"0\"><c:v>売上</c:v></c:pt></c:strCache></c:strRef></c:tx>" +
                "<c:dLbls><c:dLbl><c:idx val=\"0\"/><c:tx><c:rich><a:bodyPr/><a:p><a:fld id=\"{1}\" type=\"VALUE\"><a:t>[値]</a:t></a:fld></a:p></c:rich></c:tx><c:showVal val=\"1\"/></c:dLbl><c:showVal val=\"1\"/></c:dLbls>" +
                "<c:val><c:numRef><c:f>Sheet1!$B$2:$B$4</c:f><c:numCache><c:formatCode>#,##0.0</c:formatCode><c:ptCount val=\"3\"/><c:pt idx=\"0\"><c:v>120</c:v></c:pt><c:pt idx=\"1\"><c:v>150</c:v></c:pt><c:pt idx=\"2\"><c:v>90</c:v></c:pt></c:numCache></c:numRef></c:val></c:ser>" +
                "<c:axId val=\"1\"/><c:axId val=\"2\"/></c:barChart><c:catAx><c:axId val=\"1\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:axPos val=\"b\"/><c:title><c:tx><c:strRef><c:f>Sheet1!$A$1</c:f></c:strRef></c:tx></c:title><c:crossAx val=\"2\"/></c:catAx>" +
                "<c:valAx><c:axId val=\"2\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:axPos val=\"l\"/><c:crossAx val=\"1\"/></c:valAx></c:plotArea></c:chart></c:chartSpace>";
            // Four parts chain the sheet to the chart: sheet rels to the drawing, the drawing,
            // drawing rels to the chart, and the chart.
            string template = Template(sheet, ("xl/worksheets/_rels/sheet1.xml.rels", Rels("drawing", "../drawings/drawing1.xml")), ("xl/drawings/drawing1.xml", drawing),
                ("xl/drawings/_rels/drawing1.xml.rels", Rels("chart", "../charts/chart1.xml")), ("xl/charts/chart1.xml", chart));
            string output = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.OpenBook(output, template));
                    Assert.Equal(1, creator.GetChartCount());
                    // The second argument is 96, the dpi the pixel checks below assume.
                    var data = creator.GetChartData(0, 96);
                    creator.CloseBook(false);
                    Assert.Equal("月別売上", data.chartTitle.text);
                    var series = Assert.Single(data.plotArea.series);
                    Assert.Equal("売上", series.text);
                    // The expected text appears nowhere in the chart XML, so the library supplies
                    // it for a cell-referenced title.
                    Assert.Equal("軸ラベル", data.plotArea.axisX.axisLabel.text);   // a title taken from a cell has no rich text
                    // The y values come from the numeric cache in cache order.
                    Assert.Equal(new[] { 120.0, 150.0, 90.0 }, series.dataPointValues.Select(v => v.yValue));
                    // 120 in format #,##0.0 gives "120.0".
                    Assert.Equal("120.0", series.dataPointValues[0].dataLabel.text);   // the value field in the label's number format
                    var p = data.chartPosition;
                    // sxh is 10 because 95250 EMU is 10 pixels; the other offsets are 0 and the
                    // cells match the anchor's from and to.
                    Assert.Equal(new[] { 1, 10, 2, 0, 5, 0, 12, 0 }, new[] { p.sx, p.sxh, p.sy, p.syv, p.ex, p.exh, p.ey, p.eyv });
                    Assert.Equal(new[] { 1, 2, 10, 0 }, new[] { data.col, data.row, data.offsetX, data.offsetY });
                    // columns B to E, 10 digits each, less the offset in B: 40 digit widths - 10 pixels
                    Assert.Equal(0, (data.width + 10) % 40);
                    // With a digit width of 7 pixels, for example: width = 40 × 7 − 10 = 270, (270
                    // + 10) % 40 = 0 and 280 / 40 = 7, inside 6 to 12.
                    Assert.InRange((data.width + 10) / 40, 6, 12);   // the digit width of an 11 pt font at 96 dpi
                    // Only a positive height is required; row heights are not pinned down here.
                    Assert.True(data.height > 0);
                }
            }
            finally { File.Delete(template); File.Delete(output); }
        }

        /// <summary>SizeFree: with no printer here (no DEVMODE) it patches the sheet's printer settings (a DEVMODEW) with the
        /// size, orientation and paper number 32767 and sets that number in pageSetup; a sheet without them gives MALLOC, as the code does.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SizeFreeSetsThePaperInThePrinterSettings(bool withPrinterSettings)
        {
            // pageSetup and its r:id are present only in the case with printer settings.
            string sheet = "<worksheet xmlns=\"" + S.NamespaceName + "\" xmlns:r=\"" + R + "\"><sheetData/>" +
                (withPrinterSettings ? "<pageSetup orientation=\"portrait\" r:id=\"rId1\"/>" : "") + "</worksheet>";
            // A zeroed DEVMODEW is 220 bytes; offset 68 is dmSize, after the 64-byte device name
            // and the two version words.
            byte[] devmode = new byte[220];
            // 220 fits in the low byte, so the little-endian WORD reads as 220.
            devmode[68] = 220;   // dmSize
            string template = withPrinterSettings
                ? Template(sheet, ("xl/worksheets/_rels/sheet1.xml.rels", Rels("printerSettings", "../printerSettings/printerSettings1.bin")), ("xl/printerSettings/printerSettings1.bin", devmode))
                : Template(sheet);
            string output = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.OpenBook(output, template));
                    // Width 100.5 and length 200 end up in the blob as 1005 and 2000, since
                    // DEVMODE measures paper in tenths of a millimetre.
                    creator.SizeFree(100.5, 200, "");
                    // Without a printer-settings part the call reports MALLOC, yet the book can
                    // still be closed.
                    Assert.Equal(withPrinterSettings ? ErrorNo.NO_ERROR : ErrorNo.MALLOC, creator.ErrorNo);
                    creator.CloseBook(true);
                }
                var pageSetup = Part(output, "xl/worksheets/sheet1.xml").Element(S + "pageSetup");
                if (!withPrinterSettings)
                {
                    // pageSetup may be absent entirely in this case, hence the null-conditional.
                    Assert.Null(pageSetup?.Attribute("paperSize"));
                    return;
                }
                // 32767 is also the paper number written into the blob.
                Assert.Equal("32767", (string)pageSetup.Attribute("paperSize"));
                byte[] saved;
                using (var z = ZipFile.OpenRead(output))
                using (var s = new MemoryStream())
                {
                    z.GetEntry("xl/printerSettings/printerSettings1.bin").Open().CopyTo(s);
                    saved = s.ToArray();
                }
                // The patched blob keeps the template's 220 bytes.
                Assert.Equal(220, saved.Length);
                // 0x0F is DM_ORIENTATION (1) | DM_PAPERSIZE (2) | DM_PAPERLENGTH (4) |
                // DM_PAPERWIDTH (8).
                Assert.Equal(0x0F, BitConverter.ToInt32(saved, 72));   // dmFields: orientation, paper size, length, width
                // Offsets 76, 78, 80 and 82 are dmOrientation, dmPaperSize, dmPaperLength and
                // dmPaperWidth; 1 is portrait, as in the template's pageSetup.
                Assert.Equal(new short[] { 1, 32767, 2000, 1005 }, Enumerable.Range(0, 4).Select(i => BitConverter.ToInt16(saved, 76 + 2 * i)));
            }
            finally { File.Delete(template); File.Delete(output); }
        }

        /// <summary>A LibreOffice-written template: xsd:boolean "true"/"false" in dataValidation attributes and in a dxf's
        /// font and protection are read as 1/0 (GetDataValidation and GetConditionalFormatting threw FormatException).</summary>
        [Fact]
        public void BooleanTrueFalseAttributesOfTemplateAreRead()
        {
            // The validation uses "true" and "false" instead of 1 and 0; the cfRule's dxfId 0
            // points at the only dxf below.
            string sheet = "<worksheet xmlns=\"" + S.NamespaceName + "\"><sheetData><row r=\"2\"><c r=\"B2\"><v>5</v></c></row></sheetData>" +
                "<conditionalFormatting sqref=\"B2\"><cfRule type=\"cellIs\" dxfId=\"0\" priority=\"1\" operator=\"greaterThan\"><formula>4</formula></cfRule></conditionalFormatting>" +
                "<dataValidations count=\"1\"><dataValidation type=\"whole\" operator=\"between\" allowBlank=\"true\" showErrorMessage=\"true\" showInputMessage=\"false\" sqref=\"B2\"><formula1>1</formula1><formula2>10</formula2></dataValidation></dataValidations></worksheet>";
            // Replaces the package's styles with one whose single dxf has a bold "true", an italic
            // "false", and locked and hidden "true".
            string styles = "<styleSheet xmlns=\"" + S.NamespaceName + "\"><fonts count=\"1\"><font><sz val=\"11\"/><name val=\"Calibri\"/></font></fonts><fills count=\"2\"><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill></fills>" +
                "<borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders><cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs><cellXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"/></cellXfs>" +
                "<dxfs count=\"1\"><dxf><font><b val=\"true\"/><i val=\"false\"/></font><protection locked=\"true\" hidden=\"true\"/></dxf></dxfs></styleSheet>";
            string template = Template(sheet, ("xl/styles.xml", styles));
            try
            {
                using (var creator = new Creator())
                {
                    // ReadBook takes only the source path; no output file is involved.
                    Assert.Equal(0, creator.ReadBook(template));
                    var validation = creator.GetDataValidation(0);
                    // allowBlank "true" becomes 1, showErrorMessage "true" becomes 1 and
                    // showInputMessage "false" becomes 0.
                    Assert.Equal(new[] { 1, 1, 0 }, new[] { validation.allowBlank, validation.showErrorMessage, validation.showInputMessage });
                    var dxf = Assert.Single(creator.GetConditionalFormatting(0).cfRules).dxf;
                    // b, i, fLocked and fHidden follow the dxf's attributes in the same way.
                    Assert.Equal(new[] { 1, 0, 1, 1 }, new[] { dxf.b, dxf.i, dxf.fLocked, dxf.fHidden });
                    creator.CloseBook(false);
                }
            }
            finally { File.Delete(template); }
        }

        /// <summary>GetHyperlink, GetDataValidation and GetConditionalFormatting give null for an index with no entry,
        /// past the last on a template's sheet and 0 on a sheet with none (they threw ArgumentOutOfRange and NullReference).</summary>
        [Fact]
        public void GettersGiveNullForAnIndexWithNoEntry()
        {
            // Exactly one conditional format, one data validation and one hyperlink, so index 0 is
            // the only valid index for each.
            string sheet = "<worksheet xmlns=\"" + S.NamespaceName + "\" xmlns:r=\"" + R + "\"><sheetData><row r=\"2\"><c r=\"B2\"><v>5</v></c></row></sheetData>" +
                "<conditionalFormatting sqref=\"B2\"><cfRule type=\"cellIs\" priority=\"1\" operator=\"greaterThan\"><formula>4</formula></cfRule></conditionalFormatting>" +
                "<dataValidations count=\"1\"><dataValidation type=\"whole\" operator=\"between\" sqref=\"B2\"><formula1>1</formula1><formula2>10</formula2></dataValidation></dataValidations>" +
                "<hyperlinks><hyperlink ref=\"B2\" r:id=\"rId1\"/></hyperlinks></worksheet>";
            // The hyperlink's rId1 resolves to an absolute URL through the sheet's relationships.
            string template = Template(sheet, ("xl/worksheets/_rels/sheet1.xml.rels", Rels("hyperlink", "http://example.com/")));
            string output = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.ReadBook(template));
                    // The URL is read through the relationship, not from the hyperlink element.
                    Assert.Equal("http://example.com/", creator.GetHyperlink(0).hyperlink);
                    Assert.NotNull(creator.GetDataValidation(0));
                    Assert.NotNull(creator.GetConditionalFormatting(0));
                    // 9 is far past the last hyperlink; the next two use 1, just past the last
                    // entry.
                    Assert.Null(creator.GetHyperlink(9));
                    Assert.Null(creator.GetDataValidation(1));
                    Assert.Null(creator.GetConditionalFormatting(1));
                    creator.CloseBook(false);

                    // The same Creator then opens a new book, whose sheet has none of these
                    // entries at all.
                    Assert.Equal(0, creator.CreateBook(output, 1, xlsxVersion.ver2016));
                    // Index 0 on an empty sheet also gives null, not an exception.
                    Assert.Null(creator.GetHyperlink(0));
                    Assert.Null(creator.GetDataValidation(0));
                    Assert.Null(creator.GetConditionalFormatting(0));
                    creator.CloseBook(false);
                }
            }
            finally { File.Delete(template); File.Delete(output); }
        }

        /// <summary>PrintTitle writes its columns and rows absolute ($A:$A,$1:$2): LibreOffice drops repeated columns written without $.</summary>
        [Fact]
        public void PrintTitleWritesAbsoluteColumnsAndRows()
        {
            string path = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    creator.CreateBook(path, 1, xlsxVersion.ver2016);
                    // Indexes are zero-based: the 0–1 pair becomes rows $1:$2 and the 0–0 pair
                    // column $A:$A.
                    creator.PrintTitle(0, 1, 0, 0);
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                    creator.CloseBook(true);
                }
                // Single fails if the defined name is missing or written twice.
                var name = Part(path, "xl/workbook.xml").Descendants(S + "definedName").Single(n => (string)n.Attribute("name") == "_xlnm.Print_Titles");
                // Columns and rows are separate areas joined by a comma, each qualified with the
                // sheet name.
                Assert.Equal("Sheet1!$A:$A,Sheet1!$1:$2", name.Value);
            }
            finally { File.Delete(path); }
        }

        /// <summary>Size with only some settings passes -2 for the others, which stay as they are (they gave an error and no paper).</summary>
        [Fact]
        public void SizeWithPaperOnlyKeepsScaleAndOrientation()
        {
            string path = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    creator.CreateBook(path, 1, xlsxVersion.ver2016);
                    // Sets all three: orientation, scale 80 and paper A3 (PaperKind 8).
                    creator.Size(PageOrientation.Landscape, 80, System.Drawing.Printing.PaperKind.A3);
                    // Only the paper changes; B5 is PaperKind 13.
                    creator.Size(System.Drawing.Printing.PaperKind.B5);
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                    creator.CloseBook(true);
                }
                var pageSetup = Part(path, "xl/worksheets/sheet1.xml").Element(S + "pageSetup");
                // paperSize 13 replaces A3's 8, while scale and orientation keep the values from
                // the first call.
                Assert.Equal(new[] { "13", "80", "landscape" }, new[] { "paperSize", "scale", "orientation" }.Select(a => (string)pageSetup.Attribute(a)));
            }
            finally { File.Delete(path); }
        }

        /// <summary>CopySheet of a template sheet keeps its ** variable names (their cells were cleared when the template was opened).</summary>
        [Fact]
        public void CopiedTemplateSheetKeepsVariableNames()
        {
            // A1 holds the variable name as an inline string.
            string template = Template("<worksheet xmlns=\"" + S.NamespaceName + "\"><sheetData><row r=\"1\"><c r=\"A1\" t=\"inlineStr\"><is><t>**title</t></is></c></row></sheetData></worksheet>");
            string output = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.OpenBook(output, template));
                    // Copies sheet 0 to position 1 under the name "Copy".
                    creator.CopySheet(0, 1, "Copy");
                    creator.SheetNo = 1;
                    // The copy must still know the variable, although the template's A1 cell was
                    // cleared on open.
                    Assert.True(creator.VarCheck("**title"));
                    // Writes through the variable name, which resolves to A1 of the copy.
                    creator.Cell("**title").Str = "copied";
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                    Assert.Equal("copied", creator.Cell("**title").Str);
                    creator.CloseBook(true);
                }
                // A fresh Creator reads the saved file, so the check does not depend on in-memory
                // state.
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.ReadBook(output));
                    // SheetNo2 turns the sheet name into its index.
                    creator.SheetNo = creator.SheetNo2("Copy");
                    // The value written through the variable was stored in A1.
                    Assert.Equal("copied", creator.Cell("A1").Str);
                    creator.CloseBook(false);
                }
            }
            finally { File.Delete(template); File.Delete(output); }
        }

        /// <summary>SetJsonValue converts full-width digits, sign and point for numeric cells, and an empty array writes nothing.</summary>
        [Fact]
        public void JsonValuesTakeFullWidthNumbersAndAnEmptyArray()
        {
            string path = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    creator.CreateBook(path, 1, xlsxVersion.ver2016);
                    // A1 and B1 are first given numeric values, so the JSON strings below go into
                    // numeric cells.
                    creator.Pos(0, 0).Long = 1;
                    creator.Pos(1, 0).Double = 0.5;
                    // An empty array must not throw or change anything.
                    creator.SetJsonValue("[]", false);
                    // One row of two full-width strings, written from A1: "１２" becomes 12 and
                    // "－１．５" becomes −1.5.
                    creator.SetJsonValue("[[\"１２\",\"－１．５\"]]", false);
                    Assert.Equal(12, creator.Pos(0, 0).Long);
                    Assert.Equal(-1.5, creator.Pos(1, 0).Double);
                    creator.CloseBook(false);
                }
            }
            finally { File.Delete(path); }
        }

        /// <summary>A value for a range on a template whose sheet has no sheetFormatPr (it is optional) fills every cell of the range
        /// (the new rows' custom-height check read the missing element: NullReferenceException, NanValue and nothing written).</summary>
        [Fact]
        public void RangeValueOnTemplateWithoutSheetFormatFillsEveryCell()
        {
            // The sheet has only an empty sheetData: no sheetFormatPr, no rows.
            string template = Template("<worksheet xmlns=\"" + S.NamespaceName + "\"><sheetData/></worksheet>");
            string output = TempXlsx();
            try
            {
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.OpenBook(output, template));
                    // Columns 0 to 2 and rows 8 to 9, that is A9:C10, six new cells in two new
                    // rows.
                    creator.Pos(0, 8, 2, 9).Value = "m";
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                    creator.CloseBook(true);
                }
                var cells = Part(output, "xl/worksheets/sheet1.xml").Descendants(S + "c").Select(c => (string)c.Attribute("r"));
                // Cells come back row by row, left to right, and all six must be there.
                Assert.Equal(new[] { "A9", "B9", "C9", "A10", "B10", "C10" }, cells);
            }
            finally { File.Delete(template); File.Delete(output); }
        }
    }
}
