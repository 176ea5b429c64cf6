/*
 * Declares how a saved workbook is read, with no state of its own, grouped as book-wide members,
 * then page setup, then cell formats and data, then shapes and text boxes. Most getters return
 * several values through ref parameters. The language makes callers assign those variables before
 * the call, so any value an implementation leaves alone comes back as the caller passed it.
 */
using System;
using System.Drawing;
using JalvoRia.ExcelCreator.Xlsx;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// The calls Document.SetViewData reads a saved book with, for the current sheet (SheetNo);
    /// XlsxCore and Xls.XlsCore give them with the same meaning.
    /// </summary>
    internal interface IBookReader : IDisposable
    {
        /// <summary>
        /// Write-only, like SheetNo: the value can be set but never read back through this
        /// interface.
        /// </summary>
        bool DrawTextLinkMode { set; }
        int ReadBook(string fileName);
        void CloseBook(bool closeMode);
        int SheetCount { get; }
        int SheetNo { set; }
        string SheetName { get; }
        bool IsVisibleSheet { get; }
        bool IsDspZeros { get; }
        string DefaultFontName { get; }
        double DefaultFontPoint { get; }

        void GetPageMode2(ref int paperSize, ref int scale, ref int orientation, ref int resolution);
        void GetPaperSize(ref int height, ref int width, ref string paperName);
        void GetMargin(ref Rectangle margin, ref short header, ref short footer);
        void GetHeaderFooter2(ref string header, ref string footer, ref bool alignWithMargins);
        void GetSheetMode(ref int order, ref int center);
        Rectangle[] GetPrintArea();
        Rectangle GetPrintTitle();

        void GetFont(int fontNo, ref string fontName, ref double fontPoint, ref int fontColor, ref int fontStyle, ref int fontULine);
        void GetAttrCount(ref int attr, ref int format, ref int font);
        void GetAttr(int xfno, ref CellAttrInfo attr);
        Rectangle[] GetMergeCellScope();
        int GetConditionalFormattingCount();
        ConditionalFormatting GetConditionalFormatting(int index);
        /// <summary>
        /// This is the only member that takes an input offset and returns a nextOffset, so records
        /// can be walked by passing each nextOffset back as the next offset.
        /// </summary>
        void GetReadBin(ref int x, ref int y, ref int xfno, ref string stringData, ref int dataType, ref double dbldata, ref int intData, ref string formula, int offset, ref int nextOffset);
        string GetFormat(int fmtNo);
        string FormatCellData(int dataType, string stringData, double dblData, string format, int formatNo, bool formatMode, ref int color, ref bool isDateTime);
        /// <summary>
        /// colWidth is passed by ref, so an implementation may replace the array itself;
        /// GetRowHeightEx takes its array by value and can only fill the one it is given.
        /// </summary>
        void GetColWidthEx(ref int[] colWidth, int col);
        void GetRowHeightEx(int[] rowHeight, int row);
        void GetBreakCount(ref int vCount, ref int hCount);
        void GetVBreak(int[] vBreak, int count);
        void GetHBreak(int[] hBreak, int count);

        void GetShapeCount(ref int count, ref int pos);
        void GetShapeData(int pos, ref SHAPEDATA shapeData, ref SHAPEPOSITION shapePosition);
        bool GetTextBoxInfo(int pos, ref TEXTBOXINFO textBoxInfo);
        void GetTextBoxData(int pos, int row, int col, ref TEXTBOXDATA textBoxData);
    }
}
