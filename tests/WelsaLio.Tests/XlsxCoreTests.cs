/*
 * Tests of the xlsx engine that drive XlsxCore directly instead of going through Creator. NewCore
 * builds each core with the key that XlsxCore keeps in a private static field. Each test creates a
 * book at a new temporary path and writes to it. It then either checks the results in memory and
 * closes with CloseBook(false), or saves with CloseBook(true) and reads the file back with a
 * second core.
 */
using System;
using System.IO;
using System.Reflection;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xlsx;
using Xunit;

namespace WelsaLio.Tests
{
    /// <summary>The xlsx engine's rules, with XlsxCore driven directly.</summary>
    public class XlsxCoreTests
    {
        internal static XlsxCore NewCore()
        {
            // The key is a non-public static field read by reflection; if the field is renamed,
            // GetField returns null and the next line throws NullReferenceException.
            var key = typeof(XlsxCore).GetField("_COMPONENT_KEY", BindingFlags.NonPublic | BindingFlags.Static);
            return new XlsxCore((int)key.GetValue(null));
        }

        static string TempXlsx() => Path.Combine(Path.GetTempPath(), "welsalio-core-" + Guid.NewGuid().ToString("N") + ".xlsx");

        /// <summary>
        /// Round trip of sheet names, a string, a double, a dated cell with its format, and an
        /// integer written through Pos.
        /// </summary>
        [Fact]
        public void NewBookOfThreeSheetsIsReadBack()
        {
            string path = TempXlsx();
            var date = new DateTime(2024, 5, 17);
            try
            {
                using (var core = NewCore())
                {
                    Assert.Equal(0, core.CreateBook(path, 3, xlsxVersion.ver2016));
                    Assert.Equal(3, core.SheetCount);
                    core.SheetNo = 0; core.SheetName = "F57420ZB";
                    core.Cell("A1").Str = "発注番号 TD2405001";
                    core.Cell("B2").Value = 1234.5;
                    core.Cell("C3").Value = date;
                    core.Cell("C3").Format = "yyyy/mm/dd";
                    // Pos takes the zero-based column and then the row, so (51, 9) is AZ10, which
                    // is read back by name below.
                    core.Pos(51, 9).Long = 7;                 // column 52 is AZ
                    core.SheetNo = 2; core.SheetName = "TDC専用";
                    core.Cell("D4").Value = 42;
                    // Sheet 1 is named after sheet 2, and the read-back order shows that names
                    // stay with the sheet index.
                    core.SheetNo = 1; core.SheetName = "F57420ZC";
                    Assert.Equal(ErrorNo.NO_ERROR, core.ErrorNo);
                    core.CloseBook(true);
                    Assert.Equal(ErrorNo.NO_ERROR, core.ErrorNo);
                }
                using (var core = NewCore())
                {
                    Assert.Equal(0, core.ReadBook(path));
                    // SheetName2 reads a name by index without moving SheetNo.
                    Assert.Equal(new[] { "F57420ZB", "F57420ZC", "TDC専用" }, new[] { core.SheetName2(0), core.SheetName2(1), core.SheetName2(2) });
                    core.SheetNo = 0;
                    Assert.Equal("発注番号 TD2405001", core.Cell("A1").Str);
                    Assert.Equal(1234.5, core.Cell("B2").Value);
                    // A date comes back as its OLE Automation serial number, not as a DateTime.
                    Assert.Equal(date.ToOADate(), core.Cell("C3").Value);
                    Assert.Equal("yyyy/mm/dd", core.Cell("C3").Format);
                    Assert.Equal((int)DataType.DATE, core.Cell("C3").DataType);
                    Assert.Equal(7, core.Cell("AZ10").Long);
                    core.SheetNo = 2;
                    // Convert.ToInt32 lets the check pass whether 42 comes back as an integer or
                    // as a double.
                    Assert.Equal(42, Convert.ToInt32(core.Cell("D4").Value));
                    core.CloseBook(false);
                    Assert.Equal(ErrorNo.NO_ERROR, core.ErrorNo);
                }
            }
            finally { File.Delete(path); }
        }

