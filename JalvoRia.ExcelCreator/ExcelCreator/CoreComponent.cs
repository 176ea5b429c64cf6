/*
 * Routes book, sheet and cell operations from Creator to one of two engines: XlsxCore for xlsx
 * books and XlsCore for xls books, picked per call by the current excelFileType. The xlsx engine
 * exists from construction; the xls engine is made the first time ExcelFileType is set to Xls.
 * Most forwarded calls first reset the chosen engine's error to NO_ERROR, so ErrorNo afterwards
 * reports that call alone. The create, read and open calls without Ex record a default engine type
 * for SelectBook(null) to return to, while the Ex variants and SelectBook with a handle leave that
 * default unchanged.
 */
namespace JalvoRia.ExcelCreator
{
    using Xls;
    using Xlsx;
    using System;
    using System.Drawing;
    using System.IO;
    using Charting = JalvoRia.Charting;

    /// <summary>
    /// Creator の処理を、ブックの形式に応じて XlsxCore (xlsx) か XlsCore (xls) に渡します。
    /// </summary>
    internal class CoreComponent : IDisposable
    {
        /// <summary>
        /// Key the xlsx core checks in its constructor. With another value it builds no book info.
        /// </summary>
        const int xlsxCoreKey = 800912677;

        /// <summary>
        /// Built at construction with the key, so the xlsx engine is always present; Dispose and
        /// TemporaryPath use this field without a null check.
        /// </summary>
        XlsxCore xlsxCore = new XlsxCore(xlsxCoreKey);
        /// <summary>
        /// Stays null until the ExcelFileType setter receives Xls, and every xls branch below
        /// dereferences it, so those branches rely on that setter having run at least once.
        /// </summary>
        XlsCore xlsCore;
        /// <summary>
        /// The engine selector read by IsXls on every dispatch; only the ExcelFileType setter and
        /// SelectBook change it, and the create calls leave it as it is.
        /// </summary>
        ExcelFileType excelFileType = ExcelFileType.Xlsx;

        /// <summary>
        /// Type of the book made by the calls without Ex, which SelectBook(null) goes back to.
        /// </summary>
        ExcelFileType defaultBookType = ExcelFileType.Xlsx;

        bool IsXls => excelFileType == ExcelFileType.Xls;

        /// <summary>
        /// The cores keep an error until something overwrites it. It is cleared before each call,
        /// so ErrorNo tells the outcome of the last call only.
        /// </summary>
        XlsxCore XlsxCall
        {
            // ErrorNo and the ChangeNameAddressMode setter use the field instead of this property,
            // because going through here would wipe the error they need to keep.
            get
            {
                xlsxCore.SetError(ErrorNo.NO_ERROR);
                return xlsxCore;
            }
        }

        XlsCore XlsCall
        {
            get
            {
                // Dereferences xlsCore with no null check, so it needs an earlier ExcelFileType =
                // Xls.
                xlsCore.SetError(ErrorNo.NO_ERROR);
                return xlsCore;
            }
        }

        /// <summary>
        /// Returns the engine without resetting its error, for callers that need the object itself.
        /// </summary>
        public XlsxCore XlsxCore => xlsxCore;

        /// <summary>
        /// Null until ExcelFileType is first set to Xls.
        /// </summary>
        public XlsCore XlsCore => xlsCore;

        public ExcelFileType ExcelFileType
        {
            get => excelFileType;
            set
            {
                // The xls engine is made only when a book of that type is first asked for.
                if (value == ExcelFileType.Xls && xlsCore == null)
                {
                    xlsCore = new XlsCore();
                }
                // Setting Xlsx afterwards keeps the xls engine object, so switching back to Xls
                // reuses the same instance rather than building a new one.
                excelFileType = value;
            }
        }

        /// <summary>
        /// Reads the engine field rather than XlsCall or XlsxCall, so asking for the error does not
        /// reset it; only the engine selected now is consulted, and an error left in the other
        /// engine is not reported.
        /// </summary>
        public ErrorNo ErrorNo => IsXls ? xlsCore.ErrorNo : xlsxCore.ErrorNo;

        /// <summary>
        /// Goes through the Call properties, as IsStream does, so merely reading it resets the
        /// selected engine's error to NO_ERROR.
        /// </summary>
        public string OpenFileName => IsXls ? XlsCall.OpenFileName : XlsxCall.OpenFileName;

        public bool IsStream => IsXls ? XlsCall.IsStream : XlsxCall.IsStream;

