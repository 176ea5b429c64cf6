using System.Collections.Generic;

namespace JalvoRia.Xls
{
	/// <summary>
	/// One worksheet of an xls book: cells by row and column, page settings, and the layout
	/// records of a read book (column widths, row heights, merged cells) kept for saving.
	/// </summary>
	internal class XlsSheetData
	{
		internal string name;
		/// <summary>0 visible, 1 hidden, 2 very hidden.</summary>
		internal byte hsState;
		internal SortedDictionary<int, SortedDictionary<int, XlsCellData>> rows = new SortedDictionary<int, SortedDictionary<int, XlsCellData>>();

		internal string header = "";
		internal string footer = "";
		internal string headerEven = "";
		internal string footerEven = "";
		internal string headerFirst = "";
		internal string footerFirst = "";
		internal bool alignWithMargins = true;

		/// <summary>Margins in inches; header and footer margins too.</summary>
		internal double leftMargin = 0.7, rightMargin = 0.7, topMargin = 0.75, bottomMargin = 0.75;
		internal double headerMargin = 0.3, footerMargin = 0.3;
		internal bool hCenter, vCenter;
		internal bool printGridLines, printHeaders;
		/// <summary>SETUP record fields: paper, scale, first page number, orientation and flags.</summary>
		internal ushort paperSize = 9, scale = 100, pageStart = 1, fitWidth = 1, fitHeight = 1, setupFlags = 0x0044;

		internal bool showGrid = true;
		internal bool tabSelected;
		internal int zoom = 100;
		internal bool isProtected;

		/// <summary>DEFCOLWIDTH, COLINFO, DEFAULTROWHEIGHT, WSBOOL as read, written before DIMENSIONS.</summary>
		internal List<XlsRecord> layoutRecords = new List<XlsRecord>();
		/// <summary>ROW records by row number.</summary>
		internal SortedDictionary<int, byte[]> rowRecords = new SortedDictionary<int, byte[]>();
		/// <summary>Merged areas (X, Y first column and row; Width, Height last column and row).</summary>
		internal List<System.Drawing.Rectangle> mergedCells = new List<System.Drawing.Rectangle>();
		/// <summary>CFHEADER / CF, HLINK / HLINKTOOLTIP, DVAL / DV as read, written back after MERGEDCELLS.</summary>
		internal List<XlsRecord> featureRecords = new List<XlsRecord>();
		/// <summary>Records of each chart embedded in the sheet (its BOF..EOF substream); read only.</summary>
		internal List<List<XlsRecord>> charts = new List<List<XlsRecord>>();
		/// <summary>PLS (printer settings) of SetPaperSize or of the book read.</summary>
		internal byte[] printerSettings;
		/// <summary>Variable names ("**name" cells) of a book opened or read: name upper-cased, cell.</summary>
		internal List<KeyValuePair<string, System.Drawing.Point>> varNames = new List<KeyValuePair<string, System.Drawing.Point>>();

		internal XlsSheetData(string name)
		{
			this.name = name;
		}

		internal XlsCellData GetCell(int col, int row)
		{
			SortedDictionary<int, XlsCellData> line;
			XlsCellData cell;
			if (rows.TryGetValue(row, out line) && line.TryGetValue(col, out cell))
			{
				return cell;
			}
			return null;
		}

		/// <summary>
		/// The cell at (col, row), made with the default cell XF 15 when missing.
		/// </summary>
		internal XlsCellData GetOrAddCell(int col, int row)
		{
			SortedDictionary<int, XlsCellData> line;
			if (!rows.TryGetValue(row, out line))
			{
				line = new SortedDictionary<int, XlsCellData>();
				rows.Add(row, line);
			}
			XlsCellData cell;
			if (!line.TryGetValue(col, out cell))
			{
				cell = new XlsCellData(null, 15);
				line.Add(col, cell);
			}
			return cell;
		}

		internal void RemoveCell(int col, int row)
		{
			SortedDictionary<int, XlsCellData> line;
			if (rows.TryGetValue(row, out line))
			{
				line.Remove(col);
				if (line.Count == 0)
				{
					rows.Remove(row);
				}
			}
		}
	}
}
