namespace JalvoRia.ExcelCreator
{
    using Design;
    using Properties;
    using Xls;
    using Xlsx;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using Charting = JalvoRia.Charting;

    /// <summary>
    /// ExcelCreatorクラス
    /// オブジェクト名 = Creator
    /// </summary>
    [ToolboxBitmap(typeof(Creator), "Creator.16.v12.bmp")]
    public class Creator : Component
    {
        /// <summary>
        /// コンポーネント内部値保持
        /// </summary>
        const string companyName = "JalvoRia Co., Ltd.";
        string productName = Product.ProductName;
        /// <summary>
        /// Workbook engine that every forwarding member talks to. It is created only in Initialize
        /// and only outside design mode, so in a designer it stays null.
        /// </summary>
        CoreComponent coreComponent;

        /// <summary>
        /// Most recent HTML renderer. It is rebuilt by each HTML-producing close and by
        /// GetHtmlText, read by TableSize, and released in Dispose.
        /// </summary>
        HtmlCreator htmlCreator;

        /// <summary>
        /// Holds the int value of the EditMode enum. The value 2 makes every HTML path fall back to
        /// all defined names of the book when namedCells is null or empty.
        /// </summary>
        int editMode = 0;
        /// <summary>
        /// HTML layout settings that are copied into each new HtmlCreator. tableScale starts at
        /// 100, pageZoom and dateFormat at 0, and tableMargin at a Rectangle whose X is 1 and whose
        /// other members are 0.
        /// </summary>
        int tableScale = 100;
        int pageZoom = 0;
        Rectangle tableMargin = new Rectangle(1, 0, 0, 0);
        int dateFormat = 0;
        /// <summary>
        /// Defined names whose ranges are handed to the HTML renderer as rectangles. When editMode
        /// is 2 and this is null or empty, an HTML close overwrites it with every range name of the
        /// current book, and that filled list is kept for later calls.
        /// </summary>
        string[] namedCells = null;
        /// <summary>
        /// Sheet list handed unchanged to HtmlCreator.RefSheets in every HTML path.
        /// </summary>
        string[] refSheets = null;
        /// <summary>
        /// Recalculation flag for HTML output only; the PDF side uses pdfReCalcValue instead.
        /// </summary>
        bool reCalcValue = false;
        /// <summary>
        /// Upper cell limit for rendering, (-1,-1) by default. The public setter keeps a new point
        /// only when both coordinates are at least -1, so a point such as (5,-3) is ignored. The
        /// value goes to PdfCreator and to the file-name HTML paths.
        /// </summary>
        Point limitCellPosition = new Point(-1, -1);
        /// <summary>
        /// Color.Empty by default and passed as-is to HtmlCreator.ErrorFormulaCellColor.
        /// </summary>
        Color errorFormulaCellColor = Color.Empty;
        string imagePath = "";

        /// <summary>
        /// Only stored and returned by the ScaleMode property here. The initial value matches the
        /// DefaultValue attribute on that property so the designer does not serialize it.
        /// </summary>
        ScaleMode scaleMode = ScaleMode.SMART_SHRINK_TO_FIT;
        /// <summary>
        /// Copied to PdfCreator.DoubleMode. The DoubleMode property reads and writes it directly.
        /// </summary>
        bool doubleMode = false;
        /// <summary>
        /// Reapplied to the core after every create and open call, so each new book gets whatever
        /// value was last set through ChangeNameAddressMode, whatever state the core was in before.
        /// </summary>
        bool changeNameAddressMode = true;

        /// <summary>
        /// PDF document metadata. Title, application and producer start as the product name, author
        /// starts as the companyName constant, and subject is empty; SetPdfOption copies all of
        /// them into the renderer.
        /// </summary>
        string pdfTitle = Product.ProductName;
        string pdfAuthor = companyName;
        string pdfSubject = "";
        string pdfApplication = Product.ProductName;
        string pdfProducer = Product.ProductName;
        /// <summary>
        /// Null until set. The internal setter stores a copy of the caller's array.
        /// </summary>
        string[] pdfEmbedFonts;
        /// <summary>
        /// Defaults to PNG. Together with the two quality values below it is passed unchanged to
        /// PdfCreator.
        /// </summary>
        ImageType pdfImageType = ImageType.PNG;
        int pdfQuality = 960;
        int pdfPatternQuality = 96;
        /// <summary>
        /// Both flags start true and reach the renderer as IsReplaceYenSign and
        /// ApplyConditionalFormat.
        /// </summary>
        bool isReplaceYenSign = true;
        bool applyConditionalFormat = true;

        /// <summary>
        /// HTML document type, script folder and title defaults, copied into each HtmlCreator
        /// before it renders.
        /// </summary>
        DocType docType = DocType.HTML5;
        string scriptPath = "./Scripts/";
        string htmlTitle = Product.ProductName;

        /// <summary>
        /// Local mirror of the last sheet index set through SheetNo. Canvas images are tagged with
        /// it, and the HTML-producing closes write it back to the core after SetDemo has moved the
        /// current sheet.
        /// </summary>
        int sheetNo;
        /// <summary>
        /// Rebuilt before every close that can render a PDF. For Xls it holds one AlignWithMargins
        /// value per sheet in sheet order; for Xlsx it stays empty. It is then handed to
        /// PdfCreator.
        /// </summary>
        List<bool> alignWithMarginsList;
        /// <summary>
        /// Container created by InitializeComponent in both constructors. Dispose checks it before
        /// releasing the core and the HTML renderer.
        /// </summary>
        IContainer components;

        /// <summary>
        /// Internal access to the engine for internal code that holds a reference to this Creator.
        /// </summary>
        internal CoreComponent CoreComponent => coreComponent;

        /// <summary>
        /// Handle returned by the non-Ex create, read and open calls, with -1 meaning none. Each
        /// non-Ex close returns at once when it is negative and resets it to -1 before doing any
        /// work, so a second close of the same book does nothing.
        /// </summary>
        int hBook = -1;

        /// <summary>
        /// Creator クラスの新しいインスタンスを初期化します。
        /// </summary>
        public Creator()
        {
            // Builds the components container first; Initialize and Dispose rely on it.
            InitializeComponent();
            // A component has no site during construction unless a container has given it one, so
            // DesignMode is normally false here and the engine, the wrappers and the license key
            // are set up.
            if (!DesignMode)
            {
                Initialize();
            }
        }

        /// <summary>
        /// コンテナを指定して Creator クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="container">コンポーネントを追加するコンテナ</param>
        public Creator(IContainer container)
        {
            // Adding to the container first can give this component a site. Under a designer,
            // DesignMode is then true at the check below and no engine is created.
            container.Add(this);
            InitializeComponent();
            if (!DesignMode)
            {
                Initialize();
            }
        }

        /// <summary>
        /// Write-only internal setters. Their values sit in the fields until SetPdfOption copies
        /// them into a PdfCreator during a close.
        /// </summary>
        internal string PdfTitle { set => pdfTitle = value; }

        internal string PdfAuthor { set => pdfAuthor = value; }

        internal string PdfSubject { set => pdfSubject = value; }

        internal string PdfApplication { set => pdfApplication = value; }

        internal string PdfProducer { set => pdfProducer = value; }

        internal ImageType PdfImageType { set => pdfImageType = value; }

        internal string[] PdfEmbedFonts
        {
            set
            {
                // A null value clears the setting. Otherwise the array is copied, so later edits
                // to the caller's array do not reach the next PDF.
                pdfEmbedFonts = null;
                if (value != null)
                {
                    pdfEmbedFonts = new string[value.Length];
                    value.CopyTo(pdfEmbedFonts, 0);
                }
            }
        }

        internal int PdfQuality
        {
            // Stored unchanged and passed to PdfCreator.PdfQuality; no range is checked here.
            set => pdfQuality = value;
        }

        internal int PdfPatternQuality
        {
            set => pdfPatternQuality = value;
        }

        internal bool PdfIsReplaceYenSign
        {
            set => isReplaceYenSign = value;
        }

        /// <summary>
        /// The owner and user passwords are stored as given and passed to the renderer together
        /// with the encryption type.
        /// </summary>
        string pdfOwnerPassword;
        internal string PdfOwnerPassword
        {
            set => pdfOwnerPassword = value;
        }

        string pdfUserPassword;
        internal string PdfUserPassword
        {
            set => pdfUserPassword = value;
        }

        /// <summary>
        /// Encryption type defaults to RC4_128 and applies together with the passwords above.
        /// </summary>
        PdfEncryptionType pdfEncryptionType = PdfEncryptionType.RC4_128;
        internal PdfEncryptionType PdfEncryptionType
        {
            set => pdfEncryptionType = value;
        }

        /// <summary>
        /// Permission set copied as-is to PdfCreator.PdfPermit; it is unset until assigned.
        /// </summary>
        PdfPermit pdfPermit;
        internal PdfPermit PdfPermit
        {
            set => pdfPermit = value;
        }
            
        string[][] pdfEudcFiles;
        internal string[][] PdfEUDCFiles
        {
            set
            {
                // Only the outer array is copied. CopyTo copies the inner array references, so the
                // inner string arrays are still shared with the caller.
                pdfEudcFiles = null;
                if (value != null)
                {
                    pdfEudcFiles = new string[value.Length][];
                    value.CopyTo(pdfEudcFiles, 0);
                }
            }
        }

        /// <summary>
        /// Flag passed to PdfCreator.PdfIsRegacyFontStyle; it is also readable internally.
        /// </summary>
        bool isRegacyFontStyle;
        internal bool PdfIsRegacyFontStyle
        {
            get => isRegacyFontStyle;
            set => isRegacyFontStyle = value;
        }

        /// <summary>
        /// Print-area and print-title flags reach the renderer as ApplyPrintArea and
        /// ApplyPrintTitle.
        /// </summary>
        bool applyPrintArea;
        internal bool ApplyPrintArea
        {
            set => applyPrintArea = value;
        }

        bool applyPrintTitle;
        internal bool ApplyPrintTitle
        {
            set => applyPrintTitle = value;
        }

        /// <summary>
        /// Passed as the second constructor argument of each PdfCreator built during a close.
        /// </summary>
        StreamMode pdfStreamMode;
        internal StreamMode PdfStreamMode
        {
            set => pdfStreamMode = value;
        }

        /// <summary>
        /// Passed to PdfCreator.ApplyFormula. It is separate from reCalcValue, which affects HTML
        /// only.
        /// </summary>
        bool pdfReCalcValue;
        internal bool PdfReCalcValue
        {
            get => pdfReCalcValue;
            set => pdfReCalcValue = value;
        }

        /// <summary>
        /// Readable and writable flag copied to the renderer property of the same name.
        /// </summary>
        bool pdfCreateFileWithoutSignature;
        internal bool PdfCreateFileWithoutSignature
        {
            get => pdfCreateFileWithoutSignature;
            set => pdfCreateFileWithoutSignature = value;
        }

        /// <summary>
        /// Signature settings. SetPdfOption hands the renderer the result of PdfSignature.Copy
        /// instead of this instance, and the internal getter exposes this instance so callers can
        /// fill it before closing.
        /// </summary>
        PdfSignature pdfSignature = new PdfSignature();

        internal PdfSignature PdfSignature => pdfSignature;

        /// <summary>
        /// Enum values are stored as ints because HtmlCreator takes EditMode and DateFomart as int.
        /// </summary>
        internal EditMode EditMode { set => editMode = ((int)value); }

        internal int TableScale { set => tableScale = value; }

        internal int PageZoom { set => pageZoom = value; }

        internal Rectangle TableMargin { set => tableMargin = value; }

        internal DateFormat DateFormat { set => dateFormat = ((int)value); }
            
        internal string[] NamedCells { set => namedCells = value; }

        internal string[] RefSheets { set => refSheets = value; }

        /// <summary>
        /// Returns an empty Size until some HTML output has created htmlCreator. After that it
        /// returns the size reported by the most recent renderer.
        /// </summary>
        internal Size TableSize
        {
            get
            {
                if (htmlCreator == null)
                {
                    return new Size();
                }
                return htmlCreator.TableSize;
            }
        }

        internal bool ReCalcValue
        {
            get => reCalcValue;
            set => reCalcValue = value;
        }

        /// <summary>
        /// Write-only. The color reaches output only through HtmlCreator.ErrorFormulaCellColor.
        /// </summary>
        internal Color ErrorFormulaCellColor
        {
            set => errorFormulaCellColor = value;
        }

        internal string ImagePath { set => imagePath = value; }

        internal DocType DocType
        {
            set => docType = value;
        }

        internal string ScriptPath
        {
            set => scriptPath = value;
        }

        internal string HtmlTitle
        {
            set => htmlTitle = value;
        }

        /// <summary>
        /// Extra header lines collected by AddHeader. Every HTML path passes the list to the
        /// renderer and then clears it, so the headers apply to one HTML output only.
        /// </summary>
        private List<string> htmlHeader = new List<string>();
        internal void AddHeader(string header)
        {
            htmlHeader.Add(header);
        }

        /// <summary>
        /// ExcelCreator のエラー情報を通知するイベント
        /// </summary>
        public event CreatorErrorEventHandler Error;
        /// <summary>
        /// ExcelCreatorエラー情報イベント
        /// </summary>
        /// <param name="e">エラー情報（引数）</param>
        protected virtual void OnError(CreatorErrorEventArgs e)
        {
            // With no subscribers the null-conditional call does nothing.
            Error?.Invoke(this, e);
        }

        /// <summary>
        /// Central error sink used after almost every forwarding call. errorNo always holds the
        /// last reported status, so a NO_ERROR report silently replaces an earlier error without
        /// raising Error.
        /// </summary>
        internal void SetError(ErrorNo errorNo)
        {
            this.errorNo = errorNo;
            // Only real errors are raised. A listener therefore sees each failing step separately,
            // even when a later SetError in the same method overwrites errorNo.
            if (errorNo != ErrorNo.NO_ERROR)
            {
                var e = new CreatorErrorEventArgs(errorNo);
                OnError(e);
            }
        }

        /// <summary>
        /// ExcelCreator のページ作成完了を通知するイベント
        /// </summary>
        public event CreatorProgressEventHandler Progress;

        /// <summary>
        /// ExcelCreator ページ作成完了 通知のイベント
        /// </summary>
        /// <param name="e">進捗情報（引数）</param>
        protected virtual void OnProgress(CreatorProgressEventArgs e)
        {
            // Raised once per page saved by the PDF or image renderer.
            Progress?.Invoke(this, e);
        }

        /// <summary>
        /// Relays each saved PDF page to Progress. If a handler sets Stop on the relayed args, that
        /// is pushed back into the renderer's args. Stop is only ever turned on here, never off, so
        /// a stop that the renderer already requested stays.
        /// </summary>
        void view_PdfPageSaved(object sender, PDFPageSavedEventArgs e)
        {
            // The renderer's current Stop value is passed in, so handlers can see whether a stop
            // is already pending.
            var e2 = new CreatorProgressEventArgs(ProgressType.PDF, e.PageNumber, e.TotalPage, e.Stop);
            OnProgress(e2);
            if (e2.Stop)
            {
                e.Stop = true;
            }
        }

        /// <summary>
        /// Same relay for page images. It also reports ProgressType.PDF and adds the rendered page
        /// image, so Progress handlers can only tell the two apart by the image argument.
        /// </summary>
        void view_ImagePageSaved(object sender, ImagePageSavedEventArgs e)
        {
            var e2 = new CreatorProgressEventArgs(ProgressType.PDF, e.PageNumber, e.TotalPage, e.Stop, e.Image);
            OnProgress(e2);
            if (e2.Stop)
            {
                e.Stop = true;
            }
        }

        /// <summary>
        /// Queues an image to be drawn over the sheet when a PDF is rendered. The anchor cell is
        /// the core's current position, the end cell comes from the core for the given pixel width
        /// and height, and the image is tagged with the current sheetNo. The entry stays in
        /// canvasImages until a PDF-producing close clears the list.
        /// </summary>
        internal void AddCanvasImage(JalvoRia.Drawing.Image image, int offsetX, int offsetY, int width, int height)
        {
            var canvasImage = new CanvasImage();
            coreComponent.GetCurrentPos(ref canvasImage.x, ref canvasImage.y);
            canvasImage.ex = coreComponent.GetEndPointX(canvasImage.x, width);
            canvasImage.ey = coreComponent.GetEndPointY(canvasImage.y, height);
            // The image is encoded into bytes in its own RawFormat, so the queued entry keeps only
            // the data and the image's type, not the image object.
            using (var stream = new MemoryStream())
            {
                image.Save(stream, image.RawFormat);
                canvasImage.imageBinary = stream.ToArray();
            }
            canvasImage.imageType = image.GetType();
            canvasImage.offsetX = offsetX;
            canvasImage.offsetY = offsetY;
            canvasImage.width = width;
            canvasImage.height = height;
            canvasImage.sheetNo = sheetNo;
            canvasImages.Add(canvasImage);
        }

        /// <summary>
        /// Chart variant. No end cell or size is computed; the placement comes from
        /// chartData.chartPosition, the offsets are zero, and isChart marks the entry so the
        /// renderer can treat it as a chart.
        /// </summary>
        internal void AddCanvasImage(JalvoRia.Drawing.Image image, Charting.Properties.ChartData chartData)
        {
            var canvasImage = new CanvasImage();
            coreComponent.GetCurrentPos(ref canvasImage.x, ref canvasImage.y);
            using (var stream = new MemoryStream())
            {
                image.Save(stream, image.RawFormat);
                canvasImage.imageBinary = stream.ToArray();
            }
            canvasImage.imageType = image.GetType();
            canvasImage.offsetX = 0;
            canvasImage.offsetY = 0;
            canvasImage.sheetNo = sheetNo;
            canvasImage.chartPosition = chartData.chartPosition;
            canvasImage.isChart = true;
            canvasImages.Add(canvasImage);
        }