        public void Dispose()
        {
            // The xlsx engine is disposed every time, the xls engine only if it was ever created.
            xlsxCore.Dispose();
            if (xlsCore != null)
            {
                xlsCore.Dispose();
            }
        }

        #region Books

        /// <summary>
        /// The overload's version type chooses the engine, not excelFileType, which this leaves
        /// unchanged; Xlsx is recorded as the type SelectBook(null) returns to.
        /// </summary>
        public int CreateBook(string fileName, int sheetCount, xlsxVersion version)
        {
            defaultBookType = ExcelFileType.Xlsx;
            return XlsxCall.CreateBook(fileName, sheetCount, version);
        }

        public int CreateBook(Stream outStream, int sheetCount, xlsxVersion version)
        {
            defaultBookType = ExcelFileType.Xlsx;
            return XlsxCall.CreateBook(outStream, sheetCount, version);
        }

        /// <summary>
        /// The xlsVersion overloads do the same for the xls engine, so ExcelFileType must have been
        /// set to Xls at some point before, or xlsCore is still null.
        /// </summary>
        public int CreateBook(string fileName, int sheetCount, xlsVersion version)
        {
            defaultBookType = ExcelFileType.Xls;
            return XlsCall.CreateBook(fileName, sheetCount, version);
        }

        public int CreateBook(Stream outStream, int sheetCount, xlsVersion version)
        {
            defaultBookType = ExcelFileType.Xls;
            return XlsCall.CreateBook(outStream, sheetCount, version);
        }

        /// <summary>
        /// The Ex create calls hand back a book handle for SelectBook and leave defaultBookType
        /// alone, so SelectBook(null) still goes back to the type of the book made without Ex.
        /// </summary>
        public int CreateBookEx(string fileName, int sheetCount, xlsxVersion version, out object bookInfo) => XlsxCall.CreateBookEx(fileName, sheetCount, version, out bookInfo);

        public int CreateBookEx(Stream outStream, int sheetCount, xlsxVersion version, out object bookInfo) => XlsxCall.CreateBookEx(outStream, sheetCount, version, out bookInfo);

        public int CreateBookEx(string fileName, int sheetCount, xlsVersion version, out object bookInfo) => XlsCall.CreateBookEx(fileName, sheetCount, version, out bookInfo);

        public int CreateBookEx(Stream outStream, int sheetCount, xlsVersion version, out object bookInfo) => XlsCall.CreateBookEx(outStream, sheetCount, version, out bookInfo);

        public int ReadBook(string fileName)
        {
            // Records the engine that excelFileType names as the default, then reads with that
            // same engine, so the caller picks xls or xlsx by setting ExcelFileType first.
            defaultBookType = excelFileType;
            return IsXls ? XlsCall.ReadBook(fileName) : XlsxCall.ReadBook(fileName);
        }

        /// <summary>
        /// Like every Ex call, dispatches by excelFileType and leaves defaultBookType unchanged.
        /// </summary>
        public int ReadBookEx(string fileName, out object bookInfo) => IsXls ? XlsCall.ReadBookEx(fileName, out bookInfo) : XlsxCall.ReadBookEx(fileName, out bookInfo);

        /// <summary>
        /// Each OpenBook overload, with or without a password, ties the default type to the current
        /// excelFileType before forwarding its arguments unchanged.
        /// </summary>
        public int OpenBook(string fileName, string templateName)
        {
            defaultBookType = excelFileType;
            return IsXls ? XlsCall.OpenBook(fileName, templateName) : XlsxCall.OpenBook(fileName, templateName);
        }

        public int OpenBook(string fileName, string templateName, string password)
        {
            defaultBookType = excelFileType;
            return IsXls ? XlsCall.OpenBook(fileName, templateName, password) : XlsxCall.OpenBook(fileName, templateName, password);
        }

        public int OpenBook(Stream outStream, string templateName)
        {
            defaultBookType = excelFileType;
            return IsXls ? XlsCall.OpenBook(outStream, templateName) : XlsxCall.OpenBook(outStream, templateName);
        }

        public int OpenBook(Stream outStream, string templateName, string password)
        {
            defaultBookType = excelFileType;
            return IsXls ? XlsCall.OpenBook(outStream, templateName, password) : XlsxCall.OpenBook(outStream, templateName, password);
        }

        public int OpenBookEx(string fileName, string templateName, out object bookInfo) => IsXls ? XlsCall.OpenBookEx(fileName, templateName, out bookInfo) : XlsxCall.OpenBookEx(fileName, templateName, out bookInfo);

