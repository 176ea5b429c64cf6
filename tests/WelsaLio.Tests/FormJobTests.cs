/*
 * Drives the order-download form end to end through its five jobs. Each test opens a StandIn,
 * whose data seeds three open orders, and a RunningForm that starts the form against it. The test
 * then reads the form's grid, its status text and each message it showed. Click presses a named
 * button and takes its remaining arguments, in order, as the answers to the dialogs that press
 * raises, so each answer list lines up one for one with the messages in Shown. Export tests read
 * the written workbook through Book and the service side through svc.Data, so one run is checked
 * both in the form and in the stored orders.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace WelsaLio.Tests.FormJobs
{
    /// <summary>The program's five jobs, each from the form's start against the service stand-in and its seed.</summary>
    public class FormJobTests
    {
        /// <summary>
        /// Expected dialog texts in the order an export shows them: the confirm question, then the
        /// save-location prompt.
        /// </summary>
        const string Confirm = "現在表示中の注文データをダウンロードします。\n実行しますか？", Save = "[保存先の指定]";
        /// <summary>
        /// The completion note counts the three seeded orders, and the flag question comes after
        /// it.
        /// </summary>
        const string Done = "3件の発注データをダウンロードしました。", FlagAsk = "ダウンロード済フラグの設定を行います。\n実行しますか？";
        /// <summary>
        /// The same trial note the library writes into its trial sheet and every footer when no
        /// valid licence is set.
        /// </summary>
        const string TrialText = "JalvoRia Co., Ltd. の ExcelCreator 12 体験版で作成されています。";
        /// <summary>
        /// Order numbers of the seed's open orders, in the order the grid lists them.
        /// </summary>
        static readonly string[] Open = { "TD2405001", "TD2405002", "TD2405003" };

        [Fact]
        public void Start_ListsTheOpenOrders()
        {
            // The service is created before the form, so the form reads its seed at start; the
            // usings dispose them in reverse order.
            using (var svc = new StandIn())
            using (var app = new RunningForm())
            {
                Assert.Equal(Open, app.Grid);
                Assert.Equal("3件の発注データ", app.Status);
                var grid = app.Get<C1.Win.C1TrueDBGrid.C1TrueDBGrid>("tdbHd");
                // Both the grid's row height setting and each actual row must be 18, so a style
                // that changes only one of them fails here.
                Assert.Equal(18, grid.RowHeight);
                Assert.All(grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>(), r => Assert.Equal(18, r.Height));
            }
        }

        [Fact]
        public void Reload_ShowsAnOrderAddedAtTheService()
        {
            using (var svc = new StandIn())
            using (var app = new RunningForm())
            {
                // Adds a fourth open order at the service after the form has loaded, so only a
                // reload can bring it into the grid.
                svc.Edit(d => d.Add(StandIn.Row("dtXlsxHd", "CDHANO=TD2405004", "TITLE=追加分")));
                app.Click("ReRead");
                // A reload with data shows no dialog at all.
                Assert.Empty(app.Shown);
                Assert.Equal(Open.Concat(new[] { "TD2405004" }), app.Grid);
                Assert.Equal("4件の発注データ", app.Status);
            }
        }

        [Fact]
        public void Export_WithNoOrders_SaysSoAndWritesNothing()
        {
            using (var svc = new StandIn())
            {
                // Every seeded order is marked as sent before the form exists; the form is opened
                // inside this block so that it starts with nothing to list.
                svc.Edit(d => { foreach (var f in d.Descendants("SNDFLG")) f.Value = "true"; });
                using (var app = new RunningForm())
                {
                    Assert.Equal("0件の発注データ", app.Status);
                    // The single OK answers the "no orders" note; no confirm or save dialog comes
                    // first.
                    app.Click("btn実行", "OK");
                    Assert.Equal(new[] { "ダウンロード対象の注文データが存在しません。" }, app.Shown);
                    Assert.Empty(Directory.GetFiles(svc.Dir, "*.xlsx"));
                }
            }
        }

        [Fact]
        public void Export_WritesTheThreeSheetsAndTheTrialSheet()
        {
            using (var svc = new StandIn())
            using (var app = new RunningForm())
            {
                // Answers: Yes to the confirm, the target path to the save prompt, OK to the done
                // note, No to the flag question.
                app.Click("btn実行", "Yes", svc.Xlsx, "OK", "No");
                Assert.Equal(new[] { Confirm, Save, Done, FlagAsk }, app.Shown);

                var book = new Book(svc.Xlsx);
                Assert.Equal(new[] { "F57420ZB", "F57420ZC", "TDC専用", "ExcelCreator 体験版" }, book.SheetNames);
                Assert.Equal(3, book.ActiveTab);   // the trial sheet, made active at close over the program's ActiveSheet = 0
                Assert.Equal(TrialText, book.Rows("ExcelCreator 体験版")[0]);
                Assert.All(book.SheetNames, s => Assert.Equal("&C" + TrialText, book.Sheet(s).Descendants().Single(e => e.Name.LocalName == "oddFooter").Value));

                // Expected rows joined with '|'; numbers appear after '#', dates with their number
                // format in brackets, and trailing empty cells are dropped, so TD2405003's row
                // ends at its title.
                Assert.Equal(new[] {
                    "SYEDUS|SYEDBT|SYY57SRTP|SYY57SRTP|SYY57FB|SYY57PTLE|SYUORG|SYDRQJ|SYRMK1|営業担当者|アシスタント",
                    "TD|TD2405001|MT01|VTCL-60401|本盤|青い街 初回限定盤|#3000|2024-06-12[yyy年MM月dd日]|初回分は分納|佐藤 一郎|田中 花子",
                    "TD|TD2405002|MT02|VTCL-60402|サンプル|夏の終わりに|#150|2024-06-20[yyy年MM月dd日]||佐藤 一郎",
                    "TD|TD2405003||VTCL-60403||ライブ音源集",
                }, book.Rows("F57420ZB"));
                // One row per delivery line: three for TD2405001, one for TD2405002 and none for
                // TD2405003.
                Assert.Equal(new[] {
                    "SZEDUS|SZEDBT|SZEDLN|SZSOQS|SZDRQJ|SZALPH|納入先担当者|SZADDZ|SZADD1|SZADD2|SZPH1|SZRMK|SZALPHNM|SZADZ1|SZADD5|SZADD6|SZPH2|SZUC08|SZUC11|SZVS01|本盤・サンプル|納入形態|ハリフ支給|返信FAX|宅配指定|数量確定",
                    "TD|TD2405001|#1|#2000|2024-06-12[yyy年MM月dd日]|東和物流 東京センター|鈴木|135-0061|東京都江東区豊洲1-2-3|倉庫棟2F|03-1234-5678|午前着|株式会社ウェルサ|150-0002|東京都渋谷区渋谷2-1-1||03-9876-5432|#1|1|#10|本盤|パレット|有||指定なし|確定",
                    "TD|TD2405001|#2|#800|2024-06-14[yyy年MM月dd日]|東和物流 大阪センター||559-0034|大阪府大阪市住之江区南港北1-1||06-1111-2222|||||||#2|||本盤|||有",
                    "TD|TD2405001|#3|#200||株式会社ウェルサ 本社|田中||||||||||||||サンプル||||ヤマト",
                    "TD|TD2405002|#1|#150|2024-06-20[yyy年MM月dd日]|株式会社ウェルサ 本社|佐藤|150-0002|東京都渋谷区渋谷2-1-1||03-9876-5432||||||||||サンプル|ケース",
                }, book.Rows("F57420ZC"));
                // TD2405003 has no TD row: its row 4 stays blank, so the sheet ends at row 3
                Assert.Equal(new[] {
                    "TD|注文番号|品種|サイズ|刻印指定|販売先|価格 マスタリング代|価格 ディスク単価|価格 セット代1|価格 セット代2|価格 セット代3|価格 その他|価格 運送代"
                    + "|M/T 到着日|M/T 支給方法|M/T 支給メディア|M/T 確認ディスク提出|M/T 確認内容|L/F 到着日|L/F 支給方法|共通L/F|共通L/F品番|L/F サンプル表示"
                    + "|L/F サンプル表示 DIC|L/F サンプル表記|L/F シルクスクリーン|L/F 1版目DIC|L/F 2版目DIC|L/F 3版目DIC|L/F 4版目DIC|L/F その他|オフセット|下地色"
                    + "|確認ディスク 提出枚数|確認ディスク 進行|確認ディスク 納期|確認ディスク 提出先|組立仕様 印刷物到着日|組立仕様 印刷物1|組立仕様 印刷物2|組立仕様 印刷物3"
                    + "|組立仕様 印刷物4|組立仕様 印刷物5|組立仕様 サンプルAC|組立仕様 ディスク向き|組立仕様 ケース向き|組立仕様 フロント向き|組立仕様 ケース|組立仕様 トレイ"
                    + "|組立仕様 包装|組立仕様 ダンボール|組立仕様 ダンボール入数",
                    "TD|TD2405001|CD|12cm|VTCL-60401|1001-01 株式会社ウェルサ|#50000|#85.5|#12000|#0|||#8000|2024年5月20日 10:00|持込|DDP ( イメージ併用 )|郵送|音質確認"
                    + "|2024年5月22日|データ入稿|有|LF-0021|有|DIC-156|SAMPLE|4色|DIC-1|DIC-2||||有|白|#2|先行|2024-05-28[yyy年M月d日]|本社 制作部|2024年6月1日 午前"
                    + "|ブックレット|バックインレイ||||有|正向き|標準|標準|ジュエル 黒トレイ|黒|シュリンク ステッカー貼り|標準|#100",
                    "TD|TD2405002|CD|12cm||||#120||||||2024年6月5日||CD-R||||||||||||||||||#1||[yyy年M月d日]||||||||||||紙ジャケット||||#50",
                }, book.Rows("TDC専用"));

                // With No, the orders stay unsent and keep their place in the grid.
                Assert.Equal(Open, app.Grid);   // not flagged on "No"
                // No order carries batch number 2, the number a Yes would have given.
                Assert.DoesNotContain(svc.Data.Elements("dtXlsxHd"), o => (string)o.Element("SNDNO") == "2");
            }
        }

        [Fact]
        public void Flag_TagsTheExportedOrdersWithOneBatchNumber()
        {
            using (var svc = new StandIn())
            using (var app = new RunningForm())
            {
                // Same run as the export, but Yes to the flag question and OK to its completion
                // note.
                app.Click("btn実行", "Yes", svc.Xlsx, "OK", "Yes", "OK");
                Assert.Equal(new[] { Confirm, Save, Done, FlagAsk, "ダウンロード済設定を完了しました。" }, app.Shown);

                var data = svc.Data;
                // All three exported orders, and only they, carry batch 2 and the sent flag.
                Assert.Equal(Open, data.Elements("dtXlsxHd").Where(o => (string)o.Element("SNDNO") == "2" && (bool)o.Element("SNDFLG")).Select(o => (string)o.Element("CDHANO")));
                // The numbering record's last number moves to the batch just used.
                Assert.Equal("2", (string)data.Element("Numbering").Element("LASTNO"));
                // The send log gets one entry for batch 2 that counts the three orders.
                Assert.Equal("3", (string)data.Elements("SendLog").Single(l => (string)l.Element("SNDNO") == "2").Element("CNT"));
                // Flagged orders are no longer open, so the form reloads to an empty list.
                Assert.Empty(app.Grid);
                Assert.Equal("0件の発注データ", app.Status);
            }
        }

        [Fact]
        public void Close_ClosesTheForm()
        {
            using (var svc = new StandIn())
            using (var app = new RunningForm())
            {
                app.Click("btnClose");
                Assert.True(app.Form.IsDisposed);
                // Disposal alone is not enough: the form must also be gone from the application's
                // open-form list.
                Assert.DoesNotContain(app.Form, System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>());
            }
        }
    }
}
