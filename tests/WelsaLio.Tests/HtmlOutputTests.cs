using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xlsx;
using Xunit;

namespace WelsaLio.Tests
{
    /// <summary>HTML output of the open book through Creator: the page, escaping, merged cells, number formats, output types, edit mode and errors.</summary>
    public class HtmlOutputTests
    {
        const string TrialText = "JalvoRia Co., Ltd. の ExcelCreator 12 体験版で作成されています。";

        static string TempPath(string ext) => Path.Combine(Path.GetTempPath(), "hK-html-" + Guid.NewGuid().ToString("N") + ext);

        /// <summary>GetHtmlText("tb") of a new one-sheet book filled by fill.</summary>
        static string HtmlOf(Action<Creator> fill, HtmlOutputType type = HtmlOutputType.FULL)
        {
            string path = TempPath(".xlsx");
            try
            {
                using (var creator = new Creator())
                {
                    creator.CreateBook(path, 1, xlsxVersion.ver2016);
                    fill(creator);
                    string html = creator.GetHtmlText("tb", type);
                    creator.CloseBook(false);
                    return html;
                }
            }
            finally { File.Delete(path); }
        }

        /// <summary>The td elements of each tr: attributes and content.</summary>
        static string[][] Rows(string html) =>
            Regex.Matches(html, "<tr[^>]*>(.*?)</tr>").Cast<Match>()
                .Select(tr => Regex.Matches(tr.Groups[1].Value, "<td([^>]*)>(.*?)</td>").Cast<Match>().Select(td => td.Value).ToArray())
                .ToArray();

        /// <summary>The HTML job: CloseBook with an HTML file name writes the caller's sheet (not the trial sheet) as a UTF-8 page, with the trial note below the table, and still saves the book.</summary>
        [Fact]
        public void CloseBookWritesTheSelectedSheetAsHtmlPage()
        {
            string xlsx = TempPath(".xlsx"), html = TempPath(".html");
            try
            {
                using (var creator = new Creator())
                {
                    creator.CreateBook(xlsx, 2, xlsxVersion.ver2016);
                    creator.SheetNo = 1;
                    creator.SheetName = "TDC専用";
                    creator.Pos(0, 0).Str = "発注番号";
                    creator.Pos(1, 0).Value = 42;
                    creator.Html.Title = "発注データ";
                    creator.CloseBook(true, (string)null, html, false);
                    Assert.Equal(ErrorNo.NO_ERROR, creator.ErrorNo);
                }
                Assert.True(File.Exists(xlsx));
                string page = File.ReadAllText(html, Encoding.UTF8);
                Assert.StartsWith("<!DOCTYPE html>", page);
                Assert.Contains("<meta charset=\"utf-8\">", page);
                Assert.Contains("<title>発注データ</title>", page);
                var cells = Assert.Single(Rows(page));
                Assert.Matches(">発注番号</td>$", cells[0]);
                Assert.Matches("text-align:right.*>42</td>$", cells[1]);
                Assert.DoesNotContain("体験版の制限", page);
                Assert.True(page.IndexOf(TrialText) > page.IndexOf("</table>"));
                Assert.EndsWith("</html>", page.TrimEnd());
            }
            finally { File.Delete(xlsx); File.Delete(html); }
        }

        /// <summary>Cell text and the title are escaped; runs of spaces are kept by white-space:pre.</summary>
        [Fact]
        public void TextIsEscaped()
        {
            string page = HtmlOf(c =>
            {
                c.Html.Title = "a<b>";
                c.Pos(0, 0).Str = "<b>\"x\"  & y</b>";
            });
            Assert.Contains("<title>a&lt;b&gt;</title>", page);
            Assert.Contains(">&lt;b&gt;&quot;x&quot;  &amp; y&lt;/b&gt;</td>", page);
            Assert.DoesNotContain("<b>", page);
            Assert.Contains("white-space:pre", page);
        }

        /// <summary>A merged range is one td with colspan and rowspan; the cells under it are left out, and the table reaches its end even when only the top-left cell is stored.</summary>
        [Fact]
        public void MergedRangeIsOneCellWithSpans()
        {
            string page = HtmlOf(c =>
            {
                var core = c.CoreComponent.XlsxCore;
                core.Pos(0, 0, 2, 1).MergeCells = true;
                c.Pos(0, 0).Str = "見出し";
                c.Pos(0, 2).Str = "下";
            });
            var rows = Rows(page);
            Assert.Equal(3, rows.Length);
            Assert.Matches("colspan=\"3\" rowspan=\"2\".*>見出し</td>", Assert.Single(rows[0]));
            Assert.Empty(rows[1]);
            Assert.Equal(3, rows[2].Length);
            Assert.Equal(3, Regex.Matches(page, "<col ").Count);
        }

