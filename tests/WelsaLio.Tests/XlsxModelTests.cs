/*
 * Tests that spreadsheet parts keep their XML when read into the library's classes and written
 * back, and that a damaged template is refused. The chart test loads a chart part into an XlsxZip
 * entry, parses it with XlsxChartValue, writes it back into the same entry and compares the bytes.
 * The template tests build a package in memory with MakeBook and open it through the core. One
 * changes a cell and checks that the saved sheet keeps everything else; the other damages a zip
 * entry and expects an error code. Each comparison goes through Canon, so attribute order and
 * namespace prefixes do not count.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using JalvoRia.Xlsx;
using Xunit;

namespace WelsaLio.Tests
{
    /// <summary>Parts read into the CT_* classes and written back through XlsxXml keep their XML.</summary>
    public class XlsxModelTests
    {
        /// <summary>
        /// Default namespace of the worksheet and workbook fixtures.
        /// </summary>
        const string Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        /// <summary>
        /// The sheet mixes typed content with content the classes do not model: u:* attributes and
        /// elements, mc:Ignorable, x14ac attributes and an extLst of sparklines. Cell B2 holds 2.5,
        /// the only value the template test writes over.
        /// </summary>
        internal const string Sheet =
            "<worksheet xmlns=\"" + Main + "\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"" +
            " xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\" xmlns:x14ac=\"http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac\"" +
            " xmlns:u=\"urn:unknown\" mc:Ignorable=\"x14ac\" u:flag=\"keep\">" +
            "<sheetPr><tabColor rgb=\"FFFF0000\"/></sheetPr><dimension ref=\"A1:C2\"/>" +
            "<sheetViews><sheetView workbookViewId=\"0\" u:view=\"v\"/></sheetViews><sheetFormatPr defaultRowHeight=\"15\" x14ac:dyDescent=\"0.25\"/>" +
            "<cols><col min=\"2\" max=\"3\" width=\"12.5\" customWidth=\"1\"/></cols>" +
            "<sheetData><row r=\"1\" spans=\"1:3\" x14ac:dyDescent=\"0.25\"><c r=\"A1\" t=\"inlineStr\"><is><t>abc</t></is></c><c r=\"C1\"><f>1+2</f><v>3</v></c></row>" +
            "<row r=\"2\" u:row=\"r\"><c r=\"B2\" u:cell=\"c\"><v>2.5</v></c></row></sheetData>" +
            "<mergeCells count=\"1\"><mergeCell ref=\"A2:B2\"/></mergeCells><u:unknown a=\"1\"><u:inner>text</u:inner></u:unknown>" +
            "<pageMargins left=\"0.7\" right=\"0.7\" top=\"0.75\" bottom=\"0.75\" header=\"0.3\" footer=\"0.3\"/>" +
            "<extLst><ext uri=\"{05C60535-1F16-4fd2-B633-F4F36F0B64E0}\" xmlns:x14=\"http://schemas.microsoft.com/office/spreadsheetml/2009/9/main\">" +
            "<x14:sparklineGroups><x14:sparklineGroup displayEmptyCellsAs=\"gap\"><x14:sparklines><x14:sparkline><xm:f xmlns:xm=\"http://schemas.microsoft.com/office/excel/2006/main\">Sheet1!A1:C1</xm:f><xm:sqref xmlns:xm=\"http://schemas.microsoft.com/office/excel/2006/main\">D1</xm:sqref></x14:sparkline></x14:sparklines></x14:sparklineGroup></x14:sparklineGroups></ext></extLst></worksheet>";

        /// <summary>
        /// The chart has an unknown u:serExt inside a series, a u:x attribute on bodyPr and u:any
        /// in an extLst. Its non-ASCII title text also tests the UTF-8 decoding on the way back.
        /// </summary>
        const string Chart =
            "<c:chartSpace xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"" +
            " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:u=\"urn:unknown\">" +
            "<c:date1904 val=\"0\"/><c:roundedCorners val=\"0\"/><c:chart><c:title><c:tx><c:rich><a:bodyPr rot=\"0\" u:x=\"1\"/><a:lstStyle/><a:p><a:pPr><a:defRPr sz=\"1400\" b=\"0\"/></a:pPr><a:r><a:rPr lang=\"ja-JP\"/><a:t>発注</a:t></a:r></a:p></c:rich></c:tx><c:overlay val=\"0\"/></c:title>" +
            "<c:autoTitleDeleted val=\"0\"/><c:plotArea><c:layout/><c:barChart><c:barDir val=\"col\"/><c:grouping val=\"clustered\"/><c:varyColors val=\"0\"/>" +
            "<c:ser><c:idx val=\"0\"/><c:order val=\"0\"/><c:spPr><a:solidFill><a:srgbClr val=\"4472C4\"/></a:solidFill></c:spPr><c:val><c:numRef><c:f>Sheet1!$B$1:$B$3</c:f>" +
            "<c:numCache><c:formatCode>General</c:formatCode><c:ptCount val=\"3\"/><c:pt idx=\"0\"><c:v>1</c:v></c:pt></c:numCache></c:numRef></c:val><u:serExt u:a=\"b\"/></c:ser>" +
            "<c:gapWidth val=\"219\"/><c:axId val=\"1\"/><c:axId val=\"2\"/></c:barChart>" +
            "<c:catAx><c:axId val=\"1\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:delete val=\"0\"/><c:axPos val=\"b\"/><c:crossAx val=\"2\"/></c:catAx>" +
            "<c:valAx><c:axId val=\"2\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:delete val=\"0\"/><c:axPos val=\"l\"/><c:majorGridlines/><c:crossAx val=\"1\"/></c:valAx></c:plotArea>" +
            "<c:legend><c:legendPos val=\"r\"/><c:overlay val=\"0\"/></c:legend><c:plotVisOnly val=\"1\"/></c:chart>" +
            "<c:txPr><a:bodyPr/><a:lstStyle/><a:p><a:pPr><a:defRPr/></a:pPr><a:endParaRPr lang=\"ja-JP\"/></a:p></c:txPr>" +
            "<c:extLst><c:ext uri=\"{X}\"><u:any/></c:ext></c:extLst></c:chartSpace>";

        /// <summary>Element name, attributes (namespace declarations and order aside), text and children in order.</summary>
        internal static string Canon(XElement e) =>
            "<" + e.Name + string.Concat(e.Attributes().Where(a => !a.IsNamespaceDeclaration).OrderBy(a => a.Name.ToString()).Select(a => " " + a.Name + "=" + a.Value))
            + ">" + (e.HasElements ? string.Concat(e.Elements().Select(Canon)) : e.Value) + "</>";

        /// <summary>
        /// Names are expanded, and namespace declarations are skipped, so prefix choice does not
        /// matter. For example, &lt;a:x xmlns:a="u" b="1"/&gt; becomes "&lt;{u}x b=1&gt;&lt;/&gt;".
        /// Text beside child elements is not compared, because only Elements are joined when
        /// HasElements is true.
        /// </summary>
        internal static string Canon(string xml) => Canon(XElement.Parse(xml));

        /// <summary>A chart part, with elements and attributes the classes don't type, read through XlsxChartValue and written back.</summary>
        [Fact]
        public void ChartPartRoundTripsThroughXlsxChartValue()
        {
            // The zip holds the chart as an entry; the entry's xlsxXml reader feeds the parse
            // below.
            var zip = new XlsxZip();
            XmlsEntry entry = zip.AppendXmlsEntry("xl/charts/chart1.xml", null, Chart);
            var chart = new XlsxChartValue(entry.xlsxXml.reader);
            // A non-null chart shows that parsing got past the chartSpace root.
            Assert.NotNull(chart.chartSpace.chart);
            // The parsed model is serialized back into the same entry, replacing its fileData.
            chart.SetElementData(entry, entry.xlsxXml, entry.xlsxXml.namespaceURI);
            // Only the first fileDataSize bytes of fileData are decoded, since the buffer length
            // is not used as the data length.
            Assert.Equal(Canon(Chart), Canon(Encoding.UTF8.GetString(entry.fileData, 0, (int)entry.fileDataSize)));
        }

        /// <summary>A template opened, one cell written and closed: the sheet part keeps all else, unknown content included.</summary>
        [Fact]
        public void TemplateSheetKeepsUnknownContentThroughOpenAndClose()
        {
            // A GUID in the name keeps concurrent runs from sharing files.
            string template = Path.Combine(Path.GetTempPath(), "welsalio-tpl-" + Guid.NewGuid().ToString("N") + ".xlsx");
            string output = template.Replace("tpl", "out");
            try
            {
                File.WriteAllBytes(template, MakeBook(Sheet));
                using (var core = XlsxCoreTests.NewCore())
                {
                    // The first argument is the file to write and the second is the template; 0
                    // means the open succeeded.
                    Assert.Equal(0, core.OpenBook(output, template));
                    // B2 had 2.5 in the template, so this tests an overwrite rather than an
                    // insert.
                    core.Cell("B2").Value = 7;
                    // Saving happens on close, so ErrorNo is checked afterwards.
                    core.CloseBook(true);
                    Assert.Equal(JalvoRia.ExcelCreator.ErrorNo.NO_ERROR, core.ErrorNo);
                }
                // The output is read with System.IO.Compression rather than the library, so the
                // check does not depend on its reader.
                using (var z = ZipFile.OpenRead(output))
                using (var r = new StreamReader(z.GetEntry("xl/worksheets/sheet1.xml").Open()))
                    Assert.Equal(Canon(Sheet.Replace("<v>2.5</v>", "<v>7</v>")), Canon(r.ReadToEnd()));
            }
            finally { File.Delete(template); File.Delete(output); }
        }

        /// <summary>The zip layer: a template whose entry data is damaged is refused with an error code, not an exception.</summary>
        [Theory]
        [InlineData("xl/workbook.xml")]
        [InlineData("xl/worksheets/sheet1.xml")]
        public void TemplateWithCorruptEntryIsRefused(string name)
        {
            byte[] zip = MakeBook(Sheet);
            // The loop stops at the first local file header, signature 0x04034b50, whose name
            // matches. The name length is at offset 26 and the name starts at offset 30. MakeBook
            // always writes both names searched for.
            for (int i = 0; ; i++)   // the entry's local header, then damage the middle of its data
                if (BitConverter.ToUInt32(zip, i) == 0x04034b50 && Encoding.ASCII.GetString(zip, i + 30, BitConverter.ToUInt16(zip, i + 26)) == name)
                {
                    // Data starts after the 30-byte header, the name and the extra field (extra
                    // length at 28); size is read from offset 18. For "xl/workbook.xml", 15 bytes
                    // long, with no extra field, data begins at i + 45.
                    int data = i + 30 + BitConverter.ToUInt16(zip, i + 26) + BitConverter.ToUInt16(zip, i + 28), size = BitConverter.ToInt32(zip, i + 18);
                    // XOR with 0x5A changes every one of the eight bytes, so the stored data no
                    // longer matches what was written.
                    for (int k = 0; k < 8; k++) zip[data + size / 2 + k] ^= 0x5A;
                    break;
                }
            // A separate prefix keeps these files apart from the round-trip test's.
            string template = Path.Combine(Path.GetTempPath(), "welsalio-bad-" + Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                File.WriteAllBytes(template, zip);
                using (var core = XlsxCoreTests.NewCore())
                {
                    // Failure comes back as -1 plus an ErrorNo, not as an exception out of
                    // OpenBook.
                    Assert.Equal(-1, core.OpenBook(template + ".out.xlsx", template));
                    Assert.Equal(JalvoRia.ExcelCreator.ErrorNo.FILE_OPEN_ERR, core.ErrorNo);
                }
                // A refused template must leave no output behind, which is why the finally block
                // deletes only the template.
                Assert.False(File.Exists(template + ".out.xlsx"));
            }
            finally { File.Delete(template); }
        }

        /// <summary>A minimal one-sheet package written by System.IO.Compression.</summary>
        internal static byte[] MakeBook(string sheetXml)
        {
            // The sheet's r:id "rId1" in the workbook points through xl/_rels/workbook.xml.rels to
            // worksheets/sheet1.xml. The content types, root relationship and styles make up the
            // rest of a loadable one-sheet book.
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            var parts = new[] {
                Tuple.Create("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                    "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>" +
                    "<Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/></Types>"),
                Tuple.Create("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>"),
                Tuple.Create("xl/workbook.xml", "<workbook xmlns=\"" + Main + "\" xmlns:r=\"" + rel + "\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>"),
                Tuple.Create("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/><Relationship Id=\"rId2\" Type=\"" + rel + "/styles\" Target=\"styles.xml\"/></Relationships>"),
                Tuple.Create("xl/styles.xml", "<styleSheet xmlns=\"" + Main + "\"><fonts count=\"1\"><font><sz val=\"11\"/><name val=\"Calibri\"/></font></fonts><fills count=\"2\"><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill></fills>" +
                    "<borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders><cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs><cellXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"/></cellXfs></styleSheet>"),
                Tuple.Create("xl/worksheets/sheet1.xml", sheetXml) };
            // ToArray still works after the archive disposes the MemoryStream.
            using (var ms = new MemoryStream())
            {
                // The archive must be disposed before ToArray so that its central directory is
                // written into the stream.
                using (var z = new ZipArchive(ms, ZipArchiveMode.Create))
                    foreach (var p in parts)
                        using (var w = new StreamWriter(z.CreateEntry(p.Item1).Open(), new UTF8Encoding(false)))
                            w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + p.Item2);
                // Every part starts with the XML declaration; UTF8Encoding(false) keeps a BOM from
                // coming before it.
                return ms.ToArray();
            }
        }
    }
}