        public int OpenBookEx(string fileName, string templateName, string password, out object bookInfo) => IsXls ? XlsCall.OpenBookEx(fileName, templateName, password, out bookInfo) : XlsxCall.OpenBookEx(fileName, templateName, password, out bookInfo);

        public int OpenBookEx(Stream outStream, string templateName, out object bookInfo) => IsXls ? XlsCall.OpenBookEx(outStream, templateName, out bookInfo) : XlsxCall.OpenBookEx(outStream, templateName, out bookInfo);

        public int OpenBookEx(Stream outStream, string templateName, string password, out object bookInfo) => IsXls ? XlsCall.OpenBookEx(outStream, templateName, password, out bookInfo) : XlsxCall.OpenBookEx(outStream, templateName, password, out bookInfo);

        /// <summary>
        /// The embed overloads take the source as a byte array or a stream and, like OpenBook, fix
        /// the default type to excelFileType before forwarding.
        /// </summary>
        public int OpenBookEmbed(string fileName, byte[] bytes)
        {
            defaultBookType = excelFileType;
            return IsXls ? XlsCall.OpenBookEmbed(fileName, bytes) : XlsxCall.OpenBookEmbed(fileName, bytes);
        }

        public int OpenBookEmbed(string fileName, Stream sourceStream)
        {
            defaultBookType = excelFileType;
            return IsXls ? XlsCall.OpenBookEmbed(fileName, sourceStream) : XlsxCall.OpenBookEmbed(fileName, sourceStream);
        }

        public int OpenBookEmbed(Stream outStream, byte[] bytes)
        {
            defaultBookType = excelFileType;
            return IsXls ? XlsCall.OpenBookEmbed(outStream, bytes) : XlsxCall.OpenBookEmbed(outStream, bytes);
        }

        public int OpenBookEmbed(Stream outStream, Stream sourceStream)
        {
            defaultBookType = excelFileType;
            return IsXls ? XlsCall.OpenBookEmbed(outStream, sourceStream) : XlsxCall.OpenBookEmbed(outStream, sourceStream);
        }

        public int OpenBookEmbedEx(string fileName, byte[] bytes, out object bookInfo) => IsXls ? XlsCall.OpenBookEmbedEx(fileName, bytes, out bookInfo) : XlsxCall.OpenBookEmbedEx(fileName, bytes, out bookInfo);

        public int OpenBookEmbedEx(string fileName, Stream sourceStream, out object bookInfo) => IsXls ? XlsCall.OpenBookEmbedEx(fileName, sourceStream, out bookInfo) : XlsxCall.OpenBookEmbedEx(fileName, sourceStream, out bookInfo);

        public int OpenBookEmbedEx(Stream outStream, byte[] bytes, out object bookInfo) => IsXls ? XlsCall.OpenBookEmbedEx(outStream, bytes, out bookInfo) : XlsxCall.OpenBookEmbedEx(outStream, bytes, out bookInfo);

        public int OpenBookEmbedEx(Stream outStream, Stream sourceStream, out object bookInfo) => IsXls ? XlsCall.OpenBookEmbedEx(outStream, sourceStream, out bookInfo) : XlsxCall.OpenBookEmbedEx(outStream, sourceStream, out bookInfo);

        public int OpenBookEmbedEx(string fileName, byte[] bytes, string password, out object bookInfo) => IsXls ? XlsCall.OpenBookEmbedEx(fileName, bytes, password, out bookInfo) : XlsxCall.OpenBookEmbedEx(fileName, bytes, password, out bookInfo);

        public int OpenBookEmbedEx(string fileName, Stream sourceStream, string password, out object bookInfo) => IsXls ? XlsCall.OpenBookEmbedEx(fileName, sourceStream, password, out bookInfo) : XlsxCall.OpenBookEmbedEx(fileName, sourceStream, password, out bookInfo);

        public int OpenBookEmbedEx(Stream outStream, byte[] bytes, string password, out object bookInfo) => IsXls ? XlsCall.OpenBookEmbedEx(outStream, bytes, password, out bookInfo) : XlsxCall.OpenBookEmbedEx(outStream, bytes, password, out bookInfo);

        public int OpenBookEmbedEx(Stream outStream, Stream sourceStream, string password, out object bookInfo) => IsXls ? XlsCall.OpenBookEmbedEx(outStream, sourceStream, password, out bookInfo) : XlsxCall.OpenBookEmbedEx(outStream, sourceStream, password, out bookInfo);

