using System.Collections.Generic;
using System.IO;

namespace JalvoRia.Xls
{
	/// <summary>
	/// One open xls book: where it is saved, its sheets, and the style records (FONT, FORMAT, XF,
	/// STYLE, PALETTE) either made for a new book or kept from the book that was read.
	/// </summary>
	internal class XlsBookInfo
	{
		/// <summary>File written at CloseBook; a temporary file when outStream is set.</summary>
		internal string fileName;
		internal Stream outStream;
		/// <summary>True for ReadBook: nothing is written at close.</summary>
		internal bool readOnly;

		internal List<XlsSheetData> sheets = new List<XlsSheetData>();
		internal int sheetNo;
		internal int activeSheet;
		internal bool date1904;

		internal List<byte[]> fonts = new List<byte[]>();
		/// <summary>Number formats by index (FORMAT records; built-in ones are not listed).</summary>
		internal SortedDictionary<ushort, string> formats = new SortedDictionary<ushort, string>();
		internal List<byte[]> xfs = new List<byte[]>();
		internal List<byte[]> styles = new List<byte[]>();
		internal byte[] palette;
		/// <summary>SUPBOOK, EXTERNSHEET and NAME records of a read book, in their order.</summary>
		internal List<XlsRecord> nameRecords = new List<XlsRecord>();

		/// <summary>Selected cell area: X, Y first column and row, Right - 1, Bottom - 1 the last.</summary>
		internal System.Drawing.Rectangle area;
		/// <summary>Cells of the variable name Cell selected (instead of area); null otherwise.</summary>
		internal List<System.Drawing.Point> varCells;

		internal XlsSheetData Sheet => (sheetNo >= 0 && sheetNo < sheets.Count) ? sheets[sheetNo] : null;
	}
}