        /// <summary>
        /// Copies every PDF option field onto a freshly built renderer. Each PDF close calls it
        /// right after constructing the renderer and before attaching event handlers. The
        /// canvasImages list itself is handed over, not a copy, and the close paths clear it only
        /// after the renderer is disposed.
        /// </summary>
        internal void SetPdfOption(ref PdfCreator pdfCreator)
        {
            pdfCreator.DoubleMode = doubleMode;
            pdfCreator.PdfAuthor = pdfAuthor;
            pdfCreator.PdfApplication = pdfApplication;
            pdfCreator.PdfEmbedFonts = pdfEmbedFonts;
            pdfCreator.PdfImageType = pdfImageType;
            pdfCreator.PdfProducer = pdfProducer;
            pdfCreator.PdfQuality = pdfQuality;
            pdfCreator.PdfPatternQuality = pdfPatternQuality;
            pdfCreator.PdfSubject = pdfSubject;
            pdfCreator.PdfTitle = pdfTitle;
            pdfCreator.IsReplaceYenSign = isReplaceYenSign;
            pdfCreator.PdfOwnerPassword = pdfOwnerPassword;
            pdfCreator.PdfUserPassword = pdfUserPassword;
            pdfCreator.PdfEncryptionType = pdfEncryptionType;
            pdfCreator.PdfPermit = pdfPermit;
            pdfCreator.PdfEUDCFiles = pdfEudcFiles;
            pdfCreator.PdfIsRegacyFontStyle = isRegacyFontStyle;
            pdfCreator.ApplyPrintArea = applyPrintArea;
            pdfCreator.ApplyPrintTitle = applyPrintTitle;
            pdfCreator.ApplyConditionalFormat = applyConditionalFormat;
            pdfCreator.CanvasImages = canvasImages;
            pdfCreator.ApplyFormula = pdfReCalcValue;
            pdfCreator.PdfCreateFileWithoutSignature = pdfCreateFileWithoutSignature;
            // The signature is copied, so changes made to PdfSignature after this call do not
            // affect the renderer already configured.
            pdfCreator.PdfSignature = PdfSignature.Copy(pdfSignature);
            pdfCreator.LimitCellPosition = limitCellPosition;
            pdfCreator.DrawTextLinkMode = drawTextLinkMode;
            pdfCreator.AlignWithMarginsList = alignWithMarginsList;
        }