        /// <summary>
        /// Only excelFileType decides the engine here, so closing a book held by the other engine
        /// needs ExcelFileType or SelectBook to switch first.
        /// </summary>
        public void CloseBook(bool closeMode)
        {
            if (IsXls) XlsCall.CloseBook(closeMode); else XlsxCall.CloseBook(closeMode);
        }

        public void CloseBookEx(bool closeMode, object bookInfo)
        {
            if (IsXls) XlsCall.CloseBookEx(closeMode, bookInfo); else XlsxCall.CloseBookEx(closeMode, bookInfo);
        }

        /// <summary>
        /// A book handle also fixes the engine; null goes back to the book made without Ex.
        /// </summary>
        public void SelectBook(object bookInfo)
        {
            // For example, CreateBook with an xlsxVersion, then CreateBookEx with an xlsVersion
            // and SelectBook on its handle, leave defaultBookType at Xlsx, so SelectBook(null)
            // sets excelFileType back to Xlsx.
            if (bookInfo == null)
            {
                excelFileType = defaultBookType;
            }
            else
            {
                // Any handle that is not an XlsxBookInfo selects the xls engine, whatever its
                // type.
                excelFileType = bookInfo is XlsxBookInfo ? ExcelFileType.Xlsx : ExcelFileType.Xls;
            }
            // The handle, or null, is forwarded to the engine just chosen, after the selector has
            // changed.
            if (IsXls) XlsCall.SelectBook(bookInfo); else XlsxCall.SelectBook(bookInfo);
        }

        #endregion

        #region Book and sheet settings

        /// <summary>
        /// Write-only settings like this one reach only the engine selected now; the other engine
        /// never sees the value, even after a later switch.
        /// </summary>
        public string Keyword
        {
            set { if (IsXls) XlsCall.Keyword = value; else XlsxCall.Keyword = value; }
        }

        public VarNameMode VarNameMode
        {
            set { if (IsXls) XlsCall.VarNameMode = value; else XlsxCall.VarNameMode = value; }
        }

        public VarInsertMode VarInsertMode
        {
            set { if (IsXls) XlsCall.VarInsertMode = value; else XlsxCall.VarInsertMode = value; }
        }

        public bool InitFormulaAnswer
        {
            set { if (IsXls) XlsCall.InitFormulaAnswer = value; else XlsxCall.InitFormulaAnswer = value; }
        }

        public bool FullCalcOnload
        {
            set { if (IsXls) XlsCall.FullCalcOnload = value; else XlsxCall.FullCalcOnload = value; }
        }

        public bool ImageFileNonDeleteMode
        {
            set { if (IsXls) XlsCall.ImageFileNonDeleteMode = value; else XlsxCall.ImageFileNonDeleteMode = value; }
        }

        public int SheetNo
        {
            set { if (IsXls) XlsCall.SheetNo = value; else XlsxCall.SheetNo = value; }
        }

        /// <summary>
        /// Only the xls engine limits the sheets a book may refer to; the xlsx core has no such
        /// setting.
        /// </summary>
        public string RefSheet
        {
            // With an xlsx book the value is dropped and no engine is called, so nothing resets
            // the error and ErrorNo still shows the result of the call before.
            set { if (IsXls) XlsCall.RefSheet = value; }
        }

        public string SheetName
        {
            get => IsXls ? XlsCall.SheetName : XlsxCall.SheetName;
            set { if (IsXls) XlsCall.SheetName = value; else XlsxCall.SheetName = value; }
        }

        public int SheetCount => IsXls ? XlsCall.SheetCount : XlsxCall.SheetCount;

        public int ActiveSheet
        {
            get => IsXls ? XlsCall.ActiveSheet : XlsxCall.ActiveSheet;
            set { if (IsXls) XlsCall.ActiveSheet = value; else XlsxCall.ActiveSheet = value; }
        }

        public string DefaultFontName
        {
            set { if (IsXls) XlsCall.DefaultFontName = value; else XlsxCall.DefaultFontName = value; }
        }

        public double DefaultFontPoint
        {
            set { if (IsXls) XlsCall.DefaultFontPoint = value; else XlsxCall.DefaultFontPoint = value; }
        }

        public bool ModeGrid
        {
            set { if (IsXls) XlsCall.ModeGrid = value; else XlsxCall.ModeGrid = value; }
        }

