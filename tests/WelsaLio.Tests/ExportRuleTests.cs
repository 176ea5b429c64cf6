/*
 * Each test writes a data file of Row elements, runs one export through the form and compares the
 * saved workbook as Book reads it back, skipping each sheet's first row. Expected strings use
 * Book's notation, and Cols keeps the chosen zero-based columns, blank past a row's last cell.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;
using static WelsaLio.Tests.FormJobs.StandIn;

namespace WelsaLio.Tests.FormJobs
{
    /// <summary>The rules ExpData/ExpTdData write by, each through an export of the program from data written for it.</summary>
    public class ExportRuleTests
    {
        /// <summary>
        /// Book shows an empty cell that has a format as the bracketed format alone, and on the TD
        /// sheet that cell is at index 35 (column AJ).
        /// </summary>
        const string NoDate = "[yyy年M月d日]";   // the TD sheet's 確認ディスク 納期 format is set even without a date

        static Book Export(params XElement[] rows)
        {
            using (var svc = new StandIn(Rows(rows)))
            using (var app = new RunningForm())
            {
                app.Click("btn実行", "Yes", svc.Xlsx, "OK", "No");
                return new Book(svc.Xlsx);
            }
        }

        /// <summary>The data rows of a sheet, only the given columns.</summary>
        static string[] Cols(Book book, string sheet, params int[] cols) =>
            book.Rows(sheet).Skip(1).Select(r => r.Split('|')).Select(c => string.Join("|", cols.Select(i => i < c.Length ? c[i] : ""))).ToArray();

        [Fact]
        public void NullColumns_AreLeftEmpty()
        {
            // With only order numbers, each sheet holds the text TD and the order number, and the
            // detail sheet adds the number 1.
            var book = Export(Row("dtXlsxHd", "CDHANO=TD1"), Row("dtXlsxDt", "CDHANO=TD1"), Row("dtXlsxTd", "CDHANO=TD1"));
            Assert.Equal(new[] { "TD|TD1" }, book.Rows("F57420ZB").Skip(1));
            Assert.Equal(new[] { "TD|TD1|#1" }, book.Rows("F57420ZC").Skip(1));
            Assert.Equal(new[] { "TD|TD1" + new string('|', 34) + NoDate }, book.Rows("TDC専用").Skip(1));
        }

        [Fact]
        public void FlagColumns_WriteOnlyTrue()
        {
            // True writes a mark (the text 1 in detail column 18, 有 elsewhere), while false and a
            // missing value write nothing. On the TD sheet, a flag that is not true also empties
            // its part number, DIC and text, even though the rows give them.
            var book = Export(
                Row("dtXlsxHd", "CDHANO=TD1"), Row("dtXlsxHd", "CDHANO=TD2"), Row("dtXlsxHd", "CDHANO=TD3"),
                Row("dtXlsxDt", "CDHANO=TD1", "CTMDEN=true", "HARIFU=true", "RETFAX=true"),
                Row("dtXlsxDt", "CDHANO=TD1", "CTMDEN=false", "HARIFU=false", "RETFAX=false"),
                Row("dtXlsxDt", "CDHANO=TD1"),
                Row("dtXlsxTd", "CDHANO=TD1", "LBL_LBLFLM=true", "LBL_FLMBAN=LF-1", "LBL_DSPSMP=true", "LBL_DSPDSK=DIC-1", "LBL_DSPNAI=S1"),
                Row("dtXlsxTd", "CDHANO=TD2", "LBL_LBLFLM=false", "LBL_FLMBAN=LF-2", "LBL_DSPSMP=false", "LBL_DSPDSK=DIC-2", "LBL_DSPNAI=S2"),
                Row("dtXlsxTd", "CDHANO=TD3", "LBL_FLMBAN=LF-3", "LBL_DSPDSK=DIC-3", "LBL_DSPNAI=S3"));
            // 数量確定 SZUC11, ハリフ支給, 返信FAX
            Assert.Equal(new[] { "1|有|有", "||", "||" }, Cols(book, "F57420ZC", 18, 22, 23));
            // 共通L/F and its part number; サンプル表示 with its DIC and text
            Assert.Equal(new[] { "有|LF-1|有|DIC-1|S1", "||||", "||||" }, Cols(book, "TDC専用", 20, 21, 22, 23, 24));
        }

        [Fact]
        public void JoinedTextColumns()
        {
            // A joined cell needs its first part. A missing TOKCD2 or TOKMEI empties the customer
            // cell, a time or other text on its own writes nothing, and an FMTOTH of only spaces
            // is dropped.
            var book = Export(
                Row("dtXlsxHd", "CDHANO=TD1"), Row("dtXlsxHd", "CDHANO=TD2"), Row("dtXlsxHd", "CDHANO=TD3"),
                Row("dtXlsxTd", "CDHANO=TD1", "TOKCD1=1001", "TOKCD2=01", "TOKMEI=名", "FORMAT=DDP", "FMTOTH=他",
                    "MSINDT=2024-05-20T00:00:00", "MSINTM=10:00", "LBL_INDATE=2024-05-22T00:00:00", "LBL_INTIME=午後", "SPC_PRINDT=2024-06-01T00:00:00", "SPC_PRINTM=午前",
                    "SPC_CASE=ジュエル", "SPC_CASOTR=黒", "SPC_TRAY=白", "SPC_TRYOTR=透明", "SPC_PKGING=シュリンク", "SPC_PKGOTR=貼り", "SPC_OUTER=標準", "SPC_OUTOTR=特注"),
                Row("dtXlsxTd", "CDHANO=TD2", "TOKCD1=1001", "TOKMEI=名", "FORMAT=CD-R", "FMTOTH=  ",
                    "MSINDT=2024-05-20T00:00:00", "LBL_INDATE=2024-05-22T00:00:00", "SPC_PRINDT=2024-06-01T00:00:00",
                    "SPC_CASE=ジュエル", "SPC_TRAY=白", "SPC_PKGING=シュリンク", "SPC_OUTER=標準"),
                Row("dtXlsxTd", "CDHANO=TD3", "TOKCD1=1001", "TOKCD2=01", "FORMAT=CD",
                    "MSINTM=10:00", "LBL_INTIME=午後", "SPC_PRINTM=午前", "SPC_CASOTR=黒", "SPC_TRYOTR=透明", "SPC_PKGOTR=貼り", "SPC_OUTOTR=特注"));
            Assert.Equal(new[] {
                "1001-01 名|2024年5月20日 10:00|DDP ( 他 )|2024年5月22日 午後|2024年6月1日 午前|ジュエル 黒|白 透明|シュリンク 貼り|標準 特注",
                "|2024年5月20日|CD-R|2024年5月22日|2024年6月1日|ジュエル|白|シュリンク|標準",
                "||CD||||||",
            }, Cols(book, "TDC専用", 5, 13, 15, 18, 37, 47, 48, 49, 50));
        }

        [Fact]
        public void TdSheet_KeepsOneRowPerOrder_BlankWithoutTdRow_FirstTdRowOnly()
        {
            // TD1 has no TD row, so its row holds no cells and reads as empty; of TD2's two rows,
            // only the first is written.
            var book = Export(
                Row("dtXlsxHd", "CDHANO=TD1"), Row("dtXlsxHd", "CDHANO=TD2"),
                Row("dtXlsxTd", "CDHANO=TD2", "MEDIA=CD"), Row("dtXlsxTd", "CDHANO=TD2", "MEDIA=DVD"));
            Assert.Equal(new[] { "", "TD|TD2|CD" + new string('|', 33) + NoDate }, book.Rows("TDC専用").Skip(1));
        }
    }
}
