/*
 * Exposes workbook, sheet and cell settings as property-style accessors over a book model: the
 * XlsxBookInfo in xlsxBookInfo, its XlsxBookData, and the sheet selected in xlsxSheetData. Most
 * accessors call IsValid first and then check that a sheet is selected. Problems are reported
 * through SetError into errorNo, and the accessor returns a neutral value instead of throwing.
 * Cell-addressed members (ColWidth, RowHeight, Str) re-parse cellString with CellToPosition on
 * every call. When a variable name comes back, they shift or expand the target through
 * OffsetByVarName or the sheet's variable definitions. Setters keep walking further areas handed
 * back through nextCell until none remain or an error occurs. An instance only gets book info when
 * its constructor receives the component key. A static constructor builds a shared font table and
 * a per-process named mutex before any instance exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using JalvoRia.Xlsx;

#nullable enable

namespace JalvoRia.ExcelCreator.Xlsx
{
    public partial class XlsxCore: IDisposable
    {
        /// <summary>
        /// Cell reference text used as the target by ColWidth, RowHeight and Str. It is parsed
        /// again on each access and never cached, so whatever it holds at call time decides which
        /// cells are read or written.
        /// </summary>
        private string cellString;
        /// <summary>
        /// All four fields start at -1, the same value the accessors below test for to mean that no
        /// position was parsed.
        /// </summary>
        private Rectangle cellRectangle = new(-1, -1, -1, -1);
        private CellMode cellMode;
        /// <summary>
        /// Default variable keyword. The Keyword setter replaces it only with a non-empty string of
        /// at most _MAX_KEYWORD characters.
        /// </summary>
        private string keyword = "**";
        /// <summary>
        /// Last value given to VarInsertMode. It is kept here as well as pushed to the book or the
        /// shared setting.
        /// </summary>
        private VarInsertMode insertMode;
        /// <summary>
        /// Read by the Keyword and VarInsertMode setters at the moment they run. It decides whether
        /// they fall back to the static shared settings when no valid book is present.
        /// </summary>
        private VarNameMode varNameMode;
        /// <summary>
        /// The book that every accessor works on. The constructor points it at the same object as
        /// workBookInfo, so changes made through it affect the book that Dispose closes.
        /// </summary>
        private XlsxBookInfo xlsxBookInfo;
        /// <summary>
        /// The book this instance owns. Dispose closes it if it is open, terminates it and sets it
        /// to null.
        /// </summary>
        private XlsxBookInfo workBookInfo;
        /// <summary>
        /// Last error recorded through SetError and returned by the ErrorNo property. Several
        /// paths, such as ignored null input, return without touching it, so an earlier error can
        /// still be visible afterwards.
        /// </summary>
        private ErrorNo errorNo;
        /// <summary>
        /// Set only by the TemporaryPath setter, and only with a non-empty value of at most
        /// _MAX_PATH characters. Otherwise it stays null.
        /// </summary>
        private string? temporaryPath;
        private bool clearVarNameFlg = true;
        /// <summary>
        /// Mutex wait time in milliseconds, 5000 by default. Being unsigned, it cannot hold a
        /// negative value.
        /// </summary>
        private uint waitTimeout = XlsxCore._MUTEX_WAIT_MSEC;
        /// <summary>
        /// Shared by all instances in the process and created once in the static constructor. It
        /// stays null if creation throws UnauthorizedAccessException or ApplicationException,
        /// because those are caught and ignored.
        /// </summary>
        private static Mutex mutex;
        private DoubleCellValueMode doubleCellValueMode;
        private int componentKey;
        private int defaultColWidth;
        private int defaultCharWidth;
        private Color[] colorPalettes;
        private StreamMode streamMode;
        private bool drawTextLinkMode;

        /// <summary>
        /// Longest TemporaryPath value accepted. A 261-character path gives OutRange.
        /// </summary>
        private const int _MAX_PATH = 260;
        private const int _MAX_FNAME = 256;
        private const int _SHEET_MAX = 3;
        private const int _ERROR_OPEN = -1;
        /// <summary>
        /// Longest keyword accepted by the Keyword setter.
        /// </summary>
        private const int _MAX_KEYWORD = 64;
        private const int _MUTEX_WAIT_MSEC = 5000;
        private const int _MAX_CELL_POSITION = 256;
        /// <summary>
        /// Highest zero-based row index Str accepts, one less than the 1048576 rows of a worksheet.
        /// </summary>
        private const int _MAX_ROW = 1048575;
        /// <summary>
        /// Highest zero-based column index Str accepts, one less than the 16384 columns of a
        /// worksheet.
        /// </summary>
        private const int _MAX_COLUMN = 16383;
        private const int _MAX_FORMAT = 255;
        /// <summary>
        /// Compared with the constructor's setKey. Any other value leaves the instance without book
        /// info.
        /// </summary>
        private const int _COMPONENT_KEY = 800912677;
        private const int _MAX_PALETTE = 64;
        private const int _MAX_BUILTINFMT = 58;

        /// <summary>
        /// Capability selectors passed as the capability argument of the DeviceCapabilities import
        /// below.
        /// </summary>
        private const int DC_PAPERNAMES = 16;  // Papernames (64 chars)
        private const int DC_PAPERS = 2;  // Supported papers

        /// <summary>
        /// Set by Dispose(bool) on its first run, so later calls do nothing.
        /// </summary>
        protected bool disposed;
        /// <summary>
        /// Static table, filled once in the static constructor and shared by every instance.
        /// </summary>
        private static short[] fontHeight;

        /// <summary>
        /// kernel32 global-memory functions, declared for handles obtained elsewhere. GlobalLock
        /// returns a pointer that stays valid until the matching GlobalUnlock.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GlobalLock")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll", EntryPoint = "GlobalUnlock")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll", EntryPoint = "GlobalFree")]
        private static extern IntPtr GlobalFree(IntPtr hMem);

        /// <summary>
        /// Printer query declared without CharSet, so the device and port strings are marshalled
        /// with the default (ANSI) charset.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DeviceCapabilities")]
        private static extern int DeviceCapabilities(string device, string port, int capability, IntPtr outputBuffer, IntPtr deviceMode);

        /// <summary>
        /// Declared with CharSet.Unicode, so the string is passed as UTF-16 and cbString counts
        /// characters, not bytes.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetTextExtentPoint32", CharSet = CharSet.Unicode)]
        private static extern bool GetTextExtentPoint32(IntPtr hdc, string lpString, int cbString, out Size lpSize);

        /// <summary>
        /// Write-only. Replaces the default mutex wait time for this instance.
        /// </summary>
        public uint WaitTimeout
        {
            set { this.waitTimeout = value; }
        }

        /// <summary>
        /// Write-only. When set to StreamMode.DataSet, the Str setter refuses variable-name targets
        /// with NotPorscenium.
        /// </summary>
        public StreamMode StreamMode
        {
            set { this.streamMode = value; }
        }

        //  ---変数宣言------------------------------
        static XlsxCore()
        // 操作
        // ExcelCreator のコンストラクタ
        {
            // Runs once per process, before any member of the type is used. The values are stored
            // as given.
            fontHeight = new short[]
            {
                1499, 1635, 934, 934, 1012, 1012, 1090, 1090, 1168, 1022, 1022, 1090, 1090, 1158, 1158, 1158,
                1158, 1158, 1226, 1226, 1295, 1295, 1295, 1363, 1211, 1272, 1272, 1272, 1332, 1332, 1393, 1393,
                1308, 1308, 1308, 1363, 1363, 1417, 1417, 1288, 1338, 1338, 1388, 1388, 1437, 1437, 1437, 1363,
                1363, 1408, 1408, 1408, 1454, 1454, 1384, 1384, 1426, 1426, 1426, 1468, 1468, 1510, 1402, 1402,
                1441, 1441, 1480, 1480, 1519, 1519, 1519, 1557, 1557, 1596, 1596, 1596, 1635, 1526, 1563, 1563,
                1599, 1599, 1599, 1635, 1533, 1567, 1567, 1567, 1601, 1601, 1635, 1635, 1571, 1571, 1571, 1603,
                1603, 1635, 1635, 1545, 1575, 1575, 1605, 1605, 1635, 1635, 1635, 1578, 1578, 1607, 1607, 1607,
                1635, 1635, 1581, 1581, 1608, 1608, 1608, 1635, 1635, 1663, 1511, 1511, 1536, 1536, 1561, 1561,
                1586, 1517, 1517, 1541, 1541, 1564, 1564, 1564, 1588, 1522, 1545, 1545, 1567, 1567, 1567, 1590,
                1526, 1548, 1548, 1548, 1570, 1570, 1592, 1592, 1551, 1551, 1551, 1572, 1572, 1593, 1593, 1534,
                1555, 1555, 1575, 1575, 1595, 1595, 1595, 1557, 1557, 1577, 1577, 1577, 1596, 1596, 1508, 1508,
                1526, 1526, 1526, 1545, 1545, 1563, 1512, 1512, 1530, 1530, 1547, 1547, 1565, 1516, 1516, 1533,
                1533, 1550, 1550, 1550, 1567, 1520, 1536, 1536, 1553, 1553, 1553, 1569, 1523, 1539, 1539, 1539,
                1555, 1555, 1571, 1571, 1542, 1542, 1542, 1557, 1557, 1573, 1573, 1529, 1545, 1545, 1560, 1560,
                1575, 1575, 1575, 1506, 1506, 1521, 1521, 1521, 1535, 1535, 1510, 1510, 1524, 1524, 1524, 1538,
                1538, 1551, 1513, 1513, 1526, 1526, 1540, 1540, 1554, 1516, 1516, 1529, 1529, 1542, 1542, 1542,
                1556, 1519, 1532, 1532, 1545, 1545, 1545, 1557, 1521, 1534, 1534, 1534, 1547, 1547, 1559, 1559,
                1536, 1536, 1536, 1549, 1549, 1561, 1561, 1526, 1538, 1538, 1551, 1551, 1563, 1563, 1563, 1508,
                1508, 1519, 1519, 1519, 1531, 1531, 1510, 1510, 1522, 1522, 1522, 1533, 1533, 1545, 1513, 1513,
                1524, 1524, 1535, 1535, 1546, 1515, 1515, 1526, 1526, 1537, 1537, 1537, 1548, 1518, 1528, 1528,
                1539, 1539, 1539, 1550, 1520, 1531, 1531, 1531, 1541, 1541, 1551, 1551, 1532, 1532, 1532, 1543,
                1543, 1553, 1553, 1497, 1506, 1506, 1516, 1516, 1526, 1526, 1526, 1509, 1509, 1519, 1519, 1519,
                1528, 1528, 1511, 1511, 1521, 1521, 1521, 1530, 1530, 1540, 1513, 1513, 1523, 1523, 1532, 1532,
                1541, 1515, 1515, 1524, 1524, 1534, 1534, 1534, 1543, 1517, 1526, 1526, 1535, 1535, 1535, 1545,
                1519, 1528, 1528, 1528, 1537, 1537
            };

            //  ---ローカル変数宣言----
            bool result = false;
            // The mutex name embeds the current process id, so all instances in one process share
            // a single mutex, while another process gets a different one. For example, process id
            // 4242 gives XlsxCore11C4242.
            var mtx_name = string.Format("XlsxCore11C{0}", Process.GetCurrentProcess().Id);

            // 操作
            try
            {
                // Opens or creates the named mutex without taking ownership. The out flag only
                // reports whether it was newly created, and the mutex is shared either way.
                mutex = new Mutex(false, mtx_name, out result);
            }
            catch (NotSupportedException)
            {
                // Fallback for platforms that reject the three-argument overload with
                // NotSupportedException. The same name is used without the creation flag.
                mutex = new Mutex(false, mtx_name);
            }
            catch (UnauthorizedAccessException) { }
            catch (System.ApplicationException) { }
        }
        /// <summary>
        /// With a key other than _COMPONENT_KEY the constructor returns at once. componentKey then
        /// stays 0, and both workBookInfo and xlsxBookInfo stay null.
        /// </summary>
        public XlsxCore(int setKey)
        // 引数:
        //    setKey      : XlsxCoreオブジェクト生成キー
        // 操作
        // XlsxCoreのコンストラクタ
        {
            // The only gate on construction. Nothing else in the constructor runs for a wrong key.
            if (setKey != XlsxCore._COMPONENT_KEY)
            {
                return;
            }

            this.componentKey = setKey;

            // InitBookInfo must run before xlsxBookInfo is assigned, so accessors never see an
            // uninitialised book object.
            this.workBookInfo = new XlsxBookInfo();
            this.InitBookInfo(this.workBookInfo);
            // Aliases the owned book. Accessors read and write through xlsxBookInfo, and Dispose
            // cleans up through workBookInfo.
            this.xlsxBookInfo = this.workBookInfo;
        }

        public void Dispose()
        // 操作
        // ライブラリ終了処理
        {
            // Standard dispose pattern: release managed state, then tell the garbage collector
            // that no finalizer call is needed.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is true when called from Dispose(). With false, nothing is released here and
        /// only the disposed flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        // 操作
        // ライブラリ終了処理
        {
            // Makes disposal idempotent. A second call skips the close and terminate steps.
            if (!this.disposed)
            {
                if (disposing == true)
                {
                    if(this.workBookInfo != null)
                    {
                        // An open book is closed, with false as the first argument, before
                        // TermBookInfo runs. Terminating first would discard the state that
                        // CloseBook needs.
                        if (this.workBookInfo.openMode != OpenMode.NotOpen)
                        {
                            this.CloseBook(false, this.workBookInfo);
                        }
                        this.TermBookInfo(this.workBookInfo);
                        // Cleared so that a repeated cleanup path cannot act on the terminated
                        // book again.
                        this.workBookInfo = null;
                    }
                }
                this.disposed = true;
            }
        }

        /// <summary>
        /// Reports the most recent code passed to SetError. It is not reset on read.
        /// </summary>
        public ErrorNo ErrorNo
        // 詳細 :
        // エラー番号を取得する
        // 戻り値 :
        // エラー番号 : ErrorNo.列挙型
        {
            get { return this.errorNo; }
        }

        /// <summary>
        /// Write-only. Stores the mode in doubleCellValueMode without any validity check.
        /// </summary>
        public DoubleCellValueMode DoubleCellValueMode
        {
            set { this.doubleCellValueMode = value; }
        }

        /// <summary>
        /// Plain flag with no validation. It can be set before a book is open.
        /// </summary>
        public bool DrawTextLinkMode
        {
            get { return this.drawTextLinkMode; }
            set { this.drawTextLinkMode = value; }
        }

        /// <summary>
        /// Checks only whether a sheet is selected. With none, it sets NotOpen and returns an empty
        /// string instead of the stored file name.
        /// </summary>
        public string OpenFileName
        // 詳細 :
        // オープンファイル名を取得する
        // 戻り値 :
        // ファイル名 : string
        {
            get
            {
                if (this.xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return "";
                }
                return this.xlsxBookInfo.fileName;
            }
        }

        /// <summary>
        /// True exactly when the book's outStream is non-null.
        /// </summary>
        public bool IsStream
        {
            get
            {
                if (this.xlsxBookInfo.outStream != null)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Null or empty input is ignored and records no error. Input over 64 characters sets
        /// OutRange and keeps the previous keyword. Otherwise the keyword is stored here, then sent
        /// to the book when IsValid passes. When IsValid fails and VarNameMode is Create, it goes
        /// to the static shared keyword on XlsxBookData instead. For example, "##" with no valid
        /// book and mode Create changes the shared keyword. The same input with another mode
        /// changes only this instance's field.
        /// </summary>
        public string Keyword
        // 詳細 :
        // 変数挿入で用いるキーワードを設定する
        // 戻り値 :
        // エラー番号 : string キーワード文字列
        // -- null:デフォルト設定
        // -- string.Empty:変数分断無し
        // -- string:変数区切り文字列
        // 入力 : 変数挿入で用いるキーワード
        {
            // 詳細:
            // 引数:
            //    value : string キーワード文字列
            // -- null:デフォルト設定
            // -- string.Empty:変数分断無し
            // -- string:変数区切り文字列
            // 操作
            // 変数挿入で用いるキーワードを設定する

            set
            {
                // 1 エラーチェック
                if (string.IsNullOrEmpty(value))
                {
                    return;  // NULLパラメータは無視
                }

                if (value.Length > XlsxCore._MAX_KEYWORD)
                {
                    // キーワード長さが範囲外
                    this.SetError(ErrorNo.OutRange);
                    return;
                }

                this.keyword = value;
                if (this.IsValid())
                {
                    xlsxBookInfo.xlsxBookData.SetKeyword(this.keyword);
                }
                else
                {
                    if (this.varNameMode == VarNameMode.Create)
                    {
                        JalvoRia.Xlsx.XlsxBookData.SetSharedKeyword(this.keyword);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as Keyword. The value is stored, then passed as an int to the
        /// valid book or, when IsValid fails and VarNameMode is Create, to the shared static insert
        /// mode.
        /// </summary>
        public VarInsertMode VarInsertMode
        {
            set
            {
                this.insertMode = value;
                if (this.IsValid())
                {
                    this.xlsxBookInfo.xlsxBookData.SetInsertMode((int)value);
                }
                else
                {
                    if (this.varNameMode == VarNameMode.Create)
                    {
                        JalvoRia.Xlsx.XlsxBookData.SetSharedInsertMode((int)value);
                    }
                }
            }
        }

        /// <summary>
        /// Set this before Keyword and VarInsertMode if the shared fallback is wanted. Those
        /// setters read varNameMode only at the moment they run.
        /// </summary>
        public VarNameMode VarNameMode
        {
            set
            {
                this.varNameMode = value;
            }
        }

        /// <summary>
        /// Stored on the book info only when IsValid passes. Otherwise the value is dropped without
        /// an error.
        /// </summary>
        public bool InitFormulaAnswer
        {
            set
            {
                if (!this.IsValid())
                {
                    return;
                }
                this.xlsxBookInfo.initFormulaAnswer = value;
            }
        }

        /// <summary>
        /// Same rule as InitFormulaAnswer: ignored when IsValid fails, otherwise saved in
        /// fullCalcOnLoad on the current book info.
        /// </summary>
        public bool FullCalcOnload
        {
            set
            {
                if (!this.IsValid())
                {
                    return;
                }
                this.xlsxBookInfo.fullCalcOnLoad = value;
            }
        }

        /// <summary>
        /// Forwarded to the book data only when IsValid passes, with no sheet check because the
        /// setting is book-wide.
        /// </summary>
        public bool ImageFileNonDeleteMode
        {
            set
            {
                if (!this.IsValid())
                {
                    return;
                }
                this.xlsxBookInfo.xlsxBookData.SetImageFileNonDeleteMode(value);
            }
        }

        //---アクセス関数---------------------------------
        public bool IsVisibleSheet
        // 詳細 :
        // シートのVISIBLE状態を取得する
        // 戻り値 :
        // VISIBLE状態 : true:可視 | false:非可視
        {
            // Every failure path reports the sheet as visible. An invalid instance returns true
            // without setting an error, and a missing sheet returns true with NotOpen.
            get
            {
                if (!this.IsValid())
                {
                    return true;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    // オープンされていない
                    this.SetError(ErrorNo.NotOpen);
                    return true;  // 可視状態
                }

                // The state string is compared case-insensitively. Only "hidden" or "veryHidden"
                // give false, and any other text, including null, gives true.
                string state = xlsxBookInfo.xlsxSheetData.GetSheetState();
                if (state != null)
                {
                    if (string.Compare("hidden", state, true) == 0 ||
                        string.Compare("veryHidden", state, true) == 0)
                    {
                        return false;  // 不可視状態
                    }
                }

                return true;  // 可視状態
            }
        }

        public bool IsProtectedSheet
        // 詳細 :
        // シートのPROTECT状態を取得する
        // 戻り値 :
        // PROTECT状態 : true:保護状態 | false:非保護状態
        {
            // Failure paths report the sheet as protected: true when invalid, or true with NotOpen
            // when no sheet is selected.
            get
            {
                if (!this.IsValid())
                {
                    return true;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    // オープンされていない
                    this.SetError(ErrorNo.NotOpen);
                    return true;  // 保護状態
                }

                return xlsxBookInfo.xlsxSheetData.GetProtectedSheet();
            }
        }

        public string TemporaryPath
        // 入力 :
        // テンポラリパス : TemporaryPath　テンポラリパス
        {
            // 詳細:
            // テンポラリパスを設定する。
            // 操作 :
            // テンポラリパスを設定する。
            // 例外処理 :
            // TemporaryPathがオープン前の場合はエラー
            set
            {
                // Null or empty input is ignored, leaving any earlier temporary path in place.
                if (string.IsNullOrEmpty(value))
                {
                    return;  // NULLパラメータは無視
                }

                // Length is checked against _MAX_PATH. Existence and format of the path are not
                // checked here.
                if (value.Length > XlsxCore._MAX_PATH)
                {
                    this.SetError(ErrorNo.OutRange);
                    return;
                }

                this.temporaryPath = value;
                return;
            }
        }

        public bool ChangeRefSheetAddress
        // 詳細 :
        // グラフの参照先アドレスを変更する
        // 戻り値 :
        // 変更の有無 : true:変更有り | false:無し
        {
            // The two error paths return different values: false when IsValid fails, but true
            // together with NotOpen when no sheet is selected.
            get
            {
                if (!this.IsValid())
                {
                    return false;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return true;
                }
                else
                {
                    return xlsxBookInfo.xlsxSheetData.GetChangeRefSheetFlg();
                }
            }
            // The flag is stored on the selected sheet, so changing SheetNo afterwards targets a
            // sheet with its own flag.
            set
            {
                if (!this.IsValid())
                {
                    return;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }

                xlsxBookInfo.xlsxSheetData.SetChangeRefSheetFlg(value);
            }
        }

        public bool ChangeNameAddressMode
        // 詳細 :
        // 名前の参照先アドレスを変更する
        // 戻り値 :
        // 変更の有無 : true:変更有り | false:無し
        {
            // A selected sheet is required, but the value read is the book-wide isChangeName, not
            // a per-sheet flag. With no sheet it returns true and sets NotOpen.
            get
            {
                if (!this.IsValid())
                {
                    return false;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return true;
                }
                else
                {
                    return xlsxBookInfo.xlsxBookData.isChangeName;
                }
            }
            // Unlike the getter, this writes the book-wide flag without requiring a selected
            // sheet.
            set
            {
                if (!this.IsValid())
                {
                    return;
                }

                this.xlsxBookInfo.xlsxBookData.isChangeName = value;
            }
        }

        public int SheetNo
        // 詳細 :
        // 操作対象のシート番号を取得する
        // 戻り値 :
        // シート番号 : シート番号
        // 入力 : 
        // シート番号
        {
            // Write-only despite its description. A negative number sets OutRange. A number
            // SelectSheet cannot resolve sets NotOpen. Only on success are sheetNo and
            // xlsxSheetData updated together and the error cleared to None.
            set
            {
                XlsxSheetData selSheet;

                // エラーチェック
                if (!this.IsValid())
                {
                    return;
                }

                if (value < 0)
                {
                    // シート番号が範囲外
                    this.SetError(ErrorNo.OutRange);
                    return;
                }

                // 指定されたシート番号を選択する
                selSheet = xlsxBookInfo.xlsxBookData.SelectSheet(value);
                // A null result covers an index past the last sheet as well as a book without
                // sheets. Both are reported as NotOpen here.
                if (selSheet == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }
                // sheetNo and xlsxSheetData are updated as a pair so that the number and the
                // selected sheet data never disagree.
                xlsxBookInfo.sheetNo = value;
                xlsxBookInfo.xlsxSheetData = selSheet;

                this.SetError(ErrorNo.None);
            }
        }

        public string SheetName
        // 詳細 :
        // シート名を取得する
        // 戻り値 :
        // シート名 : シート名
        // 入力 : 
        // シート名
        {
            // Returns an empty string both when IsValid fails and when no sheet is selected. Only
            // the second case sets NotOpen.
            get
            {
                if (!this.IsValid())
                {
                    return "";
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return "";
                }
                string name = xlsxBookInfo.xlsxSheetData.GetSheetName();
                return name;
            }
            // Null or empty input is ignored. Names longer than 31 characters, the worksheet-name
            // limit, set OutRange. The length check happens before the sheet check, so a long name
            // reports OutRange even when no sheet is selected.
            set
            {
                if (!this.IsValid())
                {
                    return;
                }

                // 1 エラーチェック
                if (string.IsNullOrEmpty(value))
                {
                    return;  // NULLパラメータは無視
                }

                if (value.Length > 31)
                {
                    this.SetError(ErrorNo.OutRange);
                    return;
                }

                // シート名設定
                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }
                xlsxBookInfo.xlsxSheetData.SetSheetName(value);
                return;
            }
        }

        public int SheetCount
        // 詳細 :
        // シート数を取得する
        // 戻り値 :
        // シート数 : シート数
        {
            // Returns -1 when IsValid fails, so callers can tell that case from a real count of
            // zero.
            get
            {
                if (!this.IsValid())
                {
                    return -1;
                }

                return xlsxBookInfo.xlsxBookData.GetSheetCount();
            }
        }

        public int ActiveSheet
        // 詳細 :
        // アクティブシートを取得する
        // 戻り値 :
        // アクティブシート番号 : アクティブシート番号
        // 詳細 :
        // アクティブシートを設定する
        // 戻り値 :
        // アクティブシート番号 : アクティブシート番号
        // 入力  :
        // アクティブシート番号 : アクティブシート番号
        {
            // Returns -1 when IsValid fails. Otherwise it returns the book's active-sheet index,
            // which the SheetNo setter does not change.
            get
            {
                if (!this.IsValid())
                {
                    return -1;
                }

                return xlsxBookInfo.xlsxBookData.GetActiveSheet();

            }
            // The index is validated through SelectSheet, and an unknown index gives OutRange. If
            // the target tab is not selected and is not already active, every selected tab is
            // cleared first, so the book does not end up with selection on other sheets only. For
            // example, with three sheets, sheet 0 active and selected, and a value of 2, sheet 0's
            // selection is cleared before sheet 2 becomes active. xlsxSheetData is left unchanged.
            set
            {
                if (!this.IsValid())
                {
                    return;
                }

                XlsxSheetData selSheet = xlsxBookInfo.xlsxBookData.SelectSheet(value);
                if (selSheet == null)
                {
                    this.SetError(ErrorNo.OutRange);
                    return;
                }

                // シートが選択されているか調べる
                if (!selSheet.GetTabSelected())
                {
                    // Skipping the clearing step when the sheet is already active leaves existing
                    // selection untouched on a no-op assignment.
                    if (xlsxBookInfo.xlsxBookData.GetActiveSheet() != value)
                    {
                        // シートが選択されていない場合
                        int sheet_count = xlsxBookInfo.xlsxBookData.GetSheetCount();
                        for (int i = 0; i < sheet_count; i++)
                        {
                            selSheet = xlsxBookInfo.xlsxBookData.SelectSheet(i);
                            if (selSheet != null && selSheet.GetTabSelected())
                            {
                                // 選択状態をクリア
                                selSheet.SetTabSelected(false);
                            }
                        }
                    }
                }

                // アクティブシートを設定
                if (xlsxBookInfo.xlsxBookData.SetActiveSheet(value))
                {
                    this.SetError(ErrorNo.None);
                }
                else
                {
                    this.SetError(ErrorNo.OutRange);
                }
            }
        }

        public bool IsDspZeros
        // 詳細 :
        // ゼロを表示させるかを取得する
        // 戻り値 :
        // ゼロを表示させるか
        {
            // Defaults to true (zeros shown) when IsValid fails or no sheet is selected. The
            // second case also sets NotOpen.
            get
            {
                if (!this.IsValid())
                {
                    return true;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return true;
                }
                return xlsxBookInfo.xlsxSheetData.GetShowZeros();
            }
        }

        public bool TabSelected
        // 入力 :
        // 丁度使われるか
        {
            // Changes only the currently selected sheet's tab. A false return from SetTabSelected
            // is reported as OutRange, and success does not clear an earlier error.
            set
            {
                if (!this.IsValid())
                {
                    return;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }

                if (!xlsxBookInfo.xlsxSheetData.SetTabSelected(value))
                {
                    this.SetError(ErrorNo.OutRange);
                    return;
                }
            }
        }

        public string DefaultFontName
        // 詳細 :
        // 標準で使用されるフォントを取得する
        // 戻り値 :
        // フォント名
        // 入力 : 
        // フォント名
        {
            // fontName starts as null and is only replaced through GetDefaultFont. An invalid
            // instance returns an empty string instead.
            get
            {
                if (!this.IsValid())
                {
                    return "";
                }

                string fontName = null;
                double fontPoint = 0;
                xlsxBookInfo.xlsxBookData.GetDefaultFont(ref fontName, ref fontPoint);

                return fontName;
            }
            // Null or empty input is ignored, and a name over 32 characters sets OutRange.
            // SetDefaultFont receives 0 as the point size together with the name. The stored
            // default column and character widths are then zeroed and the default row height is
            // recomputed. Unlike DefaultFontPoint, this setter does not call SetDefaultWidth.
            set
            {
                if (!this.IsValid())
                {
                    return;
                }

                // 1 エラーチェック
                if (string.IsNullOrEmpty(value))
                {
                    return;  // NULLパラメータは無視
                }

                if (value.Length > 32)  
                {
                    // フォント名が長すぎる
                    this.SetError(ErrorNo.OutRange);
                    return;
                }

                // デフォルトフォント名を保存する
                xlsxBookInfo.xlsxBookData.SetDefaultFont(value, 0);
                xlsxBookInfo.defaultFontName = value;

                xlsxBookInfo.defaultColWidth = 0;
                xlsxBookInfo.defaultCharWidth = 0;
                this.SetDefaultRowHeight();

                return;
            }
        }

        public double DefaultFontPoint
        // 詳細 :
        // 標準に使用するポイント数を取得する
        // 戻り値 :
        // ポイント数
        // 入力 : 
        // ポイント数
        {
            // Returns -1 when IsValid fails, a value outside the 1 to 409 range the setter
            // accepts, so it can be told apart from a real size.
            get
            {
                if (!this.IsValid())
                {
                    return -1;
                }

                string fontName = null;
                double fontPoint = 0;
                xlsxBookInfo.xlsxBookData.GetDefaultFont(ref fontName, ref fontPoint);

                return fontPoint;
            }
            // Accepts 1.0 to 409.0 inclusive, so 0.5 or 410 sets OutRange and changes nothing.
            // SetDefaultFont receives a null name together with the size. The width fields are
            // zeroed before SetDefaultWidth, then the row height is recomputed, so both derived
            // defaults follow the new size.
            set
            {
                if (!this.IsValid())
                {
                    return;
                }

                // 1 エラーチェック
                if (value < 1.000 || value > 409.000) // ポイント数が範囲外
                {
                    this.SetError(ErrorNo.OutRange);
                    return;
                }

                // デフォルトフォントポイントを保存する
                xlsxBookInfo.xlsxBookData.SetDefaultFont(null, value);
                xlsxBookInfo.defaultFontPoint = (double)value;

                xlsxBookInfo.defaultColWidth=0;
                xlsxBookInfo.defaultCharWidth=0;
                this.SetDefaultWidth();
                this.SetDefaultRowHeight();
                return;
            }
        }

        public bool ModeGrid
        // 詳細 :
        // ワークシート目盛りの表示を取得する
        // 戻り値 :
        // 表示・非表示
        // 入力 : 
        // 表示・非表示
        {
            // Write-only. The grid flag is applied to the selected sheet. A rejected value sets
            // OutRange and success clears the error to None.
            set
            {
                if (!this.IsValid())
                {
                    return;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }
                ErrorNo errorNo = ErrorNo.None;
                if (!xlsxBookInfo.xlsxSheetData.SetShowGridLines(value))
                {
                    errorNo = ErrorNo.OutRange;
                }
                this.SetError(errorNo);
            }
        }

        public int Zoom
        // 詳細 :
        // ワークシートの拡大率を取得する
        // 戻り値 :
        // 拡大率
        // 入力 : 
        // 拡大率
        {
            // No range is checked here. SetZoom decides which percentages it accepts, and its
            // false return becomes OutRange.
            set
            {
                if (!this.IsValid())
                {
                    return;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }
                ErrorNo errorNo = ErrorNo.None;
                if (!xlsxBookInfo.xlsxSheetData.SetZoom(value))
                {
                    errorNo = ErrorNo.OutRange;
                }
                this.SetError(errorNo);
            }
        }

        public HeaderFooterMode HeaderFooterMode
        // MEMO:Set専用プロパティ
        // 入力 : 
        // ヘッダ・フッタのモード
        {
            // Does not call IsValid first. It only checks for a selected sheet and passes the enum
            // to the sheet as an int.
            set
            {
                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }
                xlsxBookInfo.xlsxSheetData.SetHeaderFooterMode((int)value);
            }
        }

        public bool AlignWithMargins
        // なし
        {
            // 詳細 :
            // ページ設定で合わせて余白を設定する
            // 戻り値 :
            // ページ設定で合わせて余白を設定するか
            get
            {
                if (!this.IsValid())
                {
                    return true;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return true;
                }
                return xlsxBookInfo.xlsxSheetData.GetAlignWithMargins();
            }
            // 入力 : 
            // ページ設定で合わせて余白を設定するか
            set
            {
                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }
                xlsxBookInfo.xlsxSheetData.SetAlignWithMargins(value);
            }
        }

        public double ColWidth
        // 詳細 :
        // 列幅をポイント数で取得する
        // スペースを除くと小数点2桁に丸められて出力されます
        // ボイント数 = ( ( 文字数 * 最大長文字の幅 + 5[pixel] ) / 標準フォントの 1 文字の幅 - 0.1 ) * 100 / 100
        // 戻り値 :
        // ポイント数
        // 入力 : 
        // ポイント数
        {
            // Reads only the first area of cellString. nextCell is ignored, so a multi-area target
            // returns the width of the first area's leftmost column.
            get
            {
                if (!this.IsValid())
                {
                    return (double)0;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return (double)0;
                }

                // 列幅取得
                string s = this.cellString;
                string? nextCell = null;
                string varName = "";
                // CellToPosition can also return a variable name. OffsetByVarName then moves
                // rectCell to where that variable's cells are, and a false result makes the getter
                // return 0.
                Rectangle rectCell = this.CellToPosition(xlsxBookInfo.xlsxBookData, s, ref nextCell, ref varName);
                //---エラーチェック
                if (!string.IsNullOrEmpty(varName))
                {
                    if (!this.OffsetByVarName(varName, ref rectCell))
                    {
                        return (double)0;
                    }
                }
                //---エラーチェック
                if (rectCell.X == -1 && rectCell.Y == -1)
                {
                    // セル位置エラー
                    this.SetError(ErrorNo.CellParsingFail);
                    // Only a position with both X and Y at -1 counts as a parse failure here.
                    return (double)0;
                }

                // Starts at -1, the value the checks below treat as having no explicit width.
                double wth = -1;
                xlsxBookInfo.xlsxSheetData.GetColWidth(rectCell.X, ref wth);
                // An explicit zero width (a hidden column) is returned as 0 without conversion.
                if (wth == 0)
                {
                    return wth;
                }
                if (wth < 0)  // 標準幅
                {
                    // Index -1 asks the sheet for its own default width. If that is also unset,
                    // the book's default width, in 1/256 character units, is divided by 256.
                    xlsxBookInfo.xlsxSheetData.GetColWidth(-1, ref wth);
                    if (wth < 0)  // 標準幅
                    {
                        // ワークブックの標準列幅は8.43
                        wth = this.GetDefaultColWidth() / 256;
                    }
                }

                // PIXEL値取得
                double f_wth = wth;
                // Converts the stored width back to the user-facing value, reversing the setter.
                // Values of 1.625 or more lose the 0.625 padding, and smaller positive values are
                // scaled down by 1.625.
                if (wth >= (double)1.625)
                {
                    f_wth = wth - (double)0.625;
                }
                else if (wth > (double)0)
                {
                    f_wth = wth / (double)1.625;
                }

                // PIXEL値
                wth = (long)((double)f_wth * (double)100.0 + ((wth < 0) ? -0.5 : 0.5)) / (double)100.0;

                // The value was rounded half away from zero to two decimals just above. For
                // example, a stored 9.125 becomes 8.5, then 850.5 truncates to 850 and returns
                // 8.5. A stored 0.8125 is divided by 1.625 to give 0.5.
                return wth;
            }
            // 入力 : 
            // ポイント数
            // 操作 :
            // 列幅をポイント数で設定する
            // セルおよび変数定義名で指定された列およびシートに使用される列幅をポイントで指定します。
            // シートの標準列幅を、0.00（標準列幅に等しい）から255.00までの値で指定します。
            // 文字は数値、@sに使用される変数のみ設定が可能です。
            set
            {
                // Value 0 is allowed and negative values set OutRange. There is no upper bound
                // check here. SetColWidth's failure is the only rejection after parsing.
                if (!this.IsValid())
                {
                    return;
                }

                // シートが1つも存在していない
                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }

                //---エラーチェック
                if (value < 0)  // ポイント数が範囲外
                {
                    this.SetError(ErrorNo.OutRange);
                    return;
                }

                // データをセットする
                string s = this.cellString;
                string? nextCell = null;
                string varName = "";
                ErrorNo ret = ErrorNo.None;

                //---領域セット処理ループ
                do
                {
                    //---データセットセル次領域取得
                    if (!string.IsNullOrEmpty(nextCell))
                        s = nextCell;

                    // Each pass parses one area. nextCell receives the remaining text, and the
                    // loop keeps going while it is non-empty and no error has been set.
                    Rectangle rectCell = this.CellToPosition(xlsxBookInfo.xlsxBookData, s, ref nextCell, ref varName);
                    if (!string.IsNullOrEmpty(varName))
                    {
                        if (!this.OffsetByVarName(varName, ref rectCell))
                        {
                            return;
                        }
                        // Cleared so that the next area's parse starts without the previous
                        // variable name.
                        varName = "";
                    }
                    //---エラーチェック
                    if (rectCell.X == -1 && rectCell.Y == -1)
                    {
                        this.SetError(ErrorNo.CellParsingFail);
                        return;
                    }
                    // Width holds the last column of the area, and -1 means a single column. It is
                    // replaced with X so the loop runs exactly once.
                    if (rectCell.Width == -1)
                        rectCell.Width = rectCell.X;

                    // PIXEL値取得
                    double width = value;
                    // Adds padding that the getter removes: 0.625 for values of 1 or more, or
                    // 0.625 times the value below 1. For example, 8.5 is stored as 9.125, 0.5 as
                    // 0.8125, and 1.0 as 1.625, exactly the getter's threshold, so values
                    // round-trip.
                    if (value >= (double)1.000)
                    {
                        width += (double)0.625;
                    }
                    else if (value > (double)0)
                    {
                        width += (double)0.625 * value;
                    }

                    // データセット
                    for (int w = rectCell.X; w <= rectCell.Width; w++)
                    {
                        // 列幅を設定する
                        if (!xlsxBookInfo.xlsxSheetData.SetColWidth(w, width))
                        {
                            // A failed column write stops this area, and the do-while condition
                            // then stops further areas. Columns written before the failure keep
                            // their new width.
                            ret = ErrorNo.IncorrectKeyword;
                            break;
                        }
                    }//for
                } while (!string.IsNullOrEmpty(nextCell) && ret == ErrorNo.None);

                // Also clears the error to None when every column in every area was set.
                this.SetError(ret);
            }
        }

        public double RowHeight
        // 詳細 :
        // 行の高さを取得する
        // 戻り値 :
        // ポイント数
        // 入力 : 
        // ポイント数
        {
            // Like ColWidth, this reads only the first area of cellString and returns the height
            // of that area's top row.
            get
            {
                if (!this.IsValid())
                {
                    return (double)0;
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return (double)0;
                }

                // 行高さ取得
                string s = this.cellString;
                string? nextCell = null;
                string varName = "";
                Rectangle rectCell = this.CellToPosition(xlsxBookInfo.xlsxBookData, s, ref nextCell, ref varName);
                //---エラーチェック
                if (!string.IsNullOrEmpty(varName))
                {
                    if (!this.OffsetByVarName(varName, ref rectCell))
                    {
                        return (double)0;
                    }
                }

                //---エラーチェック
                if (rectCell.X == -1 && rectCell.Y == -1)
                {
                    // セル位置エラー
                    this.SetError(ErrorNo.CellParsingFail);
                    return (double)0;
                }
                double hgt = 0;
                // hgt begins at 0. A reply of -1 means the row has no explicit height, so the
                // sheet default from index -1 is returned instead.
                xlsxBookInfo.xlsxSheetData.GetRowHeight(rectCell.Y, ref hgt);
                if (hgt == -1)  // 標準幅
                {
                    xlsxBookInfo.xlsxSheetData.GetRowHeight(-1, ref hgt);
                }
                // The height is returned as read, without the width-style padding conversion.
                return hgt;
            }
            // 入力 : 
            // ポイント数
            // 操作 :
            // 行の高さを設定する
            // セルおよび変数定義名で指定された行およびシートに使用される行の高さをポイントで指定します。
            // シートの標準列幅を、0.00（標準列幅に等しい）から409.50までの値で指定します。
            // ポイント数は数値、@sに使用される変数のみ設定が可能です。
            set
            {
                // Negative values set OutRange before the sheet check runs. Zero is accepted, and
                // no upper bound is checked here.
                if (!this.IsValid())
                {
                    return;
                }

                //---エラーチェック
                if (value < 0)  // ポイント数が範囲外
                {
                    this.SetError(ErrorNo.OutRange);
                    return;
                }

                // シートが1つも存在していない
                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }

                // データをセットする
                string s = this.cellString;
                string? nextCell = null;
                string varName = "";
                ErrorNo ret = ErrorNo.None;

                //---領域セット処理ループ
                do
                {
                    //---データセットセル次領域取得
                    if (!string.IsNullOrEmpty(nextCell))
                        s = nextCell;

                    // Areas are processed in the same loop shape as the ColWidth setter. A
                    // variable name shifts the area through OffsetByVarName and is then cleared.
                    Rectangle rectCell = this.CellToPosition(xlsxBookInfo.xlsxBookData, s, ref nextCell, ref varName);
                    if (!string.IsNullOrEmpty(varName))
                    {
                        if (!this.OffsetByVarName(varName, ref rectCell))
                        {
                            return;
                        }
                        varName = "";
                    }
                    //---エラーチェック
                    if (rectCell.X == -1 && rectCell.Y == -1)
                    {
                        this.SetError(ErrorNo.CellParsingFail);
                        return;
                    }
                    // Height holds the last row of the area, and -1 means a single row. It is
                    // replaced with Y so only that row is set.
                    if (rectCell.Height == -1)
                        rectCell.Height = rectCell.Y;

                    // データセット
                    for (int h = rectCell.Y; h <= rectCell.Height; h++)
                    {
                        // 行高さを設定する
                        if (!xlsxBookInfo.xlsxSheetData.SetRowHeight(h, value))
                        {
                            // A failed row write stops the loop, and rows already changed keep
                            // their height. Only one SetError call reports the outcome of all
                            // areas.
                            ret = ErrorNo.IncorrectKeyword;
                            break;
                        }
                    }
                } while (!string.IsNullOrEmpty(nextCell) && ret == ErrorNo.None);

                this.SetError(ret);

            }
        }

        public string Str
        {
            // 詳細 : 
            // セルの値を文字列で取得する
            // 戻り値 :
            // セルの値 : セルの値
            get
            {
                if (!this.IsValid())
                {
                    return "";
                }

                //---ローカル変数宣言-------------------
                String str = "";

                //---エラーチェック
                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    this.SetError(ErrorNo.NotOpen);
                    return str;
                }

                // 取得セルを特定する
                string s = this.cellString;
                string? nextCell = null;
                string varName = "";
                Rectangle rectCell = this.CellToPosition(xlsxBookInfo.xlsxBookData, s, ref nextCell, ref varName);
                if (!string.IsNullOrEmpty(varName))
                {
                    // A false result from OffsetByVarName makes the getter return an empty string.
                    if (!this.OffsetByVarName(varName, ref rectCell))
                    {
                        return str;
                    }
                }
                //---エラーチェック
                if (rectCell.X == -1 || rectCell.Y == -1 ||
                    rectCell.X > XlsxCore._MAX_COLUMN || rectCell.Y > XlsxCore._MAX_ROW)
                {
                    // Here either coordinate at -1, or one beyond _MAX_COLUMN or _MAX_ROW, counts
                    // as a failure. This is stricter than ColWidth and RowHeight, which need both
                    // coordinates at -1.
                    this.SetError(ErrorNo.CellParsingFail);
                    return str;
                }

                // セルの値を取得
                var sheetDatas = this.xlsxBookInfo.xlsxSheetData.worksheet.sheetData;
                var val = sheetDatas.SelectCell(rectCell.X, rectCell.Y);
                // A cell with no stored entry reads as an empty string and records no error.
                if(val == null)
                {
                    return str;
                }
                var cellVal = new XlsxCellValue();
                // cellVal is filled by reference. Its valueType then decides which field holds the
                // data.
                val.GetCellValue(ref cellVal);

                try
                {
                    switch (cellVal.valueType)
                    {
                        case XlsxCellValueType.Int64:
                            // Numeric types use Convert.ToString, which formats with the current
                            // culture. For example, a double of 1.5 can come out as "1,5" under a
                            // culture that uses a decimal comma.
                            str = Convert.ToString(cellVal.i64Val);
                            break;
                        case XlsxCellValueType.Long:
                            str = Convert.ToString(cellVal.lVal);
                            break;
                        case XlsxCellValueType.Double:
                            str = Convert.ToString(cellVal.dblVal);
                            break;
                        case XlsxCellValueType.Error:
                            // The Error type carries booleans and error codes in lVal: -1 gives
                            // TRUE, 0 gives FALSE, and 1 to 7 give the worksheet error texts. Any
                            // other code gives an empty string.
                            switch (cellVal.lVal)
                            {
                                case -1:
                                    str = "TRUE";
                                    break;
                                case 0:
                                    str = "FALSE";
                                    break;
                                case 1:
                                    str = "#NULL!";
                                    break;
                                case 2:
                                    str = "#DIV/0!";
                                    break;
                                case 3:
                                    str = "#VALUE!";
                                    break;
                                case 4:
                                    str = "#REF!";
                                    break;
                                case 5:
                                    str = "#NAME?";
                                    break;
                                case 6:
                                    str = "#NUM!";
                                    break;
                                case 7:
                                    str = "#N/A";
                                    break;
                                default:
                                    str = "";
                                    break;
                            }
                            break;
                        case XlsxCellValueType.String:
                        case XlsxCellValueType.DateString:
                            // Plain and date strings come from the s field, while a formula's
                            // string result comes from strVal.
                            str = cellVal.s;
                            break;
                        case XlsxCellValueType.FormulaS:
                            str = cellVal.strVal;
                            break;
                        default:
                            // Value types not listed return an empty string without setting an
                            // error.
                            return str;
                    }
                }
                catch
                {
                    // 文字列への変換に失敗
                    this.SetError(ErrorNo.ConvertError);
                }

                return str;
            }
            // Null is ignored, but an empty string is written like any other text. Results from
            // all areas are reported by one SetError call at the end.
            set
            {
                if (!this.IsValid())
                {
                    return;
                }

                // 1 エラーチェック
                if (value == null)
                {
                    return;  // NULLパラメータは無視
                }

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    // オープンされていない
                    this.SetError(ErrorNo.NotOpen);
                    return;
                }

                // MEMO：先頭にap文字を付けると文字列で入力 apostrophe(アポストロフィ)
                string setStr = value;
                // One leading apostrophe is removed before writing. For example, "'123" is written
                // as "123" and "''a" as "'a".
                if (value.Length >= 1 && value[0] == '\'')
                {
                    setStr = value.Substring(1);
                }

                string s = this.cellString;
                string? nextCell = null;
                string varName = "";
                ErrorNo ret = ErrorNo.None;

                bool result = false;

                // データをセットする
                //---領域セット処理ループ
                do
                {
                    //---データセットセル次領域取得
                    if (!string.IsNullOrEmpty(nextCell))
                        s = nextCell;

                    Rectangle rectCell = this.CellToPosition(xlsxBookInfo.xlsxBookData, s, ref nextCell, ref varName);
                    if (!string.IsNullOrEmpty(varName))
                    {
                        // In DataSet stream mode, variable-name targets are refused with
                        // NotPorscenium before anything is written.
                        if (this.streamMode == StreamMode.DataSet)
                        {
                            this.SetError(ErrorNo.NotPorscenium);
                            return;
                        }
                        int varNameIndexStart = -1;
                        int varNameIndexEnd = -1;
                        // Gives the first index of this variable's definitions and how many there
                        // are. The loop below uses the second value as a count, not as a last
                        // index.
                        result = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varName, ref varNameIndexStart, ref varNameIndexEnd);
                        if (result)
                        {
                            for (int i = 0; i < varNameIndexEnd; i++)
                            {
                                // Each definition holds a cell offset (sx, sy) relative to
                                // rectCell, or a text box whose body is changed directly.
                                var varNameData = xlsxBookInfo.xlsxSheetData.GetVarNameDef(varNameIndexStart + i);
                                // 文字列の変更
                                if (varNameData.txtBoxId != 0 && varNameData.txBody != null)
                                {
                                    // テキストボックスの変更
                                    result = varNameData.txBody.ChangeString(setStr);
                                }
                                else
                                {
                                    // MEMO 改行があったら折り返して表示を設定する
                                    if (setStr.Contains("\n"))
                                    {
                                        // For multi-line text, the cell's current alignment is
                                        // copied from its style (index 0 when the cell has none)
                                        // and only wrapText is switched on. This keeps the other
                                        // alignment settings of that cell.
                                        AlignmentKey aliKey = new AlignmentKey();
                                        int indexAli = 0;
                                        var cellData = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(varNameData.sx + rectCell.X, varNameData.sy + rectCell.Y);
                                        if (cellData != null)
                                        {
                                            if (cellData.internals != -1)
                                            {
                                                indexAli = cellData.internals;
                                            }
                                        }
                                        var styleCell = xlsxBookInfo.xlsxBookData.GetXf(indexAli);
                                        if (styleCell != null)
                                        {
                                            if (styleCell.xfKey.alignmentKey != null)
                                            {
                                                styleCell.xfKey.alignmentKey.CopyTo(ref aliKey);
                                            }
                                        }
                                        aliKey.wrapText = 1;
                                        xlsxBookInfo.xlsxSheetData.SetAlignment(varNameData.sx + rectCell.X,
                                            varNameData.sy + rectCell.Y,
                                            varNameData.sx + rectCell.X,
                                            varNameData.sy + rectCell.Y, aliKey);
                                    }
                                    // The write target is the definition's offset plus rectCell's
                                    // origin. For example, sx 2 and sy 1 with rectCell at (0, 5)
                                    // write to column 2, row 6.
                                    result = xlsxBookInfo.xlsxSheetData.WriteValue(varNameData.sx + rectCell.X,
                                        varNameData.sy + rectCell.Y, 0, setStr);
                                }
                                // The first failed definition stops the loop and skips any
                                // definitions after it.
                                if (!result)
                                {
                                    break;
                                }
                            }
                        }
                        // A lookup failure and a write failure are both reported as
                        // NotFoundVarName. If there are no definitions, result stays true and
                        // nothing is written.
                        if (!result)
                        {
                            ret = ErrorNo.NotFoundVarName;
                        }
                        varName = "";
                    }
                    else
                    {
                        //---エラーチェック
                        if (rectCell.X == -1 || rectCell.Y == -1 || // 配置位置が範囲外
                            rectCell.X > XlsxCore._MAX_COLUMN || rectCell.Y > XlsxCore._MAX_ROW)
                        {
                            // Only the top-left corner is range-checked before writing. Width and
                            // Height bound the loops below.
                            this.SetError(ErrorNo.CellParsingFail);
                            return;
                        }

                        // データセット
                        for (int h = rectCell.Y; h <= ((rectCell.Height == -1) ? rectCell.Y : rectCell.Height); h++)
                        {
                            // Rows are the outer loop and columns the inner one, with -1 meaning a
                            // single row or column. For example, X 0, Y 0, Width 1, Height 1
                            // writes (0,0), (1,0), (0,1) and (1,1) in that order.
                            for (int w = rectCell.X; w <= ((rectCell.Width == -1) ? rectCell.X : rectCell.Width); w++)
                            {
                                // MEMO 改行があったら折り返して表示を設定する
                                if (setStr.Contains("\n"))
                                {
                                    // Same wrap handling as the variable path. The existing
                                    // alignment is preserved and only wrapText is set, before the
                                    // value is written.
                                    AlignmentKey aliKey = new AlignmentKey();
                                    int indexAli = 0;
                                    var cellData = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(w, h);
                                    if (cellData != null)
                                    {
                                        if (cellData.internals != -1)
                                        {
                                            indexAli = cellData.internals;
                                        }
                                    }
                                    var styleCell = xlsxBookInfo.xlsxBookData.GetXf(indexAli);
                                    if (styleCell != null)
                                    {
                                        if (styleCell.xfKey.alignmentKey != null)
                                        {
                                            styleCell.xfKey.alignmentKey.CopyTo(ref aliKey);
                                        }
                                    }
                                    aliKey.wrapText = 1;
                                    xlsxBookInfo.xlsxSheetData.SetAlignment(w, h, w, h, aliKey);
                                }
                                // 文字列をセルに書く
                                if (!xlsxBookInfo.xlsxSheetData.WriteValue(w, h, 0, setStr))
                                {
                                    // A failed write ends the inner loop. The check after it ends
                                    // the outer loop, and the do-while condition ends further
                                    // areas.
                                    ret = ErrorNo.IncorrectKeyword;
                                    break;
                                }
                            }// for(W)
                            // Needed because break leaves only the column loop. Without this
                            // check, later rows would still be written after a failure.
                            if (ret != ErrorNo.None)
                                break;
                        }// for(H)
                    }
                } while (!string.IsNullOrEmpty(nextCell) && ret == ErrorNo.None);

                // Clears the error to None when every cell or variable was written, otherwise
                // records the first failure.
                this.SetError(ret);
            }
        }
    }
}