        public int Zoom
        {
            set { if (IsXls) XlsCall.Zoom = value; else XlsxCall.Zoom = value; }
        }

        public HeaderFooterMode HeaderFooterMode
        {
            set { if (IsXls) XlsCall.HeaderFooterMode = value; else XlsxCall.HeaderFooterMode = value; }
        }

        public bool AlignWithMargins
        {
            get => IsXls ? XlsCall.AlignWithMargins : XlsxCall.AlignWithMargins;
            set { if (IsXls) XlsCall.AlignWithMargins = value; else XlsxCall.AlignWithMargins = value; }
        }

        public uint WaitTimeout
        {
            set { if (IsXls) XlsCall.WaitTimeout = value; else XlsxCall.WaitTimeout = value; }
        }

        public DoubleCellValueMode DoubleCellValueMode
        {
            set { if (IsXls) XlsCall.DoubleCellValueMode = value; else XlsxCall.DoubleCellValueMode = value; }
        }

        public bool TabSelected
        {
            set { if (IsXls) XlsCall.TabSelected = value; else XlsxCall.TabSelected = value; }
        }

        /// <summary>
        /// Read-only state such as this goes through XlsCall or XlsxCall, so it also resets the
        /// selected engine's error before the engine answers.
        /// </summary>
        public bool IsVisibleSheet => IsXls ? XlsCall.IsVisibleSheet : XlsxCall.IsVisibleSheet;

        public bool IsProtectedSheet => IsXls ? XlsCall.IsProtectedSheet : XlsxCall.IsProtectedSheet;

        /// <summary>
        /// Both engines get the path, so it holds whichever book type comes next.
        /// </summary>
        public string TemporaryPath
        {
            set
            {
                // Unlike other settings, this one is sent to the xlsx engine whatever
                // excelFileType is, resetting its error too.
                XlsxCall.TemporaryPath = value;
                // Goes to the xls engine only if it already exists; an xls engine made later by
                // the ExcelFileType setter starts without this path.
                if (xlsCore != null) XlsCall.TemporaryPath = value;
            }
        }

        public bool ChangeRefSheetAddress
        {
            get => IsXls ? XlsCall.ChangeRefSheetAddress : XlsxCall.ChangeRefSheetAddress;
            set { if (IsXls) XlsCall.ChangeRefSheetAddress = value; else XlsxCall.ChangeRefSheetAddress = value; }
        }

        /// <summary>
        /// Creator hands the mode on after every open or create and reads ErrorNo after it, so the
        /// error of an open that failed stays (the engine finds no book and would record NotOpen).
        /// </summary>
        public bool ChangeNameAddressMode
        {
            set
            {
                // ErrorNo reads the selected engine's field without a reset, so this saves the
                // result of the previous call. If OpenBook failed, that error is kept here while
                // the setter below records its own.
                ErrorNo error = ErrorNo;
                // Uses the fields directly so no reset happens; SetError then overwrites whatever
                // the setter recorded with the saved value.
                if (IsXls) { xlsCore.ChangeNameAddressMode = value; xlsCore.SetError(error); }
                else { xlsxCore.ChangeNameAddressMode = value; xlsxCore.SetError(error); }
            }
        }

        public StreamMode StreamMode
        {
            set { if (IsXls) XlsCall.StreamMode = value; else XlsxCall.StreamMode = value; }
        }

        public int SharedStringCount => IsXls ? XlsCall.SharedStringCount : XlsxCall.SharedStringCount;

        public bool MergeCellAreaCheckMode
        {
            set { if (IsXls) XlsCall.MergeCellAreaCheckMode = value; else XlsxCall.MergeCellAreaCheckMode = value; }
        }

        public void SetPrintCenter(int center)
        {
            if (IsXls) XlsCall.SetPrintCenter(center); else XlsxCall.SetPrintCenter(center);
        }

        public void SetSheetMode(bool gridline, bool blackWhite, bool draft, bool headno, int comment, int order)
        {
            if (IsXls) XlsCall.SetSheetMode(gridline, blackWhite, draft, headno, comment, order); else XlsxCall.SetSheetMode(gridline, blackWhite, draft, headno, comment, order);
        }

        public void SetMargin2(int left, int right, int top, int bottom, int header, int footer)
        {
            if (IsXls) XlsCall.SetMargin2(left, right, top, bottom, header, footer); else XlsxCall.SetMargin2(left, right, top, bottom, header, footer);
        }

