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
	/// Books, sheets, rows and columns, and page settings of the xls engine.
	/// </summary>
	public partial class XlsCore
	{
		#region books

		/// <summary>
		/// The default book slot must be free; the book is written to fileName at CloseBook(true).
		/// Returns 0, or -1 with the error set.
		/// </summary>
		internal int CreateBook(string fileName, int sheetMax, xlsVersion fileVersion)
		{
			if (workBook != null)
			{
				SetError(ErrorNo.ALREADY);
				return -1;
			}
			XlsBookInfo info = NewBook(fileName, null, sheetMax);
			if (info == null) return -1;
			workBook = book = info;
			return 0;
		}

		/// <summary>
		/// The book is built in a temporary file, which CloseBook copies to outStream.
		/// </summary>
		internal int CreateBook(Stream outStream, int sheetMax, xlsVersion fileVersion)
		{
			if (workBook != null)
			{
				SetError(ErrorNo.ALREADY);
				return -1;
			}
			XlsBookInfo info = NewBook(GetTemporaryFileName(), outStream, sheetMax);
			if (info == null) return -1;
			workBook = book = info;
			return 0;
		}

		internal int CreateBookEx(string fileName, int sheetMax, xlsVersion fileVersion, out object bookInfo)
		{
			XlsBookInfo info = NewBook(fileName, null, sheetMax);
			bookInfo = info;
			if (info == null) return -1;
			book = info;
			return 0;
		}

		internal int CreateBookEx(Stream outStream, int sheetMax, xlsVersion fileVersion, out object bookInfo)
		{
			XlsBookInfo info = NewBook(GetTemporaryFileName(), outStream, sheetMax);
			bookInfo = info;
			if (info == null) return -1;
			book = info;
			return 0;
		}

		XlsBookInfo NewBook(string fileName, Stream outStream, int sheetMax)
		{
			if (sheetMax < 1 || sheetMax > 255)
			{
				SetError(ErrorNo.FARGS_ERR);
				return null;
			}
			if (string.IsNullOrEmpty(fileName))
			{
				SetError(ErrorNo.INVALIDFILENAME);
				return null;
			}
			string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
			if (!Directory.Exists(folder))
			{
				SetError(ErrorNo.ER_NO_FOLDER);
				return null;
			}
			XlsBookInfo info = new XlsBookInfo();
			info.fileName = fileName;
			info.outStream = outStream;
			info.area = new Rectangle(0, 0, 1, 1);
			XlsFile.InitNewBook(info, sheetMax, defaultFontName, defaultFontPoint);
			return info;
		}

		/// <summary>
		/// Reads a book to look at; CloseBook writes nothing for it.
		/// </summary>
		internal int ReadBook(string fileName)
		{
			if (workBook != null)
			{
				SetError(ErrorNo.ALREADY);
				return -1;
			}
			XlsBookInfo info = LoadBook(fileName, null, null);
			if (info == null) return -1;
			info.readOnly = true;
			workBook = book = info;
			return 0;
		}

		internal int ReadBookEx(string fileName, out object bookInfo)
		{
			XlsBookInfo info = LoadBook(fileName, null, null);
			bookInfo = info;
			if (info == null) return -1;
			info.readOnly = true;
			book = info;
			return 0;
		}

		internal int OpenBook(string fileName, string templateName)
		{
			return OpenBook(fileName, templateName, null);
		}

		/// <summary>
		/// Reads templateName and saves the book as fileName at CloseBook(true). Encrypted books
		/// cannot be read, so a password only matters in that it fails like any encrypted book.
		/// </summary>
		internal int OpenBook(string fileName, string templateName, string password)
		{
			if (workBook != null)
			{
				SetError(ErrorNo.ALREADY);
				return -1;
			}
			XlsBookInfo info = LoadBook(templateName, fileName, null);
			if (info == null) return -1;
			workBook = book = info;
			return 0;
		}

		internal int OpenBook(Stream outStream, string templateName)
		{
			return OpenBook(outStream, templateName, null);
		}

		internal int OpenBook(Stream outStream, string templateName, string password)
		{
			if (workBook != null)
			{
				SetError(ErrorNo.ALREADY);
				return -1;
			}
			XlsBookInfo info = LoadBook(templateName, GetTemporaryFileName(), outStream);
			if (info == null) return -1;
			workBook = book = info;
			return 0;
		}

		internal int OpenBookEx(string fileName, string templateName, out object bookInfo)
		{
			return OpenBookEx(fileName, templateName, null, out bookInfo);
		}

		internal int OpenBookEx(string fileName, string templateName, string password, out object bookInfo)
		{
			XlsBookInfo info = LoadBook(templateName, fileName, null);
			bookInfo = info;
			if (info == null) return -1;
			book = info;
			return 0;
		}

		internal int OpenBookEx(Stream outStream, string templateName, out object bookInfo)
		{
			return OpenBookEx(outStream, templateName, null, out bookInfo);
		}

		internal int OpenBookEx(Stream outStream, string templateName, string password, out object bookInfo)
		{
			XlsBookInfo info = LoadBook(templateName, GetTemporaryFileName(), outStream);
			bookInfo = info;
			if (info == null) return -1;
			book = info;
			return 0;
		}

		internal int OpenBookEmbed(string fileName, byte[] bytes)
		{
			if (workBook != null)
			{
				SetError(ErrorNo.ALREADY);
				return -1;
			}
			XlsBookInfo info = LoadEmbedded(bytes, fileName, null);
			if (info == null) return -1;
			workBook = book = info;
			return 0;
		}

		internal int OpenBookEmbed(string fileName, Stream templateStream)
		{
			return OpenBookEmbed(fileName, ReadAll(templateStream));
		}

		internal int OpenBookEmbed(Stream outStream, byte[] bytes)
		{
			if (workBook != null)
			{
				SetError(ErrorNo.ALREADY);
				return -1;
			}
			XlsBookInfo info = LoadEmbedded(bytes, GetTemporaryFileName(), outStream);
			if (info == null) return -1;
			workBook = book = info;
			return 0;
		}

		internal int OpenBookEmbed(Stream outStream, Stream templateStream)
		{
			return OpenBookEmbed(outStream, ReadAll(templateStream));
		}

		internal int OpenBookEmbedEx(string fileName, byte[] bytes, out object bookInfo)
		{
			return OpenBookEmbedEx(fileName, bytes, null, out bookInfo);
		}

		internal int OpenBookEmbedEx(string fileName, Stream templateStream, out object bookInfo)
		{
			return OpenBookEmbedEx(fileName, ReadAll(templateStream), null, out bookInfo);
		}

		internal int OpenBookEmbedEx(Stream outStream, byte[] bytes, out object bookInfo)
		{
			return OpenBookEmbedEx(outStream, bytes, null, out bookInfo);
		}

		internal int OpenBookEmbedEx(Stream outStream, Stream templateStream, out object bookInfo)
		{
			return OpenBookEmbedEx(outStream, ReadAll(templateStream), null, out bookInfo);
		}

		internal int OpenBookEmbedEx(string fileName, byte[] bytes, string password, out object bookInfo)
		{
			XlsBookInfo info = LoadEmbedded(bytes, fileName, null);
			bookInfo = info;
			if (info == null) return -1;
			book = info;
			return 0;
		}

		internal int OpenBookEmbedEx(string fileName, Stream templateStream, string password, out object bookInfo)
		{
			return OpenBookEmbedEx(fileName, ReadAll(templateStream), password, out bookInfo);
		}

		internal int OpenBookEmbedEx(Stream outStream, byte[] bytes, string password, out object bookInfo)
		{
			XlsBookInfo info = LoadEmbedded(bytes, GetTemporaryFileName(), outStream);
			bookInfo = info;
			if (info == null) return -1;
			book = info;
			return 0;
		}

		internal int OpenBookEmbedEx(Stream outStream, Stream templateStream, string password, out object bookInfo)
		{
			return OpenBookEmbedEx(outStream, ReadAll(templateStream), password, out bookInfo);
		}

		XlsBookInfo LoadBook(string templateName, string fileName, Stream outStream)
		{
			if (string.IsNullOrEmpty(templateName) || !File.Exists(templateName))
			{
				SetError(ErrorNo.FILE_OPEN_ERR);
				return null;
			}
			XlsBookInfo info = new XlsBookInfo();
			ErrorNo err = XlsFile.Read(templateName, info);
			if (err != ErrorNo.NO_ERROR)
			{
				SetError(err);
				return null;
			}
			info.fileName = fileName;
			info.outStream = outStream;
			info.sheetNo = 0;
			info.area = new Rectangle(0, 0, 1, 1);
			CollectVarNames(info);
			return info;
		}

		/// <summary>
		/// The compound file reader works on files, so the template bytes go through a temporary
		/// file that is deleted again.
		/// </summary>
		XlsBookInfo LoadEmbedded(byte[] bytes, string fileName, Stream outStream)
		{
			if (bytes == null)
			{
				SetError(ErrorNo.INPUTSTREAM_ERR);
				return null;
			}
			string template = GetTemporaryFileName();
			try
			{
				File.WriteAllBytes(template, bytes);
				return LoadBook(template, fileName, outStream);
			}
			finally
			{
				File.Delete(template);
			}
		}

		static byte[] ReadAll(Stream stream)
		{
			if (stream == null) return null;
			using (MemoryStream memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		string GetTemporaryFileName()
		{
			string tmpFileName = "";
			if (!string.IsNullOrEmpty(temporaryPath))
				Tools.GetRandomFileName(temporaryPath, "", "tmp", ref tmpFileName);
			else
				tmpFileName = Path.GetTempFileName();
			return tmpFileName;
		}

		/// <summary>
		/// Closes the default book; with closeMode true a created or opened book is written (and
		/// copied to its output stream). The temporary file of stream output stays for the caller
		/// to delete, as with the xlsx engine.
		/// </summary>
		internal void CloseBook(bool closeMode)
		{
			if (workBook == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return;
			}
			Close(workBook, closeMode);
			if (book == workBook) book = null;
			workBook = null;
		}

		internal void CloseBookEx(bool closeMode, object bookInfo)
		{
			XlsBookInfo info = bookInfo as XlsBookInfo;
			if (info == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return;
			}
			Close(info, closeMode);
			if (book == info) book = workBook;
			if (workBook == info) workBook = null;
		}

		void Close(XlsBookInfo info, bool closeMode)
		{
			if (!closeMode || info.readOnly) return;
			try
			{
				XlsFile.Write(info.fileName, info);
				if (info.outStream != null)
				{
					using (FileStream file = new FileStream(info.fileName, FileMode.Open, FileAccess.Read))
						file.CopyTo(info.outStream);
				}
			}
			catch
			{
				SetError(ErrorNo.XLS_WRTERR);
			}
		}

		/// <summary>null selects the default book.</summary>
		internal void SelectBook(object bookInfo)
		{
			if (bookInfo == null)
			{
				book = workBook;
				return;
			}
			XlsBookInfo info = bookInfo as XlsBookInfo;
			if (info == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return;
			}
			book = info;
		}

		#endregion

		#region sheets

		bool IsSheetNameValid(string name, int self)
		{
			if (string.IsNullOrEmpty(name) || name.Length > 31 || name.IndexOfAny(new[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0)
				return false;
			for (int i = 0; i < book.sheets.Count; i++)
			{
				if (i != self && string.Equals(book.sheets[i].name, name, StringComparison.OrdinalIgnoreCase))
					return false;
			}
			return true;
		}

		string NewSheetName()
		{
			for (int n = 1; ; n++)
			{
				string name = "Sheet" + n;
				if (IsSheetNameValid(name, -1)) return name;
			}
		}

		/// <summary>
		/// Adds sheetCount empty sheets at insertPosition, or at the end when it is negative or past
		/// the last sheet.
		/// </summary>
		internal void AddSheet(int sheetCount, int insertPosition)
		{
			if (book == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return;
			}
			if (sheetCount < 1 || book.sheets.Count + sheetCount > 255)
			{
				SetError(ErrorNo.FARGS_ERR);
				return;
			}
			if (insertPosition < 0 || insertPosition > book.sheets.Count)
				insertPosition = book.sheets.Count;
			for (int i = 0; i < sheetCount; i++)
				InsertSheet(insertPosition + i, new XlsSheetData(NewSheetName()));
		}

		void InsertSheet(int position, XlsSheetData sheet)
		{
			book.sheets.Insert(position, sheet);
			if (book.activeSheet >= position && book.activeSheet < book.sheets.Count - 1) book.activeSheet++;
			if (book.sheetNo >= position && book.sheetNo < book.sheets.Count - 1) book.sheetNo++;
			ShiftSheetReferences(position, 1);
		}

		internal void DeleteSheet(int sheetNo, int deleteCount)
		{
			if (book == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return;
			}
			if (deleteCount < 1 || sheetNo < 0 || sheetNo + deleteCount > book.sheets.Count || deleteCount >= book.sheets.Count)
			{
				SetError(ErrorNo.FARGS_ERR);
				return;
			}
			book.sheets.RemoveRange(sheetNo, deleteCount);
			ShiftSheetReferences(sheetNo + deleteCount, -deleteCount);
			if (book.activeSheet >= sheetNo + deleteCount) book.activeSheet -= deleteCount;
			else if (book.activeSheet >= sheetNo) book.activeSheet = Math.Min(sheetNo, book.sheets.Count - 1);
			if (book.sheetNo >= sheetNo + deleteCount) book.sheetNo -= deleteCount;
			else if (book.sheetNo >= sheetNo) book.sheetNo = Math.Min(sheetNo, book.sheets.Count - 1);
			book.sheets[book.activeSheet].tabSelected = true;
		}

		/// <summary>
		/// Copies sheet sheetNo with its cells and settings to insertPosition (the end when
		/// negative); an empty name gives the copy a new SheetN name.
		/// </summary>
		internal void CopySheet(int sheetNo, int insertPosition, string sheetName)
		{
			if (book == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return;
			}
			if (sheetNo < 0 || sheetNo >= book.sheets.Count || book.sheets.Count >= 255)
			{
				SetError(ErrorNo.FARGS_ERR);
				return;
			}
			if (string.IsNullOrEmpty(sheetName)) sheetName = NewSheetName();
			if (!IsSheetNameValid(sheetName, -1))
			{
				SetError(ErrorNo.FARGS_ERR);
				return;
			}
			XlsSheetData source = book.sheets[sheetNo];
			XlsSheetData copy = (XlsSheetData)typeof(XlsSheetData).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(source, null);
			copy.name = sheetName;
			copy.tabSelected = false;
			copy.rows = new SortedDictionary<int, SortedDictionary<int, XlsCellData>>();
			foreach (var line in source.rows)
			{
				var newLine = new SortedDictionary<int, XlsCellData>();
				foreach (var pair in line.Value)
					newLine.Add(pair.Key, CopyCell(pair.Value));
				copy.rows.Add(line.Key, newLine);
			}
			copy.layoutRecords = new List<XlsRecord>(source.layoutRecords);
			copy.rowRecords = new SortedDictionary<int, byte[]>(source.rowRecords);
			copy.mergedCells = new List<Rectangle>(source.mergedCells);
			copy.varNames = new List<KeyValuePair<string, Point>>(source.varNames);
			copy.featureRecords = source.featureRecords.ConvertAll(r => new XlsRecord(r.id, (byte[])r.data.Clone()));
			if (insertPosition < 0 || insertPosition > book.sheets.Count)
				insertPosition = book.sheets.Count;
			InsertSheet(insertPosition, copy);
		}

		static XlsCellData CopyCell(XlsCellData cell)
		{
			XlsCellData copy = new XlsCellData(cell.value, cell.xf);
			copy.formulaRecord = cell.formulaRecord;
			copy.formulaExtra = cell.formulaExtra;
			return copy;
		}

		/// <summary>
		/// Moves the sheet numbers that the book's names and EXTERNSHEET refer to when sheets are
		/// inserted (delta &gt; 0) or deleted (delta &lt; 0) at from.
		/// </summary>
		void ShiftSheetReferences(int from, int delta)
		{
			for (int i = 0; i < book.nameRecords.Count; i++)
			{
				XlsRecord rec = book.nameRecords[i];
				if (rec.id == XlsFile.EXTERNSHEET)
				{
					EXTERNSHEET ext = new EXTERNSHEET(rec.data);
					foreach (XTI xti in ext.rgXTI)
					{
						if (xti.itabFirst < 0xFFFE && xti.itabFirst >= from) xti.itabFirst = (ushort)(xti.itabFirst + delta);
						if (xti.itabLast < 0xFFFE && xti.itabLast >= from) xti.itabLast = (ushort)(xti.itabLast + delta);
					}
					rec.data = ext.GetBytes();
				}
				else if (rec.id == XlsFile.NAME)
				{
					NAME name = new NAME(rec.data);
					// itab is 1-based; 0 means a name of the whole book.
					if (name.itab > 0 && name.itab - 1 >= from)
					{
						name.itab = (ushort)(name.itab + delta);
						name.Update();
					}
				}
			}
		}

		internal string SheetName2(int sheetNo)
		{
			if (book == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return "";
			}
			if (sheetNo < 0 || sheetNo >= book.sheets.Count)
			{
				SetError(ErrorNo.NoSheet);
				return "";
			}
			return book.sheets[sheetNo].name;
		}

		/// <summary>Index of the sheet of that name (case ignored), or -1.</summary>
		internal int SheetNo2(string sheetName)
		{
			if (book == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return -1;
			}
			for (int i = 0; i < book.sheets.Count; i++)
			{
				if (string.Equals(book.sheets[i].name, sheetName, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			return -1;
		}

		#endregion

		#region rows and columns

		/// <summary>
		/// Moves cells: those with row (or column, when byColumn) at or past from go by delta;
		/// with delta &lt; 0 those in [from + delta, from) are the deleted ones and are dropped. Row
		/// records, merged areas, and the references of formulas and names move with them.
		/// </summary>
		void ShiftCells(bool byColumn, int from, int delta)
		{
			XlsSheetData sheet = book.Sheet;
			var rows = new SortedDictionary<int, SortedDictionary<int, XlsCellData>>();
			foreach (var line in sheet.rows)
			{
				foreach (var pair in line.Value)
				{
					int x = pair.Key, y = line.Key;
					int v = byColumn ? x : y;
					if (delta < 0 && v >= from + delta && v < from) continue;
					if (v >= from)
					{
						v += delta;
						if (v > (byColumn ? MAX_COL : MAX_ROW)) continue;
					}
					if (byColumn) x = v; else y = v;
					SortedDictionary<int, XlsCellData> newLine;
					if (!rows.TryGetValue(y, out newLine))
					{
						newLine = new SortedDictionary<int, XlsCellData>();
						rows.Add(y, newLine);
					}
					newLine[x] = pair.Value;
				}
			}
			sheet.rows = rows;
			if (!byColumn)
			{
				var rowRecords = new SortedDictionary<int, byte[]>();
				foreach (var pair in sheet.rowRecords)
				{
					int y = pair.Key;
					if (delta < 0 && y >= from + delta && y < from) continue;
					if (y >= from)
					{
						y += delta;
						if (y > MAX_ROW) continue;
					}
					rowRecords[y] = pair.Value;
				}
				sheet.rowRecords = rowRecords;
			}
			for (int i = sheet.mergedCells.Count - 1; i >= 0; i--)
			{
				// X, Y first column and row; Width, Height last column and row.
				Rectangle rc = sheet.mergedCells[i];
				int first = byColumn ? rc.X : rc.Y, last = byColumn ? rc.Width : rc.Height;
				if (delta < 0 && first >= from + delta && last < from)
				{
					sheet.mergedCells.RemoveAt(i);
					continue;
				}
				if (first >= from) first += delta;
				else if (delta < 0 && first >= from + delta) first = from + delta;
				if (last >= from) last += delta;
				else if (delta < 0 && last >= from + delta) last = from + delta - 1;
				if (last < first)
				{
					sheet.mergedCells.RemoveAt(i);
					continue;
				}
				sheet.mergedCells[i] = byColumn ? new Rectangle(first, rc.Y, last, rc.Height) : new Rectangle(rc.X, first, rc.Width, last);
			}
			// Variable cells move with their cells; those in deleted lines go.
			for (int i = sheet.varNames.Count - 1; i >= 0; i--)
			{
				Point pt = sheet.varNames[i].Value;
				int v = byColumn ? pt.X : pt.Y;
				if (v < from + Math.Min(delta, 0)) continue;
				if (v < from || v + delta > (byColumn ? MAX_COL : MAX_ROW)) { sheet.varNames.RemoveAt(i); continue; }
				sheet.varNames[i] = new KeyValuePair<string, Point>(sheet.varNames[i].Key, byColumn ? new Point(v + delta, pt.Y) : new Point(pt.X, v + delta));
			}
			// Hyperlinks (HLINK, and HLINKTOOLTIP after its rt) start with their Ref8U: rows, then columns.
			foreach (XlsRecord r in sheet.featureRecords)
			{
				if (r.id != XlsFile.HLINK && r.id != XlsFile.HLINKTOOLTIP) continue;
				int p = (r.id == XlsFile.HLINK ? 0 : 2) + (byColumn ? 4 : 0);
				for (int k = p; k < p + 4; k += 2)
				{
					int v = XlsBitConverter.ToUInt16(r.data, k);
					if (v >= from) Array.Copy(BitConverter.GetBytes((ushort)Math.Min(v + delta, byColumn ? MAX_COL : MAX_ROW)), 0, r.data, k, 2);
				}
			}
			ShiftFormulaReferences(byColumn, from, delta);
		}

		bool CheckRange(int start, int count, int max)
		{
			if (!IsValid()) return false;
			if (start < 0 || count <= 0 || start + count - 1 > max)
			{
				SetError(ErrorNo.ILLEGAL_COLUMN);
				return false;
			}
			return true;
		}

		internal void RowDelete(int sy, int count)
		{
			if (!CheckRange(sy, count, MAX_ROW)) return;
			ShiftCells(false, sy + count, -count);
		}

		/// <summary>Removes the cells of count rows from sy; the rows stay.</summary>
		internal void RowClear(int sy, int count)
		{
			if (!CheckRange(sy, count, MAX_ROW)) return;
			for (int y = sy; y < sy + count; y++)
				book.Sheet.rows.Remove(y);
		}

		internal void RowInsert(int sy, int count)
		{
			if (!CheckRange(sy, count, MAX_ROW)) return;
			ShiftCells(false, sy, count);
		}

		/// <summary>Row (or column) kept by RowCopy / ColumnCopy for RowPaste / ColumnPaste.</summary>
		SortedDictionary<int, XlsCellData> copiedLine;
		byte[] copiedRowRecord;
		bool copiedIsColumn;

		/// <summary>Copies row sy and pastes it over row dy.</summary>
		internal void RowCopy(int sy, int dy)
		{
			if (!CheckRange(sy, 1, MAX_ROW)) return;
			CopyLine(false, sy);
			RowPaste(dy);
		}

		internal void RowPaste(int dy)
		{
			if (!CheckRange(dy, 1, MAX_ROW)) return;
			if (copiedLine == null || copiedIsColumn)
			{
				SetError(ErrorNo.PASTE_FAILURE);
				return;
			}
			PasteLine(false, dy);
		}

		internal void ColumnDelete(int sx, int count)
		{
			if (!CheckRange(sx, count, MAX_COL)) return;
			ShiftCells(true, sx + count, -count);
		}

		internal void ColumnClear(int sx, int count)
		{
			if (!CheckRange(sx, count, MAX_COL)) return;
			foreach (var line in book.Sheet.rows.Values)
				for (int x = sx; x < sx + count; x++)
					line.Remove(x);
		}

		internal void ColumnInsert(int sx, int count)
		{
			if (!CheckRange(sx, count, MAX_COL)) return;
			ShiftCells(true, sx, count);
		}

		internal void ColumnCopy(int sx, int dx)
		{
			if (!CheckRange(sx, 1, MAX_COL)) return;
			CopyLine(true, sx);
			ColumnPaste(dx);
		}

		internal void ColumnPaste(int dx)
		{
			if (!CheckRange(dx, 1, MAX_COL)) return;
			if (copiedLine == null || !copiedIsColumn)
			{
				SetError(ErrorNo.PASTE_FAILURE);
				return;
			}
			PasteLine(true, dx);
		}

		void CopyLine(bool byColumn, int index)
		{
			copiedIsColumn = byColumn;
			copiedLine = new SortedDictionary<int, XlsCellData>();
			copiedRowRecord = null;
			XlsSheetData sheet = book.Sheet;
			if (byColumn)
			{
				foreach (var line in sheet.rows)
				{
					XlsCellData cell;
					if (line.Value.TryGetValue(index, out cell)) copiedLine.Add(line.Key, CopyCell(cell));
				}
			}
			else
			{
				SortedDictionary<int, XlsCellData> line;
				if (sheet.rows.TryGetValue(index, out line))
					foreach (var pair in line) copiedLine.Add(pair.Key, CopyCell(pair.Value));
				sheet.rowRecords.TryGetValue(index, out copiedRowRecord);
			}
		}

		void PasteLine(bool byColumn, int index)
		{
			XlsSheetData sheet = book.Sheet;
			if (byColumn)
			{
				foreach (var line in sheet.rows.Values) line.Remove(index);
				foreach (var pair in copiedLine)
				{
					XlsCellData cell = CopyCell(pair.Value);
					XlsCellData target = sheet.GetOrAddCell(index, pair.Key);
					target.value = cell.value; target.xf = cell.xf; target.formulaRecord = cell.formulaRecord; target.formulaExtra = cell.formulaExtra;
				}
			}
			else
			{
				sheet.rows.Remove(index);
				var newLine = new SortedDictionary<int, XlsCellData>();
				foreach (var pair in copiedLine) newLine.Add(pair.Key, CopyCell(pair.Value));
				if (newLine.Count > 0) sheet.rows.Add(index, newLine);
				if (copiedRowRecord != null) sheet.rowRecords[index] = copiedRowRecord;
				else sheet.rowRecords.Remove(index);
			}
			// Rows and columns emptied by the paste leave no empty lines behind.
			List<int> empty = new List<int>();
			foreach (var line in sheet.rows) if (line.Value.Count == 0) empty.Add(line.Key);
			foreach (int y in empty) sheet.rows.Remove(y);
		}

		/// <summary>
		/// Last cell holding a value (MaxData) or any cell at all, blank formatted ones included
		/// (MaxArea), as the xlsx engine gives it: the last row, with the column of its last cell
		/// (TOP_LEFT) or the last column of the sheet (BOTTOM_RIGHT); (-1, -1) and AUTO_SET_OPEN
		/// on an empty sheet.
		/// </summary>
		Point GetExtent(MaxEndPoint maxEndPoint, bool valuesOnly)
		{
			if (!IsValid()) return new Point(-1, -1);
			int lastX = -1, lastY = -1, maxX = -1;
			foreach (var line in book.Sheet.rows)
				foreach (var pair in line.Value)
				{
					if (valuesOnly && pair.Value.value == null) continue;
					lastX = pair.Key; lastY = line.Key; maxX = Math.Max(maxX, pair.Key);
				}
			if (lastY < 0)
			{
				SetError(ErrorNo.AUTO_SET_OPEN);
				return new Point(-1, -1);
			}
			return maxEndPoint == MaxEndPoint.TOP_LEFT ? new Point(lastX, lastY) : new Point(maxX, lastY);
		}

		internal Point MaxData(MaxEndPoint maxEndPoint)
		{
			return GetExtent(maxEndPoint, true);
		}

		internal Point MaxArea(MaxEndPoint maxEndPoint)
		{
			return GetExtent(maxEndPoint, false);
		}

		internal int GetMergeCellCount()
		{
			return IsValid() ? book.Sheet.mergedCells.Count : 0;
		}

		/// <summary>
		/// Merged areas as XlsxCore gives them: X, Y the first cell and Width, Height the last
		/// column and row.
		/// </summary>
		internal Rectangle[] GetMergeCellScope()
		{
			if (!IsValid()) return null;
			return book.Sheet.mergedCells.ToArray();
		}

		#endregion

		#region page settings

		internal void Header(string left, string center, string right)
		{
			Header2(left, center, right, HeaderFooterType.Odd);
		}

		internal void Footer(string left, string center, string right)
		{
			Footer2(left, center, right, HeaderFooterType.Odd);
		}

		internal void Header2(string left, string center, string right, HeaderFooterType hfType)
		{
			SetHeaderFooter(left, center, right, false, hfType);
		}

		internal void Footer2(string left, string center, string right, HeaderFooterType hfType)
		{
			SetHeaderFooter(left, center, right, true, hfType);
		}

		/// <summary>
		/// Builds "&amp;L..&amp;C..&amp;R.." for the current sheet; a null part keeps the part set
		/// before, and a part that already holds its own code goes in as it is.
		/// </summary>
		void SetHeaderFooter(string left, string center, string right, bool footer, HeaderFooterType hfType)
		{
			if (!IsValid()) return;
			XlsSheetData sheet = book.Sheet;
			string old;
			switch (hfType)
			{
				case HeaderFooterType.EVEN_PAGES: old = footer ? sheet.footerEven : sheet.headerEven; break;
				case HeaderFooterType.FIRST_PAGE: old = footer ? sheet.footerFirst : sheet.headerFirst; break;
				default: old = footer ? sheet.footer : sheet.header; break;
			}
			string[] parts = { left, center, right };
			string[] codes = { "&L", "&C", "&R" };
			string[] oldParts = SplitHeaderFooter(old);
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			for (int i = 0; i < 3; i++)
			{
				string part = parts[i] ?? oldParts[i];
				if (part.Length == 0) continue;
				text.Append(part.Contains(codes[i]) ? part : codes[i] + part);
			}
			if (text.Length > 255)
			{
				SetError(ErrorNo.FARGS_ERR);
				return;
			}
			switch (hfType)
			{
				case HeaderFooterType.EVEN_PAGES: if (footer) sheet.footerEven = text.ToString(); else sheet.headerEven = text.ToString(); break;
				case HeaderFooterType.FIRST_PAGE: if (footer) sheet.footerFirst = text.ToString(); else sheet.headerFirst = text.ToString(); break;
				default: if (footer) sheet.footer = text.ToString(); else sheet.header = text.ToString(); break;
			}
		}

		static string[] SplitHeaderFooter(string text)
		{
			string[] parts = { "", "", "" };
			int section = 1;
			int start = 0;
			for (int i = 0; i <= text.Length; i++)
			{
				int next = -1;
				if (i < text.Length - 1 && text[i] == '&')
				{
					char c = char.ToUpperInvariant(text[i + 1]);
					next = c == 'L' ? 0 : c == 'C' ? 1 : c == 'R' ? 2 : -1;
				}
				if (i == text.Length || next >= 0)
				{
					parts[section] += text.Substring(start, i - start);
					if (next >= 0)
					{
						section = next;
						start = i + 2;
						i++;
					}
				}
			}
			return parts;
		}

		/// <summary>Margins in millimetres.</summary>
		internal void SetMargin2(int left, int right, int top, int bottom, int header, int footer)
		{
			if (!IsValid()) return;
			XlsSheetData sheet = book.Sheet;
			sheet.leftMargin = left / 25.4;
			sheet.rightMargin = right / 25.4;
			sheet.topMargin = top / 25.4;
			sheet.bottomMargin = bottom / 25.4;
			sheet.headerMargin = header / 25.4;
			sheet.footerMargin = footer / 25.4;
		}

		/// <summary>
		/// orientation 1 landscape, 2 portrait, 0 the default (portrait); scale 10 to 400; a value
		/// of -2 leaves that setting as it is.
		/// </summary>
		internal void SetPageMode2(int orientation, int scale, int paperSize, int pageStart)
		{
			if (!IsValid()) return;
			XlsSheetData sheet = book.Sheet;
			if (scale != -2 && (scale < 10 || scale > 400))
			{
				SetError(ErrorNo.ILLEGAL_COLUMN);
				return;
			}
			if (orientation != -2)
			{
				// fPortrait is bit 1; fNoPls (bit 2) and fNoOrient (bit 6) are cleared so the
				// settings count.
				sheet.setupFlags = (ushort)(sheet.setupFlags & ~0x0046);
				if (orientation != 1) sheet.setupFlags |= 0x0002;
			}
			if (scale != -2)
			{
				sheet.scale = (ushort)scale;
				sheet.setupFlags = (ushort)(sheet.setupFlags & ~0x0004);
			}
			if (paperSize != -2 && paperSize >= 0)
			{
				sheet.paperSize = (ushort)paperSize;
				sheet.setupFlags = (ushort)(sheet.setupFlags & ~0x0004);
			}
			if (pageStart != -2 && pageStart > 0)
			{
				sheet.pageStart = (ushort)pageStart;
				sheet.setupFlags |= 0x0080;
			}
		}

		/// <summary>center: 1 horizontal, 2 vertical, 3 both, 0 none.</summary>
		internal void SetPrintCenter(int center)
		{
			if (!IsValid()) return;
			book.Sheet.hCenter = (center & 1) != 0;
			book.Sheet.vCenter = (center & 2) != 0;
		}

		/// <summary>
		/// gridline, blackWhite, draft and headno go to the print settings; order 1 prints across
		/// then down, 0 down then across; -2 for comment or order leaves it as it is. Creator
		/// sends true for the four flags when it only sets the order, so they are taken only when
		/// the order is left alone.
		/// </summary>
		internal void SetSheetMode(bool gridline, bool blackWhite, bool draft, bool headno, int comment, int order)
		{
			if (!IsValid()) return;
			XlsSheetData sheet = book.Sheet;
			if (order != -2)
			{
				if (order == 1) sheet.setupFlags |= 0x0001; else sheet.setupFlags = (ushort)(sheet.setupFlags & ~0x0001);
				return;
			}
			sheet.printGridLines = gridline;
			sheet.printHeaders = headno;
			sheet.setupFlags = (ushort)((sheet.setupFlags & ~0x0018) | (blackWhite ? 0x0008 : 0) | (draft ? 0x0010 : 0));
			if (comment != -2)
			{
				if (comment != 0) sheet.setupFlags |= 0x0020; else sheet.setupFlags = (ushort)(sheet.setupFlags & ~0x0020);
			}
		}

		#endregion
	}
}
