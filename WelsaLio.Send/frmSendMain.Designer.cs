using System.ComponentModel;
using System.Windows.Forms;

namespace WelsaLio.Send
{
  partial class frmSendMain
  {
    /// <summary> 
    /// 必要なデザイナー変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows フォーム デザイナーで生成されたコード

    /// <summary> 
    /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
    /// コード エディターで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSendMain));
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.tsslCnt1 = new System.Windows.Forms.ToolStripStatusLabel();
      this.bsHd = new System.Windows.Forms.BindingSource(this.components);
      this.dsSyreTo = new WelsaLio.dsSyreTo();
      this.btnClose = new System.Windows.Forms.Button();
      this.ReRead = new System.Windows.Forms.Button();
      this.btn実行 = new System.Windows.Forms.Button();
      this.tdbHd = new C1.Win.C1TrueDBGrid.C1TrueDBGrid();
      this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
      this.xlsxCreator1 = new JalvoRia.ExcelCreator.Creator(this.components);
      this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
      this.statusStrip1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.bsHd)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dsSyreTo)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tdbHd)).BeginInit();
      this.SuspendLayout();
      // 
      // statusStrip1
      // 
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslCnt1});
      this.statusStrip1.Location = new System.Drawing.Point(0, 680);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Size = new System.Drawing.Size(984, 22);
      this.statusStrip1.TabIndex = 0;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // tsslCnt1
      // 
      this.tsslCnt1.Name = "tsslCnt1";
      this.tsslCnt1.Size = new System.Drawing.Size(0, 17);
      // 
      // bsHd
      // 
      this.bsHd.DataMember = "dtXlsxHd";
      this.bsHd.DataSource = this.dsSyreTo;
      this.bsHd.ListChanged += new System.ComponentModel.ListChangedEventHandler(this.bsHd_ListChanged);
      // 
      // dsSyreTo
      // 
      this.dsSyreTo.DataSetName = "dsSyreTo";
      this.dsSyreTo.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
      // 
      // btnClose
      // 
      this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnClose.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.btnClose.Location = new System.Drawing.Point(872, 647);
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new System.Drawing.Size(100, 30);
      this.btnClose.TabIndex = 6;
      this.btnClose.Text = "閉じる";
      this.btnClose.UseVisualStyleBackColor = true;
      this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
      // 
      // ReRead
      // 
      this.ReRead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.ReRead.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.ReRead.Location = new System.Drawing.Point(118, 647);
      this.ReRead.Name = "ReRead";
      this.ReRead.Size = new System.Drawing.Size(120, 30);
      this.ReRead.TabIndex = 5;
      this.ReRead.Text = "最新の情報に更新";
      this.ReRead.UseVisualStyleBackColor = true;
      this.ReRead.Click += new System.EventHandler(this.ReRead_Click);
      // 
      // btn実行
      // 
      this.btn実行.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btn実行.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.btn実行.Location = new System.Drawing.Point(12, 647);
      this.btn実行.Name = "btn実行";
      this.btn実行.Size = new System.Drawing.Size(100, 30);
      this.btn実行.TabIndex = 4;
      this.btn実行.Text = "実行";
      this.btn実行.UseVisualStyleBackColor = true;
      this.btn実行.Click += new System.EventHandler(this.btn実行_Click);
      // 
      // tdbHd
      // 
      this.tdbHd.AllowUpdate = false;
      this.tdbHd.AlternatingRows = true;
      this.tdbHd.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.tdbHd.CaptionHeight = 16;
      this.tdbHd.DataSource = this.bsHd;
      this.tdbHd.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.tdbHd.GroupByCaption = "列でグループ化するには、ここに列ヘッダをドラッグします。";
      this.tdbHd.Images.Add((System.Drawing.Image)(resources.GetObject("tdbHd.Images")));
      this.tdbHd.Location = new System.Drawing.Point(12, 32);
      this.tdbHd.Name = "tdbHd";
      this.tdbHd.PreviewInfo.Caption = "印刷プレビューウィンドウ";
      this.tdbHd.PreviewInfo.Location = new System.Drawing.Point(0, 0);
      this.tdbHd.PreviewInfo.Size = new System.Drawing.Size(0, 0);
      this.tdbHd.PreviewInfo.ZoomFactor = 75D;
      this.tdbHd.PrintInfo.MeasurementDevice = C1.Win.C1TrueDBGrid.PrintInfo.MeasurementDeviceEnum.Printer;
      this.tdbHd.PrintInfo.MeasurementPrinterName = null;
      this.tdbHd.RowHeight = 14;
      this.tdbHd.Size = new System.Drawing.Size(960, 609);
      this.tdbHd.TabIndex = 7;
      this.tdbHd.Text = "c1TrueDBGrid1";
      this.tdbHd.UseCompatibleTextRendering = false;
      this.tdbHd.PropBag = resources.GetString("tdbHd.PropBag");
      // 
      // folderBrowserDialog1
      // 
      this.folderBrowserDialog1.Description = "保存先の指定";
      // 
      // xlsxCreator1
      // 
      this.xlsxCreator1.ChangeNameAddressMode = false;
      this.xlsxCreator1.ChangeRefSheetAddressMode = false;
      this.xlsxCreator1.DrawTextLinkMode = false;
      this.xlsxCreator1.ExcelFileType = JalvoRia.ExcelCreator.ExcelFileType.ExcelXml;
      this.xlsxCreator1.TemporaryPath = "";
      // 
      // saveFileDialog1
      // 
      this.saveFileDialog1.DefaultExt = "xlsx";
      this.saveFileDialog1.FileName = "TD発注データ";
      this.saveFileDialog1.Filter = "Microsoft Office Excel ブック|*.xlsx";
      this.saveFileDialog1.Title = "保存先の指定";
      // 
      // frmSendMain
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(984, 702);
      this.Controls.Add(this.tdbHd);
      this.Controls.Add(this.btnClose);
      this.Controls.Add(this.ReRead);
      this.Controls.Add(this.btn実行);
      this.Controls.Add(this.statusStrip1);
      this.MinimumSize = new System.Drawing.Size(800, 600);
      this.Name = "frmSendMain";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "発注データ ダウンロード";
      this.Load += new System.EventHandler(this.frmSendMain_Load);
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.bsHd)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dsSyreTo)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tdbHd)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private StatusStrip statusStrip1;
    private ToolStripStatusLabel tsslCnt1;
    private BindingSource bsHd;
    private Button btnClose;
    private Button ReRead;
    private Button btn実行;
    private C1.Win.C1TrueDBGrid.C1TrueDBGrid tdbHd;
    private dsSyreTo dsSyreTo;
    private FolderBrowserDialog folderBrowserDialog1;
    private JalvoRia.ExcelCreator.Creator xlsxCreator1;
    private SaveFileDialog saveFileDialog1;
  }
}