        /// <summary>
        /// The same serial number 45429.5 becomes DATE or DOUBLE according to its format text
        /// alone; [h] counts as a date part, while a bracketed colour does not.
        /// </summary>
        [Theory]
        [InlineData("yyy年MM月dd日", DataType.DATE)]      // the program's date formats
        [InlineData("[h]:mm", DataType.DATE)]
        [InlineData("0.00", DataType.DOUBLE)]
        [InlineData("\"d\"0.0", DataType.DOUBLE)]        // quoted text is not a date part
        [InlineData("[Red]#,##0.0", DataType.DOUBLE)]
        public void NumberFormatDecidesDataType(string format, DataType expected)
        {
            string path = TempXlsx();
            using (var core = NewCore())
            {
                core.CreateBook(path, 1, xlsxVersion.ver2016);
                core.Cell("A1").Value = 45429.5;
                core.Cell("A1").Format = format;
                Assert.Equal(format, core.Cell("A1").Format);
                Assert.Equal((int)expected, core.Cell("A1").DataType);
                core.CloseBook(false);
            }
            File.Delete(path);
        }

        /// <summary>Inserting or deleting rows and columns moves formula references (on the sheet, and other sheets' references to it),
        /// merged cells and the print area (a defined name) with the cells.</summary>
        [Theory]
        [InlineData("RowInsert", 0, "D4", "C4*2+SUM(C2:C6)+$C$4+IF(C4>0,\"C3\",0)", "F57420ZB!C4+C3", "0,6,1,6", "0,5,3,10")]
        [InlineData("ColumnInsert", 1, "E3", "D3*2+SUM(D1:D5)+$D$3+IF(D3>0,\"C3\",0)", "F57420ZB!D3+C3", "0,5,2,5", "0,4,4,9")]
        [InlineData("RowDelete", 0, "D2", "C2*2+SUM(C1:C4)+$C$2+IF(C2>0,\"C3\",0)", "F57420ZB!C2+C3", "0,4,1,4", "0,3,3,8")]
        [InlineData("RowDelete", 2, null, null, "F57420ZB!#REF!+C3", "0,4,1,4", "0,3,3,8")]   // the referenced row itself goes
        public void AddressesFollowInsertAndDelete(string op, int at, string cell, string formula, string other, string merge, string printArea)
        {
            string path = TempXlsx();
            using (var core = NewCore())
            {
                core.CreateBook(path, 2, xlsxVersion.ver2016);
                // The formula names F57420ZB before sheet 0 is given that name on the next line.
                core.SheetNo = 1; core.Cell("A1").Value = "=F57420ZB!C3+C3";   // its own C3 stays
                core.SheetNo = 0; core.SheetName = "F57420ZB";
                core.Cell("C3").Value = 5;
                core.Cell("D3").Value = "=C3*2+SUM(C1:C5)+$C$3+IF(C3>0,\"C3\",0)";
                // Four arguments select the range start column, start row, end column, end row:
                // A6:B6.
                core.Pos(0, 5, 1, 5).MergeCells = true;
                // A5:D10 is kept as the defined name _xlnm.Print_Area, which NameRangePos reads
                // back below.
                core.PrintArea(0, 4, 3, 9);
                if (op == "RowInsert") core.RowInsert(at, 1);
                if (op == "ColumnInsert") core.ColumnInsert(at, 1);
                if (op == "RowDelete") core.RowDelete(at, 1);
                // With RowDelete at 2, the row holding D3 is itself deleted, so no formula is
                // checked.
                if (cell != null) Assert.Equal(formula, core.Cell(cell).Formula);
                var m = core.GetMergeCellScope()[0];
                // Width and Height here carry the end column and end row. A6:B6 starts as 0,5,1,5;
                // after one row is inserted at 0 it is 0,6,1,6.
                Assert.Equal(merge, m.X + "," + m.Y + "," + m.Width + "," + m.Height);
                var r = core.NameRangePos("_xlnm.Print_Area")[0];
                Assert.Equal(printArea, r.X + "," + r.Y + "," + r.Width + "," + r.Height);
                core.SheetNo = 1;
                Assert.Equal(other, core.Cell("A1").Formula);
                core.CloseBook(false);
            }
            File.Delete(path);
        }

        [Fact]
        public void CopiedRowsKeepFormulasWithRelativeReferencesMoved()
        {
            string path = TempXlsx();
            using (var core = NewCore())
            {
                core.CreateBook(path, 1, xlsxVersion.ver2016);
                core.Cell("C2").Value = 5;
                core.Cell("D2").Value = "=C2*2+$C$2";
                // Row 2 is copied to row 7, so the relative C2 moves down five rows to C7 while
                // $C$2 stays.
                core.RowCopy(1, 6);
                Assert.Equal(5, core.Cell("C7").Long);
                Assert.Equal("C7*2+$C$2", core.Cell("D7").Formula);
                // Column D is copied to F, so the relative C2 moves two columns right to E2.
                core.ColumnCopy(3, 5);
                Assert.Equal("E2*2+$C$2", core.Cell("F2").Formula);
                core.CloseBook(false);
            }
            File.Delete(path);
        }
    }
}
