/*
 * Turns an Excel workbook into a PDF, or into page images, by copying its settings onto a Document
 * and driving a View. The source is either a file name, whose Xls/Xlsx type comes from the
 * extension unless a type is given, or a stream that is first copied to a temporary work file.
 * Options set through the properties are only kept in fields, and each save copies all of them
 * onto the document. The first save reads the workbook through SetViewData and builds one view
 * item per sheet. Later saves reuse that view until ExcelFileName is set again. Each save deletes
 * the work file, and Dispose disposes the document and deletes the work file if it still exists.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// Excelファイルから指定範囲にイメージをPDFファイルに出力するためのクラス、コールバック等を扱う。
    /// Flexible Edition
    /// </summary>
    public class PdfCreator : IDisposable
    {
        private String productName = Product.ProductName;
        private String companyName = Product.CompanyName;

        #region member

        /// <summary>
        /// Dispose呼び出し時のフラグ
        /// </summary>
        protected bool disposed = false;

        /// <summary>
        /// テキストデータビュー
        /// </summary>
        private View view = null;

        /// <summary>
        /// ビューがすでに追加されているかどうかを表すフラグ
        /// </summary>
        /// <seealso cref="SaveImage">
        private bool isSetViewData = false;

        /// <summary>
        /// ファイル内のシート数
        /// </summary>
        /// <seealso cref="SaveImage">
        private int sheetCount = 0;

        /// <summary>
        /// Excelファイル名
        /// </summary>
        private String excelFileName = null;

        /// <summary>
        /// 2ページのExcelシート一枚を2つのページに分けて保存。
        /// </summary>
        private bool doubleMode = false;

        /// <summary>
        /// PDFタイトル
        /// </summary>
        private String pdfTitle = Product.ProductName;

        /// <summary>
        /// PDF作者
        /// </summary>
        private String pdfAuthor = Product.CompanyName;

        /// <summary>
        /// PDFテーマ
        /// </summary>
        private String pdfSubject = null;

        /// <summary>
        /// PDFアプリケーション
        /// </summary>
        private String pdfApplication = Product.ProductName;

        /// <summary>
        /// PDF作成アプリケーション
        /// </summary>
        private String pdfProducer = Product.ProductName;

        /// <summary>
        /// イメージの形式
        /// </summary>
        private ImageType pdfImageType = ImageType.Bmp;

        /// <summary>
        /// ビットマップの解像度
        /// </summary>
        private int pdfQuality = 960;

        /// <summary>
        /// PDF埋め込みへ埋め込むフォント名
        /// </summary>
        private String[] pdfEmbedFonts = null;

        /// <summary>
        /// PDFパターン画像の解像度
        /// </summary>
        private int pdfPatternQuality = 0;

        /// <summary>
        /// 円記号を置き換えるフラグ
        /// </summary>
        private bool isReplaceYenSign = true;

        /// <summary>
        /// PDF開案パスワード
        /// </summary>
        private String pdfOwnerPassword = null;

        /// <summary>
        /// PDF閲覧・印刷パスワード
        /// </summary>
        private String pdfUserPassword = null;

        /// <summary>
        /// 暗号化方式
        /// </summary>
        private PdfEncryptionType pdfEncryptionType = PdfEncryptionType.RC4_128;

        /// <summary>
        /// PDFのパスワードの許可権限
        /// </summary>
        private PdfPermit pdfPermit = null;

        /// <summary>
        /// 互換フォントバージョン
        /// </summary>
        private bool pdfIsRegacyFontStyle = false;

        /// <summary>
        /// EUDCフォントの割り当て
        /// </summary>
        private String[][] pdfEudcFiles;

        /// <summary>
        /// PDFの印刷範囲設定を適用するフラグ
        /// </summary>
        private bool applyPrintArea = false;

        /// <summary>
        /// PDFの印刷タイトル行を適用するフラグ
        /// </summary>
        private bool applyPrintTitle = false;

        /// <summary>
        /// PDFの条件付き書式を適用するフラグ
        /// </summary>
        private bool applyConditionalFormat = false;

        /// <summary>
        /// 数式を適用するフラグ
        /// </summary>
        private bool applyFormula = false;


        /// <summary>
        /// 「署名用PDF」ファイルを作成しないフラグ
        /// </summary>
        private bool pdfCreateFileWithoutSignature = false;

        /// <summary>
        /// PDF電子証明情報
        /// </summary>
        private PdfSignature pdfSignature = null;

        /// <summary>
        /// 文字列リンクモード
        /// </summary>
        private bool drawTextLinkMode = false;

        /// <summary>
        /// PDFドキュメント
        /// </summary>
        private Document document = null;

        /// <summary>
        /// 作業ファイル名
        /// </summary>
        private String workFileName = null;

        /// <summary>
        /// 処理を開始する列
        /// </summary>
        private Point limitCellPosition = new Point(-1, -1);

        /// <summary>
        /// ユーザが指定したキャンバスに貼り付ける画像
        /// </summary>
        private List<CanvasImage> canvasImages = null;

        /// <summary>
        /// 各シートのページ設定 alignWithMargins の値
        /// </summary>
        private List<bool> alignWithMarginsList = null;

        #endregion

        #region constructor
        /// <summary>
        /// コンストラクタ
        /// StreamModeはMemoryMappedFile
        /// </summary>
        /// <param name="sourceName">Excelファイル名</param>
        public PdfCreator(String sourceName)
        {
            // The name is only stored here; the workbook is first read by SetViewData during the
            // first save.
            excelFileName = sourceName;
            // This overload always uses MemoryMappedFile for the display data stream.
            document = new Document("PdfCreator", StreamMode.MemoryMappedFile);
            view = new View();
            // Must run after the document exists, because it writes document.ExcelFileType from
            // the file extension.
            SetFileType();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sourceName">Excelファイル名</param>
        /// <param name="streamMode">表示用データのストリームをメモリに格納する場合はMemoryStream,ファイルにメモリマップした場合はMemoryMappedFile</param>
        public PdfCreator(String sourceName, StreamMode streamMode)
        {
            excelFileName = sourceName;
            document = new Document("PdfCreator", streamMode);
            view = new View();
            SetFileType();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sourceName">Excelファイル名</param>
        /// <param name="streamMode">表示用データのストリームをメモリに格納する場合はMemoryStream,ファイルにメモリマップした場合はMemoryMappedFile</param>
        /// <param name="excelFileType">Excelファイルの種類 Xlsファイルか、Xlsxファイルか</param>
        public PdfCreator(String sourceName, StreamMode streamMode, ExcelFileType excelFileType)
        {
            excelFileName = sourceName;
            document = new Document("PdfCreator", streamMode);
            // The type is taken from the caller and SetFileType is not called, so the file
            // extension has no effect on it.
            document.ExcelFileType = excelFileType;
            view = new View();
        }

        /// <summary>
        ///コンストラクタ StreamModeはMemoryMappedFile 
        /// </summary>
        /// <param name="sourceStream">PdfCreatorData</param>
        /// <param name="excelFileType">Excelファイルの種類 Xlsファイルか、Xlsxファイルか</param>
        public PdfCreator(Stream sourceStream, ExcelFileType excelFileType)
        {
            // The document is created before CreateWorkFile, which reads Document.TemporaryPath to
            // choose where the work file goes.
            document = new Document("PdfCreator", StreamMode.MemoryMappedFile);
            document.ExcelFileType = excelFileType;
            // Copies the stream's contents into a work file and points excelFileName at it, so the
            // later steps treat a stream source like a named file.
            CreateWorkFile(sourceStream);
            view = new View();
        }

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        /// <param name="sourceStream">PdfCreatorData</param>
        /// <param name="excelFileType">Excelファイルの種類 Xlsファイルか、Xlsxファイルか</param>
        /// <param name="streamMode">表示用データのストリームをメモリに格納する場合はMemoryStream,ファイルにメモリマップした場合はMemoryMappedFile</param>
        public PdfCreator(Stream sourceStream, ExcelFileType excelFileType, StreamMode streamMode)
        {
            document = new Document("PdfCreator", streamMode);
            document.ExcelFileType = excelFileType;
            // Same order as the overload above; only the stream mode differs.
            CreateWorkFile(sourceStream);
            view = new View();
        }
        #endregion

        #region Dispose method
        /// <summary>
        /// IDisposable
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 内部リソースを解放する場合に利用します。dispose呼ばれた際も、ファイナライザ呼ばれた際も。
        /// </summary>
        /// <param name="disposing">true:Disposeメソッドが呼ばれた場合 false:ファイナライザが呼ばれた場合 </param>
        protected virtual void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls no-ops, so the document is disposed only
            // once.
            if (!disposed)
            {
                if (disposing)
                {
                    if (document != null)
                    {
                        // Frees the document's resources, including any memory-mapped display
                        // data.
                        document.Dispose();
                    }
                    // Removes a work file from a stream source that no save has deleted yet, for
                    // example when the last save returned NOPDFFILE early.
                    DeleteWorkFile();
                }

                // Note disposing has been done.
                disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// テキストデータビュー
        /// </summary>
        /// <value cref="JalvoRia.ExcelCreator.View">テキストデータビュー</value>
        public View View
        {
            // The same View instance that SavePDF and SaveImage fill, so a caller can inspect it
            // or attach to it.
            get { return view; }
        }

        /// <summary>
        /// Excelファイル名
        /// </summary>
        /// <value>String Excelファイル名</value>
        /// <remarks>Excelファイルを別のExcelファイルに変更する場合に利用</remarks>
        public String ExcelFileName
        {
            set
            {
                // Deletes any work file copied from an earlier stream before switching sources; a
                // file the caller named directly is never deleted, because workFileName is only
                // set by CreateWorkFile.
                DeleteWorkFile();
                excelFileName = value;
                // Recomputes the type from the new extension, which also replaces a type passed
                // explicitly to a constructor.
                SetFileType();
                // Clearing the flag makes the next save read the new workbook instead of reusing
                // the view built from the old one.
                isSetViewData = false;
            }
        }

        /// <summary>
        /// 2ページのExcelシート一枚を2つのページに分けて保存  default(false)
        /// </summary>
        /// <value>bool</value>
        public bool DoubleMode
        {
            get { return doubleMode; }
            set { doubleMode = value; }
        }

        /// <summary>
        /// PDFタイトル
        /// </summary>
        /// <value>String PDFタイトル</value>
        public String PdfTitle
        {
            get { return pdfTitle; }
            set { pdfTitle = value; }
        }

        /// <summary>
        /// PDF作者
        /// </summary>
        /// <value>String PDF作者</value>
        public String PdfAuthor
        {
            get { return pdfAuthor; }
            set { pdfAuthor = value; }
        }

        /// <summary>
        /// PDFテーマ
        /// </summary>
        /// <value>String PDFテーマ</value>
        public String PdfSubject
        {
            get { return pdfSubject; }
            set { pdfSubject = value; }
        }

        /// <summary>
        /// PDFアプリケーション
        /// </summary>
        /// <value>String PDFアプリケーション</value>
        public String PdfApplication
        {
            get { return pdfApplication; }
            set { pdfApplication = value; }
        }

        /// <summary>
        /// PDF作成アプリケーション
        /// </summary>
        /// <value>String PDF作成アプリケーション</value>
        public String PdfProducer
        {
            get { return pdfProducer; }
            set { pdfProducer = value; }
        }

        /// <summary>
        /// イメージの形式
        /// </summary>
        /// <value cref="ImageType">イメージの形式 デフォルト ImageType.Bmp</value>
        public ImageType PdfImageType
        {
            get { return pdfImageType; }
            set { pdfImageType = value; }
        }

        /// <summary>
        /// PDF埋め込みフォントの取得または設定
        /// </summary>
        /// <value>PDF埋め込みフォント ※ 使用できるフォント名（推奨フォント）: MSゴシック,MS明朝</value>
        public String[] PdfEmbedFonts
        {
            get { return pdfEmbedFonts; }
            set
            {
                // A null value is ignored, so the previous font list stays in place.
                if (value != null)
                {
                    pdfEmbedFonts = new String[value.Length];
                    // Copies the array so that later changes to the caller's array do not reach
                    // this object.
                    value.CopyTo(pdfEmbedFonts, 0);
                }
            }
        }

        /// <summary>
        /// ビットマップの解像度（default 960）
        /// </summary>
        /// <value>int</value>
        public int PdfQuality
        {
            get { return pdfQuality; }
            // Also used by each save as both the horizontal and vertical DPI of the view.
            set { pdfQuality = value; }
        }

        /// <summary>
        /// パターン画像の解像度
        /// </summary>
        /// <value>int</value>
        public int PdfPatternQuality
        {
            get { return pdfPatternQuality; }
            set { pdfPatternQuality = value; }
        }

        /// <summary>
        /// 円記号を置き換えるか default true
        /// </summary>
        /// <value>bool</value>
        public bool IsReplaceYenSign
        {
            // Set-only; the value reaches the document as PdfIsReplaceYenSign at the next save.
            set { isReplaceYenSign = value; }
        }

        /// <summary>
        /// PDF開案パスワード
        /// </summary>
        /// <value>PDF開案パスワード</value>
        public String PdfOwnerPassword
        {
            get { return pdfOwnerPassword; }
            set { pdfOwnerPassword = value; }
        }

        /// <summary>
        /// PDF閲覧・印刷パスワード
        /// </summary>
        /// <value>PDF閲覧・印刷パスワード</value>
        public String PdfUserPassword
        {
            get { return pdfUserPassword; }
            set { pdfUserPassword = value; }
        }

        /// <summary>
        /// PDF暗号化方式  default PdfEncryptionType.RC4_128
        /// </summary>
        /// <value cref="PdfEncryptionType">PDF暗号化方式</value>
        public PdfEncryptionType PdfEncryptionType
        {
            get { return pdfEncryptionType; }
            set { pdfEncryptionType = value; }
        }

        /// <summary>
        /// PDFのパスワードの許可権限
        /// </summary>
        /// <value>PDFのパスワードの許可権限</value>
        public PdfPermit PdfPermit
        {
            get { return pdfPermit; }
            set { pdfPermit = value; }
        }

        /// <summary>
        /// PDF互換フォントバージョン
        /// </summary>
        /// <value>true or false</value>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool PdfIsRegacyFontStyle
        {
            get { return pdfIsRegacyFontStyle; }
            set { pdfIsRegacyFontStyle = value; }
        }

        /// <summary>
        /// EUDCフォントの割り当て
        /// </summary>
        /// <value> 
        /// {"ＭＳ 明朝", "C:\WINDOWS\FONTS\eudcmsm.ttf|C:\WINDOWS\FONTS\eudcmlm.ttf"}, 
        /// {"ＭＳ ゴシック", "C:\WINDOWS\FONTS\eudcmsg.ttf|C:\WINDOWS\FONTS\eudcmlg.ttf"}, 
        /// {"ＭＳ Ｐ明朝", "C:\WINDOWS\FONTS\eudcsmm.ttf|C:\WINDOWS\FONTS\eudclmm.ttf"},  
        /// {"ＭＳ Ｐゴシック", "C:\WINDOWS\FONTS\eudcsmg.ttf|C:\WINDOWS\FONTS\eudclmg.ttf"}
        /// </value>
        public String[][] PdfEUDCFiles
        {
            set
            {
                // Null is ignored, leaving any earlier mapping in place.
                if (value != null)
                {
                    pdfEudcFiles = new String[value.Length][];
                    // CopyTo copies only the outer array; the inner {font name, file list} arrays
                    // are still the caller's objects.
                    value.CopyTo(pdfEudcFiles, 0);
                }
            }
        }

        /// <summary>
        /// PDFの印刷範囲設定を適用する default false
        /// ※Excelのブックのみ対象
        /// </summary>
        /// <value>bool</value>
        public bool ApplyPrintArea
        {
            set { applyPrintArea = value; }
        }

        /// <summary>
        /// PDFの印刷タイトル行を適用する default false
        /// ※Excelのブックのみ対象
        /// </summary>
        /// <value>bool</value>
        public bool ApplyPrintTitle
        {
            set { applyPrintTitle = value; }
        }

        /// <summary>
        /// PDFの条件付き書式を適用する default false
        /// </summary>
        /// <value>bool</value>
        public bool ApplyConditionalFormat
        {
            set { applyConditionalFormat = value; }
        }

        /// <summary>
        /// 文字列リンクモード default false
        /// </summary>
        /// <value>bool</value>
        public bool DrawTextLinkMode
        {
            set { drawTextLinkMode = value; }
        }

        /// <summary>
        /// 数式を適用する default false
        /// </summary>
        /// <value>bool</value>
        public bool ApplyFormula
        {
            set { applyFormula = value; }
        }

        /// <summary>
        /// 「署名用PDF」ファイルを作成しない場合にtrue default false
        /// </summary>
        public bool PdfCreateFileWithoutSignature
        {
            get { return pdfCreateFileWithoutSignature; }
            set { pdfCreateFileWithoutSignature = value; }
        }

        /// <summary>
        /// PDF電子署名
        /// </summary>
        /// <value>PDF電子署名</value>
        public PdfSignature PdfSignature
        {
            set { pdfSignature = value; }
        }

        /// <summary>
        /// 処理を開始する列
        /// </summary>
        /// <value>処理を開始する列(default (-1,-1))</value>
        public Point LimitCellPosition
        {
            // Copied to document.LimitCellPosition at each save; (-1,-1) is the starting value.
            set { this.limitCellPosition = value; }
        }

        /// <summary>
        /// ユーザが指定したキャンバスに貼り付ける画像
        /// </summary>
        /// <value>ユーザが指定したキャンバスに貼り付ける画像</value>
        public List<CanvasImage> CanvasImages
        {
            set
            {
                if (canvasImages != null)
                {
                    // Empties the list object supplied earlier, since the field holds that same
                    // reference, before the new value replaces it.
                    canvasImages.Clear();
                }
                // Null is accepted; a save then gives the document an empty list.
                canvasImages = value;
            }
        }

        /// <summary>
        /// SavePdfが正常に終了したかどうかを表す値
        /// </summary>
        public bool IsPdfSaved
        {
            // False while there is no view; otherwise the view's own result of its last PDF save
            // is returned.
            get { return view != null && view.IsPdfSaved; }
        }

        /// <summary>
        /// 各シートのページ設定 alignWithMargins の値
        /// </summary>
        public List<bool> AlignWithMarginsList
        {
            get { return alignWithMarginsList; }
            // Read only in SetViewData and only for Xls files: entry i overrides alignWithMargins
            // of sheet i.
            set { alignWithMarginsList = value; }
        }

        /// <summary>
        /// Pdfのファイルを保存する。
        /// メソッド内で SetViewData を呼んでViewにデータを設定する必要あり。
        /// </summary>
        /// <param name="fileName">保存するファイル名</param>
        /// <returns>エラー情報</returns>
        public ErrorNo SaveAs(String fileName)
        {
            // PDF作成先ファイルの生成
            FileStream fs;
            try
            {
                // FileMode.Create makes a new file or truncates an existing one, so an earlier
                // file at this path is overwritten even if the conversion then fails.
                fs = new FileStream(fileName, FileMode.Create);
            }
            catch (ArgumentException)
            {
                // An empty path or one with invalid characters throws ArgumentException and is
                // reported as an invalid file name.
                return ErrorNo.INVALIDFILENAME;
            }
            catch
            {
                // Any other failure to open the file, such as a missing folder or denied access,
                // is reported as NOPDFFILE.
                return ErrorNo.NOPDFFILE;
            }

            // The stream is written to by SavePDF and closed here afterwards, whatever ErrorNo
            // comes back.
            ErrorNo ret = SavePDF(fs, false);
            fs.Close();

            return ret;
        }

        /// <summary>
        /// Pdfのファイルを保存する。
        /// メソッド内で SetViewData を呼んでViewにデータを設定する必要あり。
        /// </summary>
        /// <param name="fileName">保存するファイル名</param>
        /// <param name="delete">保存処理に失敗した場合にPDFファイルを削除する</param>
        /// <returns>エラー情報</returns>
        public ErrorNo SaveAs(String fileName, bool delete)
        {
            // PDF作成先ファイルの生成
            FileStream fs;
            try
            {
                fs = new FileStream(fileName, FileMode.Create);
            }
            catch (ArgumentException)
            {
                return ErrorNo.INVALIDFILENAME;
            }
            catch
            {
                return ErrorNo.NOPDFFILE;
            }

            // Same flow as the overload above, but with the caller's delete flag passed on.
            ErrorNo ret = SavePDF(fs, delete);
            fs.Close();

            return ret;
        }
        /// <summary>
        /// Pdfのファイルを保存する。
        /// メソッド内で SetViewData を呼んでViewにデータを設定する必要あり。
        /// </summary>
        /// <param name="saveStream">保存するファイル</param>
        /// <returns>エラー情報</returns>
        public ErrorNo SaveAs(Stream saveStream)
        {
            // The caller's stream is written to but not closed here; it stays open for the caller
            // to handle.
            return SavePDF(saveStream, false);
        }

        /// <summary>
        /// Pdfのファイルを保存する。
        /// メソッド内で SetViewData を呼んでViewにデータを設定する必要あり。
        /// </summary>
        /// <param name="saveStream">保存するファイル</param>
        /// <param name="delete">保存処理に失敗した場合にPDFファイルを削除する</param>
        /// <returns>エラー情報</returns>
        public ErrorNo SaveAs(Stream saveStream, bool delete)
        {
            return SavePDF(saveStream, delete);
        }

        /// <summary>
        /// PDF変換出力。
        /// </summary>
        /// <param name="saveStream"></param>
        /// <param name="delete"></param>
        /// <returns></returns>
        private ErrorNo SavePDF(Stream saveStream, bool delete)
        {
            // Every option is copied onto the document at each save, so properties changed between
            // two saves take effect at the next one.
            document.DoubleMode = doubleMode;
            document.PdfAuthor = pdfAuthor;
            document.PdfApplication = pdfApplication;
            document.PdfEmbedFonts = pdfEmbedFonts;
            document.PdfImageType = pdfImageType;
            document.PdfProducer = pdfProducer;
            document.PdfQuality = pdfQuality;
            document.PdfPatternQuality = pdfPatternQuality;
            document.PdfSubject = pdfSubject;
            document.PdfTitle = pdfTitle;
            document.PdfOwnerPassword = pdfOwnerPassword;
            document.PdfUserPassword = pdfUserPassword;
            document.PdfEncryptionType = pdfEncryptionType;
            document.PdfPermit = pdfPermit;
            document.PdfEUDCFiles = pdfEudcFiles;
            document.PdfIsReplaceYenSign = isReplaceYenSign;
            document.PdfIsRegacyFontStyle = pdfIsRegacyFontStyle;
            document.PdfApplyPrintArea = applyPrintArea;
            document.ApplyPrintTitle = applyPrintTitle;
            document.ApplyConditionalFormat = applyConditionalFormat;
            document.DrawTextLinkMode = drawTextLinkMode;
            document.ApplyFormula = applyFormula;
            document.PdfCreateFileWithoutSignature = pdfCreateFileWithoutSignature;

            // The document gets what PdfSignature.Copy returns for the stored signature, not the
            // field itself.
            document.PdfSignature = PdfSignature.Copy(pdfSignature);
            document.LimitCellPosition = this.limitCellPosition;
            document.PdfEUDCFiles = pdfEudcFiles;
            // A new list is built, so the document's list is separate from the caller's; null
            // becomes an empty list.
            document.CanvasImages = canvasImages != null ? new List<CanvasImage>(canvasImages) : new List<CanvasImage>();

            // Both DPI axes follow PdfQuality, which is 960 unless changed.
            view.SetDpi(PdfQuality, PdfQuality);
            view.Document = document;

            // ビューの追加チェック
            if (!isSetViewData)
            {
                // Reads the workbook only on the first save after construction or after
                // ExcelFileName was set; later saves reuse the built view and the stored
                // sheetCount.
                sheetCount = SetViewData(view);
            }

            // ビューの追加チェック
            isSetViewData = true;

            // ページ数0の場合
            if (sheetCount == 0)
            {
                // The flag is already set, so a workbook that yields 0 sheets keeps returning
                // NOPDFFILE until ExcelFileName is set again. The work file is not deleted on this
                // path.
                return ErrorNo.NOPDFFILE;
            }

            // PDFファイルの出力
            ErrorNo ret = view.SavePdf(saveStream, sheetCount);

            // The workbook data is already in the view, so the work file can go; later saves reuse
            // the view and do not need the file.
            DeleteWorkFile();

            return ret;
        }

        /// <summary>
        /// イメージを作成する。
        /// メソッド内で SetViewData を呼んでViewにデータを設定する必要あり。
        /// </summary>
        /// <returns>エラー情報</returns>
        public ErrorNo SaveImage()
        {
            // The public overload always passes delete=false.
            return SaveImage(false);
        }

        /// <summary>
        /// イメージを作成する。
        /// </summary>
        /// <param name="delete">保存処理に失敗した場合にPDFファイルを削除する</param>
        /// <returns>エラー情報</returns>
        private ErrorNo SaveImage(bool delete)
        {
            // Same setup as SavePDF: all options are copied to the document, the DPI is set and
            // the view is bound before the workbook is read.
            document.DoubleMode = doubleMode;
            document.PdfAuthor = pdfAuthor;
            document.PdfApplication = pdfApplication;
            document.PdfEmbedFonts = pdfEmbedFonts;
            document.PdfImageType = pdfImageType;
            document.PdfProducer = pdfProducer;
            document.PdfQuality = pdfQuality;
            document.PdfPatternQuality = pdfPatternQuality;
            document.PdfSubject = pdfSubject;
            document.PdfTitle = pdfTitle;
            document.PdfOwnerPassword = pdfOwnerPassword;
            document.PdfUserPassword = pdfUserPassword;
            document.PdfEncryptionType = pdfEncryptionType;
            document.PdfPermit = pdfPermit;
            document.PdfEUDCFiles = pdfEudcFiles;
            document.PdfIsReplaceYenSign = isReplaceYenSign;
            document.PdfIsRegacyFontStyle = pdfIsRegacyFontStyle;
            document.PdfApplyPrintArea = applyPrintArea;
            document.ApplyPrintTitle = applyPrintTitle;
            document.ApplyConditionalFormat = applyConditionalFormat;
            document.DrawTextLinkMode = drawTextLinkMode;
            document.ApplyFormula = applyFormula;
            document.PdfCreateFileWithoutSignature = pdfCreateFileWithoutSignature;

            document.PdfSignature = PdfSignature.Copy(pdfSignature);
            document.LimitCellPosition = this.limitCellPosition;
            document.PdfEUDCFiles = pdfEudcFiles;
            document.CanvasImages = canvasImages != null ? new List<CanvasImage>(canvasImages) : new List<CanvasImage>();

            view.SetDpi(PdfQuality, PdfQuality);
            view.Document = document;

            // ビューの追加チェック
            if (!isSetViewData)
            {
                // Shares isSetViewData and sheetCount with SavePDF, so a PDF save followed by an
                // image save reads the workbook only once.
                sheetCount = SetViewData(view);
            }

            // ビューの追加チェック
            isSetViewData = true;

            // ページ数0の場合
            if (sheetCount == 0)
            {
                // Returns before DeleteWorkFile, so the work file lasts until a later successful
                // save or Dispose.
                return ErrorNo.NOPDFFILE;
            }

            // イメージの出力
            view.SaveImage(sheetCount);

            DeleteWorkFile();

            // OK is returned whenever sheetCount is nonzero; nothing in this method reads an
            // outcome from view.SaveImage.
            return ErrorNo.OK;
        }

        #region private method
        /// <summary>
        /// シート数に応じたビューを追加する
        /// </summary>
        /// <param name="view">ビュー</parm>
        /// <returns>シート数</returns>
        private int SetViewData(View view)
        {
            // Excelファイルからページ数を取得
            int ret = document.SetViewData(excelFileName);
            // The document reads the workbook and gives back the count used as the number of view
            // items; it is closed right after, since the loop below only uses document.ViewData.
            document.Close();

            // ページ数が0の場合
            if (ret == 0)
            {
                // 0 makes both callers return NOPDFFILE.
                return 0;
            }

            // Passed by ref to every MakeItem call, so whatever one sheet leaves in it is seen by
            // the next sheet.
            List<PageData> tmpBorderLineArray = null;

            for (int i = 0; i < ret; i++)
            {
                // For Xls only, and only where the list has an entry: with 3 sheets and a list of
                // 2 values, sheets 0 and 1 are overridden and sheet 2 keeps its own value.
                if (document.ExcelFileType == ExcelFileType.Xls && alignWithMarginsList != null && i < alignWithMarginsList.Count)
                {
                    document.ViewData[i].alignWithMargins = alignWithMarginsList[i];
                }

                // Adds the view item for sheet i in order, so the item index matches the sheet
                // index.
                view.MakeItem(document.ViewData[i], i, ref tmpBorderLineArray);
            }

            return ret;
        }

        /// <summary>
        /// Excel97形式(xls)かExcel2007形式(xlsx)のどちらかを設定
        /// </summary>
        private void SetFileType()
        {
            // The comparison ignores case, so ".XLS" also selects Xls; any other extension,
            // including ".xlsm", no extension or a null name, selects Xlsx.
            if (String.Compare(Path.GetExtension(excelFileName), ".xls", true) == 0)
            {
                document.ExcelFileType = ExcelFileType.Xls;
            }
            else
            {
                document.ExcelFileType = ExcelFileType.Xlsx;
            }
        }

        /// <summary>
        /// 作業ファイルを生成
        /// </summary>
        /// <param name="sourceStream">Excelファイルデータ</param>
        private void CreateWorkFile(Stream sourceStream)
        {
            if (!string.IsNullOrEmpty(Document.TemporaryPath))
            {
                // When a temporary folder is set, a random file name with the "tmp" extension is
                // made there; otherwise the system temp file is used.
                Tools.GetRandomFileName(Document.TemporaryPath, "", "tmp", ref workFileName);
            }
            else
            {
                // GetTempFileName creates an empty file and returns its path, so the name exists
                // before any data is written.
                workFileName = System.IO.Path.GetTempFileName();
            }

            try
            {
                // Buffers the whole stream in memory; the stream must report its Length, and the
                // (int) cast limits the read to int-sized lengths.
                Byte[] bytes = new Byte[sourceStream.Length];
                // Reads from the stream's current position, so it should start at the beginning of
                // the workbook data.
                sourceStream.Read(bytes, 0, (int)sourceStream.Length);
                FileStream fs = new FileStream(workFileName, FileMode.Create);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }
            catch
            {
            }
            // Set even when the copy above threw, because its exception is ignored; a failed copy
            // then only shows up when the workbook is read during a save.
            excelFileName = workFileName;
        }

        /// <summary>
        /// 作業ファイルを削除
        /// </summary>
        private void DeleteWorkFile()
        {
            // Only work files made by CreateWorkFile are deleted; a workbook the caller named is
            // never touched.
            if (!String.IsNullOrEmpty(workFileName))
            {
                System.IO.File.Delete(workFileName);
                // Clearing the name turns later calls from saves, ExcelFileName or Dispose into
                // no-ops.
                workFileName = null;
            }
        }
        #endregion
    }
}