        /// <summary>
        /// Runtime setup: creates the engine and the Cell, PdfOption and HtmlOption wrappers that
        /// share this Creator, then loads the key used for license validation.
        /// </summary>
        void Initialize()
        {
            if (!DesignMode)
            {
                coreComponent = new CoreComponent();
                cell = new Cell(this);
                pdfOption = new PdfOption(this);
                htmlOption = new HtmlOption(this);

                // ライセンス検証用の公開鍵を読み込む
                string publicKeyText;
                // Reads a PEM text resource embedded in this assembly. If the resource is missing,
                // GetManifestResourceStream returns null, the StreamReader constructor throws, and
                // construction fails.
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("JalvoRia.ExcelCreator.public_key_EC12.pem"))
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    publicKeyText = reader.ReadToEnd();
                }
                // The parsed key is attached to the license manager. Every later ValidateLicense
                // call, in SetLicense and in each close, checks the license against it.
                var publicKey = new RsaPublicKey();
                publicKey.Load(publicKeyText);
                licenseManager.RsaPublicKey = publicKey;
            }
        }

        /// <summary>
        /// Canvas images and chart images waiting for the next PDF render. Only the PDF-producing
        /// branches of the close methods clear it.
        /// </summary>
        List<CanvasImage> canvasImages = new List<CanvasImage>();

        /// <summary>
        /// ExcelCreatorNameS.ExcelFileType 項目
        /// このオブジェクトが扱うExcelファイルの形式を設定します。
        /// </summary>
        public ExcelFileType ExcelFileType
        {
            // Reads and writes the core's format flag directly. The open, read and create methods
            // overwrite it based on their arguments.
            get => coreComponent.ExcelFileType;
            set => coreComponent.ExcelFileType = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.Keyword 項目
        /// 変数名の先頭キーワード文字列を設定します。
        /// </summary>
        [Category("オプション")]
        [Description("変数名の先頭キーワード文字列を設定します。")]
        [DefaultValue("**")]
        public string Keyword
        {
            // Stored on the core only; it affects how the core recognizes variable cells in books
            // opened afterwards.
            set => coreComponent.Keyword = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.VarNameMode 項目
        /// 変数名の設定モードを設定します。
        /// </summary>
        public VarNameMode VarNameMode
        {
            set => coreComponent.VarNameMode = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.InitFormulaAnswer 項目
        /// 数式のセルを変数名として認識する場合に、数式の結果値をクリアするかを設定します。
        /// このプロパティは、CloseBook, CloseBookEx メソッドで書き込み処理を行う場合のみ有効です。
        /// </summary>
        [Browsable(false)]
        public bool InitFormulaAnswer
        {
            set => coreComponent.InitFormulaAnswer = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.FullCalcOnLoad 項目
        /// 数式セルの値を再計算を実行する OPEN 時の強制再計算フラグを設定します。
        /// </summary>
        [Browsable(false)]
        public bool FullCalcOnLoad
        {
            set => coreComponent.FullCalcOnload = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.ImageNonDelete 項目
        /// 画像ファイル削除フラグ
        /// </summary>
        [Browsable(false)]
        public bool ImageFileNonDeleteMode
        {
            set => coreComponent.ImageFileNonDeleteMode = value;
        }


        /// <summary>
        /// ExcelCreatorNameS.SheetNo 項目
        /// 対象となるシート番号（0始まりのインデックス）を設定してください。
        /// </summary>
        [Browsable(false)]
        public int SheetNo
        {
            // One assignment sets both the core's current sheet and the local sheetNo. The local
            // copy is what canvas images record and what the HTML closes restore after SetDemo.
            set { coreComponent.SheetNo = sheetNo = value; SetError(coreComponent.ErrorNo); }
        }

        /// <summary>
        /// ExcelCreatorNameS.RefSheet 項目
        /// 参照許可するシート名を指定します。
        /// 「,」で区切って複数指定が可能です。
        /// </summary>
        [Browsable(false)]
        public string RefSheet
        {
            // The core parses the comma-separated list; any error it reports is raised through
            // SetError.
            set { coreComponent.RefSheet = value; SetError(coreComponent.ErrorNo); }
        }

        /// <summary>
        /// ExcelCreatorNameS.SheetName 項目
        /// シートの名前
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public string SheetName
        {
            // String.Clone returns the same instance, so this simply returns the core's current
            // sheet name.
            get => (string)coreComponent.SheetName.Clone();
            set
            {
                // 文字数が0か32文字以上ならば、Param エラー
                if (value.Length < 1 || value.Length >= 32)
                {
                    SetError(ErrorNo.PROC_ERR);
                    return;
                }

                // シート名の先頭か末尾が「'」もしくは「’」の場合は、Param エラー
                if (value[0] == '\'' || value[value.Length - 1] == '\'' ||
                    (int)value[0] == 8217 || (int)value[value.Length - 1] == 8217)
                {
                    SetError(ErrorNo.PROC_ERR);
                    return;
                }

                // シート名内の一部の文字が使用できないので、禁止文字検査を行う
                for (int i = 0; i < value.Length; i++)
                {
                    char c = value[i];
                    if (c == '\\' || c == '/' || c == ':' || c == '[' || c == ']' ||
                        c == '?' || c == '*' || (int)c == 65509 || (int)c == 65295 ||
                        (int)c == 65306 || (int)c == 65339 || (int)c == 65341 ||
                        (int)c == 65311 || (int)c == 65290)
                    {
                        SetError(ErrorNo.PROC_ERR);
                        return;
                    }
                }

                // A non-negative SheetNo2 result means some sheet already has this name. If the
                // current sheet's name matches exactly, the setter returns without changing
                // ErrorNo. If the current name differs even ignoring case, the name belongs to
                // another sheet and PROC_ERR is reported. Only a case-only change passes, e.g.
                // renaming "Sheet1" to "SHEET1".
                if (coreComponent.SheetNo2(value) >= 0)
                {
                    if (String.Compare(coreComponent.SheetName, value, false) == 0)
                    {
                        return;
                    }
                    if (String.Compare(coreComponent.SheetName, value, true) != 0)
                    {
                        SetError(ErrorNo.PROC_ERR);
                        return;
                    }
                }

                // Validation passed, so the core performs the rename and reports its own status.
                coreComponent.SheetName = value;
                SetError(coreComponent.ErrorNo);
            }
        }

        /// <summary>
        /// ExcelCreatorNameS.SheetCount 項目
        /// シートのページ数
        /// </summary>
        [Browsable(false)]
        public int SheetCount => coreComponent.SheetCount;

        /// <summary>
        /// ExcelCreatorNameS.ActiveSheet 項目
        /// アクティブなシートの番号
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public int ActiveSheet
        {
            get => coreComponent.ActiveSheet;
            set
            {
                // In a designer the core does not exist, so the setter ignores the value.
                if (!DesignMode)
                {
                    coreComponent.ActiveSheet = value;
                    SetError(coreComponent.ErrorNo);
                }
            }
        }

        /// <summary>
        /// ExcelCreatorNameS.DefaultFontName 項目
        /// デフォルトフォントの名前
        /// </summary>
        [Browsable(false)]
        public string DefaultFontName
        {
            set { coreComponent.DefaultFontName = value; SetError(coreComponent.ErrorNo); }
        }

        /// <summary>
        /// ExcelCreatorNameS.DefaultFontPoint 項目
        /// デフォルトフォントのサイズ
        /// </summary>
        [Browsable(false)]
        public double DefaultFontPoint
        {
            set { coreComponent.DefaultFontPoint = value; SetError(coreComponent.ErrorNo); }
        }

        /// <summary>
        /// ExcelCreatorNameS.ModeGrid 項目
        /// シートに格子線を表示するかどうかを設定します。
        /// </summary>
        [Browsable(false)]
        public bool ModeGrid
        {
            set { coreComponent.ModeGrid = value; SetError(coreComponent.ErrorNo); }
        }

        /// <summary>
        /// ExcelCreatorNameS.Zoom 項目
        /// シートの拡大縮小率
        /// </summary>
        [Browsable(false)]
        public int Zoom
        {
            set { coreComponent.Zoom = value; SetError(coreComponent.ErrorNo); }
        }

        /// <summary>
        /// ExcelCreatorNameS.Center 項目
        /// </summary>
        [Browsable(false)]
        public PageCenter Center
        {
            // The enum is passed to the core as its int value.
            set { coreComponent.SetPrintCenter((int)value); SetError(coreComponent.ErrorNo); }
        }

        /// <summary>
        /// ExcelCreatorNameS.PageOrder 項目
        /// </summary>
        [Browsable(false)]
        public PageOrder PageOrder
        {
            // The page order is the last argument. The other arguments are the fixed values true,
            // true, true, true and -2 used by this property.
            set { coreComponent.SetSheetMode(true, true, true, true, -2, (int)value); SetError(coreComponent.ErrorNo); }
        }

        /// <summary>
        /// ExcelCreatorNameS.VarInsertMode 項目
        /// 変数セルに値を書き込んだ際の、再計算の動作を設定します。
        /// </summary>
        [Browsable(false)]
        public VarInsertMode VarInsertMode
        {
            set => coreComponent.VarInsertMode = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.ScaleMode 項目
        /// 倍率出力方式
        /// </summary>
        [Browsable(false)]
        [DefaultValue(ScaleMode.SMART_SHRINK_TO_FIT)]
        public ScaleMode ScaleMode
        {
            // Read and written locally only; no other member shown here reads it.
            get => scaleMode;
            set => scaleMode = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.DoubleMode 項目
        /// リアル用紙を2ページに区切って、プレビューを見開き表示するかどうかを設定します。。
        /// </summary>
        [Browsable(false)]
        [DefaultValue(false)]
        public bool DoubleMode
        {
            get => doubleMode;
            set => doubleMode = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.HeaderFooterMode 項目
        /// </summary>
        [Browsable(false)]
        public HeaderFooterMode HeaderFooterMode
        {
            set => coreComponent.HeaderFooterMode = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.AlignWithMargins 項目
        /// 印刷するときに、マージンを基準にヘッダーとフッターを配置します。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AlignWithMargins
        {
            // Reads and writes the core's value for the current sheet. The PDF closes collect it
            // per sheet into alignWithMarginsList.
            get => coreComponent.AlignWithMargins;
            set => coreComponent.AlignWithMargins = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.WaitTimeout 項目
        /// 単独で起動したExcelにファイルを転送する際のタイムアウト値
        /// </summary>
        [Browsable(false)]
        public uint WaitTimeout
        {
            set => coreComponent.WaitTimeout = value;
        }

        /// <summary>
        /// ExcelCreatorNameS.DoubleCellValueMode 項目
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DoubleCellValueMode DoubleCellValueMode
        {
            set => coreComponent.DoubleCellValueMode = value;
        }

        /// <summary>
        /// Copied to PdfCreator.DrawTextLinkMode during each PDF close.
        /// </summary>
        bool drawTextLinkMode;

        /// <summary>
        /// 文書内に存在する文字列をテキストリンクとして描画するかどうかを取得し、設定します。
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool DrawTextLinkMode
        {
            get => drawTextLinkMode;
            set => drawTextLinkMode = value;
        }

        /// <summary>
        /// Created in Initialize with a reference to this Creator and exposed through Pdf.
        /// </summary>
        PdfOption pdfOption;

        /// <summary>
        /// PDF 出力のオプションを参照します。
        /// </summary>
        /// <value>
        /// The PDF.
        /// </value>
        [Browsable(false)]
        public PdfOption Pdf => pdfOption;

        /// <summary>
        /// Created in Initialize with a reference to this Creator and exposed through Html.
        /// </summary>
        HtmlOption htmlOption;

        /// <summary>
        /// HTML 出力のオプションを参照します。
        /// </summary>
        /// <value>
        /// The html.
        /// </value>
        [Browsable(false)]
        public HtmlOption Html => htmlOption;

        /// <summary>
        /// ExcelCreatorNameS.TabSelected 項目
        /// Excelファイルを開いた時点でシートが前面に選択されているかどうかを設定します。
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public bool TabSelected { set { if (!DesignMode) { coreComponent.TabSelected = value; SetError(coreComponent.ErrorNo); } } }

        /// <summary>
        /// ExcelCreatorNameS.IsHiddenSheet 項目
        /// シートが非表示設定シートならば true。
        /// </summary>
        [Browsable(false)]
        public bool IsHiddenSheet => !coreComponent.IsVisibleSheet;

        /// <summary>
        /// ExcelCreatorNameS.IsProtectedSheet 項目
        /// シートが変更保護されているならば true。
        /// </summary>
        [Browsable(false)]
        public bool IsProtectedSheet => coreComponent.IsProtectedSheet;

        /// <summary>
        /// Last reported status. Every value goes through SetError, which keeps it and raises Error
        /// for anything other than NO_ERROR.
        /// </summary>
        ErrorNo errorNo;
        /// <summary>
        /// ExcelCreatorNameS.ErrorNo 項目
        /// 最後に処理を行ったときのエラー番号
        /// </summary>
        [Browsable(false)]
        public ErrorNo ErrorNo => errorNo;

        /// <summary>
        /// ExcelCreatorNameS.ErrorMessage 項目
        /// 最後に処理を行ったときのエラーメッセージ
        /// </summary>
        [Browsable(false)]
        public string ErrorMessage
        {
            get
            {
                // Maps errorNo to a localized resource string. NO_ERROR leaves the message empty,
                // and an unmapped number gets the fixed fallback text.
                String errmsg = "";

                switch (errorNo)
                {
                    case ErrorNo.FILE_OPEN_ERR: errmsg = Resources.CannotOpen; break;
                    case ErrorNo.LIB_FILE_ERR: errmsg = Resources.FileHandle; break;
                    case ErrorNo.DLLKIND_ERR: errmsg = Resources.NotOpen; break;
                    case ErrorNo.DLL_BOOK_ERR: errmsg = Resources.SheetNo; break;
                    case ErrorNo.SYS_ERR: errmsg = Resources.Write; break;
                    case ErrorNo.FARGS_ERR: errmsg = Resources.Action; break;
                    case ErrorNo.SKIND_ERR: errmsg = Resources.DataKind; break;
                    case ErrorNo.VSKIND_ERR: errmsg = Resources.ErrorValue; break;
                    case ErrorNo.FATALERR: errmsg = Resources.ComboFile; break;
                    /////////////////////////
                    case ErrorNo.NC_DELETE_ERR: errmsg = Resources.Clear; break;
                    case ErrorNo.NC_COPY_ERR: errmsg = Resources.Copy; break;
                    case ErrorNo.NC_PASTE_ERR: errmsg = Resources.Paste; break;
                    case ErrorNo.NC_INSERT_ERR: errmsg = Resources.Insert; break;
                    case ErrorNo.NC_DUMMY: errmsg = Resources.Delete; break;
                    /////////////////////////
                    case ErrorNo.PROC_ERR: errmsg = Resources.Param; break;
                    case ErrorNo.NOT_DATA_ERR: errmsg = Resources.NoData; break;
                    case ErrorNo.EOF_ERR: errmsg = Resources.EndOfData; break;
                    case ErrorNo.INIT_ERR: errmsg = Resources.VarPoint; break;
                    case ErrorNo.BREAK_ERR: errmsg = Resources.BreakCount; break;
                    /////////////////////////
                    case ErrorNo.SIZE_ERR: errmsg = Resources.Length; break;
                    case ErrorNo.LCTWND_ERR: errmsg = Resources.Locate; break;
                    case ErrorNo.MODE_ERR: errmsg = Resources.Attr; break;
                    /////////////////////////
                    case ErrorNo.INET_ERR: errmsg = Resources.InternalMemory; break;
                    case ErrorNo.MEM_ERR: errmsg = Resources.Memory; break;
                    /////////////////////////
                    case ErrorNo.INTERNAL_ERR: errmsg = Resources.Internal; break;
                    /////////////////////////
                    case ErrorNo.FUNCOV_ERR: errmsg = Resources.Function; break;
                    /////////////////////////
                    case ErrorNo.XLS_OPENERR: errmsg = Resources.DupOpen; break;
                    /////////////////////////
                    case ErrorNo.XLS_SHEETERR: errmsg = Resources.NotSheet; break;
                    /////////////////////////
                    case ErrorNo.XLS_WRTERR: errmsg = Resources.SaveAbort; break;
                    /////////////////////////
                    case ErrorNo.XLS_VARERR: errmsg = Resources.NotVariable; break;
                    /////////////////////////
                    case ErrorNo.XLS_VERSION: errmsg = Resources.Version; break;
                    /////////////////////////
                    case ErrorNo.XLS_SAVESTREAM: errmsg = Resources.SaveStream; break;
                    /////////////////////////
                    case ErrorNo.XLS_CLOSEDELERR: errmsg = Resources.SaveDelete; break;
                    /////////////////////////
                    case ErrorNo.XLS_TMPFILE_ERR: errmsg = Resources.Create; break;
                    case ErrorNo.XLS_TMPFILE_CREATE_ERR: errmsg = Resources.TempCreate; break;
                    case ErrorNo.XLS_TEMP_OPEN_ERR: errmsg = Resources.TempOpen; break;
                    case ErrorNo.INPUTSTREAM_ERR: errmsg = Resources.Stream; break;
                    /////////////////////////
                    case ErrorNo.TUCKER_PROTECT_ERR: errmsg = Resources.Protect; break;
                    /////////////////////////
                    case ErrorNo.TUCKER_MUTEX_ERR: errmsg = Resources.Mutex; break;
                    case ErrorNo.TUCKER_FILENAME_ERR: errmsg = Resources.MaxFileName; break;
                    case ErrorNo.TUCKER_INVALIDFILENAME_ERR: errmsg = Resources.InvalidFileName; break;
                    case ErrorNo.TUCKER_EMBEDDED_FILE_ERR: errmsg = Resources.EmbedFile; break;
                    /////////////////////////
                    case ErrorNo.DOCUMENT_ERR: errmsg = Resources.Document; break;
                    /////////////////////////
                    case ErrorNo.ER_NO_FOLDER: errmsg = Resources.LicenseNotFound; break;
                    case ErrorNo.ER_NO_ACCESS: errmsg = Resources.LicenseFileAccess; break;
                    case ErrorNo.ER_FILE_LOAD: errmsg = Resources.LicenseLoad; break;
                    case ErrorNo.ER_FILE_ACCESS: errmsg = Resources.License; break;
                    /////////////////////////
                    case ErrorNo.PDF_SIGNATURE_ERR: errmsg = Resources.PdfSignatureAbort; break;
                    case ErrorNo.PDF_SIGNATURE_TIMESTAMP_ERR: errmsg = Resources.PdfSignatureTimeStampAbort; break;
                    case ErrorNo.PDF_DOCUMENT_TIMESTAMP_ERR: errmsg = Resources.PdfDocumentTimeStampAbort; break;
                    /////////////////////////
                    case ErrorNo.NO_ERROR: break;
                    default: errmsg = "エラーメッセージが取得できません。"; break;
                }

                // A resource lookup that returns null also gets the fallback text, so the getter
                // never returns null.
                if (errmsg == null)
                {
                    errmsg = "エラーメッセージが取得できません。";
                }
                return errmsg;
            }
        }

        /// <summary>
        /// ExcelCreatorNameS.XlsxCore 項目
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Xlsx.XlsxCore XlsxCore => coreComponent.XlsxCore;

        /// <summary>
        /// ExcelCreatorNameS.XlsCore 項目
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Xls.XlsCore XlsCore => coreComponent.XlsCore;

        /// <summary>
        /// Cached locally so the getter can answer without the core; the setter writes the value to
        /// both places.
        /// </summary>
        string temporaryPath = "";
        /// <summary>
        /// ExcelCreatorNameS.TemporaryPath 項目
        /// テンポラリファイルのパス
        /// </summary>
        [Browsable(false)]
        public string TemporaryPath { get => temporaryPath; set => coreComponent.TemporaryPath = temporaryPath = value; }

        /// <summary>
        /// ExcelCreatorNameS.ChangeRefSheetAddressMode 項目
        /// </summary>
        public bool ChangeRefSheetAddressMode { get => coreComponent.ChangeRefSheetAddress; set => coreComponent.ChangeRefSheetAddress = value; }

        /// <summary>
        /// ExcelCreatorNameS.ChangeNameAddressMode 項目
        /// Excelシートに定義した名前付き範囲の参照先を変更するかどうかを設定します。
        /// </summary>
        [Browsable(false)]
        [DefaultValue(true)]
        public bool ChangeNameAddressMode { get => changeNameAddressMode; set => coreComponent.ChangeNameAddressMode = changeNameAddressMode = value; }

        /// <summary>
        /// ExcelCreatorNameS.StreamMode 項目
        /// OpenBookStream メソッドでストリームで受け取る場合に、テンポラリファイルとして保存するか、
        /// ストリームのまま読み込むかを指定します。
        /// </summary>
        [Browsable(false)]
        public StreamMode StreamMode { set => coreComponent.StreamMode = value; }

        /// <summary>
        /// ExcelCreatorNameS.SharedStringCount 項目
        /// SharedString の数
        /// </summary>
        [Browsable(false)]
        public int SharedStringCount => coreComponent.SharedStringCount;

        /// <summary>
        /// ExcelCreatorNameS.MergeCellAreaCheckMode 項目
        /// 値の書き込みを行う場合に、結合セルの起点ではなく結合セル範囲のをチェックし、処理を行うモードを指定します。
        /// </summary>
        [Browsable(false)]
        public bool MergeCellAreaCheckMode { set => coreComponent.MergeCellAreaCheckMode = value; }

        /// <summary>
        /// ExcelCreatorNameS.LimitCellPosition 項目
        /// htmlおよびpdfを出力するセルの最大位置を座標で設定します。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Point LimitCellPosition { set { if (value.X >= -1 && value.Y >= -1) limitCellPosition = value; } }

        /// <summary>
        /// Set only by PDF-producing closes, from PdfCreator.IsPdfSaved. Closes that produce no PDF
        /// leave the previous value.
        /// </summary>
        bool isPdfSaved;
        /// <summary>
        /// PDFファイルを作成したかどうか
        /// </summary>
        public bool IsPdfSaved => isPdfSaved;

        /// <summary>
        /// PDF 出力時に条件付き書式を適用するかどうかを設定します。
        /// </summary>
        public bool ApplyConditionalFormat { set => applyConditionalFormat = value; }

        /// <summary>
        /// 指定した SharedString を取得します。
        /// </summary>
        public string GetSharedString(int index) => coreComponent.GetSharedString(index);

        /// <summary>
        /// データの入力規則の数を取得します。
        /// </summary>
        public int GetDataValidationCount() => coreComponent.GetDataValidationCount();

        /// <summary>
        /// 指定したデータの入力規則を取得します。
        /// </summary>
        public DataValidation GetDataValidation(int index) => coreComponent.GetDataValidation(index);

        /// <summary>
        /// 条件付き書式の数を取得します。
        /// </summary>
        public int GetConditionalFormattingCount() => coreComponent.GetConditionalFormattingCount();

        /// <summary>
        /// 指定した条件付き書式を取得します。
        /// </summary>
        public ConditionalFormatting GetConditionalFormatting(int index) => coreComponent.GetConditionalFormatting(index);


        /// <summary>
        /// ハイパーリンクの数を取得します。
        /// </summary>
        public int GetHyperlinkCount() => coreComponent.GetHyperlinkCount();

        /// <summary>
        /// 指定したハイパーリンクを取得します。
        /// </summary>
        public Hyperlink GetHyperlink(int index) => coreComponent.GetHyperlink(index);

        /// <summary>
        /// ExcelCreatorNameS.Cell2 項目
        /// 指定したセルを起点とするオブジェクトを取得します。
        /// </summary>
        [Browsable(false)]
        public Cell Cell(string c)
        {
            // Moves the core's current position to the named cell, then returns the single Cell
            // object created in Initialize. Every Cell and Pos overload returns that same
            // instance. This overload does not call SetError.
            coreComponent.Cell(c);
            return cell;
        }

        /// <summary>
        /// ExcelCreatorNameS.Cell3 項目
        /// 指定したセルから指定した分ずらした位置のセルを起点とするオブジェクトを取得します。
        /// </summary>
        /// <param name="c">セルの名前</param>
        /// <param name="cx">横移動数</param>
        /// <param name="cy">縦移動数</param>
        [Browsable(false)]
        public Cell Cell(string c, int cx, int cy)
        {
            // Same shared Cell, with the position shifted by cx columns and cy rows from the named
            // cell.
            coreComponent.Cell(c, cx, cy);
            return cell;
        }

        /// <summary>
        /// ExcelCreatorNameS.Pos2 項目
        /// 指定した座標を起点とするオブジェクトを取得します。
        /// </summary>
        /// <param name="sx">セルの横位置</param>
        /// <param name="sy">セルの縦位置</param>
        [Browsable(false)]
        public Cell Pos(int sx, int sy)
        {
            // Same shared Cell, positioned by zero-based coordinates instead of a name.
            coreComponent.Pos(sx, sy);
            return cell;
        }

        /// <summary>
        /// ExcelCreatorNameS.Pos4 項目
        /// </summary>
        /// <param name="sx">始点横位置</param>
        /// <param name="sy">始点縦位置</param>
        /// <param name="ex">終点横位置</param>
        /// <param name="ey">終点縦位置</param>
        /// <returns></returns>
        [Browsable(false)]
        public Cell Pos(int sx, int sy, int ex, int ey)
        {
            // Sets a rectangular range from (sx, sy) to (ex, ey) on the core and returns the
            // shared Cell.
            coreComponent.Pos(sx, sy, ex, ey);
            return cell;
        }

        /// <summary>
        /// The one Cell instance handed out by Cell and Pos.
        /// </summary>
        Cell cell;

        /// <summary>
        /// ExcelCreatorNameS.SetDataSource 項目
        /// </summary>
        /// <param name="dataSource">データソース</param>
        public void SetDataSource(object dataSource)
        {
            // Forwarded without a status check; ErrorNo is not updated.
            coreComponent.SetDataSource(dataSource);
        }

        /// <summary>
        /// ExcelCreatorNameS.SetCellInfo4 項目
        /// CSVの内容から指定したセルのスタイルを設定します。
        /// </summary>
        /// <param name="cellInfo">セルのデータを配列で表した設定情報</param>
        /// <returns>エラー番号</returns>
        public ErrorNo SetCellInfo(CellInfo cellInfo)
        {
            // A new CellManager is built for each call. This method does not call SetError itself;
            // the status comes back as the return value.
            var cellManager = new CellManager(this);
            return cellManager.Run(cellInfo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CreateBook 項目
        /// </summary>
        /// <param name="fileName">新規作成を行うファイル名（フルパスで指定してください。）</param>
        /// <param name="sheetCount">作成されるExcelファイルのシート数</param>
        /// <param name="version">作成される Excel ファイルのバージョン</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int CreateBook(string fileName, int sheetCount, xlsxVersion version)
        {
            // The format is fixed by the version enum: an xlsxVersion always produces Xlsx. The
            // flag is set before the core's CreateBook call.
            coreComponent.ExcelFileType = ExcelFileType.Xlsx;
            // Keeps the handle in hBook so a later non-Ex CloseBook knows a book is open. The same
            // value is returned to the caller.
            hBook = coreComponent.CreateBook(fileName, sheetCount, version);
            // Applied after creation so the new book gets the component's current setting.
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.CreateBook 項目
        /// </summary>
        /// <param name="fileName">新規作成を行うファイル名（フルパスで指定してください。）</param>
        /// <param name="sheetCount">作成されるExcelファイルのシート数</param>
        /// <param name="version">作成される Excel ファイルのバージョン</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int CreateBook(string fileName, int sheetCount, xlsVersion version)
        {
            // The xlsVersion overload forces the Xls format in the same way.
            coreComponent.ExcelFileType = ExcelFileType.Xls;
            hBook = coreComponent.CreateBook(fileName, sheetCount, version);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.CreateBookStream 項目
        /// </summary>
        /// <param name="outStream">新規作成を行うファイルの書き込み先ストリーム</param>
        /// <param name="sheetCount">作成されるExcelファイルのシート数</param>
        /// <param name="version">作成される Excel ファイルのバージョン</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int CreateBook(Stream outStream, int sheetCount, xlsxVersion version)
        {
            // Stream target with Xlsx; the handle is tracked exactly like the file-name overload.
            coreComponent.ExcelFileType = ExcelFileType.Xlsx;
            hBook = coreComponent.CreateBook(outStream, sheetCount, version);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.CreateBookStream 項目
        /// </summary>
        /// <param name="outStream">新規作成を行うファイルの書き込み先ストリーム</param>
        /// <param name="sheetCount">作成されるExcelファイルのシート数</param>
        /// <param name="version">作成される Excel ファイルのバージョン</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int CreateBook(Stream outStream, int sheetCount, xlsVersion version)
        {
            // Stream target with Xls.
            coreComponent.ExcelFileType = ExcelFileType.Xls;
            hBook = coreComponent.CreateBook(outStream, sheetCount, version);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.ReadBook 項目
        /// </summary>
        /// <param name="fileName">読み込みを行うファイル名（フルパスで指定してください。）</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int ReadBook(string fileName)
        {
            // Chooses the format from the extension. String.Compare compares ext.Length characters
            // of both strings, ignoring case, against ".xls": ".XLS" gives Xls, while ".xlsx"
            // differs at its fifth character and gives Xlsx. An extension that is a prefix of
            // ".xls", such as ".xl", also compares equal and gives Xls.
            string ext = Path.GetExtension(fileName);
            // With no extension the format stays whatever the previous call left.
            if (!string.IsNullOrEmpty(ext))
            {
                if (String.Compare(ext, 0, ".xls", 0, ext.Length, true) == 0)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            // Unlike the open and create methods, ReadBook does not reapply ChangeNameAddressMode.
            hBook = coreComponent.ReadBook(fileName);
            SetError(coreComponent.ErrorNo);

            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBook 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください。）</param>
        /// <param name="templateName">Excelファイルのテンプレート名（フルパスで指定してください。）</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int OpenBook(string fileName, string templateName)
        {
            // The template's extension decides the format. When templateName is null or empty the
            // output file name's extension is used instead. Path.GetExtension(null) returns null,
            // so computing it before the check is harmless.
            string ext = Path.GetExtension(templateName);
            if (string.IsNullOrEmpty(templateName))
            {
                ext = Path.GetExtension(fileName);
            }
            if (!string.IsNullOrEmpty(ext))
            {
                if (String.Compare(ext, 0, ".xls", 0, ext.Length, true) == 0)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            // The returned handle marks the book as open for the non-Ex close methods.
            hBook = coreComponent.OpenBook(fileName, templateName);

            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBook 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください。）</param>
        /// <param name="templateName">Excelファイルのテンプレート名（フルパスで指定してください。）</param>
        /// <param name="password">Excel テンプレートに設定されたパスワード</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int OpenBook(string fileName, string templateName, string password)
        {
            // Same format selection as the two-argument overload; the password goes to the core
            // together with the template.
            string ext = Path.GetExtension(templateName);
            if (string.IsNullOrEmpty(templateName))
            {
                ext = Path.GetExtension(fileName);
            }
            if (!string.IsNullOrEmpty(ext))
            {
                if (String.Compare(ext, 0, ".xls", 0, ext.Length, true) == 0)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            hBook = coreComponent.OpenBook(fileName, templateName, password);

            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="templateName">Excelファイルのテンプレート名（フルパスで指定してください。）</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int OpenBook(Stream outStream, string templateName)
        {
            // With a stream output, the template extension decides when there is one. Otherwise
            // the first two bytes of outStream are examined: 0xD0 followed by 0xCF selects Xls and
            // anything else selects Xlsx.
            string ext = Path.GetExtension(templateName);
            if (!string.IsNullOrEmpty(ext))
            {
                if (String.Compare(ext, 0, ".xls", 0, ext.Length, true) == 0)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }
            else
            {
                // Length, Read and Seek need a seekable stream. With fewer than two bytes the
                // format is left unchanged.
                if (outStream.Length >= 2)
                {
                    // The position is saved and restored so the core later reads the stream from
                    // where the caller left it.
                    long pos = outStream.Position;
                    byte[] bytes = new byte[2];
                    outStream.Read(bytes, 0, 2);
                    outStream.Seek(pos, SeekOrigin.Begin);
                    if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
                    {
                        coreComponent.ExcelFileType = ExcelFileType.Xls;
                    }
                    else
                    {
                        coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                    }
                }
            }

            hBook = coreComponent.OpenBook(outStream, templateName);

            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="templateName">Excelファイルのテンプレート名（フルパスで指定してください。）</param>
        /// <param name="password">Excel テンプレートに設定されたパスワード</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int OpenBook(Stream outStream, string templateName, string password)
        {
            // Password variant with the same extension check and byte check as the overload above.
            string ext = Path.GetExtension(templateName);
            if (!string.IsNullOrEmpty(ext))
            {
                if (String.Compare(ext, 0, ".xls", 0, ext.Length, true) == 0)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }
            else
            {
                if (outStream.Length >= 2)
                {
                    long pos = outStream.Position;
                    byte[] bytes = new byte[2];
                    outStream.Read(bytes, 0, 2);
                    outStream.Seek(pos, SeekOrigin.Begin);
                    if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
                    {
                        coreComponent.ExcelFileType = ExcelFileType.Xls;
                    }
                    else
                    {
                        coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                    }
                }
            }

            hBook = coreComponent.OpenBook(outStream, templateName, password);

            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbed 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください）</param>
        /// <param name="bytes">Excelファイルのテンプレートの内容を格納したバイト配列</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int OpenBookEmbed(string fileName, byte[] bytes)
        {
            // The embedded template bytes are checked directly. The array must hold at least two
            // bytes, because a shorter array throws IndexOutOfRangeException here.
            if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
            {
                coreComponent.ExcelFileType = ExcelFileType.Xls;
            }
            else
            {
                coreComponent.ExcelFileType = ExcelFileType.Xlsx;
            }

            // The output goes to fileName; the template comes from memory.
            hBook = coreComponent.OpenBookEmbed(fileName, bytes);

            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbed 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください。）</param>
        /// <param name="sourceStream">Excelファイルのテンプレートの内容を格納した読み込み元ストリーム</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int OpenBookEmbed(string fileName, Stream sourceStream)
        {
            // Source-stream variant. It reads two bytes, seeks back to the saved position, and
            // keeps the previous format when the stream is shorter than two bytes.
            if (sourceStream.Length >= 2)
            {
                long pos = sourceStream.Position;
                byte[] bytes = new byte[2];
                sourceStream.Read(bytes, 0, 2);
                sourceStream.Seek(pos, SeekOrigin.Begin);
                if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            hBook = coreComponent.OpenBookEmbed(fileName, sourceStream);

            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbedStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="bytes">Excelファイルのテンプレートの内容を格納したバイト配列</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int OpenBookEmbed(Stream outStream, byte[] bytes)
        {
            // Byte-array template with a stream output; the format test is the same as in the
            // file-name variant.
            if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
            {
                coreComponent.ExcelFileType = ExcelFileType.Xls;
            }
            else
            {
                coreComponent.ExcelFileType = ExcelFileType.Xlsx;
            }

            hBook = coreComponent.OpenBookEmbed(outStream, bytes);

            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbedStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="sourceStream">Excelファイルのテンプレートの内容を格納した読み込み元ストリーム</param>
        /// <returns>処理に成功した場合は 0、それ以外の場合はエラー番号。</returns>
        public int OpenBookEmbed(Stream outStream, Stream sourceStream)
        {
            // Both source and output are streams. Only the source is examined to choose the
            // format.
            if (sourceStream.Length >= 2)
            {
                long pos = sourceStream.Position;
                byte[] bytes = new byte[2];
                sourceStream.Read(bytes, 0, 2);
                sourceStream.Seek(pos, SeekOrigin.Begin);
                if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            hBook = coreComponent.OpenBookEmbed(outStream, sourceStream);

            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hBook;
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBook1 項目
        /// </summary>
        /// <param name="closeMode">close モードを指定します。</param>
        public void CloseBook(bool closeMode)
        {
            // Plain close with no rendering. It returns without touching ErrorNo when no handle is
            // held.
            if (hBook < 0)
            {
                return;
            }

            // The handle is cleared before anything that can fail, so a failing close is not run
            // again by a second call.
            hBook = -1;
            // Passes null to SelectBook; the Ex closes pass their bookInfo at this point instead.
            coreComponent.SelectBook(null);

            // The license is checked on every close. On failure SetDemo adds the demo sheet and
            // footers while the book is still open, so they are part of what CloseBook writes. The
            // validation result itself is not stored in ErrorNo.
            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
            }

            // The file name and stream flag are read before the core's CloseBook and used after
            // it.
            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;
            coreComponent.CloseBook(closeMode);
            // When the core reports IsStream, the file at OpenFileName is deleted once the close
            // has finished.
            if (isStream)
            {
                File.Delete(fileName);
            }

            // The core's close status becomes the final ErrorNo.
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBook7 項目
        /// </summary>
        /// <param name="closeMode">close モードを指定します。</param>
        /// <param name="pdfFileName">PDFの出力先ファイル名を指定します。（フルパスで指定してください）</param>
        /// <param name="isDeleteFile">PDF を作成後、ブックを削除する場合は true、しない場合は false。</param>
        public void CloseBook(bool closeMode, string pdfFileName, bool isDeleteFile)
        {
            // Close that can also render a PDF file from the written workbook. The handle guard,
            // license check and demo step work as in the one-argument CloseBook.
            if (hBook < 0)
            {
                return;
            }

            hBook = -1;
            coreComponent.SelectBook(null);

            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            // Per-sheet alignment is read while the book is still open. For Xls this moves the
            // core's current sheet to each index in turn, leaving it on the last sheet; for Xlsx
            // the list stays empty.
            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            // The workbook must be written before the renderer is built from its file name.
            coreComponent.CloseBook(closeMode);

            // A PDF is made only when a file name is given and closeMode is true. With closeMode
            // false no renderer is created, even if a name was passed.
            if (!string.IsNullOrEmpty(pdfFileName))
            {
                if (closeMode == true)
                {
                    // Built from the closed workbook file named by the core, using the stored
                    // stream mode and the format of the book just closed.
                    PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                    SetPdfOption(ref pdfCreator);
                    // Page progress is relayed to this component's Progress event while the PDF is
                    // written.
                    pdfCreator.View.PDFPageSaved += new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    // Each external signature handler is attached only when the matching event of
                    // this component has a subscriber.
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureExternalOperation);
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureTimeStampExternalOperation);
                    }
                    // A rendering failure raises Error immediately. isPdfSaved records whether the
                    // renderer reports a saved file.
                    SetError(pdfCreator.SaveAs(pdfFileName));
                    isPdfSaved = pdfCreator.IsPdfSaved;
                    // Detaching uses a new delegate of the same method, which removes the earlier
                    // subscription because delegates compare by target and method.
                    pdfCreator.View.PDFPageSaved -= new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = null;
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = null;
                    }
                    // With isDeleteFile the workbook file is deleted right after the PDF. Clearing
                    // isStream prevents a second delete of the same file below.
                    if (isDeleteFile)
                    {
                        File.Delete(fileName);
                        isStream = false;
                    }
                    // The renderer is disposed and the queued canvas images, used by this PDF, are
                    // discarded.
                    pdfCreator.Dispose();
                    canvasImages.Clear();
                }
            }
            if (isStream)
            {
                File.Delete(fileName);
            }

            // Both SetError calls can raise Error, but ErrorNo ends as the core's close status. If
            // the PDF fails and the close succeeds, ErrorNo is NO_ERROR afterwards.
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// Shortcut for the two-argument image close with isDeleteFile false.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void CloseBooktoImage(bool closeMode)
        {
            CloseBooktoImage(closeMode, false);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void CloseBooktoImage(bool closeMode, bool isDeleteFile)
        {
            if (hBook < 0)
            {
                return;
            }

            hBook = -1;
            coreComponent.SelectBook(null);

            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            // The book is written first; the image renderer then reads the closed file.
            coreComponent.CloseBook(closeMode);

            // Image rendering depends only on closeMode; no output name is needed.
            if (closeMode == true)
            {
                PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                SetPdfOption(ref pdfCreator);
                pdfCreator.View.ImagePageSaved += new JalvoRia.ExcelCreator.View.ImagePageSavedEventHandler(view_ImagePageSaved);
                SetError(pdfCreator.SaveImage());
                pdfCreator.View.ImagePageSaved -= new JalvoRia.ExcelCreator.View.ImagePageSavedEventHandler(view_ImagePageSaved);
                pdfCreator.Dispose();
                canvasImages.Clear();
            }
            if (isStream)
            {
                File.Delete(fileName);
            }

            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBook8 項目
        /// </summary>
        /// <param name="closeMode">close モードを指定します。</param>
        /// <param name="pdfFileName">PDFの出力先ファイル名を指定します。（フルパスで指定してください）</param>
        /// <param name="isDeleteFile">PDF を作成後、ブックを削除する場合は true、しない場合は false。</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void CloseBooktoImage(bool closeMode, string pdfFileName, bool isDeleteFile)
        {
            // Renders both a PDF file and page images from one renderer, in that order, when a PDF
            // name is given and closeMode is true.
            if (hBook < 0)
            {
                return;
            }

            hBook = -1;
            coreComponent.SelectBook(null);

            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            coreComponent.CloseBook(closeMode);

            if (!string.IsNullOrEmpty(pdfFileName))
            {
                if (closeMode == true)
                {
                    PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                    SetPdfOption(ref pdfCreator);
                    pdfCreator.View.PDFPageSaved += new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureExternalOperation);
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureTimeStampExternalOperation);
                    }
                    // The PDF is saved first and its status raised through SetError.
                    SetError(pdfCreator.SaveAs(pdfFileName));
                    isPdfSaved = pdfCreator.IsPdfSaved;
                    pdfCreator.View.PDFPageSaved -= new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = null;
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = null;
                    }
                    // The image pass runs on the same renderer after the PDF; its status is
                    // reported separately and may raise Error again.
                    pdfCreator.View.ImagePageSaved += new JalvoRia.ExcelCreator.View.ImagePageSavedEventHandler(view_ImagePageSaved);
                    SetError(pdfCreator.SaveImage());
                    pdfCreator.View.ImagePageSaved -= new JalvoRia.ExcelCreator.View.ImagePageSavedEventHandler(view_ImagePageSaved);
                    if (isDeleteFile)
                    {
                        File.Delete(fileName);
                        isStream = false;
                    }
                    pdfCreator.Dispose();
                    canvasImages.Clear();
                }
            }
            if (isStream)
            {
                File.Delete(fileName);
            }

            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBook15 項目
        /// </summary>
        /// <param name="closeMode">close モードを指定します。</param>
        /// <param name="pdfFileName">PDFの出力先ファイル名を指定します。（フルパスで指定してください）</param>
        /// <param name="htmlFileName">HTMLの出力先ファイル名を指定します。（フルパスで指定してください）</param>
        /// <param name="isDeleteFile">PDF / HTML を作成後、ブックを削除する場合は true、しない場合は false。</param>
        public void CloseBook(bool closeMode, string pdfFileName, string htmlFileName, bool isDeleteFile)
        {
            // Close that can render HTML before the book is written and a PDF after it. A null or
            // empty name skips the matching output.
            if (hBook < 0)
            {
                return;
            }

            hBook = -1;
            coreComponent.SelectBook(null);

            // The license check runs before HTML rendering, so a failed license also shows the
            // demo sheet and footers in the HTML.
            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
                // SetDemo leaves the core on the last sheet after writing the footers, so the
                // sheet last set through SheetNo is restored before rendering.
                coreComponent.SheetNo = sheetNo;
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            // HTML is rendered from the still-open book through the core's Xls or Xlsx model,
            // which is why this step comes before coreComponent.CloseBook.
            if (!string.IsNullOrEmpty(htmlFileName))
            {
                if (coreComponent.ExcelFileType == ExcelFileType.Xls)
                {
                    htmlCreator = new HtmlCreator(coreComponent.XlsCore);
                }
                else
                {
                    htmlCreator = new HtmlCreator(coreComponent.XlsxCore);
                }
                // Every stored HTML setting is copied onto the new renderer, together with the
                // collected header lines.
                htmlCreator.DocType = docType;
                htmlCreator.HtmlTitle = htmlTitle;
                htmlCreator.ScriptPath = scriptPath;
                htmlCreator.AddHeader(htmlHeader);
                htmlCreator.EditMode = editMode;
                htmlCreator.TableScale = tableScale;
                htmlCreator.PageZoom = pageZoom;
                htmlCreator.TableMargin = tableMargin;
                htmlCreator.DateFomart = dateFormat;
                htmlCreator.ErrorFormulaCellColor = errorFormulaCellColor;
                htmlCreator.ImagePath = imagePath;

                // 編集対象名を設定していないならば、定義名を対象にする
                if (editMode == 2)
                {
                    if (namedCells == null || namedCells.Length == 0)
                    {
                        namedCells = coreComponent.RangeNames();
                    }
                }

                // 対象とする定義名があるならば
                if (namedCells != null && namedCells.Length != 0)
                {
                    List<Rectangle> nameCells = new List<Rectangle>(namedCells.Length);
                    foreach (var namedCell in namedCells)
                    {
                        var rcts = coreComponent.NameRangePos(namedCell);
                        if (rcts != null)
                        {
                            foreach (Rectangle rct in rcts)
                            {
                                nameCells.Add(rct);
                            }
                        }
                    }
                    htmlCreator.NamedCells = nameCells.ToArray();
                }

                // The sheet list, recalc flag, cell limit and license objects go to the renderer
                // so it can apply the same license decision.
                htmlCreator.RefSheets = refSheets;
                htmlCreator.ReCalcValue = reCalcValue;
                htmlCreator.LimitCellPosition = limitCellPosition;
                htmlCreator.License = license;
                htmlCreator.LicenseManager = licenseManager;
                // The HTML status is raised immediately. The final SetError after the close
                // overwrites ErrorNo.
                SetError(htmlCreator.SaveAs(htmlFileName));
                // Headers apply to one HTML output only.
                htmlHeader.Clear();
                // With isDeleteFile, setting isStream makes the workbook file be deleted at the
                // end even when no PDF follows. If a PDF is made, the PDF branch deletes the file
                // and clears the flag, so it is deleted once.
                if (isDeleteFile)
                {
                    isStream = true;
                }
            }

            // Alignment is collected after the HTML step and before the close, as in the PDF-only
            // close.
            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            coreComponent.CloseBook(closeMode);

            // The PDF step matches the file-name PDF close: a non-empty name and closeMode true
            // are both required.
            if (!string.IsNullOrEmpty(pdfFileName))
            {
                if (closeMode == true)
                {
                    PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                    SetPdfOption(ref pdfCreator);
                    pdfCreator.View.PDFPageSaved += new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureExternalOperation);
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureTimeStampExternalOperation);
                    }
                    SetError(pdfCreator.SaveAs(pdfFileName));
                    isPdfSaved = pdfCreator.IsPdfSaved;
                    pdfCreator.View.PDFPageSaved -= new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = null;
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = null;
                    }
                    if (isDeleteFile)
                    {
                        File.Delete(fileName);
                        isStream = false;
                    }
                    pdfCreator.Dispose();
                    canvasImages.Clear();
                }
            }
            // Deletes the workbook when the core reported a stream-based book or when HTML output
            // with isDeleteFile requested it, unless the PDF branch already deleted it.
            if (isStream)
            {
                File.Delete(fileName);
            }

            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBook7Stream 項目
        /// </summary>
        /// <param name="closeMode">close モードを指定します。</param>
        /// <param name="pdfStream">PDFの出力先ストリームを指定します。</param>
        /// <param name="isDeleteFile">PDF を作成後、ブックを削除する場合は true、しない場合は false。</param>
        public void CloseBook(bool closeMode, Stream pdfStream, bool isDeleteFile)
        {
            // Stream variant of the PDF close. A null pdfStream skips rendering but the book is
            // still written and closed.
            if (hBook < 0)
            {
                return;
            }

            hBook = -1;
            coreComponent.SelectBook(null);

            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            coreComponent.CloseBook(closeMode);

            if (pdfStream != null)
            {
                if (closeMode == true)
                {
                    PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                    SetPdfOption(ref pdfCreator);
                    pdfCreator.View.PDFPageSaved += new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureExternalOperation);
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureTimeStampExternalOperation);
                    }
                    // The PDF is written to the caller's stream; the stream is not closed here.
                    SetError(pdfCreator.SaveAs(pdfStream));
                    isPdfSaved = pdfCreator.IsPdfSaved;
                    pdfCreator.View.PDFPageSaved -= new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = null;
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = null;
                    }
                    // isDeleteFile only applies when a PDF is actually rendered.
                    if (isDeleteFile)
                    {
                        File.Delete(fileName);
                        isStream = false;
                    }
                    pdfCreator.Dispose();
                    canvasImages.Clear();
                }
            }
            if (isStream)
            {
                File.Delete(fileName);
            }

            SetError(coreComponent.ErrorNo);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void CloseBooktoImage(bool closeMode, Stream pdfStream, bool isDeleteFile)
        {
            // Stream PDF followed by a page-image pass on the same renderer. It is private and
            // reached only from inside this class.
            if (hBook < 0)
            {
                return;
            }

            hBook = -1;
            coreComponent.SelectBook(null);

            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            coreComponent.CloseBook(closeMode);

            if (pdfStream != null)
            {
                if (closeMode == true)
                {
                    PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                    SetPdfOption(ref pdfCreator);
                    pdfCreator.View.PDFPageSaved += new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureExternalOperation);
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureTimeStampExternalOperation);
                    }
                    SetError(pdfCreator.SaveAs(pdfStream));
                    isPdfSaved = pdfCreator.IsPdfSaved;
                    pdfCreator.View.PDFPageSaved -= new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = null;
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = null;
                    }
                    pdfCreator.View.ImagePageSaved += new JalvoRia.ExcelCreator.View.ImagePageSavedEventHandler(view_ImagePageSaved);
                    // The image pass runs after the PDF has been written to the stream, and its
                    // status can raise Error separately.
                    SetError(pdfCreator.SaveImage());
                    pdfCreator.View.ImagePageSaved -= new JalvoRia.ExcelCreator.View.ImagePageSavedEventHandler(view_ImagePageSaved);
                    if (isDeleteFile)
                    {
                        File.Delete(fileName);
                        isStream = false;
                    }
                    pdfCreator.Dispose();
                    canvasImages.Clear();
                }
            }
            if (isStream)
            {
                File.Delete(fileName);
            }

            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBook8Stream 項目
        /// </summary>
        /// <param name="closeMode">close モードを指定します。</param>
        /// <param name="pdfStream">PDFの出力先ストリームを指定します。</param>
        /// <param name="htmlStream">HTMLの出力先ストリームを指定します。</param>
        /// <param name="isDeleteFile">PDF / HTML を作成後、ブックを削除する場合は true、しない場合は false。</param>
        public void CloseBook(bool closeMode, Stream pdfStream, Stream htmlStream, bool isDeleteFile)
        {
            // Stream variant of the HTML-and-PDF close. A null stream skips the matching output.
            if (hBook < 0)
            {
                return;
            }

            hBook = -1;
            coreComponent.SelectBook(null);

            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
                // Restores the sheet chosen through SheetNo after the demo footers, so the HTML
                // starts from that sheet.
                coreComponent.SheetNo = sheetNo;
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            // HTML is written to the caller's stream from the open book before the core closes it.
            if (htmlStream != null)
            {
                if (coreComponent.ExcelFileType == ExcelFileType.Xls)
                {
                    htmlCreator = new HtmlCreator(coreComponent.XlsCore);
                }
                else
                {
                    htmlCreator = new HtmlCreator(coreComponent.XlsxCore);
                }
                htmlCreator.DocType = docType;
                htmlCreator.HtmlTitle = htmlTitle;
                htmlCreator.ScriptPath = scriptPath;
                htmlCreator.AddHeader(htmlHeader);
                htmlCreator.EditMode = editMode;
                htmlCreator.TableScale = tableScale;
                htmlCreator.PageZoom = pageZoom;
                htmlCreator.TableMargin = tableMargin;
                htmlCreator.DateFomart = dateFormat;
                htmlCreator.ErrorFormulaCellColor = errorFormulaCellColor;
                htmlCreator.ImagePath = imagePath;

                // 編集対象名を設定していないならば、定義名を対象にする
                if (editMode == 2)
                {
                    if (namedCells == null || namedCells.Length == 0)
                    {
                        namedCells = coreComponent.RangeNames();
                    }
                }

                // 対象とする定義名があるならば
                if (namedCells != null && namedCells.Length != 0)
                {
                    List<Rectangle> nameCells = new List<Rectangle>(namedCells.Length);
                    foreach (var namedCell in namedCells)
                    {
                        var rcts = coreComponent.NameRangePos(namedCell);
                        if (rcts != null)
                        {
                            foreach (Rectangle rct in rcts)
                            {
                                nameCells.Add(rct);
                            }
                        }
                    }
                    htmlCreator.NamedCells = nameCells.ToArray();
                }

                // The renderer receives the sheet list, recalc flag and license objects.
                // LimitCellPosition is not passed in this stream variant.
                htmlCreator.RefSheets = refSheets;
                htmlCreator.ReCalcValue = reCalcValue;
                htmlCreator.License = license;
                htmlCreator.LicenseManager = licenseManager;
                SetError(htmlCreator.SaveAs(htmlStream));
                htmlHeader.Clear();
                // As in the file variant, isDeleteFile forces deletion of the workbook file at the
                // end.
                if (isDeleteFile)
                {
                    isStream = true;
                }
            }

            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            // The core writes the book only after the HTML has been produced.
            coreComponent.CloseBook(closeMode);

            if (pdfStream != null)
            {
                if (closeMode == true)
                {
                    PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                    SetPdfOption(ref pdfCreator);
                    pdfCreator.View.PDFPageSaved += new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureExternalOperation);
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureTimeStampExternalOperation);
                    }
                    // The PDF goes to the caller's stream.
                    SetError(pdfCreator.SaveAs(pdfStream));
                    isPdfSaved = pdfCreator.IsPdfSaved;
                    pdfCreator.View.PDFPageSaved -= new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = null;
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = null;
                    }
                    if (isDeleteFile)
                    {
                        File.Delete(fileName);
                        isStream = false;
                    }
                    pdfCreator.Dispose();
                    canvasImages.Clear();
                }
            }
            if (isStream)
            {
                // Deletion happens at most once: the PDF branch clears isStream when it has
                // already deleted the file.
                File.Delete(fileName);
            }

            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CreateBookEx 項目
        /// </summary>
        /// <param name="fileName">新規作成を行うファイル名（フルパスで指定してください。）</param>
        /// <param name="sheetCount">作成されるExcelファイルのシート数</param>
        /// <param name="version">作成される Excel ファイルのバージョン</param>
        /// <param name="bookInfo">CreateBookEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook_Xlsx。それ以外の場合はエラー番号。</returns>
        public int CreateBookEx(string fileName, int sheetCount, xlsxVersion version, out object bookInfo)
        {
            // Ex variant for working with several books. hBook is not updated; the book is
            // identified by the bookInfo object that the caller must pass to SelectBook and
            // CloseBookEx.
            coreComponent.ExcelFileType = ExcelFileType.Xlsx;
            // The core fills bookInfo; the returned number is passed back unchanged.
            int hbook = coreComponent.CreateBookEx(fileName, sheetCount, version, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.CreateBookExStream 項目
        /// </summary>
        /// <param name="outStream">新規作成を行うファイルの書き込み先ストリーム</param>
        /// <param name="sheetCount">作成されるExcelファイルのシート数</param>
        /// <param name="version">作成される Excel ファイルのバージョン</param>
        /// <param name="bookInfo">CreateBookEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int CreateBookEx(Stream outStream, int sheetCount, xlsxVersion version, out object bookInfo)
        {
            // Stream output version of the Xlsx Ex create.
            coreComponent.ExcelFileType = ExcelFileType.Xlsx;
            int hbook = coreComponent.CreateBookEx(outStream, sheetCount, version, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.CreateBookEx 項目
        /// </summary>
        /// <param name="fileName">新規作成を行うファイル名（フルパスで指定してください。）</param>
        /// <param name="sheetCount">作成されるExcelファイルのシート数</param>
        /// <param name="version">作成される Excel ファイルのバージョン</param>
        /// <param name="bookInfo">CreateBookEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook_Xlsx。それ以外の場合はエラー番号。</returns>
        public int CreateBookEx(string fileName, int sheetCount, xlsVersion version, out object bookInfo)
        {
            // Xls Ex create. Its only difference from the Xlsx overload is the format flag set
            // before the call.
            coreComponent.ExcelFileType = ExcelFileType.Xls;
            int hbook = coreComponent.CreateBookEx(fileName, sheetCount, version, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.CreateBookExStream 項目
        /// </summary>
        /// <param name="outStream">新規作成を行うファイルの書き込み先ストリーム</param>
        /// <param name="sheetCount">作成されるExcelファイルのシート数</param>
        /// <param name="version">作成される Excel ファイルのバージョン</param>
        /// <param name="bookInfo">CreateBookEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int CreateBookEx(Stream outStream, int sheetCount, xlsVersion version, out object bookInfo)
        {
            // Xls Ex create into a stream.
            coreComponent.ExcelFileType = ExcelFileType.Xls;
            int hbook = coreComponent.CreateBookEx(outStream, sheetCount, version, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.ReadBookEx 項目
        /// </summary>
        /// <param name="fileName">読み込みを行うファイル名（フルパスで指定してください。）</param>
        /// <param name="bookInfo">ReadBookEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int ReadBookEx(string fileName, out object bookInfo)
        {
            // Extension rule as in ReadBook: ".xls", and any prefix of it, selects Xls, and any
            // other extension selects Xlsx.
            string ext = Path.GetExtension(fileName);
            if (!string.IsNullOrEmpty(ext))
            {
                if (String.Compare(ext, 0, ".xls", 0, ext.Length, true) == 0)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            int hbook = coreComponent.ReadBookEx(fileName, out bookInfo);
            // Reports the returned value itself, cast to ErrorNo, rather than the core's ErrorNo.
            // Nothing else in this class reports status that way.
            SetError((ErrorNo)hbook);

            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEx 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください。）</param>
        /// <param name="templateName">Excelファイルのテンプレート名（フルパスで指定してください。）</param>
        /// <param name="bookInfo">OpenBookEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook_Xlsx。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(string fileName, string templateName, out object bookInfo)
        {
            // The template's extension decides; the output name's extension is used only when no
            // template name is given.
            string ext = Path.GetExtension(templateName);
            if (string.IsNullOrEmpty(templateName))
            {
                ext = Path.GetExtension(fileName);
            }
            if (!string.IsNullOrEmpty(ext))
            {
                if (String.Compare(ext, 0, ".xls", 0, ext.Length, true) == 0)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            // The book is tracked only through bookInfo; hBook keeps its previous value.
            int hbook = coreComponent.OpenBookEx(fileName, templateName, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEx 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください。）</param>
        /// <param name="templateName">Excelファイルのテンプレート名（フルパスで指定してください。）</param>
        /// <param name="password">Excel テンプレートに設定されたパスワード</param>
        /// <param name="bookInfo">OpenBookEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook_Xlsx。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(string fileName, string templateName, string password, out object bookInfo)
        {
            // Password variant with the same format selection.
            string ext = Path.GetExtension(templateName);
            if (string.IsNullOrEmpty(templateName))
            {
                ext = Path.GetExtension(fileName);
            }
            if (!string.IsNullOrEmpty(ext))
            {
                if (String.Compare(ext, 0, ".xls", 0, ext.Length, true) == 0)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            int hbook = coreComponent.OpenBookEx(fileName, templateName, password, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookExStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="templateName">Excelファイルのテンプレート名（フルパスで指定してください。）</param>
        /// <param name="bookInfo">OpenBookEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(Stream outStream, string templateName, out object bookInfo)
        {
            // The stream output with no template extension is examined by its first two bytes, and
            // the position is restored afterwards.
            string ext = Path.GetExtension(templateName);
            if (!string.IsNullOrEmpty(ext))
            {
                if (String.Compare(ext, 0, ".xls", 0, ext.Length, true) == 0)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }
            else
            {
                // A stream shorter than two bytes leaves the previously selected format.
                if (outStream.Length >= 2)
                {
                    long pos = outStream.Position;
                    byte[] bytes = new byte[2];
                    outStream.Read(bytes, 0, 2);
                    outStream.Seek(pos, SeekOrigin.Begin);
                    if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
                    {
                        coreComponent.ExcelFileType = ExcelFileType.Xls;
                    }
                    else
                    {
                        coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                    }
                }
            }

            int hbook = coreComponent.OpenBookEx(outStream, templateName, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookExStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="templateName">Excelファイルのテンプレート名（フルパスで指定してください。）</param>
        /// <param name="password">Excel テンプレートに設定されたパスワード</param>
        /// <param name="bookInfo">OpenBookEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(Stream outStream, string templateName, string password, out object bookInfo)
        {
            // Password variant of the stream Ex open with the same extension and byte tests.
            string ext = Path.GetExtension(templateName);
            if (!string.IsNullOrEmpty(ext))
            {
                if (String.Compare(ext, 0, ".xls", 0, ext.Length, true) == 0)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }
            else
            {
                if (outStream.Length >= 2)
                {
                    long pos = outStream.Position;
                    byte[] bytes = new byte[2];
                    outStream.Read(bytes, 0, 2);
                    outStream.Seek(pos, SeekOrigin.Begin);
                    if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
                    {
                        coreComponent.ExcelFileType = ExcelFileType.Xls;
                    }
                    else
                    {
                        coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                    }
                }
            }

            int hbook = coreComponent.OpenBookEx(outStream, templateName, password, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbedEx 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください。）</param>
        /// <param name="bytes">Excelファイルのテンプレートの内容を格納したバイト配列</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(string fileName, byte[] bytes, out object bookInfo)
        {
            // Despite its name, this OpenBookEx overload opens an in-memory template through
            // OpenBookEmbedEx. The first two bytes of the array choose the format.
            if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
            {
                coreComponent.ExcelFileType = ExcelFileType.Xls;
            }
            else
            {
                coreComponent.ExcelFileType = ExcelFileType.Xlsx;
            }

            // The array must have at least two elements for the check above; the core receives the
            // whole array.
            int hbook = coreComponent.OpenBookEmbedEx(fileName, bytes, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbed 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください。）</param>
        /// <param name="sourceStream">Excelファイルのテンプレートの内容を格納した読み込み元ストリーム</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook_Xlsx。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(string fileName, Stream sourceStream, out object bookInfo)
        {
            // Embedded template read from a stream: two bytes are read, then the position is
            // restored before the core reads it.
            if (sourceStream.Length >= 2)
            {
                long pos = sourceStream.Position;
                byte[] bytes = new byte[2];
                sourceStream.Read(bytes, 0, 2);
                sourceStream.Seek(pos, SeekOrigin.Begin);
                if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            int hbook = coreComponent.OpenBookEmbedEx(fileName, sourceStream, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbedExStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="bytes">Excelファイルのテンプレートの内容を格納したバイト配列</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(Stream outStream, byte[] bytes, out object bookInfo)
        {
            // Stream output with a byte-array template; the format comes from the array.
            if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
            {
                coreComponent.ExcelFileType = ExcelFileType.Xls;
            }
            else
            {
                coreComponent.ExcelFileType = ExcelFileType.Xlsx;
            }

            int hbook = coreComponent.OpenBookEmbedEx(outStream, bytes, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbedExStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="sourceStream">Excelファイルのテンプレートの内容を格納した読み込み元ストリーム</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(Stream outStream, Stream sourceStream, out object bookInfo)
        {
            // Both streams are the caller's; only the source is examined.
            if (sourceStream.Length >= 2)
            {
                long pos = sourceStream.Position;
                byte[] bytes = new byte[2];
                sourceStream.Read(bytes, 0, 2);
                sourceStream.Seek(pos, SeekOrigin.Begin);
                if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            int hbook = coreComponent.OpenBookEmbedEx(outStream, sourceStream, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEx 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください。）</param>
        /// <param name="bytes">Excelファイルのテンプレートの内容を格納したバイト配列</param>
        /// <param name="password">Excel テンプレートに設定されたパスワード</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(string fileName, byte[] bytes, string password, out object bookInfo)
        {
            // Password overloads with in-memory templates do no format detection. ExcelFileType
            // stays whatever the previous call left, so it must match the template before this
            // call.
            int hbook = coreComponent.OpenBookEmbedEx(fileName, bytes, password, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEx 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください。）</param>
        /// <param name="sourceStream">Excelファイルのテンプレートの内容を格納した読み込み元ストリーム</param>
        /// <param name="password">Excel テンプレートに設定されたパスワード</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook_Xlsx。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(string fileName, Stream sourceStream, string password, out object bookInfo)
        {
            // Same rule: no format selection, so the last format used applies.
            int hbook = coreComponent.OpenBookEmbedEx(fileName, sourceStream, password, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookExStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="bytes">Excelファイルのテンプレートの内容を格納したバイト配列</param>
        /// <param name="password">Excel テンプレートに設定されたパスワード</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(Stream outStream, byte[] bytes, string password, out object bookInfo)
        {
            // Stream output and password; the format is again taken from earlier state.
            int hbook = coreComponent.OpenBookEmbedEx(outStream, bytes, password, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookExStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="sourceStream">Excelファイルのテンプレートの内容を格納した読み込み元ストリーム</param>
        /// <param name="password">Excel テンプレートに設定されたパスワード</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int OpenBookEx(Stream outStream, Stream sourceStream, string password, out object bookInfo)
        {
            // Both streams and a password; no format check is made before the core opens the
            // template.
            int hbook = coreComponent.OpenBookEmbedEx(outStream, sourceStream, password, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbedEx 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください）</param>
        /// <param name="bytes">Excelファイルのテンプレートの内容を格納したバイト配列</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int OpenBookEmbedEx(string fileName, byte[] bytes, out object bookInfo)
        {
            // Same body as the byte-array OpenBookEx overload: the format is chosen from two
            // leading bytes, then the core opens the embedded template.
            if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
            {
                coreComponent.ExcelFileType = ExcelFileType.Xls;
            }
            else
            {
                coreComponent.ExcelFileType = ExcelFileType.Xlsx;
            }

            int hbook = coreComponent.OpenBookEmbedEx(fileName, bytes, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbedEx 項目
        /// </summary>
        /// <param name="fileName">処理結果を保存するファイル名（フルパスで指定してください。）</param>
        /// <param name="sourceStream">Excelファイルのテンプレートの内容を格納した読み込み元ストリーム</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook。それ以外の場合はエラー番号。</returns>
        public int OpenBookEmbedEx(string fileName, Stream sourceStream, out object bookInfo)
        {
            // Source-stream form; a stream of fewer than two bytes keeps the previous format.
            if (sourceStream.Length >= 2)
            {
                long pos = sourceStream.Position;
                byte[] bytes = new byte[2];
                sourceStream.Read(bytes, 0, 2);
                sourceStream.Seek(pos, SeekOrigin.Begin);
                if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            int hbook = coreComponent.OpenBookEmbedEx(fileName, sourceStream, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbedExStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="bytes">Excelファイルのテンプレートの内容を格納したバイト配列</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook_Xlsx。それ以外の場合はエラー番号。</returns>
        public int OpenBookEmbedEx(Stream outStream, byte[] bytes, out object bookInfo)
        {
            // Byte-array template with stream output.
            if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
            {
                coreComponent.ExcelFileType = ExcelFileType.Xls;
            }
            else
            {
                coreComponent.ExcelFileType = ExcelFileType.Xlsx;
            }

            int hbook = coreComponent.OpenBookEmbedEx(outStream, bytes, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.OpenBookEmbedExStream 項目
        /// </summary>
        /// <param name="outStream">処理結果を保存するファイルの書き込み先ストリーム</param>
        /// <param name="sourceStream">Excelファイルのテンプレートの内容を格納した読み込み元ストリーム</param>
        /// <param name="bookInfo">OpenBookEmbedEx メソッドの処理結果を受け取るオブジェクト</param>
        /// <returns>処理に成功した場合は ExcelCreatorNo.HBook_Xlsx。それ以外の場合はエラー番号。</returns>
        public int OpenBookEmbedEx(Stream outStream, Stream sourceStream, out object bookInfo)
        {
            // Stream template with stream output; the source position is restored after the
            // two-byte read.
            if (sourceStream.Length >= 2)
            {
                long pos = sourceStream.Position;
                byte[] bytes = new byte[2];
                sourceStream.Read(bytes, 0, 2);
                sourceStream.Seek(pos, SeekOrigin.Begin);
                if (bytes[0] == 0xD0 && bytes[1] == 0xCF)
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xls;
                }
                else
                {
                    coreComponent.ExcelFileType = ExcelFileType.Xlsx;
                }
            }

            int hbook = coreComponent.OpenBookEmbedEx(outStream, sourceStream, out bookInfo);
            coreComponent.ChangeNameAddressMode = changeNameAddressMode;
            SetError(coreComponent.ErrorNo);
            return hbook;
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBookEx1 項目
        /// </summary>
        /// <param name="closeMode">closeモードを指定します。</param>
        /// <param name="bookInfo">ReadBookEx, OpenBookEx メソッドで取得した bookInfo を指定します。</param>
        public void CloseBookEx(bool closeMode, object bookInfo)
        {
            // Ex closes have no handle guard. They first select the book named by bookInfo, so the
            // license, demo and file-name steps below apply to that book.
            coreComponent.SelectBook(bookInfo);

            // A failed license adds the demo sheet to this book before it is written.
            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;
            // The core receives bookInfo again to close that specific book.
            coreComponent.CloseBookEx(closeMode, bookInfo);
            if (isStream)
            {
                File.Delete(fileName);
            }

            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBookEx7 項目
        /// </summary>
        /// <param name="closeMode">closeモードを指定します。</param>
        /// <param name="bookInfo">ReadBookEx, OpenBookEx メソッドで取得した bookInfo を指定します。</param>
        /// <param name="pdfFileName">PDFの出力先ファイル名を指定します。（フルパスで指定してください）</param>
        /// <param name="isDeleteFile">PDF を作成後、ブックを削除する場合は true、しない場合は false。</param>
        public void CloseBookEx(bool closeMode, object bookInfo, string pdfFileName, bool isDeleteFile)
        {
            // PDF variant of the Ex close. It follows the same order as CloseBook with a PDF name:
            // select, license, alignment, close, render, delete.
            coreComponent.SelectBook(bookInfo);

            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            // Alignment values for an Xls book are gathered per sheet before the close.
            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            // The book named by bookInfo is written before the PDF renderer reads its file.
            coreComponent.CloseBookEx(closeMode, bookInfo);

            // The PDF needs a non-empty name and closeMode true.
            if (!string.IsNullOrEmpty(pdfFileName))
            {
                if (closeMode == true)
                {
                    PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                    SetPdfOption(ref pdfCreator);
                    pdfCreator.View.PDFPageSaved += new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureExternalOperation);
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureTimeStampExternalOperation);
                    }
                    SetError(pdfCreator.SaveAs(pdfFileName));
                    isPdfSaved = pdfCreator.IsPdfSaved;
                    pdfCreator.View.PDFPageSaved -= new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = null;
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = null;
                    }
                    // Deleting here also prevents the stream-file delete below from running a
                    // second time.
                    if (isDeleteFile)
                    {
                        File.Delete(fileName);
                        isStream = false;
                    }
                    pdfCreator.Dispose();
                    canvasImages.Clear();
                }
            }
            if (isStream)
            {
                File.Delete(fileName);
            }

            // The final status is the core's close result, even if the PDF step reported an error.
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBookEx15 項目
        /// </summary>
        /// <param name="closeMode">closeモードを指定します。</param>
        /// <param name="bookInfo">ReadBookEx, OpenBookEx メソッドで取得した bookInfo を指定します。</param>
        /// <param name="pdfFileName">PDFの出力先ファイル名を指定します。（フルパスで指定してください）</param>
        /// <param name="htmlFileName">HTMLの出力先ファイル名を指定します。（フルパスで指定してください）</param>
        /// <param name="isDeleteFile">PDF / HTML を作成後、ブックを削除する場合は true、しない場合は false。</param>
        public void CloseBookEx(bool closeMode, object bookInfo, string pdfFileName, string htmlFileName, bool isDeleteFile)
        {
            // HTML-and-PDF Ex close. Selecting the book first makes the HTML renderer read this
            // book's model.
            coreComponent.SelectBook(bookInfo);

            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
                // Sheet restored after SetDemo so HTML rendering starts from the sheet last set
                // through SheetNo.
                coreComponent.SheetNo = sheetNo;
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            // HTML comes from the open book before the core writes it.
            if (!string.IsNullOrEmpty(htmlFileName))
            {
                if (coreComponent.ExcelFileType == ExcelFileType.Xls)
                {
                    htmlCreator = new HtmlCreator(coreComponent.XlsCore);
                }
                else
                {
                    htmlCreator = new HtmlCreator(coreComponent.XlsxCore);
                }
                htmlCreator.DocType = docType;
                htmlCreator.HtmlTitle = htmlTitle;
                htmlCreator.ScriptPath = scriptPath;
                htmlCreator.AddHeader(htmlHeader);
                htmlCreator.EditMode = editMode;
                htmlCreator.TableScale = tableScale;
                htmlCreator.PageZoom = pageZoom;
                htmlCreator.TableMargin = tableMargin;
                htmlCreator.DateFomart = dateFormat;
                htmlCreator.ErrorFormulaCellColor = errorFormulaCellColor;
                htmlCreator.ImagePath = imagePath;

                // 編集対象名を設定していないならば、定義名を対象にする
                if (editMode == 2)
                {
                    if (namedCells == null || namedCells.Length == 0)
                    {
                        namedCells = coreComponent.RangeNames();
                    }
                }

                // 対象とする定義名があるならば
                if (namedCells != null && namedCells.Length != 0)
                {
                    List<Rectangle> nameCells = new List<Rectangle>(namedCells.Length);
                    foreach (var namedCell in namedCells)
                    {
                        var rcts = coreComponent.NameRangePos(namedCell);
                        if (rcts != null)
                        {
                            foreach (Rectangle rct in rcts)
                            {
                                nameCells.Add(rct);
                            }
                        }
                    }
                    htmlCreator.NamedCells = nameCells.ToArray();
                }

                // In this Ex close, isDeleteFile is not acted on after HTML; only the PDF branch
                // deletes the workbook.
                htmlCreator.RefSheets = refSheets;
                htmlCreator.ReCalcValue = reCalcValue;
                htmlCreator.License = license;
                htmlCreator.LicenseManager = licenseManager;
                SetError(htmlCreator.SaveAs(htmlFileName));
                htmlHeader.Clear();
            }

            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            // The close runs after HTML rendering and alignment collection.
            coreComponent.CloseBookEx(closeMode, bookInfo);

            if (!string.IsNullOrEmpty(pdfFileName))
            {
                if (closeMode == true)
                {
                    PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                    SetPdfOption(ref pdfCreator);
                    pdfCreator.View.PDFPageSaved += new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureExternalOperation);
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureTimeStampExternalOperation);
                    }
                    SetError(pdfCreator.SaveAs(pdfFileName));
                    isPdfSaved = pdfCreator.IsPdfSaved;
                    pdfCreator.View.PDFPageSaved -= new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = null;
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = null;
                    }
                    // isDeleteFile removes the written workbook after the PDF, and clearing
                    // isStream prevents a second delete.
                    if (isDeleteFile)
                    {
                        File.Delete(fileName);
                        isStream = false;
                    }
                    pdfCreator.Dispose();
                    canvasImages.Clear();
                }
            }
            if (isStream)
            {
                File.Delete(fileName);
            }

            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBookEx7Stream 項目
        /// </summary>
        /// <param name="closeMode">closeモードを指定します。</param>
        /// <param name="bookInfo">ReadBookEx, OpenBookEx メソッドで取得した bookInfo を指定します。</param>
        /// <param name="pdfStream">PDFの出力先ストリームを指定します。</param>
        /// <param name="isDeleteFile">PDF を作成後、ブックを削除する場合は true、しない場合は false。</param>
        public void CloseBookEx(bool closeMode, object bookInfo, Stream pdfStream, bool isDeleteFile)
        {
            // Stream PDF Ex close; a null pdfStream writes the book without rendering.
            coreComponent.SelectBook(bookInfo);

            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            coreComponent.CloseBookEx(closeMode, bookInfo);

            if (pdfStream != null)
            {
                if (closeMode == true)
                {
                    PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                    SetPdfOption(ref pdfCreator);
                    pdfCreator.View.PDFPageSaved += new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureExternalOperation);
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureTimeStampExternalOperation);
                    }
                    // The PDF is written into the caller's stream.
                    SetError(pdfCreator.SaveAs(pdfStream));
                    isPdfSaved = pdfCreator.IsPdfSaved;
                    pdfCreator.View.PDFPageSaved -= new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = null;
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = null;
                    }
                    if (isDeleteFile)
                    {
                        File.Delete(fileName);
                        isStream = false;
                    }
                    pdfCreator.Dispose();
                    canvasImages.Clear();
                }
            }
            if (isStream)
            {
                File.Delete(fileName);
            }

            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CloseBookEx8Stream 項目
        /// </summary>
        /// <param name="closeMode">closeモードを指定します。</param>
        /// <param name="bookInfo">ReadBookEx, OpenBookEx メソッドで取得した bookInfo を指定します。</param>
        /// <param name="pdfStream">PDFの出力先ストリームを指定します。</param>
        /// <param name="htmlStream">HTMLの出力先ストリームを指定します。</param>
        /// <param name="isDeleteFile">PDF / HTML を作成後、ブックを削除する場合は true、しない場合は false。</param>
        public void CloseBookEx(bool closeMode, object bookInfo, Stream pdfStream, Stream htmlStream, bool isDeleteFile)
        {
            // Stream HTML-and-PDF Ex close; each output is skipped when its stream is null.
            coreComponent.SelectBook(bookInfo);

            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                SetDemo();
                // Restores the chosen sheet after the demo footers moved the core to the last
                // sheet.
                coreComponent.SheetNo = sheetNo;
            }

            var fileName = coreComponent.OpenFileName;
            var isStream = coreComponent.IsStream;

            if (htmlStream != null)
            {
                if (coreComponent.ExcelFileType == ExcelFileType.Xls)
                {
                    htmlCreator = new HtmlCreator(coreComponent.XlsCore);
                }
                else
                {
                    htmlCreator = new HtmlCreator(coreComponent.XlsxCore);
                }
                htmlCreator.DocType = docType;
                htmlCreator.HtmlTitle = htmlTitle;
                htmlCreator.ScriptPath = scriptPath;
                htmlCreator.AddHeader(htmlHeader);
                htmlCreator.EditMode = editMode;
                htmlCreator.TableScale = tableScale;
                htmlCreator.PageZoom = pageZoom;
                htmlCreator.TableMargin = tableMargin;
                htmlCreator.DateFomart = dateFormat;
                htmlCreator.ErrorFormulaCellColor = errorFormulaCellColor;
                htmlCreator.ImagePath = imagePath;

                // 編集対象名を設定していないならば、定義名を対象にする
                if (editMode == 2)
                {
                    if (namedCells == null || namedCells.Length == 0)
                    {
                        namedCells = coreComponent.RangeNames();
                    }
                }

                // 対象とする定義名があるならば
                if (namedCells != null && namedCells.Length != 0)
                {
                    List<Rectangle> nameCells = new List<Rectangle>(namedCells.Length);
                    foreach (var namedCell in namedCells)
                    {
                        var rcts = coreComponent.NameRangePos(namedCell);
                        if (rcts != null)
                        {
                            foreach (Rectangle rct in rcts)
                            {
                                nameCells.Add(rct);
                            }
                        }
                    }
                    htmlCreator.NamedCells = nameCells.ToArray();
                }

                htmlCreator.RefSheets = refSheets;
                htmlCreator.ReCalcValue = reCalcValue;
                htmlCreator.License = license;
                htmlCreator.LicenseManager = licenseManager;
                // HTML goes into the caller's stream before the book is closed.
                SetError(htmlCreator.SaveAs(htmlStream));
                htmlHeader.Clear();
            }

            alignWithMarginsList = new List<bool>();
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                for (int i = 0; i < coreComponent.XlsCore.SheetCount; ++i)
                {
                    coreComponent.SheetNo = i;
                    alignWithMarginsList.Add(coreComponent.XlsCore.AlignWithMargins);
                }
            }

            // The core closes the selected book after the HTML has been produced.
            coreComponent.CloseBookEx(closeMode, bookInfo);

            if (pdfStream != null)
            {
                if (closeMode == true)
                {
                    PdfCreator pdfCreator = new PdfCreator(fileName, pdfStreamMode, coreComponent.ExcelFileType);
                    SetPdfOption(ref pdfCreator);
                    pdfCreator.View.PDFPageSaved += new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureExternalOperation);
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = new PdfSignatureExternalOperationEventHandler(view_PdfSignatureTimeStampExternalOperation);
                    }
                    // The PDF is rendered from the closed workbook file into the caller's stream.
                    SetError(pdfCreator.SaveAs(pdfStream));
                    isPdfSaved = pdfCreator.IsPdfSaved;
                    pdfCreator.View.PDFPageSaved -= new JalvoRia.ExcelCreator.View.PDFPageSavedEventHandler(view_PdfPageSaved);
                    if (PdfSignatureExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureExternalOperation = null;
                    }
                    if (PdfSignatureTimeStampExternalOperation != null)
                    {
                        pdfCreator.View.PdfSignatureTimeStampExternalOperation = null;
                    }
                    if (isDeleteFile)
                    {
                        File.Delete(fileName);
                        isStream = false;
                    }
                    pdfCreator.Dispose();
                    canvasImages.Clear();
                }
            }
            if (isStream)
            {
                // A stream-based book's working file is removed unless the PDF branch already
                // deleted it.
                File.Delete(fileName);
            }

            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.SelectBook 項目
        /// </summary>
        /// <param name="bookInfo">操作するオブジェクトの bookInfo を指定します。</param>
        public void SelectBook(object bookInfo)
        {
            // Makes bookInfo the book the following core calls work on. No status is reported.
            coreComponent.SelectBook(bookInfo);
        }

        /// <summary>
        /// ExcelCreatorNameS.AddSheet1 項目
        /// </summary>
        /// <param name="sheetCount">シート挿入枚数</param>
        public void AddSheet(int sheetCount)
        {
            // Passes -1 as the position, which the parameter description gives as appending at the
            // end.
            AddSheet(sheetCount, -1);
        }

        /// <summary>
        /// ExcelCreatorNameS.AddSheet2 項目
        /// </summary>
        /// <param name="sheetCount">シート挿入枚数</param>
        /// <param name="insertPosition">シート挿入位置(-1で末尾)</param>
        public void AddSheet(int sheetCount, int insertPosition)
        {
            // The core inserts sheetCount sheets and reports its status.
            coreComponent.AddSheet(sheetCount, insertPosition);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.DeleteSheet 項目
        /// </summary>
        /// <param name="sheetNo">シート削除位置(0始まり、-1はアクティブ)</param>
        /// <param name="deleteCount">シート削除枚数(-1は以降を削除)</param>
        public void DeleteSheet(int sheetNo, int deleteCount)
        {
            // Deletion rules for -1 in either argument are handled by the core, as the parameter
            // descriptions say.
            coreComponent.DeleteSheet(sheetNo, deleteCount);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.CopySheet 項目
        /// </summary>
        /// <param name="sheetNo">対象のシートNo</param>
        /// <param name="insertPosition">シートコピー位置(-1で末尾)</param>
        /// <param name="sheetName">シート名(先頭が「'」の場合はシート名指定)</param>
        public void CopySheet(int sheetNo, int insertPosition, string sheetName)
        {
            // Copies sheet sheetNo to insertPosition under sheetName; a name starting with an
            // apostrophe is treated as described for the parameter.
            coreComponent.CopySheet(sheetNo, insertPosition, sheetName);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.Margin 項目
        /// </summary>
        /// <param name="left">左余白(-1は不定)</param>
        /// <param name="right">右余白(-1は不定)</param>
        /// <param name="top">上余白(-1は不定)</param>
        /// <param name="bottom">下余白(-1は不定)</param>
        /// <param name="header">ヘッダー余白(-1は不定)</param>
        /// <param name="footer">フッター余白(-1は不定)</param>
        public void Margin(int left, int right, int top, int bottom, int header, int footer)
        {
            // All six margins are passed together; per the parameter descriptions, -1 leaves a
            // margin unchanged.
            coreComponent.SetMargin2(left, right, top, bottom, header, footer);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.Header3 項目
        /// </summary>
        /// <param name="left">左ヘッダー文</param>
        /// <param name="center">中央ヘッダー文</param>
        /// <param name="right">右ヘッダー文</param>
        public void Header(string left, string center, string right)
        {
            // Sets the three parts of the default page header on the current sheet.
            coreComponent.Header(left, center, right);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.Footer3 項目
        /// </summary>
        /// <param name="left">左フッター文</param>
        /// <param name="center">中央フッター文</param>
        /// <param name="right">右フッター文</param>
        public void Footer(string left, string center, string right)
        {
            coreComponent.Footer(left, center, right);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.Header4 項目
        /// </summary>
        /// <param name="left">左ヘッダー文</param>
        /// <param name="center">中央ヘッダー文</param>
        /// <param name="right">右ヘッダー文</param>
        /// <param name="headerFooterType">ヘッダーのページの種類</param>
        public void Header2(string left, string center, string right, HeaderFooterType headerFooterType)
        {
            // Typed variant that targets the page kind given by headerFooterType.
            coreComponent.Header2(left, center, right, headerFooterType);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.Footer4 項目
        /// </summary>
        /// <param name="left">左フッター文</param>
        /// <param name="center">中央フッター文</param>
        /// <param name="right">右フッター文</param>
        /// <param name="headerFooterType">フッターのページの種類</param>
        public void Footer2(string left, string center, string right, HeaderFooterType headerFooterType)
        {
            // Typed footer variant. SetDemo uses it for the even-page and first-page footers.
            coreComponent.Footer2(left, center, right, headerFooterType);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowDelete1 項目
        /// </summary>
        /// <param name="sy">削除する行の開始位置</param>
        public void RowDelete(int sy)
        {
            // Single-row shortcut that passes a count of 1.
            coreComponent.RowDelete(sy, 1);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowDelete2 項目
        /// </summary>
        /// <param name="sy">削除する行の開始位置</param>
        /// <param name="count">削除する行の行数</param>
        public void RowDelete(int sy, int count)
        {
            coreComponent.RowDelete(sy, count);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.TableRowDelete1 項目
        /// </summary>
        /// <param name="sy">削除する行の開始位置</param>
        public void TableRowDelete(int sy)
        {
            // Table-row deletion with a count of 1. The core decides how it differs from
            // RowDelete.
            coreComponent.TableRowDelete(sy, 1);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.TableRowDelete2 項目
        /// </summary>
        /// <param name="sy">削除する行の開始位置</param>
        /// <param name="count">削除する行の行数</param>
        public void TableRowDelete(int sy, int count)
        {
            coreComponent.TableRowDelete(sy, count);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowClear1 項目
        /// </summary>
        /// <param name="sy">クリアする行の開始位置</param>
        public void RowClear(int sy)
        {
            // Clears one row starting at sy.
            coreComponent.RowClear(sy, 1);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowClear2 項目
        /// </summary>
        /// <param name="sy">クリアする行の開始位置</param>
        /// <param name="count">クリアする行の行数</param>
        public void RowClear(int sy, int count)
        {
            coreComponent.RowClear(sy, count);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowInsert1 項目
        /// </summary>
        /// <param name="sy">挿入する行の開始位置</param>
        public void RowInsert(int sy)
        {
            // Inserts one row at sy.
            coreComponent.RowInsert(sy, 1);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowInsert2 項目
        /// </summary>
        /// <param name="sy">挿入する行の開始位置</param>
        /// <param name="count">挿入する行の行数</param>
        public void RowInsert(int sy, int count)
        {
            coreComponent.RowInsert(sy, count);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowInsertCopied1 項目
        /// </summary>
        /// <param name="sy">挿入する行の開始位置</param>
        public void RowInsertCopied(int sy)
        {
            // Inserts a row and pastes into it whatever the core holds from an earlier RowCopy or
            // ColumnCopy. Only the status after the paste is reported.
            coreComponent.RowInsert(sy, 1);
            coreComponent.RowPaste(sy);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowInsertCopied2 項目
        /// </summary>
        /// <param name="sy">挿入する行の開始位置</param>
        /// <param name="count">挿入する行の行数</param>
        public void RowInsertCopied(int sy, int count)
        {
            // For example, with sy 5 and count 3, rows 5 to 7 are inserted and then pasted into
            // one by one. ErrorNo reflects only the last step, so an earlier failed paste is not
            // visible.
            coreComponent.RowInsert(sy, count);
            for (int i = 0; i < count; i++)
            {
                coreComponent.RowPaste(sy + i);
            }
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.TableRowInsert1 項目
        /// </summary>
        /// <param name="sy">挿入する行の開始位置</param>
        public void TableRowInsert(int sy)
        {
            // Inserts one table row at sy.
            coreComponent.TableRowInsert(sy, 1);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.TableRowInsert2 項目
        /// </summary>
        /// <param name="sy">挿入する行の開始位置</param>
        /// <param name="count">挿入する行の行数</param>
        public void TableRowInsert(int sy, int count)
        {
            coreComponent.TableRowInsert(sy, count);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowCopy1 項目
        /// </summary>
        /// <param name="sy">コピー列</param>
        public void RowCopy(int sy)
        {
            // Passes -1 as the destination; the two-argument overload forwards the caller's dy
            // instead.
            coreComponent.RowCopy(sy, -1);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowCopy2 項目
        /// </summary>
        /// <param name="sy">コピー列</param>
        /// <param name="dy">コピー先列（貼り付け列）</param>
        public void RowCopy(int sy, int dy)
        {
            coreComponent.RowCopy(sy, dy);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RowPaste3 項目
        /// </summary>
        /// <param name="dy">貼り付け列</param>
        public void RowPaste(int dy)
        {
            // Pastes the copied row at dy.
            coreComponent.RowPaste(dy);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnDelete1 項目
        /// </summary>
        /// <param name="sx">削除する列の開始位置</param>
        public void ColumnDelete(int sx)
        {
            // Single-column shortcut with a count of 1.
            coreComponent.ColumnDelete(sx, 1);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnDelete2 項目
        /// </summary>
        /// <param name="sx">削除する列の開始位置</param>
        /// <param name="count">削除する列の行数</param>
        public void ColumnDelete(int sx, int count)
        {
            coreComponent.ColumnDelete(sx, count);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnClear1 項目
        /// </summary>
        /// <param name="sx">クリアする列の開始位置</param>
        public void ColumnClear(int sx)
        {
            // Clears one column starting at sx.
            coreComponent.ColumnClear(sx, 1);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnClear2 項目
        /// </summary>
        /// <param name="sx">クリアする列の開始位置</param>
        /// <param name="count">クリアする列の行数</param>
        public void ColumnClear(int sx, int count)
        {
            coreComponent.ColumnClear(sx, count);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnInsert1 項目
        /// </summary>
        /// <param name="sx">挿入する列の開始位置</param>
        public void ColumnInsert(int sx)
        {
            // Inserts one column at sx.
            coreComponent.ColumnInsert(sx, 1);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnInsert2 項目
        /// </summary>
        /// <param name="sx">挿入する列の開始位置</param>
        /// <param name="count">挿入する列の行数</param>
        public void ColumnInsert(int sx, int count)
        {
            coreComponent.ColumnInsert(sx, count);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnInsertCopied1 項目
        /// </summary>
        /// <param name="sx">挿入する列の開始位置</param>
        public void ColumnInsertCopied(int sx)
        {
            // Column counterpart of RowInsertCopied: insert, then paste the copied column into it.
            coreComponent.ColumnInsert(sx, 1);
            coreComponent.ColumnPaste(sx);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnInsertCopied2 項目
        /// </summary>
        /// <param name="sx">挿入する列の開始位置</param>
        /// <param name="count">挿入する列の行数</param>
        public void ColumnInsertCopied(int sx, int count)
        {
            // Pastes into each inserted column from sx to sx+count-1; a count of 0 or less pastes
            // nothing.
            coreComponent.ColumnInsert(sx, count);
            for (int i = 0; i < count; i++)
            {
                coreComponent.ColumnPaste(sx + i);
            }
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnCopy1 項目
        /// </summary>
        /// <param name="sx">コピー列</param>
        public void ColumnCopy(int sx)
        {
            // Passes -1 as the destination column.
            coreComponent.ColumnCopy(sx, -1);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnCopy2 項目
        /// </summary>
        /// <param name="sx">コピー列</param>
        /// <param name="dx">コピー先列（貼り付け列）</param>
        public void ColumnCopy(int sx, int dx)
        {
            coreComponent.ColumnCopy(sx, dx);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.ColumnPaste2 項目
        /// </summary>
        /// <param name="dx">貼り付け列</param>
        public void ColumnPaste(int dx)
        {
            // Pastes the copied column at dx.
            coreComponent.ColumnPaste(dx);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.VarCheck 項目
        /// </summary>
        /// <param name="varName">チェックする変数名</param>
        /// <returns></returns>
        public bool VarCheck(string varName)
        {
            // Returns the core's answer directly without updating ErrorNo.
            return coreComponent.VarCheck(varName);
        }

        /// <summary>
        /// ExcelCreatorNameS.GetVarNamePos 項目
        /// </summary>
        /// <param name="varName">取得する変数名</param>
        /// <param name="index">-1はすべての同名の変数</param>
        /// <returns></returns>
        public Point GetVarNamePos(string varName, int index)
        {
            // An index of -1 covers every variable with that name, as the parameter description
            // says. The core's status is reported after the lookup.
            var pos = coreComponent.VarNamePos(varName, index);
            SetError(coreComponent.ErrorNo);
            return pos;
        }

        /// <summary>
        /// ExcelCreatorNameS.GetNamePos 項目
        /// </summary>
        /// <param name="cellName">位置を取得するセル名</param>
        /// <returns></returns>
        public Point GetNamePos(string cellName)
        {
            // Position of a named cell, with the core's status reported.
            var pos = coreComponent.NamePos(cellName);
            SetError(coreComponent.ErrorNo);
            return pos;
        }

        /// <summary>
        /// ExcelCreatorNameS.GetNamePos 項目
        /// </summary>
        /// <param name="name">定義名</param>
        /// <returns>名前付き範囲のコレクション</returns>
        public CellPositionCollection GetRangeAddress(string name)
        {
            // Returns null when the core finds no rectangles for the name. Otherwise every
            // rectangle goes into the collection except one whose four members are all -1; for
            // example, (-1,-1,-1,-1) is skipped but (2,3,-1,-1) is kept.
            var rectangles = coreComponent.NameRangePos(name);
            CellPositionCollection list = null;
            if (rectangles != null)
            {
                list = new CellPositionCollection(name);
                CellPosition cellPosition;
                foreach (Rectangle rectangle in rectangles)
                {
                    if (rectangle.X != -1 || rectangle.Y != -1 || rectangle.Width != -1 || rectangle.Height != -1)
                    {
                        cellPosition = new CellPosition(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                        list.Add(cellPosition);
                    }
                }
            }
            // Status is reported whether or not the name was found.
            SetError(coreComponent.ErrorNo);
            return list;
        }

        /// <summary>
        /// ExcelCreatorNameS.ModifyRange  項目
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="cellPosition">セルの位置の開始・終了の値を格納したオブジェクト</param>
        /// <param name="modifyX">横位置のずらし量</param>
        /// <param name="modifyY">縦位置のずらし量</param>
        public void ModifyRange(string name, CellPosition cellPosition, int modifyX, int modifyY)
        {
            Rectangle oldRectangle;
            Rectangle newRectangle;
            try
            {
                if (cellPosition != null && cellPosition.CellString != "")
                {
                    // Rectangle members hold start and end cells rather than a size. A single
                    // non-negative cell such as (2,3)-(2,3) becomes (2,3,-1,-1), with -1 standing
                    // for "no end cell".
                    oldRectangle = new Rectangle(cellPosition.sx, cellPosition.sy, (cellPosition.sx == cellPosition.ex && cellPosition.sy == cellPosition.ey && cellPosition.sx >= 0 && cellPosition.sy >= 0) ? -1 : cellPosition.ex, (cellPosition.sx == cellPosition.ex && cellPosition.sy == cellPosition.ey && cellPosition.sx >= 0 && cellPosition.sy >= 0) ? -1 : cellPosition.ey);
                    // The end cell is moved by the offsets, starting from the start cell when it
                    // was -1. For example, (2,3,-1,-1) with modifyX 1 and modifyY 2 gives
                    // (2,3,3,5), and (2,3,4,6) with modifyX -3 gives (2,3,1,9).
                    newRectangle = new Rectangle(oldRectangle.X, oldRectangle.Y, oldRectangle.Width == -1 ? oldRectangle.X + modifyX : oldRectangle.Width + modifyX, oldRectangle.Height == -1 ? oldRectangle.Y + modifyY : oldRectangle.Height + modifyY);
                }
                else
                {
                    SetError(ErrorNo.LCTWND_ERR);
                    return;
                }
            }
            catch
            {
                SetError(ErrorNo.LCTWND_ERR);
                return;
            }

            // An end cell still at or beyond the start keeps the name on the modified range. In
            // the second example, end column 1 lies before start column 2, so that area is removed
            // from the name instead.
            if (newRectangle.X <= newRectangle.Width && newRectangle.Y <= newRectangle.Height)
            {
                coreComponent.ModifyRange(name, oldRectangle, newRectangle);
            }
            else
            {
                coreComponent.DeleteRange(name, oldRectangle);
            }

            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.AppendRange 項目
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="cellPosition">セルの位置の開始・終了の値を格納したオブジェクト</param>
        public void AppendRange(string name, CellPosition cellPosition)
        {
            Rectangle appendRectangle;
            try
            {
                if (cellPosition != null && cellPosition.CellString != "")
                {
                    // Uses the same single-cell encoding as ModifyRange: a non-negative one-cell
                    // position gets -1 end members before the area is added to the name.
                    appendRectangle = new Rectangle(cellPosition.sx, cellPosition.sy, (cellPosition.sx == cellPosition.ex && cellPosition.sy == cellPosition.ey && cellPosition.sx >= 0 && cellPosition.sy >= 0) ? -1 : cellPosition.ex, (cellPosition.sx == cellPosition.ex && cellPosition.sy == cellPosition.ey && cellPosition.sx >= 0 && cellPosition.sy >= 0) ? -1 : cellPosition.ey);
                }
                else
                {
                    SetError(ErrorNo.LCTWND_ERR);
                    return;
                }
            }
            catch
            {
                SetError(ErrorNo.LCTWND_ERR);
                return;
            }

            // Adds the area to the name and reports the core's status.
            coreComponent.AppendRange(name, appendRectangle);
            SetError(coreComponent.ErrorNo);

        }

        /// <summary>
        /// ExcelCreatorNameS.DeleteRange 項目
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="cellPosition">セルの位置の開始・終了の値を格納したオブジェクト</param>
        public void DeleteRange(string name, CellPosition cellPosition)
        {
            Rectangle deleteRectangle;
            try
            {
                if (cellPosition != null && cellPosition.CellString != "")
                {
                    // Same encoding, without the non-negative test: any position whose start
                    // equals its end gets -1 end members.
                    deleteRectangle = new Rectangle(cellPosition.sx, cellPosition.sy, (cellPosition.sx == cellPosition.ex && cellPosition.sy == cellPosition.ey) ? -1 : cellPosition.ex, (cellPosition.sx == cellPosition.ex && cellPosition.sy == cellPosition.ey) ? -1 : cellPosition.ey);
                }
                else
                {
                    SetError(ErrorNo.LCTWND_ERR);
                    return;
                }
            }
            catch
            {
                SetError(ErrorNo.LCTWND_ERR);
                return;
            }

            // Removes that area from the name and reports the status.
            coreComponent.DeleteRange(name, deleteRectangle);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.DeleteName1 項目
        /// </summary>
        /// <param name="name">名前</param>
        public void DeleteName(string name)
        {
            // Passes -2 as the index; the two-argument overload forwards the caller's index
            // unchanged.
            coreComponent.DeleteName(name, -2);
            SetError(coreComponent.ErrorNo);

        }

        /// <summary>
        /// ExcelCreatorNameS.DeleteName2 項目
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="index">順</param>
        public void DeleteName(string name, int index)
        {
            coreComponent.DeleteName(name, index);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.GetMergeCells 項目
        /// </summary>
        /// <returns>セル結合の位置のコレクション</returns>
        public CellPositionCollection GetMergeCells()
        {
            // 結合セルが0の時はnullを返す。

            if (coreComponent.GetMergeCellCount() == 0)
            {
                // Returns null when there are no merged cells. This early exit does not update
                // ErrorNo.
                return null;
            }

            // Each merge area becomes one CellPosition built from the rectangle's X, Y, Width and
            // Height in that order.
            var rectangles = coreComponent.GetMergeCellScope();
            var list = new CellPositionCollection();
            CellPosition cellPosition;
            foreach (Rectangle rectangle in rectangles)
            {
                cellPosition = new CellPosition(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                list.Add(cellPosition);
            }
            SetError(coreComponent.ErrorNo);
            return list;
        }

        /// <summary>
        /// ExcelCreatorNameS.GetVarNames 項目
        /// </summary>
        /// <returns>変数名付きセルの位置コレクション</returns>
        [Browsable(false)]
        public CellPositionCollection GetVarNames
        {
            get
            {
                // A property that builds a new collection on every read. It is null when the core
                // returns null and empty when the core returns a zero-length array.
                var cells = coreComponent.GetVarNames();
                CellPositionCollection list;
                if (cells != null)
                {
                    list = new CellPositionCollection();
                    CellPosition cellPosition;
                    int varCount = cells.Length;
                    if (varCount > 0)
                    {
                        for (int i = 0; i < varCount; i++)
                        {
                            // Each CellPosition from the core is copied into a new one carrying
                            // the same corners and VarName, so the caller's collection does not
                            // share those objects.
                            CellPosition cell = (CellPosition)cells.GetValue(i);
                            cellPosition = new CellPosition(cell.sx, cell.sy, cell.ex, cell.ey);
                            cellPosition.VarName = cell.VarName;
                            list.Add(cellPosition);
                        }
                    }
                }
                else
                {
                    list = null;
                }
                SetError(coreComponent.ErrorNo);
                return list;
            }
        }

        /// <summary>
        /// ExcelCreatorNameS.Size1 項目
        /// </summary>
        /// <param name="orientation">ページの印刷方向</param>
        /// <param name="scale">倍率</param>
        /// <param name="paperSize">ページサイズ</param>
        public void Size(PageOrientation orientation, int scale, PaperKind paperSize)
        {
            // Every Size overload passes -2 in the slots it has no argument for. This one sets
            // orientation, scale and paper together.
            coreComponent.SetPageMode2((int)orientation, scale, (int)paperSize, -2);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.Size2 項目
        /// </summary>
        /// <param name="paperSize">用紙の名前</param>
        public void Size(PaperKind paperSize)
        {
            // Paper only; the other three slots are -2.
            coreComponent.SetPageMode2(-2, -2, (int)paperSize, -2);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.Size3 項目
        /// </summary>
        /// <param name="orientation">ページの印刷方向</param>
        /// <param name="paperSize">ページサイズ</param>
        public void Size(PageOrientation orientation, PaperKind paperSize)
        {
            // Orientation and paper; scale and the last slot are -2.
            coreComponent.SetPageMode2((int)orientation, -2, (int)paperSize, -2);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.Size4 項目
        /// </summary>
        /// <param name="scale">倍率</param>
        /// <param name="paperSize">ページサイズ</param>
        public void Size(int scale, PaperKind paperSize)
        {
            // Scale and paper; orientation and the last slot are -2.
            coreComponent.SetPageMode2(-2, scale, (int)paperSize, -2);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.SizeFree1 項目
        /// </summary>
        /// <param name="width">印刷する領域の幅</param>
        /// <param name="height">印刷する領域の高さ</param>
        /// <param name="paperName">用紙の名前</param>
        public void SizeFree(double width, double height, string paperName)
        {
            // Height is passed before width to SetPaperSize, the reverse of this method's
            // parameters, with an empty string as the last argument.
            coreComponent.SetPaperSize(height, width, paperName, "");
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.RangeNames 項目
        /// </summary>
        /// <returns>定義名の配列</returns>
        [Browsable(false)]
        public String[] RangeNames
        {
            get
            {
                // Two passes over the core's names: first count the entries that are neither null
                // nor empty, then copy them in order. For example, ["A", "", null, "B"] becomes
                // ["A", "B"].
                Array names = coreComponent.RangeNames();
                string[] buf = null;
                if (names != null)
                {
                    int count = 0;
                    for (int i = 0; i < names.Length; i++)
                    {
                        if (names.GetValue(i) != null && names.GetValue(i).ToString() != "")
                        {
                            count++;
                        }
                    }

                    // When the core returns names but none are non-empty, the result is null, the
                    // same as when the core returns no array.
                    if (count > 0)
                    {
                        buf = new string[count];
                        count = 0;
                        for (int i = 0; i < names.Length; i++)
                        {
                            if (names.GetValue(i) != null && names.GetValue(i).ToString() != "")
                            {
                                buf[count] = names.GetValue(i).ToString();
                                count++;
                            }
                        }
                    }
                }
                else
                {
                    buf = null;
                }
                return buf;
            }
        }

        /// <summary>
        /// ExcelCreatorNameS.SheetName2 項目
        /// </summary>
        /// <param name="sheetNo">シート番号(0始まり)</param>
        /// <returns>シート名</returns>
        public String SheetName2(int sheetNo)
        {
            // Returns the core's sheet name without reporting status.
            return coreComponent.SheetName2(sheetNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.SheetNo2 項目
        /// </summary>
        /// <param name="sheetName">シート名</param>
        /// <returns>シート番号(0始まり、見つからない場合は-1)</returns>
        public int SheetNo2(String sheetName)
        {
            // Returns -1 for an unknown name, as the return description says, without reporting
            // status.
            return coreComponent.SheetNo2(sheetName);
        }

        /// <summary>
        /// ExcelCreatorNameS.GetMaxData1 項目
        /// </summary>
        /// <returns>データの最大点の位置</returns>
        public Point GetMaxData()
        {
            // With no argument, GetMaxData uses BOTTOM_RIGHT.
            var point = coreComponent.MaxData(MaxEndPoint.BOTTOM_RIGHT);
            SetError(coreComponent.ErrorNo);
            return point;
        }

        /// <summary>
        /// ExcelCreatorNameS.GetMaxData2 項目
        /// </summary>
        /// <param name="maxEndPoint">下限座標側か上限座標側か</param>
        /// <returns>データの最大点の位置</returns>
        public Point GetMaxData(MaxEndPoint maxEndPoint)
        {
            var point = coreComponent.MaxData(maxEndPoint);
            SetError(coreComponent.ErrorNo);
            return point;
        }

        /// <summary>
        /// ExcelCreatorNameS.GetMaxArea1 項目
        /// </summary>
        /// <returns>アクティブエリアの位置</returns>
        public Point GetMaxArea()
        {
            // With no argument, GetMaxArea uses TOP_LEFT, unlike GetMaxData.
            var point = coreComponent.MaxArea(MaxEndPoint.TOP_LEFT);
            SetError(coreComponent.ErrorNo);
            return point;
        }

        /// <summary>
        /// ExcelCreatorNameS.GetMaxArea2 項目
        /// </summary>
        /// <param name="maxEndPoint">下限座標側か上限座標側か</param>
        /// <returns>アクティブエリアの位置</returns>
        public Point GetMaxArea(MaxEndPoint maxEndPoint)
        {
            var point = coreComponent.MaxArea(maxEndPoint);
            SetError(coreComponent.ErrorNo);
            return point;
        }

        /// <summary>
        /// ExcelCreatorNameS.PrintArea 項目
        /// シートに印刷範囲を設定します。
        /// </summary>
        /// <param name="sx">始点横位置</param>
        /// <param name="sy">始点縦位置</param>
        /// <param name="ex">終点横位置</param>
        /// <param name="ey">終点縦位置</param>
        public void PrintArea(int sx, int sy, int ex, int ey)
        {
            // Print area from (sx, sy) to (ex, ey) on the current sheet.
            coreComponent.PrintArea(sx, sy, ex, ey);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// ExcelCreatorNameS.PrintTitle 項目
        /// シートに印刷見出し行列を設定します。
        /// </summary>
        /// <param name="sy">始点行</param>
        /// <param name="ey">終点行</param>
        /// <param name="sx">始点列</param>
        /// <param name="ex">終点列</param>
        public void PrintTitle(int sy, int ey, int sx, int ex)
        {
            // Note the argument order: rows first (sy, ey), then columns (sx, ex).
            coreComponent.PrintTitle(sy, ey, sx, ex);
            SetError(coreComponent.ErrorNo);
        }

        /// <summary>
        /// HTML形式に編集します。
        /// </summary>
        /// <returns>HTML形式文字列</returns>
        public string GetHtmlText(HtmlOutputType htmlOutputType = HtmlOutputType.FULL)
        {
            // Uses the fixed prefix "excelcreator" for the generated table.
            return GetHtmlText("excelcreator", htmlOutputType);
        }

        /// <summary>
        /// HTML形式に編集します。
        /// </summary>
        /// <param name="tableName">HTML変換を行う指定の領域のプレフィックス文字列</param>
        /// <returns>HTML形式文字列</returns>
        public string GetHtmlText(string tableName, HtmlOutputType htmlOutputType = HtmlOutputType.FULL)
        {
            // Builds HTML from the book that is still open, with no file and no close needed. It
            // can be called several times, and each call replaces htmlCreator.
            if (coreComponent.ExcelFileType == ExcelFileType.Xls)
            {
                htmlCreator = new HtmlCreator(coreComponent.XlsCore);
            }
            else
            {
                htmlCreator = new HtmlCreator(coreComponent.XlsxCore);
            }
            htmlCreator.DocType = docType;
            htmlCreator.HtmlTitle = htmlTitle;
            htmlCreator.ScriptPath = scriptPath;
            htmlCreator.AddHeader(htmlHeader);
            htmlCreator.EditMode = editMode;
            htmlCreator.TableScale = tableScale;
            htmlCreator.PageZoom = pageZoom;
            htmlCreator.TableMargin = tableMargin;
            htmlCreator.DateFomart = dateFormat;
            htmlCreator.ErrorFormulaCellColor = errorFormulaCellColor;
            htmlCreator.ImagePath = imagePath;

            // 編集対象名を設定していないならば、定義名を対象にする
            if (editMode == 2)
            {
                // Same editMode 2 fallback as the HTML closes; the names found are kept in
                // namedCells.
                if (namedCells == null || namedCells.Length == 0)
                {
                    namedCells = coreComponent.RangeNames();
                }
            }

            // 対象とする定義名があるならば
            if (namedCells != null && namedCells.Length != 0)
            {
                List<Rectangle> nameCells = new List<Rectangle>(namedCells.Length);
                foreach (var namedCell in namedCells)
                {
                    var rcts = coreComponent.NameRangePos(namedCell);
                    if (rcts != null)
                    {
                        foreach (Rectangle rct in rcts)
                        {
                            nameCells.Add(rct);
                        }
                    }
                }
                htmlCreator.NamedCells = nameCells.ToArray();
            }

            htmlCreator.RefSheets = refSheets;
            htmlCreator.ReCalcValue = reCalcValue;
            // Receives the cell limit and license objects, like the file-name HTML close.
            htmlCreator.LimitCellPosition = limitCellPosition;
            htmlCreator.License = license;
            htmlCreator.LicenseManager = licenseManager;
            // The header list is cleared after being handed to the renderer and before the HTML is
            // produced. Headers added afterwards belong to the next output.
            htmlHeader.Clear();
            return htmlCreator.GetHtml(tableName, htmlOutputType);
        }

        /// <summary>
        /// ExcelCreatorNameS.SetLicense 項目
        /// </summary>
        /// <param name="path">ライセンスファイルの位置</param>
        public void SetLicense(string path)
        {
            // A load failure is reported and validation is skipped. After a successful load, the
            // validation result becomes ErrorNo.
            var e1 = license.Load(path);
            if (e1 != ErrorNo.NO_ERROR)
            {
                SetError(e1);
                return;
            }

            // The loaded license is kept and validated again at every close, where a failure turns
            // the output into the demo form.
            var e2 = licenseManager.ValidateLicense(license);
            SetError(e2);
        }

        /// <summary>
        /// ExcelCreatorNameS.SetLicenseStream 項目
        /// </summary>
        /// <param name="stream">ライセンスファイルの内容を格納したストリーム</param>
        public void SetLicense(Stream stream)
        {
            // Same flow as the path overload, reading the license from a stream.
            var e1 = license.Load(stream);
            if (e1 != ErrorNo.NO_ERROR)
            {
                SetError(e1);
                return;
            }

            var e2 = licenseManager.ValidateLicense(license);
            SetError(e2);
        }

        /// <summary>
        /// Sets the serial number and key directly on the license object, then validates them.
        /// </summary>
        void SetLicense(string serialNumber, string licenseKey)
        {
            license.SerialNumber = serialNumber;
            license.LicenseKey = licenseKey;

            var e1 = licenseManager.ValidateLicense(license);
            SetError(e1);
        }

        /// <summary>
        /// Runs inside a close while the book is still open. It appends a sheet at the end, makes
        /// it current, names it, writes the notice text into column A, makes it the active sheet,
        /// and then sets one footer text on every sheet, including the new one.
        /// </summary>
        void SetDemo()
        {
            string headerFooterMessage = string.Format("{0} の {1} 体験版で作成されています。", Product.CompanyName, Product.ProductName);

            // シートを追加して、そこを編集する。
            coreComponent.AddSheet(1, -1);
            // The added sheet is the last one, so its index is the count minus one.
            coreComponent.SheetNo = coreComponent.SheetCount - 1;

            // シート名
            string sheetName = "ExcelCreator 体験版";
            string baseSheetName = sheetName;
            int i = 1;
            // The name is made unique. The first try is the fixed base name; each clash tries the
            // base plus " (2)", " (3)" and so on, because i starts at 1 and is incremented before
            // formatting.
            while (coreComponent.SheetNo2(sheetName) >= 0)
            {
                string postfix = string.Format(" ({0:#})", ++i);
                // The base is shortened so that base plus suffix stays within the 31-character
                // sheet-name limit checked by the SheetName setter.
                if (baseSheetName.Length + postfix.Length > 31)
                {
                    baseSheetName = baseSheetName.Substring(0, 31 - postfix.Length);
                }
                sheetName = baseSheetName + postfix;
            }
            coreComponent.SheetName = sheetName;

            // 体験版です。
            coreComponent.Pos(0, 0);
            // The notice rows are written through the core's current position in column A; rows 1,
            // 8 and 11 stay empty as spacers.
            coreComponent.Value = headerFooterMessage;

            // 制限について
            coreComponent.Pos(0, 2);
            coreComponent.Value = "○体験版の制限";

            // 制限内容
            coreComponent.Pos(0, 3);
            coreComponent.Value = "[Excel、PDF 出力]";

            coreComponent.Pos(0, 4);
            coreComponent.Value = "・体験版専用のシートが末尾に出力され、アクティブシートとなる。";

            coreComponent.Pos(0, 5);
            coreComponent.Value = "・全シートのフッターに体験版であることを表すメッセージが出力される。";

            coreComponent.Pos(0, 6);
            coreComponent.Value = "[HTML 出力]";

            coreComponent.Pos(0, 7);
            coreComponent.Value = "・ページ下部に体験版であることを表すメッセージが出力される。";

            // ライセンス認証について
            coreComponent.Pos(0, 9);
            coreComponent.Value = "SetLicense メソッドでライセンス認証を行うと製品版として動作します。";

            coreComponent.Pos(0, 10);
            coreComponent.Value = "ライセンス認証の詳細は以下のページからご確認ください。";

            coreComponent.Pos(0, 12);
            coreComponent.Value = "○Example Vendor - ライセンス手続き";

            coreComponent.Pos(0, 13);
            coreComponent.Value = "https://www.vendor.example/support/license.php";

            // The demo sheet becomes the active sheet of the saved book.
            coreComponent.ActiveSheet = coreComponent.SheetCount - 1;

            // 他のシートのフッターに表示する
            int sheetCount = coreComponent.SheetCount;
            // The footer loop leaves the core on the last sheet. The HTML-producing closes restore
            // sheetNo afterwards.
            for (int j = 0; j < sheetCount; ++j)
            {
                coreComponent.SheetNo = j;
                // The same text goes into the default, even-page and first-page footers, so it
                // shows on every page kind.
                coreComponent.Footer("", headerFooterMessage, "");
                coreComponent.Footer2("", headerFooterMessage, "", HeaderFooterType.EVEN_PAGES);
                coreComponent.Footer2("", headerFooterMessage, "", HeaderFooterType.FIRST_PAGE);
            }
        }

        /// <summary>
        /// Shared by SetLicense, every close, and the HTML renderers that receive it.
        /// </summary>
        private LicenseManager licenseManager = new LicenseManager();
        /// <summary>
        /// License state loaded by SetLicense. Without a successful load, validation at close fails
        /// and the demo output is produced.
        /// </summary>
        private License license = new License();
        #region Charting

        /// <summary>
        /// Occurs when the PDF signature process is performed manually or out of the system.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private event PdfSignatureExternalOperationEventHandler PdfSignatureExternalOperation;

        /// <summary>
        /// Called when the PdfSignatureOperation event is executed.
        /// </summary>
        /// <param name="sender">
        /// Object that raise the event.
        /// </param>
        /// <param name="e">
        /// <see cref="PdfSignatureExternalOperationEventArgs"/> object that contains the event data.
        /// </param>
        protected void view_PdfSignatureExternalOperation(object sender, PdfSignatureExternalOperationEventArgs e)
        {
            // Forwards the renderer's external signing request, passing this component as the
            // sender and the renderer's args unchanged so results written into them reach the
            // renderer.
            PdfSignatureExternalOperation?.Invoke(this, e);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private event PdfSignatureExternalOperationEventHandler PdfSignatureTimeStampExternalOperation;
        /// <summary>
        /// Same relay for the time-stamp step. The closes attach it only when this event has a
        /// subscriber.
        /// </summary>
        protected void view_PdfSignatureTimeStampExternalOperation(object sender, PdfSignatureExternalOperationEventArgs e)
        {
            PdfSignatureTimeStampExternalOperation?.Invoke(this, e);
        }

        /// <summary>
        /// 新規作成のブック上のチャートの数を取得します。
        /// 読み込んだテンプレートのチャートは取得できません。
        /// </summary>
        /// <returns>チャートの数</returns>
        public int GetChartCount()
        {
            // Counts only charts on a newly created book, as the summary says.
            return coreComponent.GetChartCount();
        }

        /// <summary>
        /// 指定したチャートのグラフィックを描画するためのデータを
        /// Charting.dllに渡すデータセットを取得します。
        /// </summary>
        /// <param name="index">
        /// 対象とするチャートのブック上の位置
        /// </param>
        /// <param name="resolution">
        /// 描画の解像度
        /// </param>
        /// <returns>
        /// Charting.dllに渡すデータセット
        /// </returns>
        /// <remarks>
        /// 対象とするチャートのブック上の位置が index パラメータに一致するチャートのデータを返します。
        /// 新規作成のブック上のチャートのみ描画できます。
        /// 読み込んだテンプレートのチャートは描画できません。
        /// </remarks>
        public Charting.Properties.ChartData GetChartData(int index, int resolution)
        {
            // Chart data comes from the core at the requested resolution. Only charts of a newly
            // created book can be returned.
            return coreComponent.GetChartData(index, resolution);
        }

        #endregion

        #region JsonValue
        /// <summary>
        /// Jsonオブジェクト型を用いてExcelの書き込みを行います。
        /// </summary>
        /// <param name="jsonValue">json value</param>
        /// <param name="overWriteFormula">OverWriteFormula</param>
        public void SetJsonValue(string jsonValue, bool overWriteFormula)
        {
            // Parses the JSON text into a grid. SetValue returns its size as columns in X and rows
            // in Y, and each non-null value is written to column j, row i counted from the
            // top-left cell of the current sheet.
            JsonValue jsonValueObj = new JsonValue();
            Point pos = jsonValueObj.SetValue(jsonValue);
            for (int i = 0; i < pos.Y; i++)
            {
                for (int j = 0; j < pos.X; j++)
                {
                    object value = jsonValueObj.GetValue(j, i);
                    if (value != null)
                    {
                        // The target cell's data type and formula decide how the value is written.
                        // Each Pos call moves the shared position back to that cell.
                        int dataType = Pos(j, i).DataType;
                        string formulaBuf = Pos(j, i).FormulaString;
                        // 数式で書式が指定してあったら、数式を上書き
                        if (!string.IsNullOrEmpty(formulaBuf))
                        {
                            if (overWriteFormula)
                            {
                                // An empty value keeps the formula with an empty result.
                                if (value + "" == "")
                                {
                                    Pos(j, i).Func(formulaBuf, "");
                                }
                                else
                                {
                                    try
                                    {
                                        // The value is converted to the cell's existing type.
                                        // String types take the text, INT and DOUBLE take an int
                                        // when JsonValue.IsInt accepts it and a double otherwise,
                                        // and DATE takes the OLE Automation date number. Any other
                                        // type is left unchanged.
                                        switch (dataType)
                                        {
                                        case (int)DataType.STRING:
                                        case (int)DataType.MULTILINE:
                                        case (int)DataType.STRING_FORMULA:
                                            Pos(j, i).Func(formulaBuf, (String)value);
                                            break;
                                        case (int)DataType.INT:
                                        case (int)DataType.DOUBLE:
                                            if (JsonValue.IsInt(value))
                                            {
                                                Pos(j, i).Func(formulaBuf, JsonValue.ToInt32((String)value));
                                            }
                                            else
                                            {
                                                Pos(j, i).Func(formulaBuf, JsonValue.ToDouble((String)value));
                                            }
                                            break;
                                        case (int)DataType.DATE:
                                            Pos(j, i).Func(formulaBuf, (double)Convert.ToDateTime(value).ToOADate());
                                            break;
                                        default:
                                            break;
                                        }
                                    }
                                    catch
                                    {
                                        if (value + "" != "")
                                        {
                                            Pos(j, i).Func(formulaBuf, (String)value);
                                        }
                                    }
                                }
                            }
                        }
                        // 数式でなかったら、値を書き込む
                        else
                        {

                            // For a plain cell, an empty value clears everything in the cell, not
                            // only the value.
                            if (value + "" == "")
                            {
                                Pos(j, i).Clear(CellClearMode.ALL);
                            }
                            else
                            {
                                try
                                {
                                    switch (dataType)
                                    {
                                    case (int)DataType.STRING:
                                    case (int)DataType.MULTILINE:
                                    case (int)DataType.STRING_FORMULA:
                                        Pos(j, i).Str = (String)value;
                                        break;
                                    case (int)DataType.INT:
                                    case (int)DataType.DOUBLE: // パーセントで表示される場合は100で割る
                                        // A cell formatted with "%" receives the value divided by
                                        // 100. The int path uses integer division, e.g. "200"
                                        // gives 2, while the double path keeps fractions, e.g.
                                        // "12.5" gives 0.125.
                                        if (Pos(j, i).Attr.Format.Contains("%"))
                                        {
                                            if (JsonValue.IsIntDiv100(value))
                                            {
                                                Pos(j, i).Long = JsonValue.ToInt32((String)value) / 100;
                                            }
                                            else
                                            {
                                                Pos(j, i).Double = JsonValue.ToDouble((String)value) / 100;
                                            }
                                        }
                                        else
                                        {
                                            if (JsonValue.IsInt(value))
                                            {
                                                Pos(j, i).Long = JsonValue.ToInt32((String)value);
                                            }
                                            else
                                            {
                                                Pos(j, i).Double = JsonValue.ToDouble((String)value);
                                            }
                                        }
                                        break;
                                    case (int)DataType.DATE:
                                        // Dates are parsed with Convert.ToDateTime and stored as
                                        // their OLE Automation date number.
                                        Pos(j, i).Double = Convert.ToDateTime(value).ToOADate();
                                        break;
                                    default:
                                        break;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 使用中のリソースを破棄します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is created by both constructors, so in practice this block depends only
            // on disposing. The engine and the last HTML renderer are released only on explicit
            // disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
                if (coreComponent != null)
                {
                    coreComponent.Dispose();
                }
                if (htmlCreator != null)
                {
                    htmlCreator.Dispose();
                }
            }

            // The base call runs in all cases, after the owned objects have been released.
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>

        private void InitializeComponent()
        {
            components = new Container();
        }

        #endregion
    }
}
