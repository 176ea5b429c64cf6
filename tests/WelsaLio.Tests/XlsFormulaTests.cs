using System;
using System.IO;
using System.Linq;
using JalvoRia.ExcelCreator;
using Xunit;

namespace WelsaLio.Tests
{
    /// <summary>Formulas, print area and titles, and row inserts of xls books through Creator.</summary>
    public class XlsFormulaTests
    {
        static string TempXls() => Path.Combine(Path.GetTempPath(), "hM-xls-" + Guid.NewGuid().ToString("N") + ".xls");

        /// <summary>Formulas given to Func and as "=" text are compiled to BIFF8 tokens, saved, and read back as the same text with their answer; a formula the compiler cannot read is FUNCOV_ERR and leaves the cell alone.</summary>
        [Fact]
        public void FormulaIsWrittenAndReadBackAsText()
        {
            string path = TempXls();
            const string formula = "SUM(A1:A2)*2+$A$1/Sheet2!B1-IF(A1>=1,LEN(\"x\"\"y\"),-3%)";
            try
            {
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.CreateBook(path, 2, xlsVersion.ver2003));
                    creator.Cell("A1").Value = 2;
                    creator.Cell("A2").Value = 3;
                    creator.Cell("A3").Func("=" + formula, 11.5);
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                    creator.Cell("A4").Value = "=ROUND(A1/3,1)&\"円\"";
                    creator.Cell("A5").Value = "kept";
                    creator.Cell("A5").Func("SUM(A1", null);
                    Assert.Equal(ErrorNo.FUNCOV_ERR, creator.ErrorNo);
                    creator.CloseBook(true);
                }
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.ReadBook(path));
                    Assert.Equal(formula, creator.Cell("A3").FormulaString);
                    Assert.Equal(11.5, creator.Cell("A3").Value);
                    Assert.Equal("ROUND(A1/3,1)&\"円\"", creator.Cell("A4").FormulaString);
                    Assert.Equal("kept", creator.Cell("A5").Str);
                    Assert.Equal("", creator.Cell("A5").FormulaString);
                    creator.CloseBook(false);
                }
            }
            finally { File.Delete(path); }
        }

        /// <summary>Print area and print titles become the sheet's built-in names and come back by name after saving; a row inserted above moves cells, the references of formulas and the print area.</summary>
        [Fact]
        public void PrintAreaTitlesAndRowInsertSurviveSaving()
        {
            string path = TempXls();
            try
            {
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.CreateBook(path, 1, xlsVersion.ver2003));
                    creator.Cell("B2").Value = 5;
                    creator.Cell("C2").Func("B2*2", 10);
                    creator.PrintArea(1, 1, 3, 9);
                    creator.PrintTitle(0, 0, -1, -1);
                    creator.RowInsert(0, 2);
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                    creator.CloseBook(true);
                }
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.ReadBook(path));
                    creator.SheetNo = 0;
                    Assert.Equal(5, creator.Cell("B4").Value);
                    Assert.Null(creator.Cell("B2").Value);
                    Assert.Equal("B4*2", creator.Cell("C4").FormulaString);
                    Assert.Contains("_xlnm.Print_Area", creator.RangeNames);
                    var area = creator.GetRangeAddress("_xlnm.Print_Area").Single();
                    Assert.Equal(new[] { 1, 3, 3, 11 }, new[] { area.sx, area.sy, area.ex, area.ey });
                    var titles = creator.GetRangeAddress("_xlnm.Print_Titles").Single();
                    Assert.Equal(new[] { -1, 2, -1, 2 }, new[] { titles.sx, titles.sy, titles.ex, titles.ey });
                    creator.CloseBook(false);
                }
            }
            finally { File.Delete(path); }
        }
    }
}