        /// <summary>Values are shown as their number format displays them: separators and decimals, the format's colour, dates; DateFormat.Iso8601 writes dates as yyyy-MM-dd; an error result of a formula takes ErrorFormulaCellColor.</summary>
        [Fact]
        public void NumberFormatsAreShownAsDisplayed()
        {
            Action<Creator> fill = c =>
            {
                c.Pos(0, 0).Value = 1234.5;
                c.Pos(0, 0).Attr.Format = "#,##0.00";
                c.Pos(1, 0).Value = -3.25;
                c.Pos(1, 0).Attr.Format = "0.0;[Red]-0.0";
                c.Pos(2, 0).Value = new DateTime(2024, 5, 17);
                c.Pos(2, 0).Attr.Format = "yyyy/mm/dd";
                c.Pos(3, 0).Func("=1/0", "#DIV/0!");
                c.Html.ErrorFormulaCellColor = Color.Yellow;
            };
            var cells = Rows(HtmlOf(fill))[0];
            Assert.Matches("text-align:right.*>1,234.50</td>$", cells[0]);
            Assert.Matches("color:#FF0000.*>-3.3</td>$", cells[1]);
            Assert.EndsWith(">2024/05/17</td>", cells[2]);
            Assert.Matches("text-align:center.*background-color:#FFFF00.*>#DIV/0!</td>$", cells[3]);

            cells = Rows(HtmlOf(c => { fill(c); c.Html.DateFormat = DateFormat.Iso8601; }))[0];
            Assert.EndsWith(">2024-05-17</td>", cells[2]);
            Assert.EndsWith(">1,234.50</td>", cells[0]);
        }

        /// <summary>FULL is an HTML5 page around the table; TABLE is the table alone, with its styles inline, under the given id.</summary>
        [Fact]
        public void TableOutputIsTheTableAlone()
        {
            Action<Creator> fill = c => c.Pos(0, 0).Str = "x";
            string full = HtmlOf(fill, HtmlOutputType.FULL);
            string table = HtmlOf(fill, HtmlOutputType.TABLE);
            Assert.StartsWith("<!DOCTYPE html>\n<html>", full.Replace("\r\n", "\n"));
            Assert.Contains("<body>", full);
            Assert.StartsWith("<table id=\"tb\" style=\"border-collapse:collapse;", table);
            Assert.DoesNotContain("<html", table);
            Assert.DoesNotContain("<!DOCTYPE", table);
            Assert.Contains(table.Substring(0, table.IndexOf("</table>")), full);
        }

        /// <summary>Edit mode NamedCells with no names set makes the cells of the book's defined names input fields, named by table and cell; the others stay text.</summary>
        [Fact]
        public void NamedCellsBecomeInputsInEditMode()
        {
            string template = TempPath(".xlsx"), output = TempPath(".xlsx");
            try
            {
                using (var creator = new Creator())
                {
                    creator.CreateBook(template, 1, xlsxVersion.ver2016);
                    creator.CloseBook(true);
                }
                using (var zip = ZipFile.Open(template, ZipArchiveMode.Update))
                {
                    var entry = zip.GetEntry("xl/workbook.xml");
                    string xml;
                    using (var r = new StreamReader(entry.Open())) xml = r.ReadToEnd();
                    entry.Delete();
                    using (var w = new StreamWriter(zip.CreateEntry("xl/workbook.xml").Open()))
                        w.Write(xml.Replace("</sheets>", "</sheets><definedNames><definedName name=\"数量\">Sheet1!$B$1:$B$2</definedName></definedNames>"));
                }
                using (var creator = new Creator())
                {
                    Assert.Equal(0, creator.OpenBook(output, template));
                    creator.Pos(0, 0).Str = "品名";
                    creator.Pos(1, 0).Value = 5;
                    creator.Pos(1, 1).Value = 6;
                    creator.Html.EditMode = EditMode.NamedCells;
                    var rows = Rows(creator.GetHtmlText("tb"));
                    creator.CloseBook(false);
                    Assert.EndsWith(">品名</td>", rows[0][0]);
                    Assert.Contains("<input type=\"text\" id=\"tb_B1\" name=\"tb_B1\" value=\"5\"", rows[0][1]);
                    Assert.Contains("name=\"tb_B2\" value=\"6\"", rows[1][1]);
                    Assert.DoesNotContain("<input", rows[1][0]);
                }
            }
            finally { File.Delete(template); File.Delete(output); }
        }

        /// <summary>Errors: with no book open GetHtmlText gives ""; an HTML file that cannot be made raises FILE_OPEN_ERR and the book is saved all the same.</summary>
        [Fact]
        public void HtmlErrors()
        {
            string xlsx = TempPath(".xlsx");
            try
            {
                using (var creator = new Creator())
                {
                    Assert.Equal("", creator.GetHtmlText());
                    ErrorNo raised = ErrorNo.NO_ERROR;
                    creator.Error += (s, e) => { if (raised == ErrorNo.NO_ERROR) raised = e.ErrorNo; };
                    creator.CreateBook(xlsx, 1, xlsxVersion.ver2016);
                    creator.CloseBook(true, (string)null, Path.Combine(TempPath(""), "missing", "out.html"), false);
                    Assert.Equal(ErrorNo.FILE_OPEN_ERR, raised);
                }
                Assert.True(File.Exists(xlsx));
            }
            finally { File.Delete(xlsx); }
        }
    }
}