        public void SetPageMode2(int orientation, int scale, int paperSize, int pageStart)
        {
            if (IsXls) XlsCall.SetPageMode2(orientation, scale, paperSize, pageStart); else XlsxCall.SetPageMode2(orientation, scale, paperSize, pageStart);
        }

        public void SetPaperSize(double height, double width, string paperName, string printerName)
        {
            if (IsXls) XlsCall.SetPaperSize(height, width, paperName, printerName); else XlsxCall.SetPaperSize(height, width, paperName, printerName);
        }

        public void PrintArea(int sx, int sy, int ex, int ey)
        {
            if (IsXls) XlsCall.PrintArea(sx, sy, ex, ey); else XlsxCall.PrintArea(sx, sy, ex, ey);
        }

        /// <summary>
        /// Takes the rows sy, ey before the columns sx, ex, the reverse of PrintArea's sx, sy, ex,
        /// ey order, and forwards them in that same order.
        /// </summary>
        public void PrintTitle(int sy, int ey, int sx, int ex)
        {
            if (IsXls) XlsCall.PrintTitle(sy, ey, sx, ex); else XlsxCall.PrintTitle(sy, ey, sx, ex);
        }

        public void Header(string left, string center, string right)
        {
            if (IsXls) XlsCall.Header(left, center, right); else XlsxCall.Header(left, center, right);
        }

        public void Footer(string left, string center, string right)
        {
            if (IsXls) XlsCall.Footer(left, center, right); else XlsxCall.Footer(left, center, right);
        }

        public void Header2(string left, string center, string right, HeaderFooterType headerFooterType)
        {
            if (IsXls) XlsCall.Header2(left, center, right, headerFooterType); else XlsxCall.Header2(left, center, right, headerFooterType);
        }

        public void Footer2(string left, string center, string right, HeaderFooterType headerFooterType)
        {
            if (IsXls) XlsCall.Footer2(left, center, right, headerFooterType); else XlsxCall.Footer2(left, center, right, headerFooterType);
        }

        #endregion

        #region Sheets, rows and columns

        /// <summary>
        /// Sheet edits forward the sheet numbers, counts and positions unchanged; no range check
        /// happens at this level, so limits are the engine's.
        /// </summary>
        public void AddSheet(int sheetCount, int insertPosition)
        {
            if (IsXls) XlsCall.AddSheet(sheetCount, insertPosition); else XlsxCall.AddSheet(sheetCount, insertPosition);
        }

        public void DeleteSheet(int sheetNo, int deleteCount)
        {
            if (IsXls) XlsCall.DeleteSheet(sheetNo, deleteCount); else XlsxCall.DeleteSheet(sheetNo, deleteCount);
        }

        public void CopySheet(int sheetNo, int insertPosition, string sheetName)
        {
            if (IsXls) XlsCall.CopySheet(sheetNo, insertPosition, sheetName); else XlsxCall.CopySheet(sheetNo, insertPosition, sheetName);
        }

        /// <summary>
        /// Name-to-number and number-to-name lookups answer only from the engine excelFileType
        /// names.
        /// </summary>
        public string SheetName2(int sheetNo) => IsXls ? XlsCall.SheetName2(sheetNo) : XlsxCall.SheetName2(sheetNo);

        public int SheetNo2(string sheetName) => IsXls ? XlsCall.SheetNo2(sheetName) : XlsxCall.SheetNo2(sheetName);

        /// <summary>
        /// Row and column edits take a start and a count, or a source and a destination for copies,
        /// and pass them through unchanged.
        /// </summary>
        public void RowDelete(int sy, int count)
        {
            if (IsXls) XlsCall.RowDelete(sy, count); else XlsxCall.RowDelete(sy, count);
        }

        public void TableRowDelete(int sy, int count)
        {
            if (IsXls) XlsCall.TableRowDelete(sy, count); else XlsxCall.TableRowDelete(sy, count);
        }

        public void RowClear(int sy, int count)
        {
            if (IsXls) XlsCall.RowClear(sy, count); else XlsxCall.RowClear(sy, count);
        }

        public void RowInsert(int sy, int count)
        {
            if (IsXls) XlsCall.RowInsert(sy, count); else XlsxCall.RowInsert(sy, count);
        }

        public void TableRowInsert(int sy, int count)
        {
            if (IsXls) XlsCall.TableRowInsert(sy, count); else XlsxCall.TableRowInsert(sy, count);
        }

        public void RowCopy(int sy, int dy)
        {
            if (IsXls) XlsCall.RowCopy(sy, dy); else XlsxCall.RowCopy(sy, dy);
        }

