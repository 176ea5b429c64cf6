// Placeholder until the issue that owns xls (BIFF8) books replaces it: only the members its callers
// use are declared, and each body throws NotImplementedException.
using System;
using System.IO;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xlsx;
using ChartData = JalvoRia.Charting.Properties.ChartData;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Xls (BIFF8) engine behind CoreComponent, with the same calls as XlsxCore.
	/// </summary>
	public class XlsCore : IDisposable
	{
		internal ErrorNo ErrorNo => throw new NotImplementedException();

		internal string OpenFileName => throw new NotImplementedException();

		internal bool IsStream => throw new NotImplementedException();

		internal int ActiveSheet
		{
			get => throw new NotImplementedException();
			set => throw new NotImplementedException();
		}

		internal bool AlignWithMargins
		{
			get => throw new NotImplementedException();
			set => throw new NotImplementedException();
		}

		internal bool ChangeRefSheetAddress
		{
			get => throw new NotImplementedException();
			set => throw new NotImplementedException();
		}

		internal string SheetName
		{
			get => throw new NotImplementedException();
			set => throw new NotImplementedException();
		}

		internal int SheetCount => throw new NotImplementedException();

		internal bool IsProtectedSheet => throw new NotImplementedException();

		internal bool IsVisibleSheet => throw new NotImplementedException();

		internal int SharedStringCount => throw new NotImplementedException();

		internal int SheetNo
		{
			set => throw new NotImplementedException();
		}

		internal bool ChangeNameAddressMode
		{
			set => throw new NotImplementedException();
		}

		internal string DefaultFontName
		{
			set => throw new NotImplementedException();
		}

		internal double DefaultFontPoint
		{
			set => throw new NotImplementedException();
		}

		internal DoubleCellValueMode DoubleCellValueMode
		{
			set => throw new NotImplementedException();
		}

		internal bool FullCalcOnload
		{
			set => throw new NotImplementedException();
		}

		internal HeaderFooterMode HeaderFooterMode
		{
			set => throw new NotImplementedException();
		}

		internal bool ImageFileNonDeleteMode
		{
			set => throw new NotImplementedException();
		}

		internal bool InitFormulaAnswer
		{
			set => throw new NotImplementedException();
		}

		internal string Keyword
		{
			set => throw new NotImplementedException();
		}

		internal bool MergeCellAreaCheckMode
		{
			set => throw new NotImplementedException();
		}

		internal bool ModeGrid
		{
			set => throw new NotImplementedException();
		}

		internal string RefSheet
		{
			set => throw new NotImplementedException();
		}

		internal StreamMode StreamMode
		{
			set => throw new NotImplementedException();
		}

		internal bool TabSelected
		{
			set => throw new NotImplementedException();
		}

		internal string TemporaryPath
		{
			set => throw new NotImplementedException();
		}

		internal VarInsertMode VarInsertMode
		{
			set => throw new NotImplementedException();
		}

		internal VarNameMode VarNameMode
		{
			set => throw new NotImplementedException();
		}

		internal uint WaitTimeout
		{
			set => throw new NotImplementedException();
		}

		internal int Zoom
		{
			set => throw new NotImplementedException();
		}

		internal string Str
		{
			get => throw new NotImplementedException();
			set => throw new NotImplementedException();
		}

		internal object Value
		{
			get => throw new NotImplementedException();
			set => throw new NotImplementedException();
		}

		internal int Long
		{
			get => throw new NotImplementedException();
			set => throw new NotImplementedException();
		}

		internal double Double
		{
			get => throw new NotImplementedException();
			set => throw new NotImplementedException();
		}

		internal string Format
		{
			get => throw new NotImplementedException();
			set => throw new NotImplementedException();
		}

		internal int DataType => throw new NotImplementedException();

		internal string Formula => throw new NotImplementedException();

		internal void SetError(ErrorNo err)
		{
			throw new NotImplementedException();
		}

		internal int CreateBook(string fileName, int sheetMax, xlsVersion fileVersion)
		{
			throw new NotImplementedException();
		}

		internal int CreateBook(Stream outStream, int sheetMax, xlsVersion fileVersion)
		{
			throw new NotImplementedException();
		}

		internal int CreateBookEx(string fileName, int sheetMax, xlsVersion fileVersion, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int CreateBookEx(Stream outStream, int sheetMax, xlsVersion fileVersion, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int ReadBook(string fileName)
		{
			throw new NotImplementedException();
		}

		internal int ReadBookEx(string fileName, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBook(string fileName, string templateName)
		{
			throw new NotImplementedException();
		}

		internal int OpenBook(string fileName, string templateName, string password)
		{
			throw new NotImplementedException();
		}

		internal int OpenBook(Stream outStream, string templateName)
		{
			throw new NotImplementedException();
		}

		internal int OpenBook(Stream outStream, string templateName, string password)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEx(string fileName, string templateName, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEx(string fileName, string templateName, string password, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEx(Stream outStream, string templateName, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEx(Stream outStream, string templateName, string password, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbed(string fileName, byte[] bytes)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbed(string fileName, Stream templateStream)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbed(Stream outStream, byte[] bytes)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbed(Stream outStream, Stream templateStream)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbedEx(string fileName, byte[] bytes, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbedEx(string fileName, Stream templateStream, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbedEx(Stream outStream, byte[] bytes, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbedEx(Stream outStream, Stream templateStream, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbedEx(string fileName, byte[] bytes, string password, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbedEx(string fileName, Stream templateStream, string password, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbedEx(Stream outStream, byte[] bytes, string password, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal int OpenBookEmbedEx(Stream outStream, Stream templateStream, string password, out object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal void CloseBook(bool closeMode)
		{
			throw new NotImplementedException();
		}

		internal void CloseBookEx(bool closeMode, object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal void SelectBook(object bookInfo)
		{
			throw new NotImplementedException();
		}

		internal void AddSheet(int sheetCount, int insertPosition)
		{
			throw new NotImplementedException();
		}

		internal void DeleteSheet(int sheetNo, int deleteCount)
		{
			throw new NotImplementedException();
		}

		internal void CopySheet(int sheetNo, int insertPosition, string sheetName)
		{
			throw new NotImplementedException();
		}

		internal string SheetName2(int sheetNo)
		{
			throw new NotImplementedException();
		}

		internal int SheetNo2(string sheetName)
		{
			throw new NotImplementedException();
		}

		internal void RowDelete(int sy, int count)
		{
			throw new NotImplementedException();
		}

		internal void TableRowDelete(int sy, int count)
		{
			throw new NotImplementedException();
		}

		internal void RowClear(int sy, int count)
		{
			throw new NotImplementedException();
		}

		internal void RowInsert(int sy, int count)
		{
			throw new NotImplementedException();
		}

		internal void TableRowInsert(int sy, int count)
		{
			throw new NotImplementedException();
		}

		internal void RowCopy(int sy, int dy)
		{
			throw new NotImplementedException();
		}

		internal void RowPaste(int dy)
		{
			throw new NotImplementedException();
		}

		internal void ColumnDelete(int sx, int count)
		{
			throw new NotImplementedException();
		}

		internal void ColumnClear(int sx, int count)
		{
			throw new NotImplementedException();
		}

		internal void ColumnInsert(int sx, int count)
		{
			throw new NotImplementedException();
		}

		internal void ColumnCopy(int sx, int dx)
		{
			throw new NotImplementedException();
		}

		internal void ColumnPaste(int dx)
		{
			throw new NotImplementedException();
		}

		internal void Header(string left, string center, string right)
		{
			throw new NotImplementedException();
		}

		internal void Footer(string left, string center, string right)
		{
			throw new NotImplementedException();
		}

		internal void Header2(string left, string center, string right, HeaderFooterType hfType)
		{
			throw new NotImplementedException();
		}

		internal void Footer2(string left, string center, string right, HeaderFooterType hfType)
		{
			throw new NotImplementedException();
		}

		internal void SetMargin2(int left, int right, int top, int bottom, int header, int footer)
		{
			throw new NotImplementedException();
		}

		internal void SetPageMode2(int orientation, int scale, int paperSize, int pageStart)
		{
			throw new NotImplementedException();
		}

		internal void SetPaperSize(double height, double width, string paperName, string printerName)
		{
			throw new NotImplementedException();
		}

		internal void SetPrintCenter(int center)
		{
			throw new NotImplementedException();
		}

		internal void SetSheetMode(bool gridline, bool blackWhite, bool draft, bool headno, int comment, int order)
		{
			throw new NotImplementedException();
		}

		internal void PrintArea(int sx, int sy, int ex, int ey)
		{
			throw new NotImplementedException();
		}

		internal void PrintTitle(int sy, int ey, int sx, int ex)
		{
			throw new NotImplementedException();
		}

		internal XlsCore Cell(string cell)
		{
			throw new NotImplementedException();
		}

		internal XlsCore Cell(string cell, int cx, int cy)
		{
			throw new NotImplementedException();
		}

		internal XlsCore Pos(int sx, int sy)
		{
			throw new NotImplementedException();
		}

		internal XlsCore Pos(int sx, int sy, int ex, int ey)
		{
			throw new NotImplementedException();
		}

		internal void Func2(string function, object answer)
		{
			throw new NotImplementedException();
		}

		internal void Clear(CellClearMode cellClearMode)
		{
			throw new NotImplementedException();
		}

		internal void SetDataSource(object dataSource)
		{
			throw new NotImplementedException();
		}

		internal void GetCurrentPos(ref int x, ref int y)
		{
			throw new NotImplementedException();
		}

		internal int GetEndPointX(int sx, double width)
		{
			throw new NotImplementedException();
		}

		internal int GetEndPointY(int sy, double height)
		{
			throw new NotImplementedException();
		}

		internal Point MaxData(MaxEndPoint maxEndPoint)
		{
			throw new NotImplementedException();
		}

		internal Point MaxArea(MaxEndPoint maxEndPoint)
		{
			throw new NotImplementedException();
		}

		internal int GetMergeCellCount()
		{
			throw new NotImplementedException();
		}

		internal Rectangle[] GetMergeCellScope()
		{
			throw new NotImplementedException();
		}

		internal string GetSharedString(int index)
		{
			throw new NotImplementedException();
		}

		internal string[] RangeNames()
		{
			throw new NotImplementedException();
		}

		internal Rectangle[] NameRangePos(string cellName)
		{
			throw new NotImplementedException();
		}

		internal Point NamePos(string cellName)
		{
			throw new NotImplementedException();
		}

		internal void ModifyRange(string cellName, Rectangle oldArea, Rectangle newArea)
		{
			throw new NotImplementedException();
		}

		internal void AppendRange(string cellName, Rectangle rc)
		{
			throw new NotImplementedException();
		}

		internal void DeleteRange(string cellName, Rectangle rc)
		{
			throw new NotImplementedException();
		}

		internal void DeleteName(string cellName, int index)
		{
			throw new NotImplementedException();
		}

		internal Point VarNamePos(string varName, int index)
		{
			throw new NotImplementedException();
		}

		internal bool VarCheck(string varName)
		{
			throw new NotImplementedException();
		}

		internal CellPosition[] GetVarNames()
		{
			throw new NotImplementedException();
		}

		internal int GetDataValidationCount()
		{
			throw new NotImplementedException();
		}

		internal DataValidation GetDataValidation(int index)
		{
			throw new NotImplementedException();
		}

		internal int GetConditionalFormattingCount()
		{
			throw new NotImplementedException();
		}

		internal ConditionalFormatting GetConditionalFormatting(int index)
		{
			throw new NotImplementedException();
		}

		internal int GetHyperlinkCount()
		{
			throw new NotImplementedException();
		}

		internal Hyperlink GetHyperlink(int index)
		{
			throw new NotImplementedException();
		}

		internal int GetChartCount()
		{
			throw new NotImplementedException();
		}

		internal void GetChartData(int pos, ref ChartData chartData, int resolution)
		{
			throw new NotImplementedException();
		}

		public void Dispose()
		{
			throw new NotImplementedException();
		}
	}
}
