// The xls engine is split over XlsCore.cs (cells and values), XlsCore.BooksAndSheets.cs (books,
// sheets, rows and columns, page settings), XlsCore.FormulasNamesAndData.cs (formulas, names and
// print areas, variables, table rows, paper size, data source, and the validation, conditional
// format, hyperlink and chart getters) and XlsCore.BookReader.cs (the reader calls of PDF output).
// Formulas are compiled to BIFF8 tokens by XlsFormula.Compiler.cs.
using System;
using System.Collections.Generic;
using System.IO;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xlsx;
using ChartData = JalvoRia.Charting.Properties.ChartData;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Xls (BIFF8) engine behind CoreComponent, with the same calls as XlsxCore. A book is held
	/// in memory (XlsBookInfo) and written as a whole by CloseBook.
	/// </summary>
	public partial class XlsCore : IDisposable
	{
		internal const int MAX_ROW = 65535;
		internal const int MAX_COL = 255;

		ErrorNo errorNo = ErrorNo.NO_ERROR;
		/// <summary>The book of CreateBook / OpenBook / ReadBook without Ex.</summary>
		XlsBookInfo workBook;
		/// <summary>The book the calls work on.</summary>
		XlsBookInfo book;

		string defaultFontName = "ＭＳ Ｐゴシック";
		double defaultFontPoint = 11;
		string temporaryPath;
		bool changeRefSheetAddress;
		bool changeNameAddressMode;
		DoubleCellValueMode doubleCellValueMode;
		bool fullCalcOnload;
		HeaderFooterMode headerFooterMode;
		bool imageFileNonDeleteMode;
		bool initFormulaAnswer;
		string keyword;
		bool mergeCellAreaCheckMode;
		string refSheet;
		StreamMode streamMode;
		VarInsertMode varInsertMode;
		VarNameMode varNameMode;
		uint waitTimeout;
		/// <summary>Error of the last Pos or Cell that found no cell; what follows acts on no cell and gives it.</summary>
		ErrorNo selectError;

		internal ErrorNo ErrorNo => errorNo;

		internal void SetError(ErrorNo err)
		{
			errorNo = err;
		}

		/// <summary>
		/// False with NotOpenBook set when no book is open; false with NoCurrentSheet when the
		/// current sheet number is out of range.
		/// </summary>
		bool IsValid()
		{
			if (book == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return false;
			}
			if (book.Sheet == null)
			{
				SetError(ErrorNo.NoCurrentSheet);
				return false;
			}
			return true;
		}

		internal string OpenFileName => book == null ? null : book.fileName;

		internal bool IsStream => book != null && book.outStream != null;

		#region book and sheet settings

		internal int ActiveSheet
		{
			get => IsValid() ? book.activeSheet : -1;
			set
			{
				if (!IsValid()) return;
				if (value < 0 || value >= book.sheets.Count)
				{
					SetError(ErrorNo.NoSheet);
					return;
				}
				book.activeSheet = value;
				// The active sheet is the one selected tab; the others are deselected.
				for (int i = 0; i < book.sheets.Count; i++)
					book.sheets[i].tabSelected = i == value;
			}
		}

		/// <summary>Whether headers and footers line up with the page margins (current sheet).</summary>
		internal bool AlignWithMargins
		{
			get => IsValid() && book.Sheet.alignWithMargins;
			set { if (IsValid()) book.Sheet.alignWithMargins = value; }
		}

		/// <summary>
		/// Kept for the calls that move sheet references; this engine writes no formulas of its own,
		/// so it has nothing to change yet.
		/// </summary>
		internal bool ChangeRefSheetAddress
		{
			get => changeRefSheetAddress;
			set => changeRefSheetAddress = value;
		}

		internal string SheetName
		{
			get => IsValid() ? book.Sheet.name : "";
			set
			{
				if (!IsValid()) return;
				if (!IsSheetNameValid(value, book.sheetNo))
				{
					SetError(ErrorNo.FARGS_ERR);
					return;
				}
				book.Sheet.name = value;
			}
		}

		internal int SheetCount => book == null ? 0 : book.sheets.Count;

		internal bool IsProtectedSheet => IsValid() && book.Sheet.isProtected;

		internal bool IsVisibleSheet => IsValid() && book.Sheet.hsState == 0;

		/// <summary>Number of different strings the book's cells hold (its SST at saving).</summary>
		internal int SharedStringCount => book == null ? 0 : GetSharedStrings().Count;

		internal int SheetNo
		{
			set
			{
				if (book == null)
				{
					SetError(ErrorNo.NotOpenBook);
					return;
				}
				if (value < 0 || value >= book.sheets.Count)
				{
					SetError(ErrorNo.NoSheet);
					return;
				}
				book.sheetNo = value;
				book.area = new Rectangle(0, 0, 1, 1);
				book.varCells = null;
			}
		}

		internal bool ChangeNameAddressMode
		{
			set => changeNameAddressMode = value;
		}

		/// <summary>Font of the next new book; with a book open, its default font (index 0) too.</summary>
		internal string DefaultFontName
		{
			set
			{
				defaultFontName = value;
				if (book != null && book.fonts.Count > 0)
					book.fonts[0] = XlsFile.MakeFont(defaultFontName, defaultFontPoint);
			}
		}

		internal double DefaultFontPoint
		{
			set
			{
				defaultFontPoint = value;
				if (book != null && book.fonts.Count > 0)
					book.fonts[0] = XlsFile.MakeFont(defaultFontName, defaultFontPoint);
			}
		}

		internal DoubleCellValueMode DoubleCellValueMode
		{
			set => doubleCellValueMode = value;
		}

		internal bool FullCalcOnload
		{
			set => fullCalcOnload = value;
		}

		internal HeaderFooterMode HeaderFooterMode
		{
			set => headerFooterMode = value;
		}

		internal bool ImageFileNonDeleteMode
		{
			set => imageFileNonDeleteMode = value;
		}

		internal bool InitFormulaAnswer
		{
			set => initFormulaAnswer = value;
		}

		internal string Keyword
		{
			set => keyword = value;
		}

		internal bool MergeCellAreaCheckMode
		{
			set => mergeCellAreaCheckMode = value;
		}

		/// <summary>Gridlines shown on the current sheet.</summary>
		internal bool ModeGrid
		{
			set { if (IsValid()) book.Sheet.showGrid = value; }
		}

		internal string RefSheet
		{
			set => refSheet = value;
		}

		internal StreamMode StreamMode
		{
			set => streamMode = value;
		}

		internal bool TabSelected
		{
			set { if (IsValid()) book.Sheet.tabSelected = value; }
		}

		/// <summary>Folder of the temporary files of stream output; the system one when empty.</summary>
		internal string TemporaryPath
		{
			set => temporaryPath = value;
		}

		internal VarInsertMode VarInsertMode
		{
			set => varInsertMode = value;
		}

		internal VarNameMode VarNameMode
		{
			set => varNameMode = value;
		}

		internal uint WaitTimeout
		{
			set => waitTimeout = value;
		}

		/// <summary>Zoom of the current sheet, 10 to 400 percent.</summary>
		internal int Zoom
		{
			set
			{
				if (!IsValid()) return;
				if (value < 10 || value > 400)
				{
					SetError(ErrorNo.FARGS_ERR);
					return;
				}
				book.Sheet.zoom = value;
			}
		}

		#endregion

		#region cell selection

		/// <summary>
		/// Selects a cell or area by A1 reference ("B3", "$B$3", "A1:C4").
		/// </summary>
		internal XlsCore Cell(string cell)
		{
			return Cell(cell, 0, 0);
		}

		/// <summary>
		/// Selects the area of the reference moved by cx columns and cy rows.
		/// </summary>
		internal XlsCore Cell(string cell, int cx, int cy)
		{
			if (!IsValid()) return this;
			if (IsKeyword(cell))
			{
				SelectVariable(cell, cx, cy);
				return this;
			}
			Rectangle rc;
			if (!ParseArea(cell, out rc))
			{
				SetError(ErrorNo.FARGS_ERR);
				SelectNothing(ErrorNo.CELL_POS);
				return this;
			}
			rc.Offset(cx, cy);
			SetArea(rc.X, rc.Y, rc.Right - 1, rc.Bottom - 1);
			return this;
		}

		internal XlsCore Pos(int sx, int sy)
		{
			return Pos(sx, sy, sx, sy);
		}

		internal XlsCore Pos(int sx, int sy, int ex, int ey)
		{
			if (!IsValid()) return this;
			SetArea(sx, sy, ex, ey);
			return this;
		}

		void SetArea(int sx, int sy, int ex, int ey)
		{
			if (sx < 0 || sy < 0 || ex < sx || ey < sy || ex > MAX_COL || ey > MAX_ROW)
			{
				SetError(ErrorNo.FARGS_ERR);
				SelectNothing(ErrorNo.CELL_POS);
				return;
			}
			book.area = new Rectangle(sx, sy, ex - sx + 1, ey - sy + 1);
			book.varCells = null;
		}

		/// <summary>No cell selected: reads give an empty cell, writes change nothing and give err.</summary>
		void SelectNothing(ErrorNo err)
		{
			book.varCells = new List<Point>();
			selectError = err;
		}

		/// <summary>
		/// Reads "A1" or "A1:B2" (with or without $) into an area; false for anything else.
		/// </summary>
		internal static bool ParseArea(string text, out Rectangle rc)
		{
			rc = Rectangle.Empty;
			if (string.IsNullOrEmpty(text)) return false;
			string[] parts = text.Split(':');
			if (parts.Length > 2) return false;
			int sx, sy, ex, ey;
			if (!ParseCell(parts[0], out sx, out sy)) return false;
			ex = sx; ey = sy;
			if (parts.Length == 2 && !ParseCell(parts[1], out ex, out ey)) return false;
			rc = new Rectangle(Math.Min(sx, ex), Math.Min(sy, ey), Math.Abs(ex - sx) + 1, Math.Abs(ey - sy) + 1);
			return true;
		}

		static bool ParseCell(string text, out int x, out int y)
		{
			x = y = 0;
			int i = 0;
			text = text.Trim().ToUpperInvariant();
			if (i < text.Length && text[i] == '$') i++;
			int col = 0, letters = 0;
			while (i < text.Length && text[i] >= 'A' && text[i] <= 'Z')
			{
				col = col * 26 + (text[i] - 'A' + 1);
				i++;
				letters++;
			}
			if (letters == 0 || letters > 3) return false;
			if (i < text.Length && text[i] == '$') i++;
			int row;
			if (i >= text.Length || !int.TryParse(text.Substring(i), System.Globalization.NumberStyles.None, null, out row) || row < 1)
				return false;
			x = col - 1;
			y = row - 1;
			return x <= MAX_COL && y <= MAX_ROW;
		}

		/// <summary>Every cell of the selected area, row by row; or the cells of the variable selected.</summary>
		IEnumerable<Point> AreaCells()
		{
			if (book.varCells != null)
			{
				if (book.varCells.Count == 0) SetError(selectError);
				foreach (Point p in book.varCells) yield return p;
				yield break;
			}
			Rectangle rc = book.area;
			for (int y = rc.Y; y < rc.Bottom; y++)
				for (int x = rc.X; x < rc.Right; x++)
					yield return new Point(x, y);
		}

		XlsCellData TopLeftCell => book.varCells != null && book.varCells.Count == 0 ? null : book.Sheet.GetCell(book.area.X, book.area.Y);

		internal void GetCurrentPos(ref int x, ref int y)
		{
			if (!IsValid()) return;
			x = book.area.X;
			y = book.area.Y;
		}

		#endregion

		#region cell values

		void WriteValue(object value)
		{
			if (!IsValid()) return;
			foreach (Point p in AreaCells())
			{
				XlsCellData cell = book.Sheet.GetOrAddCell(p.X, p.Y);
				cell.value = value;
				cell.formulaRecord = null;
				cell.formulaExtra = null;
			}
		}

		/// <summary>
		/// Text of the top-left cell: numbers in the current culture, booleans TRUE / FALSE,
		/// errors as #DIV/0! and the like; empty for an empty cell.
		/// </summary>
		internal string Str
		{
			get
			{
				if (!IsValid()) return "";
				XlsCellData cell = TopLeftCell;
				if (cell == null || cell.value == null) return "";
				if (cell.value is bool) return (bool)cell.value ? "TRUE" : "FALSE";
				return Convert.ToString(cell.value);
			}
			set
			{
				if (value == null) return;
				if (value.Length > 32767)
				{
					SetError(ErrorNo.FARGS_ERR);
					return;
				}
				WriteValue(value);
			}
		}

		/// <summary>
		/// Value of the top-left cell: string, int (integer RK), double, bool, or the error text;
		/// null for an empty cell. A set takes numbers, DateTime (as its serial number), and any
		/// other value as its text; text that starts with '=' is a formula.
		/// </summary>
		internal object Value
		{
			get
			{
				if (!IsValid()) return null;
				XlsCellData cell = TopLeftCell;
				if (cell == null) return null;
				if (cell.value is XlsErrorValue) return cell.value.ToString();
				return cell.value;
			}
			set
			{
				if (!IsValid()) return;
				if (value == null) return;
				try
				{
					switch (Type.GetTypeCode(value.GetType()))
					{
						case TypeCode.Byte:
						case TypeCode.SByte:
						case TypeCode.Int16:
						case TypeCode.UInt16:
						case TypeCode.Int32:
							Long = Convert.ToInt32(value);
							break;
						case TypeCode.Int64:
						case TypeCode.UInt32:
						case TypeCode.UInt64:
							long l;
							if (Type.GetTypeCode(value.GetType()) != TypeCode.UInt64 && (l = Convert.ToInt64(value)) >= int.MinValue && l <= int.MaxValue)
								Long = (int)l;
							else
								Double = Convert.ToDouble(value);
							break;
						case TypeCode.Decimal:
						case TypeCode.Double:
						case TypeCode.Single:
							Double = Convert.ToDouble(value);
							break;
						case TypeCode.DateTime:
							Double = Convert.ToDateTime(value).ToOADate();
							break;
						case TypeCode.Boolean:
							WriteValue((bool)value);
							break;
						default:
							string str = value.ToString();
							if (str.Length > 1 && str[0] == '=')
								Func2(str, null);
							else
								Str = str;
							break;
					}
				}
				catch
				{
					SetError(ErrorNo.IllegalValueTimes);
				}
			}
		}

		internal int Long
		{
			get
			{
				if (!IsValid()) return 0;
				XlsCellData cell = TopLeftCell;
				if (cell == null || cell.value == null || cell.value is string || cell.value is XlsErrorValue) return 0;
				try
				{
					return Convert.ToInt32(cell.value);
				}
				catch
				{
					SetError(ErrorNo.IllegalValueTimes);
					return 0;
				}
			}
			set => WriteValue(value);
		}

		internal double Double
		{
			get
			{
				if (!IsValid()) return 0;
				XlsCellData cell = TopLeftCell;
				if (cell == null || cell.value == null || cell.value is string || cell.value is XlsErrorValue) return 0;
				return Convert.ToDouble(cell.value);
			}
			set
			{
				if (double.IsNaN(value) || double.IsInfinity(value))
				{
					SetError(ErrorNo.IllegalValueTimes);
					return;
				}
				WriteValue(value);
			}
		}

		/// <summary>
		/// Number format of the top-left cell; a set gives every cell of the area an XF like its
		/// own with that format, adding FORMAT and XF records to the book when new.
		/// </summary>
		internal string Format
		{
			get
			{
				if (!IsValid()) return "";
				XlsCellData cell = TopLeftCell;
				return GetFormatString(cell == null ? XlsFile.DEFAULT_XF : cell.xf);
			}
			set
			{
				if (!IsValid()) return;
				if (value == null) return;
				ushort ifmt = GetFormatIndex(value);
				foreach (Point p in AreaCells())
				{
					XlsCellData cell = book.Sheet.GetOrAddCell(p.X, p.Y);
					cell.xf = GetXfWithFormat(cell.xf, ifmt);
				}
			}
		}

		/// <summary>
		/// DataType of the top-left cell: STRING (MULTILINE with a line break), DOUBLE, INT, DATE
		/// for a number with a date or time format, STRING_FORMULA for a formula giving text.
		/// </summary>
		internal int DataType
		{
			get
			{
				if (!IsValid()) return 0;
				XlsCellData cell = TopLeftCell;
				if (cell == null || cell.value == null) return 0;
				if (cell.value is string)
				{
					if (cell.formulaRecord != null) return (int)ExcelCreator.DataType.STRING_FORMULA;
					return ((string)cell.value).IndexOf('\n') >= 0 ? (int)ExcelCreator.DataType.MULTILINE : (int)ExcelCreator.DataType.STRING;
				}
				if (cell.value is bool || cell.value is XlsErrorValue) return 0;
				int dataType = cell.value is int ? (int)ExcelCreator.DataType.INT : (int)ExcelCreator.DataType.DOUBLE;
				string format = GetFormatString(cell.xf);
				return string.IsNullOrEmpty(format) ? dataType : Tools.GetDataType(format, dataType);
			}
		}

		/// <summary>
		/// Formula text of the top-left cell without '=' (as the xlsx engine gives it); empty for a
		/// cell without formula. A formula with tokens or functions the decompiler does not know
		/// gives an empty text and PROC_ERR.
		/// </summary>
		internal string Formula
		{
			get
			{
				if (!IsValid()) return "";
				XlsCellData cell = TopLeftCell;
				if (cell == null || cell.formulaRecord == null) return "";
				byte[] record = cell.formulaRecord;
				int cce = Math.Min(XlsBitConverter.ToUInt16(record, 20), record.Length - 22);
				byte[] rgce = new byte[Math.Max(0, cce)];
				Array.Copy(record, 22, rgce, 0, rgce.Length);
				string text = XlsFormula.Decompile(rgce, book.area.Y, book.area.X, book, cell.formulaExtra);
				if (text == null)
				{
					SetError(ErrorNo.PROC_ERR);
					return "";
				}
				return text;
			}
		}

		/// <summary>
		/// Clears the area: ALL removes the cells, ValueOnly keeps their formats as blank cells,
		/// FormatOnly puts the default XF back and keeps the values.
		/// </summary>
		internal void Clear(CellClearMode cellClearMode)
		{
			if (!IsValid()) return;
			foreach (Point p in AreaCells())
			{
				XlsCellData cell = book.Sheet.GetCell(p.X, p.Y);
				if (cell == null) continue;
				switch (cellClearMode)
				{
					case CellClearMode.ValueOnly:
						cell.value = null;
						cell.formulaRecord = null;
						cell.formulaExtra = null;
						break;
					case CellClearMode.FormatOnly:
						cell.xf = XlsFile.DEFAULT_XF;
						break;
					default:
						book.Sheet.RemoveCell(p.X, p.Y);
						break;
				}
			}
		}

		string GetFormatString(ushort xf)
		{
			if (xf >= book.xfs.Count) return "";
			ushort ifmt = XlsBitConverter.ToUInt16(book.xfs[xf], 2);
			// As in the xlsx engine, General (0) gives no text.
			if (ifmt == 0) return "";
			string format;
			if (book.formats.TryGetValue(ifmt, out format)) return format;
			return JalvoRia.Xlsx.CT_numFmt.GetBuiltinNumFmt(ifmt) ?? "";
		}

		/// <summary>
		/// Index of a number format: a book format with that text, a built-in one, or a new FORMAT
		/// from 164 up.
		/// </summary>
		ushort GetFormatIndex(string format)
		{
			foreach (var pair in book.formats)
			{
				if (pair.Value == format) return pair.Key;
			}
			for (ushort i = 0; i < 50; i++)
			{
				if (JalvoRia.Xlsx.CT_numFmt.GetBuiltinNumFmt(i) == format && !book.formats.ContainsKey(i)) return i;
			}
			ushort next = 164;
			foreach (ushort key in book.formats.Keys)
				next = (ushort)Math.Max(next, key + 1);
			book.formats.Add(next, format);
			return next;
		}

		/// <summary>
		/// An XF equal to xf except for its number format, reusing an existing cell XF that matches.
		/// </summary>
		ushort GetXfWithFormat(ushort xf, ushort ifmt)
		{
			byte[] source = book.xfs[xf < book.xfs.Count ? xf : XlsFile.DEFAULT_XF];
			if (XlsBitConverter.ToUInt16(source, 2) == ifmt) return xf;
			byte[] wanted = (byte[])source.Clone();
			Array.Copy(BitConverter.GetBytes(ifmt), 0, wanted, 2, 2);
			wanted[9] |= 0x04;
			for (int i = 0; i < book.xfs.Count; i++)
			{
				if (System.Linq.Enumerable.SequenceEqual(book.xfs[i], wanted)) return (ushort)i;
			}
			book.xfs.Add(wanted);
			return (ushort)(book.xfs.Count - 1);
		}

		/// <summary>The different strings of the book's cells, in the order they are saved.</summary>
		List<string> GetSharedStrings()
		{
			List<string> list = new List<string>();
			HashSet<string> seen = new HashSet<string>();
			foreach (XlsSheetData sheet in book.sheets)
				foreach (var line in sheet.rows.Values)
					foreach (XlsCellData cell in line.Values)
					{
						string s = cell.value as string;
						if (s != null && cell.formulaRecord == null && seen.Add(s)) list.Add(s);
					}
			return list;
		}

		internal string GetSharedString(int index)
		{
			if (book == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return null;
			}
			List<string> list = GetSharedStrings();
			if (index < 0 || index >= list.Count)
			{
				SetError(ErrorNo.FARGS_ERR);
				return null;
			}
			return list[index];
		}

		#endregion

		public void Dispose()
		{
			// Books still open are dropped without saving, as CloseBook(false) would.
			workBook = null;
			book = null;
		}
	}
}