        public void RowPaste(int dy)
        {
            if (IsXls) XlsCall.RowPaste(dy); else XlsxCall.RowPaste(dy);
        }

        public void ColumnDelete(int sx, int count)
        {
            if (IsXls) XlsCall.ColumnDelete(sx, count); else XlsxCall.ColumnDelete(sx, count);
        }

        public void ColumnClear(int sx, int count)
        {
            if (IsXls) XlsCall.ColumnClear(sx, count); else XlsxCall.ColumnClear(sx, count);
        }

        public void ColumnInsert(int sx, int count)
        {
            if (IsXls) XlsCall.ColumnInsert(sx, count); else XlsxCall.ColumnInsert(sx, count);
        }

        public void ColumnCopy(int sx, int dx)
        {
            if (IsXls) XlsCall.ColumnCopy(sx, dx); else XlsxCall.ColumnCopy(sx, dx);
        }

        public void ColumnPaste(int dx)
        {
            if (IsXls) XlsCall.ColumnPaste(dx); else XlsxCall.ColumnPaste(dx);
        }

        #endregion

        #region Cells

        /// <summary>
        /// CoreComponent keeps no position itself; the selection lives in the engine called, so it
        /// does not carry over when excelFileType switches engines.
        /// </summary>
        public void Cell(string cell)
        {
            if (IsXls) XlsCall.Cell(cell); else XlsxCall.Cell(cell);
        }

        public void Cell(string cell, int cx, int cy)
        {
            if (IsXls) XlsCall.Cell(cell, cx, cy); else XlsxCall.Cell(cell, cx, cy);
        }

        public void Pos(int sx, int sy)
        {
            if (IsXls) XlsCall.Pos(sx, sy); else XlsxCall.Pos(sx, sy);
        }

        public void Pos(int sx, int sy, int ex, int ey)
        {
            if (IsXls) XlsCall.Pos(sx, sy, ex, ey); else XlsxCall.Pos(sx, sy, ex, ey);
        }

        public string Str
        {
            // Getters also go through the Call properties, so Cell reads ErrorNo right after them
            // to learn whether this read failed.
            get => IsXls ? XlsCall.Str : XlsxCall.Str;
            set { if (IsXls) XlsCall.Str = value; else XlsxCall.Str = value; }
        }

        public object Value
        {
            get => IsXls ? XlsCall.Value : XlsxCall.Value;
            set { if (IsXls) XlsCall.Value = value; else XlsxCall.Value = value; }
        }

        public int Long
        {
            get => IsXls ? XlsCall.Long : XlsxCall.Long;
            set { if (IsXls) XlsCall.Long = value; else XlsxCall.Long = value; }
        }

        public double Double
        {
            get => IsXls ? XlsCall.Double : XlsxCall.Double;
            set { if (IsXls) XlsCall.Double = value; else XlsxCall.Double = value; }
        }

        public string Format
        {
            get => IsXls ? XlsCall.Format : XlsxCall.Format;
            set { if (IsXls) XlsCall.Format = value; else XlsxCall.Format = value; }
        }

        public int DataType => IsXls ? XlsCall.DataType : XlsxCall.DataType;

        public string Formula => IsXls ? XlsCall.Formula : XlsxCall.Formula;

        public void Func2(string function, object answer)
        {
            if (IsXls) XlsCall.Func2(function, answer); else XlsxCall.Func2(function, answer);
        }

        public void Clear(CellClearMode cellClearMode)
        {
            if (IsXls) XlsCall.Clear(cellClearMode); else XlsxCall.Clear(cellClearMode);
        }

        public void SetDataSource(object dataSource)
        {
            if (IsXls) XlsCall.SetDataSource(dataSource); else XlsxCall.SetDataSource(dataSource);
        }

        /// <summary>
        /// x and y go to the engine by reference, and the caller reads them back after the call.
        /// </summary>
        public void GetCurrentPos(ref int x, ref int y)
        {
            if (IsXls) XlsCall.GetCurrentPos(ref x, ref y); else XlsxCall.GetCurrentPos(ref x, ref y);
        }

        public int GetEndPointX(int sx, double width) => IsXls ? XlsCall.GetEndPointX(sx, width) : XlsxCall.GetEndPointX(sx, width);

        public int GetEndPointY(int sy, double height) => IsXls ? XlsCall.GetEndPointY(sy, height) : XlsxCall.GetEndPointY(sy, height);

