/*
 * Shows the order header rows that the Syreto service returns and exports them to a three-sheet
 * Excel workbook, then optionally marks those orders as downloaded. RunRead clears
 * dsSyreTo.dtXlsxHd and refills it from GetXlsxHdData; the grid and the count label follow that
 * table through bsHd. btn実行_Click creates the workbook and calls ExpData, which writes one sheet
 * per pass over a copy of the header table, fetching detail rows and per-order spec rows from the
 * service as it goes (the latter through ExpTdData). Every service call receives the same _auth,
 * and the workbook must be created before ExpData runs and closed after it.
 */
using WelsaLio.SyretoWsv;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace WelsaLio.Send
{
  public partial class frmSendMain : Form
  {
    /// <summary>
    /// Set only by the public constructor; it stays null if the protected parameterless constructor
    /// is used on its own, and it is passed unchanged to every service call below.
    /// </summary>
    private Auth _auth = null;
    /// <summary>
    /// Shared by RunRead, ExpData and ExpTdData for all reads; the downloaded-flag update in
    /// btn実行_Click uses its own new Syreto instance instead.
    /// </summary>
    private Syreto ms = new Syreto();

    /// <summary>
    /// Only builds the controls; the public constructor chains here, so InitializeComponent has run
    /// before _auth is assigned.
    /// </summary>
    protected frmSendMain()
    {
      InitializeComponent();
    }

    public frmSendMain(Auth auth) : this()
    {
      this._auth = auth;
    }

    /// <summary>
    /// The license must be applied before any CreateBook call, which is why it happens on Load
    /// rather than when exporting; the row height then overrides the designer value of 14 and the
    /// first data load runs.
    /// </summary>
    private void frmSendMain_Load(object sender, EventArgs e)
    {
      // The name must match the embedded resource exactly; GetManifestResourceStream returns null
      // when no resource has that name.
      Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("WelsaLio.JalvoRia.ExcelCreator12.License.xml");
      this.xlsxCreator1.SetLicense(s);

      //'行の高さ変更
      this.tdbHd.RowHeight = 18;

      RunRead();
    }

    private void btnClose_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Reloads the header table; the wait cursor is restored in finally even when the service call
    /// throws, but the exception itself still propagates to Load or the button handler.
    /// </summary>
    private void RunRead()
    {
      Cursor tmpCur = this.Cursor;
      try
      {
        this.Cursor = Cursors.WaitCursor;

        // Clearing first matters because DataTable.Merge only adds or updates rows, so without it
        // orders no longer returned by the service would stay in the grid; each change to the
        // bound table raises bsHd.ListChanged and so refreshes the count label.
        this.dsSyreTo.dtXlsxHd.Clear();
        this.dsSyreTo.dtXlsxHd.Merge(this.ms.GetXlsxHdData(this._auth));
      }
      finally
      {
        this.Cursor = tmpCur;
      }
    }

    private void ReRead_Click(object sender, EventArgs e)
    {
      RunRead();
    }

    /// <summary>
    /// Reflects the number of rows visible through bsHd; for example 1234 rows gives "1,234件の発注データ"
    /// because of the "#,##0" format.
    /// </summary>
    private void bsHd_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
    {
      this.tsslCnt1.Text = this.bsHd.Count.ToString("#,##0") + "件の発注データ";
    }

    /// <summary>
    /// Runs in stages, each able to stop: an empty list, a declined confirmation or a cancelled
    /// save dialog return before any file is created. The workbook is then built, and only after
    /// the success message does a second confirmation decide whether the orders are flagged as
    /// downloaded and the list reloaded.
    /// </summary>
    private void btn実行_Click(object sender, EventArgs e)
    {
      string ttl = "受信処理";

      //'処理対象データの有無
      if (this.bsHd.Count < 1)
      {
        MessageBox.Show("ダウンロード対象の注文データが存在しません。", ttl, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      //'処理確認
      DialogResult ret = MessageBox.Show("現在表示中の注文データをダウンロードします。" + "\n" + "実行しますか？", ttl, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
      if (ret != DialogResult.Yes)
      {
        return;
      }

      //'保存先の指定
      ret = this.saveFileDialog1.ShowDialog();
      if (ret != DialogResult.OK)
      {
        return;
      }

      //'Excel作製
      try
      {
        // Three sheets are created because ExpData writes to sheet numbers 0, 1 and 2.
        this.xlsxCreator1.CreateBook(this.saveFileDialog1.FileName, 3, JalvoRia.ExcelCreator.xlsxVersion.ver2016);

        ExpData();

        // ExpData leaves sheet 2 selected; this makes the first sheet the active one in the saved
        // book.
        this.xlsxCreator1.ActiveSheet = 0;
      }
      finally
      {
        // In finally so the book is closed even if ExpData or a service call throws; the exception
        // then skips the messages and the flag step.
        this.xlsxCreator1.CloseBook(true);
      }

      //'メッセージ
      MessageBox.Show(this.bsHd.Count.ToString("#,##0") + "件の発注データをダウンロードしました。", ttl, MessageBoxButtons.OK, MessageBoxIcon.Information);

      //'ダウンロード済をセット
      ret = MessageBox.Show("ダウンロード済フラグの設定を行います。" + "\n" + "実行しますか？", ttl, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
      if (ret != DialogResult.Yes)
      {
        return;
      }

      // GetNo is called first because the same number is passed to both SetSendFlg and SetSendLog,
      // tying the flagged orders to one log entry.
      Syreto tmpMs = new Syreto();
      int strNo = tmpMs.GetNo(this._auth);
      System.Collections.Generic.List<string> tmpLst = new System.Collections.Generic.List<string>();
      // Walks every row of the underlying table rather than the bsHd view; since no RunRead
      // happens between export and here, these are the same orders that were written to the
      // workbook.
      foreach (dsSyreTo.dtXlsxHdRow wkRow in this.dsSyreTo.dtXlsxHd)
      {
        tmpLst.Add(wkRow.CDHANO);
      }
      tmpMs.SetSendFlg(this._auth, tmpLst.ToArray(), strNo);
      tmpMs.SetSendLog(this._auth, strNo);

      //'メッセージ
      MessageBox.Show("ダウンロード済設定を完了しました。", ttl, MessageBoxButtons.OK, MessageBoxIcon.Information);

      //'再読み込み
      RunRead();
    }

    /// <summary>
    /// Writes the three sheets in order, each with its own row counter starting at header row 0;
    /// Pos takes the column first, then the row. Sheet 1 and sheet 2 call the service once per
    /// header row, so N orders cost 2N extra calls.
    /// </summary>
    private void ExpData()
    {
      //'シート選択
      this.xlsxCreator1.SheetNo = 0;
      this.xlsxCreator1.SheetName = "F57420ZB";

      // A separate copy of the header table is iterated, so all three sheets are driven by the
      // same snapshot of rows.
      dsSyreTo.dtXlsxHdDataTable tmpT = new dsSyreTo.dtXlsxHdDataTable();
      tmpT.Merge(this.dsSyreTo.dtXlsxHd);

      //'見出し行
      int dtpRow = 0;
      this.xlsxCreator1.Pos(0, dtpRow).Str = "SYEDUS";
      this.xlsxCreator1.Pos(1, dtpRow).Str = "SYEDBT";
      this.xlsxCreator1.Pos(2, dtpRow).Str = "SYY57SRTP";
      this.xlsxCreator1.Pos(3, dtpRow).Str = "SYY57SRTP";
      this.xlsxCreator1.Pos(4, dtpRow).Str = "SYY57FB";
      this.xlsxCreator1.Pos(5, dtpRow).Str = "SYY57PTLE";
      this.xlsxCreator1.Pos(6, dtpRow).Str = "SYUORG";
      this.xlsxCreator1.Pos(7, dtpRow).Str = "SYDRQJ";
      this.xlsxCreator1.Pos(8, dtpRow).Str = "SYRMK1";
      this.xlsxCreator1.Pos(9, dtpRow).Str = "営業担当者";
      this.xlsxCreator1.Pos(10, dtpRow).Str = "アシスタント";

      //'データ
      foreach (dsSyreTo.dtXlsxHdRow wkRow in tmpT)
      {
        // The counter is advanced before writing, so data starts at row 1 under the header; three
        // orders fill rows 1 to 3.
        dtpRow += 1;

        this.xlsxCreator1.Pos(0, dtpRow).Str = "TD";
        this.xlsxCreator1.Pos(1, dtpRow).Str = wkRow.CDHANO;
        // A null column leaves its cell unwritten, so it stays blank in the sheet instead of
        // receiving an empty string.
        if (!wkRow.IsMTCCDNull()) this.xlsxCreator1.Pos(2, dtpRow).Str = wkRow.MTCCD;
        if (!wkRow.IsSELSNONull()) this.xlsxCreator1.Pos(3, dtpRow).Str = wkRow.SELSNO;
        if (!wkRow.IsORDKBNNull()) this.xlsxCreator1.Pos(4, dtpRow).Str = wkRow.ORDKBN;
        if (!wkRow.IsTITLENull()) this.xlsxCreator1.Pos(5, dtpRow).Str = wkRow.TITLE;
        if (!wkRow.IsSURYONull()) this.xlsxCreator1.Pos(6, dtpRow).Value = wkRow.SURYO;
        if (!wkRow.IsNHYTDTNull())
        {
          this.xlsxCreator1.Pos(7, dtpRow).Value = wkRow.NHYTDT;
          this.xlsxCreator1.Pos(7, dtpRow).Attr.Format = "yyy年MM月dd日";
        }
        if (!wkRow.IsBIKOUNull()) this.xlsxCreator1.Pos(8, dtpRow).Str = wkRow.BIKOU;
        if (!wkRow.IsEIGYONull()) this.xlsxCreator1.Pos(9, dtpRow).Str = wkRow.EIGYO;
        if (!wkRow.IsSPTANNull()) this.xlsxCreator1.Pos(10, dtpRow).Str = wkRow.SPTAN;
      }

      //'シート選択
      this.xlsxCreator1.SheetNo = 1;
      this.xlsxCreator1.SheetName = "F57420ZC";

      //'見出し行
      int i = 0;
      // Header for the detail sheet, columns 0 through 25.
      this.xlsxCreator1.Pos(0, i).Str = "SZEDUS";
      this.xlsxCreator1.Pos(1, i).Str = "SZEDBT";
      this.xlsxCreator1.Pos(2, i).Str = "SZEDLN";
      this.xlsxCreator1.Pos(3, i).Str = "SZSOQS";
      this.xlsxCreator1.Pos(4, i).Str = "SZDRQJ";
      this.xlsxCreator1.Pos(5, i).Str = "SZALPH";
      this.xlsxCreator1.Pos(6, i).Str = "納入先担当者";
      this.xlsxCreator1.Pos(7, i).Str = "SZADDZ";
      this.xlsxCreator1.Pos(8, i).Str = "SZADD1";
      this.xlsxCreator1.Pos(9, i).Str = "SZADD2";
      this.xlsxCreator1.Pos(10, i).Str = "SZPH1";
      this.xlsxCreator1.Pos(11, i).Str = "SZRMK";
      this.xlsxCreator1.Pos(12, i).Str = "SZALPHNM";
      this.xlsxCreator1.Pos(13, i).Str = "SZADZ1";
      this.xlsxCreator1.Pos(14, i).Str = "SZADD5";
      this.xlsxCreator1.Pos(15, i).Str = "SZADD6";
      this.xlsxCreator1.Pos(16, i).Str = "SZPH2";
      this.xlsxCreator1.Pos(17, i).Str = "SZUC08";
      this.xlsxCreator1.Pos(18, i).Str = "SZUC11";
      this.xlsxCreator1.Pos(19, i).Str = "SZVS01";
      this.xlsxCreator1.Pos(20, i).Str = "本盤・サンプル";
      this.xlsxCreator1.Pos(21, i).Str = "納入形態";
      this.xlsxCreator1.Pos(22, i).Str = "ハリフ支給";
      this.xlsxCreator1.Pos(23, i).Str = "返信FAX";
      this.xlsxCreator1.Pos(24, i).Str = "宅配指定";
      this.xlsxCreator1.Pos(25, i).Str = "数量確定";

      //'データ
      foreach (dsSyreTo.dtXlsxHdRow wkRow in tmpT)
      {
        // j is the line number within one order and restarts at each header row, while i keeps
        // counting across all orders; order A with two details and order B with one fill rows 1 to
        // 3, with column 2 holding 1, 2 and 1.
        int j = 0;
        // Details are fetched one order at a time by that order's CDHANO.
        dsPrj.dtXlsxDtDataTable tmpT1 = this.ms.GetXlsxDtData(this._auth, wkRow.CDHANO);
        foreach (dsPrj.dtXlsxDtRow wkRow1 in tmpT1)
        {
          j += 1;
          i += 1;

          this.xlsxCreator1.Pos(0, i).Str = "TD";
          this.xlsxCreator1.Pos(1, i).Str = wkRow1.CDHANO;
          this.xlsxCreator1.Pos(2, i).Long = j;
          if (!wkRow1.IsSURYONull()) this.xlsxCreator1.Pos(3, i).Long = wkRow1.SURYO;
          if (!wkRow1.IsNHYDTNull())
          {
            this.xlsxCreator1.Pos(4, i).Value = wkRow1.NHYDT;
            this.xlsxCreator1.Pos(4, i).Attr.Format = "yyy年MM月dd日";
          }
          if (!wkRow1.IsNYSAKINull()) this.xlsxCreator1.Pos(5, i).Str = wkRow1.NYSAKI;
          if (!wkRow1.IsOSTANTNull()) this.xlsxCreator1.Pos(6, i).Str = wkRow1.OSTANT;
          if (!wkRow1.IsOSYUBNNull()) this.xlsxCreator1.Pos(7, i).Str = wkRow1.OSYUBN;
          if (!wkRow1.IsOSADD1Null()) this.xlsxCreator1.Pos(8, i).Str = wkRow1.OSADD1;
          if (!wkRow1.IsOSADD2Null()) this.xlsxCreator1.Pos(9, i).Str = wkRow1.OSADD2;
          if (!wkRow1.IsOSTELNNull()) this.xlsxCreator1.Pos(10, i).Str = wkRow1.OSTELN;
          if (!wkRow1.IsBIKONull()) this.xlsxCreator1.Pos(11, i).Str = wkRow1.BIKO;
          if (!wkRow1.IsOMMEINull()) this.xlsxCreator1.Pos(12, i).Str = wkRow1.OMMEI;
          if (!wkRow1.IsOMYUBNNull()) this.xlsxCreator1.Pos(13, i).Str = wkRow1.OMYUBN;
          if (!wkRow1.IsOMADD1Null()) this.xlsxCreator1.Pos(14, i).Str = wkRow1.OMADD1;
          if (!wkRow1.IsOMADD2Null()) this.xlsxCreator1.Pos(15, i).Str = wkRow1.OMADD2;
          if (!wkRow1.IsOMTELNNull()) this.xlsxCreator1.Pos(16, i).Str = wkRow1.OMTELN;
          if (!wkRow1.IsPAYMNTNull()) this.xlsxCreator1.Pos(17, i).Long = wkRow1.PAYMNT;
          if (!wkRow1.IsCTMDENNull())
          {
            // The flag is written as "1" only when true; false and null both leave the cell blank.
            if (wkRow1.CTMDEN) this.xlsxCreator1.Pos(18, i).Str = "1";
          }
          if (!wkRow1.IsTIMESTNull()) this.xlsxCreator1.Pos(19, i).Long = wkRow1.TIMEST;
          if (!wkRow1.IsSYUBETNull()) this.xlsxCreator1.Pos(20, i).Str = wkRow1.SYUBET;
          if (!wkRow1.IsKEITAINull()) this.xlsxCreator1.Pos(21, i).Str = wkRow1.KEITAI;
          if (!wkRow1.IsHARIFUNull())
          {
            // Same rule for the two flags here: "有" only when true, blank otherwise.
            if (wkRow1.HARIFU) this.xlsxCreator1.Pos(22, i).Str = "有";
          }
          if (!wkRow1.IsRETFAXNull())
          {
            if (wkRow1.RETFAX) this.xlsxCreator1.Pos(23, i).Str = "有";
          }
          if (!wkRow1.IsTAKHAINull()) this.xlsxCreator1.Pos(24, i).Str = wkRow1.TAKHAI;
          if (!wkRow1.IsKRSURYNull()) this.xlsxCreator1.Pos(25, i).Str = wkRow1.KRSURY;
        }
      }

      //'シート選択
      this.xlsxCreator1.SheetNo = 2;
      this.xlsxCreator1.SheetName = "TDC専用";

      //'見出し行
      int tmpRow = 0;
      // Header for the per-order spec sheet, columns 0 through 51, filled by ExpTdData.
      this.xlsxCreator1.Pos(0, tmpRow).Str = "TD";
      this.xlsxCreator1.Pos(1, tmpRow).Str = "注文番号";
      this.xlsxCreator1.Pos(2, tmpRow).Str = "品種";
      this.xlsxCreator1.Pos(3, tmpRow).Str = "サイズ";
      this.xlsxCreator1.Pos(4, tmpRow).Str = "刻印指定";
      this.xlsxCreator1.Pos(5, tmpRow).Str = "販売先";

      this.xlsxCreator1.Pos(6, tmpRow).Str = "価格 マスタリング代";
      this.xlsxCreator1.Pos(7, tmpRow).Str = "価格 ディスク単価";
      this.xlsxCreator1.Pos(8, tmpRow).Str = "価格 セット代1";
      this.xlsxCreator1.Pos(9, tmpRow).Str = "価格 セット代2";
      this.xlsxCreator1.Pos(10, tmpRow).Str = "価格 セット代3";
      this.xlsxCreator1.Pos(11, tmpRow).Str = "価格 その他";
      this.xlsxCreator1.Pos(12, tmpRow).Str = "価格 運送代";

      this.xlsxCreator1.Pos(13, tmpRow).Str = "M/T 到着日";
      this.xlsxCreator1.Pos(14, tmpRow).Str = "M/T 支給方法";
      this.xlsxCreator1.Pos(15, tmpRow).Str = "M/T 支給メディア";
      this.xlsxCreator1.Pos(16, tmpRow).Str = "M/T 確認ディスク提出";
      this.xlsxCreator1.Pos(17, tmpRow).Str = "M/T 確認内容";

      this.xlsxCreator1.Pos(18, tmpRow).Str = "L/F 到着日";
      this.xlsxCreator1.Pos(19, tmpRow).Str = "L/F 支給方法";
      this.xlsxCreator1.Pos(20, tmpRow).Str = "共通L/F";
      this.xlsxCreator1.Pos(21, tmpRow).Str = "共通L/F品番";
      this.xlsxCreator1.Pos(22, tmpRow).Str = "L/F サンプル表示";
      this.xlsxCreator1.Pos(23, tmpRow).Str = "L/F サンプル表示 DIC";
      this.xlsxCreator1.Pos(24, tmpRow).Str = "L/F サンプル表記";
      this.xlsxCreator1.Pos(25, tmpRow).Str = "L/F シルクスクリーン";
      this.xlsxCreator1.Pos(26, tmpRow).Str = "L/F 1版目DIC";
      this.xlsxCreator1.Pos(27, tmpRow).Str = "L/F 2版目DIC";
      this.xlsxCreator1.Pos(28, tmpRow).Str = "L/F 3版目DIC";
      this.xlsxCreator1.Pos(29, tmpRow).Str = "L/F 4版目DIC";
      this.xlsxCreator1.Pos(30, tmpRow).Str = "L/F その他";
      this.xlsxCreator1.Pos(31, tmpRow).Str = "オフセット";
      this.xlsxCreator1.Pos(32, tmpRow).Str = "下地色";

      this.xlsxCreator1.Pos(33, tmpRow).Str = "確認ディスク 提出枚数";
      this.xlsxCreator1.Pos(34, tmpRow).Str = "確認ディスク 進行";
      this.xlsxCreator1.Pos(35, tmpRow).Str = "確認ディスク 納期";
      this.xlsxCreator1.Pos(36, tmpRow).Str = "確認ディスク 提出先";

      this.xlsxCreator1.Pos(37, tmpRow).Str = "組立仕様 印刷物到着日";
      this.xlsxCreator1.Pos(38, tmpRow).Str = "組立仕様 印刷物1";
      this.xlsxCreator1.Pos(39, tmpRow).Str = "組立仕様 印刷物2";
      this.xlsxCreator1.Pos(40, tmpRow).Str = "組立仕様 印刷物3";
      this.xlsxCreator1.Pos(41, tmpRow).Str = "組立仕様 印刷物4";
      this.xlsxCreator1.Pos(42, tmpRow).Str = "組立仕様 印刷物5";
      this.xlsxCreator1.Pos(43, tmpRow).Str = "組立仕様 サンプルAC";
      this.xlsxCreator1.Pos(44, tmpRow).Str = "組立仕様 ディスク向き";
      this.xlsxCreator1.Pos(45, tmpRow).Str = "組立仕様 ケース向き";
      this.xlsxCreator1.Pos(46, tmpRow).Str = "組立仕様 フロント向き";
      this.xlsxCreator1.Pos(47, tmpRow).Str = "組立仕様 ケース";
      this.xlsxCreator1.Pos(48, tmpRow).Str = "組立仕様 トレイ";
      this.xlsxCreator1.Pos(49, tmpRow).Str = "組立仕様 包装";
      this.xlsxCreator1.Pos(50, tmpRow).Str = "組立仕様 ダンボール";
      this.xlsxCreator1.Pos(51, tmpRow).Str = "組立仕様 ダンボール入数";

      //'データ
      foreach (dsSyreTo.dtXlsxHdRow wkRow in tmpT)
      {
        // The row advances for every order even when ExpTdData writes nothing, so row k here
        // always belongs to the k-th order on the first sheet.
        tmpRow += 1;
        ExpTdData(wkRow.CDHANO, tmpRow);
      }
    }

    /// <summary>
    /// Fills one row of the spec sheet from the first row the service returns for the order; any
    /// further rows are ignored, and when none come back the row is left entirely empty, including
    /// the "TD" and order number cells.
    /// </summary>
    private void ExpTdData(string CDHANO, int Idx)
    {
      dsPrj.dtXlsxTdDataTable tmpT1 = this.ms.GetXlsxTdData(this._auth, CDHANO);
      if (tmpT1.Count < 1) return;

      dsPrj.dtXlsxTdRow wkRow = tmpT1[0];

      this.xlsxCreator1.Pos(0, Idx).Str = "TD";
      this.xlsxCreator1.Pos(1, Idx).Str = CDHANO;
      if (!wkRow.IsMEDIANull()) this.xlsxCreator1.Pos(2, Idx).Str = wkRow.MEDIA;
      if (!wkRow.IsSIZENull()) this.xlsxCreator1.Pos(3, Idx).Str = wkRow.SIZE;
      if (!wkRow.IsKOKINSNull()) this.xlsxCreator1.Pos(4, Idx).Str = wkRow.KOKINS;
      // Written only when all three parts are present; codes "123" and "45" with a name give
      // "123-45 name".
      if (!wkRow.IsTOKCD1Null() && !wkRow.IsTOKCD2Null() && !wkRow.IsTOKMEINull()) this.xlsxCreator1.Pos(5, Idx).Str = wkRow.TOKCD1 + "-" + wkRow.TOKCD2 + " " + wkRow.TOKMEI;

      if (!wkRow.IsKAKGAK1Null()) this.xlsxCreator1.Pos(6, Idx).Value = wkRow.KAKGAK1;
      if (!wkRow.IsKAKGAK2Null()) this.xlsxCreator1.Pos(7, Idx).Value = wkRow.KAKGAK2;
      if (!wkRow.IsKAKGAK3Null()) this.xlsxCreator1.Pos(8, Idx).Value = wkRow.KAKGAK3;
      if (!wkRow.IsKAKGAK4Null()) this.xlsxCreator1.Pos(9, Idx).Value = wkRow.KAKGAK4;
      if (!wkRow.IsKAKGAK5Null()) this.xlsxCreator1.Pos(10, Idx).Value = wkRow.KAKGAK5;
      if (!wkRow.IsKAKGAK6Null()) this.xlsxCreator1.Pos(11, Idx).Value = wkRow.KAKGAK6;
      if (!wkRow.IsKAKGAK7Null()) this.xlsxCreator1.Pos(12, Idx).Value = wkRow.KAKGAK7;

      if (!wkRow.IsMSINDTNull())
      {
        // Built as text rather than a date value, so the optional time text can be appended after
        // a space; the "M" and "d" specifiers are not zero-padded.
        string sDate = wkRow.MSINDT.ToString("yyy年M月d日");
        if (!wkRow.IsMSINTMNull()) sDate = sDate + " " + wkRow.MSINTM;
        this.xlsxCreator1.Pos(13, Idx).Str = sDate;
      }

      if (!wkRow.IsMSINKBNull()) this.xlsxCreator1.Pos(14, Idx).Str = wkRow.MSINKB;

      // The extra text is appended in parentheses only when it is non-null and not blank after
      // Trim; FORMAT "X" with FMTOTH "Y" gives "X ( Y )", while FMTOTH of only spaces gives "X".
      if (!wkRow.IsFORMATNull())
      {
        if (wkRow.IsFMTOTHNull() == true)
        {
          this.xlsxCreator1.Pos(15, Idx).Str = wkRow.FORMAT;
        }
        else if (wkRow.FMTOTH.Trim().Length > 0)
        {
          this.xlsxCreator1.Pos(15, Idx).Str = wkRow.FORMAT + " ( " + wkRow.FMTOTH + " )";
        }
        else
        {
          this.xlsxCreator1.Pos(15, Idx).Str = wkRow.FORMAT;
        }
      }
      if (!wkRow.IsDSK_HOUHOUNull()) this.xlsxCreator1.Pos(16, Idx).Str = wkRow.DSK_HOUHOU;
      if (!wkRow.IsDSK_KAKNINNull()) this.xlsxCreator1.Pos(17, Idx).Str = wkRow.DSK_KAKNIN;

      if (!wkRow.IsLBL_INDATENull())
      {
        string sDate = wkRow.LBL_INDATE.ToString("yyy年M月d日");
        if (!wkRow.IsLBL_INTIMENull()) sDate = sDate + " " + wkRow.LBL_INTIME;
        this.xlsxCreator1.Pos(18, Idx).Str = sDate;
      }
      if (!wkRow.IsLBL_INKUBNNull()) this.xlsxCreator1.Pos(19, Idx).Str = wkRow.LBL_INKUBN;
      // The film number in column 21 is written only when the flag is true; with the flag false or
      // null it is left out even if present.
      if (!wkRow.IsLBL_LBLFLMNull())
      {
        if (wkRow.LBL_LBLFLM)
        {
          this.xlsxCreator1.Pos(20, Idx).Str = "有";
          if (!wkRow.IsLBL_FLMBANNull()) this.xlsxCreator1.Pos(21, Idx).Str = wkRow.LBL_FLMBAN;
        }
      }
      // Likewise, the two sample detail columns are filled only when the sample flag is true.
      if (!wkRow.IsLBL_DSPSMPNull())
      {
        if (wkRow.LBL_DSPSMP)
        {
          this.xlsxCreator1.Pos(22, Idx).Str = "有";
          if (!wkRow.IsLBL_DSPDSKNull()) this.xlsxCreator1.Pos(23, Idx).Str = wkRow.LBL_DSPDSK;
          if (!wkRow.IsLBL_DSPNAINull()) this.xlsxCreator1.Pos(24, Idx).Str = wkRow.LBL_DSPNAI;
        }
      }
      if (!wkRow.IsLBL_SLKSCRNull()) this.xlsxCreator1.Pos(25, Idx).Str = wkRow.LBL_SLKSCR;
      if (!wkRow.IsLBL_DISK1Null()) this.xlsxCreator1.Pos(26, Idx).Str = wkRow.LBL_DISK1;
      if (!wkRow.IsLBL_DISK2Null()) this.xlsxCreator1.Pos(27, Idx).Str = wkRow.LBL_DISK2;
      if (!wkRow.IsLBL_DISK3Null()) this.xlsxCreator1.Pos(28, Idx).Str = wkRow.LBL_DISK3;
      if (!wkRow.IsLBL_DISK4Null()) this.xlsxCreator1.Pos(29, Idx).Str = wkRow.LBL_DISK4;
      if (!wkRow.IsLBL_OTHERNull()) this.xlsxCreator1.Pos(30, Idx).Str = wkRow.LBL_OTHER;
      if (!wkRow.IsLBL_OFFSETNull()) this.xlsxCreator1.Pos(31, Idx).Str = wkRow.LBL_OFFSET;
      if (!wkRow.IsLBL_BAKCOLNull()) this.xlsxCreator1.Pos(32, Idx).Str = wkRow.LBL_BAKCOL;

      if (!wkRow.IsDSK_MAISUUNull()) this.xlsxCreator1.Pos(33, Idx).Long = wkRow.DSK_MAISUU;
      if (!wkRow.IsDSK_SINKOUNull()) this.xlsxCreator1.Pos(34, Idx).Str = wkRow.DSK_SINKOU;
      // Unlike the other date cells, the format on column 35 is applied whether or not a date was
      // written.
      if (!wkRow.IsDSK_NHDATENull()) this.xlsxCreator1.Pos(35, Idx).Value = wkRow.DSK_NHDATE;
      this.xlsxCreator1.Pos(35, Idx).Attr.Format = "yyy年M月d日";
      if (!wkRow.IsDSK_OUTADDNull()) this.xlsxCreator1.Pos(36, Idx).Str = wkRow.DSK_OUTADD;

      if (!wkRow.IsSPC_PRINDTNull())
      {
        string sDate = wkRow.SPC_PRINDT.ToString("yyy年M月d日");
        if (!wkRow.IsSPC_PRINTMNull()) sDate = sDate + " " + wkRow.SPC_PRINTM;
        this.xlsxCreator1.Pos(37, Idx).Str = sDate;
      }

      if (!wkRow.IsSPC_PRINT1Null()) this.xlsxCreator1.Pos(38, Idx).Str = wkRow.SPC_PRINT1;
      if (!wkRow.IsSPC_PRINT2Null()) this.xlsxCreator1.Pos(39, Idx).Str = wkRow.SPC_PRINT2;
      if (!wkRow.IsSPC_PRINT3Null()) this.xlsxCreator1.Pos(40, Idx).Str = wkRow.SPC_PRINT3;
      if (!wkRow.IsSPC_PRINT4Null()) this.xlsxCreator1.Pos(41, Idx).Str = wkRow.SPC_PRINT4;
      if (!wkRow.IsSPC_PRINT5Null()) this.xlsxCreator1.Pos(42, Idx).Str = wkRow.SPC_PRINT5;
      if (!wkRow.IsSPC_SPCACNull()) this.xlsxCreator1.Pos(43, Idx).Str = wkRow.SPC_SPCAC;
      if (!wkRow.IsSPC_DSKSETNull()) this.xlsxCreator1.Pos(44, Idx).Str = wkRow.SPC_DSKSET;
      if (!wkRow.IsSPC_CASSPCNull()) this.xlsxCreator1.Pos(45, Idx).Str = wkRow.SPC_CASSPC;
      if (!wkRow.IsSPC_FRTSPCNull()) this.xlsxCreator1.Pos(46, Idx).Str = wkRow.SPC_FRTSPC;

      // Each of the next four cells joins the main value and its optional extra text with a single
      // space, and stays blank when the main value is null.
      if (!wkRow.IsSPC_CASENull())
      {
        string tmpV = wkRow.SPC_CASE;
        if (!wkRow.IsSPC_CASOTRNull()) tmpV = tmpV + " " + wkRow.SPC_CASOTR;
        this.xlsxCreator1.Pos(47, Idx).Str = tmpV;
      }
      if (!wkRow.IsSPC_TRAYNull())
      {
        string tmpV = wkRow.SPC_TRAY;
        if (!wkRow.IsSPC_TRYOTRNull()) tmpV = tmpV + " " + wkRow.SPC_TRYOTR;
        this.xlsxCreator1.Pos(48, Idx).Str = tmpV;
      }
      if (!wkRow.IsSPC_PKGINGNull())
      {
        string tmpV = wkRow.SPC_PKGING;
        if (!wkRow.IsSPC_PKGOTRNull()) tmpV = tmpV + " " + wkRow.SPC_PKGOTR;
        this.xlsxCreator1.Pos(49, Idx).Str = tmpV;
      }
      if (!wkRow.IsSPC_OUTERNull())
      {
        string tmpV = wkRow.SPC_OUTER;
        if (!wkRow.IsSPC_OUTOTRNull()) tmpV = tmpV + " " + wkRow.SPC_OUTOTR;
        this.xlsxCreator1.Pos(50, Idx).Str = tmpV;
      }
      if (!wkRow.IsSPC_OUTIRSNull()) this.xlsxCreator1.Pos(51, Idx).Long = wkRow.SPC_OUTIRS;
    }
  }
}