        public Point MaxData(MaxEndPoint maxEndPoint) => IsXls ? XlsCall.MaxData(maxEndPoint) : XlsxCall.MaxData(maxEndPoint);

        public Point MaxArea(MaxEndPoint maxEndPoint) => IsXls ? XlsCall.MaxArea(maxEndPoint) : XlsxCall.MaxArea(maxEndPoint);

        public int GetMergeCellCount() => IsXls ? XlsCall.GetMergeCellCount() : XlsxCall.GetMergeCellCount();

        public Rectangle[] GetMergeCellScope() => IsXls ? XlsCall.GetMergeCellScope() : XlsxCall.GetMergeCellScope();

        public string GetSharedString(int index) => IsXls ? XlsCall.GetSharedString(index) : XlsxCall.GetSharedString(index);

        #endregion

        #region Names and variables

        public string[] RangeNames() => IsXls ? XlsCall.RangeNames() : XlsxCall.RangeNames();

        public Rectangle[] NameRangePos(string cellName) => IsXls ? XlsCall.NameRangePos(cellName) : XlsxCall.NameRangePos(cellName);

        public Point NamePos(string cellName) => IsXls ? XlsCall.NamePos(cellName) : XlsxCall.NamePos(cellName);

        public void ModifyRange(string cellName, Rectangle oldArea, Rectangle newArea)
        {
            if (IsXls) XlsCall.ModifyRange(cellName, oldArea, newArea); else XlsxCall.ModifyRange(cellName, oldArea, newArea);
        }

        public void AppendRange(string cellName, Rectangle rc)
        {
            if (IsXls) XlsCall.AppendRange(cellName, rc); else XlsxCall.AppendRange(cellName, rc);
        }

        public void DeleteRange(string cellName, Rectangle rc)
        {
            if (IsXls) XlsCall.DeleteRange(cellName, rc); else XlsxCall.DeleteRange(cellName, rc);
        }

        public void DeleteName(string cellName, int index)
        {
            if (IsXls) XlsCall.DeleteName(cellName, index); else XlsxCall.DeleteName(cellName, index);
        }

        public Point VarNamePos(string varName, int index) => IsXls ? XlsCall.VarNamePos(varName, index) : XlsxCall.VarNamePos(varName, index);

        public bool VarCheck(string varName) => IsXls ? XlsCall.VarCheck(varName) : XlsxCall.VarCheck(varName);

        public CellPosition[] GetVarNames() => IsXls ? XlsCall.GetVarNames() : XlsxCall.GetVarNames();

        #endregion

        #region Validations, conditional formats, hyperlinks and charts

        /// <summary>
        /// Count and by-index getters come in pairs for validations, conditional formats,
        /// hyperlinks and charts; the index is passed through unchanged, so its base and range are
        /// the engine's.
        /// </summary>
        public int GetDataValidationCount() => IsXls ? XlsCall.GetDataValidationCount() : XlsxCall.GetDataValidationCount();

        public DataValidation GetDataValidation(int index) => IsXls ? XlsCall.GetDataValidation(index) : XlsxCall.GetDataValidation(index);

        public int GetConditionalFormattingCount() => IsXls ? XlsCall.GetConditionalFormattingCount() : XlsxCall.GetConditionalFormattingCount();

        public ConditionalFormatting GetConditionalFormatting(int index) => IsXls ? XlsCall.GetConditionalFormatting(index) : XlsxCall.GetConditionalFormatting(index);

        public int GetHyperlinkCount() => IsXls ? XlsCall.GetHyperlinkCount() : XlsxCall.GetHyperlinkCount();

        public Hyperlink GetHyperlink(int index) => IsXls ? XlsCall.GetHyperlink(index) : XlsxCall.GetHyperlink(index);

        public int GetChartCount() => IsXls ? XlsCall.GetChartCount() : XlsxCall.GetChartCount();

        /// <summary>
        /// Null when the current sheet has no chart at index.
        /// </summary>
        public Charting.Properties.ChartData GetChartData(int index, int resolution)
        {
            // Starts as null and is passed by reference, so if the engine assigns nothing, null is
            // what comes back.
            Charting.Properties.ChartData chartData = null;
            // The resolution argument reaches either engine unchanged, after the index and the
            // reference.
            if (IsXls) XlsCall.GetChartData(index, ref chartData, resolution); else XlsxCall.GetChartData(index, ref chartData, resolution);
            return chartData;
        }

        #endregion
    }
}
