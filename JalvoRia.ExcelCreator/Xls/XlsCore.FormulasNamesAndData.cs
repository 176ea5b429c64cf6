using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xlsx;
using ChartData = JalvoRia.Charting.Properties.ChartData;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Formulas, defined names and print areas, variables, table rows, page size, data source,
	/// and the getters of data validations, conditional formats, hyperlinks and charts of the
	/// xls engine.
	/// </summary>
	public partial class XlsCore
	{
		#region formulas

		/// <summary>
		/// Writes the formula (with or without '=') to every cell of the area, compiled to BIFF8
		/// tokens; a formula the compiler cannot read sets NoFormula and writes nothing. answer is
		/// the cached result: a number or date, a string (other values as their text), DBNull
		/// or null for none, in which case the formula is marked to be calculated again.
		/// </summary>
		internal void Func2(string function, object answer)
		{
			if (!IsValid()) return;
			if (string.IsNullOrEmpty(function)) return;
			if (function.Length <= 1)
			{
				SetError(ErrorNo.NoFormula);
				return;
			}
			byte[] rgce = XlsFormula.Compile(function, book, GetIxti, FindNameIndex);
			if (rgce == null)
			{
				SetError(ErrorNo.NoFormula);
				return;
			}
			byte[] record = new byte[22 + rgce.Length];
			object value = null;
			List<XlsRecord> extra = new List<XlsRecord>();
			// With no answer the cached result is an empty string and fAlwaysCalc is set.
			byte[] result = { 0x03, 0, 0, 0, 0, 0, 0xFF, 0xFF };
			ushort grbit = 0x0001;
			if (answer != null && !(answer is DBNull))
			{
				try
				{
					switch (Type.GetTypeCode(answer.GetType()))
					{
						case TypeCode.Byte:
						case TypeCode.SByte:
						case TypeCode.Int16:
						case TypeCode.UInt16:
						case TypeCode.Int32:
						case TypeCode.UInt32:
						case TypeCode.Int64:
						case TypeCode.UInt64:
						case TypeCode.Single:
						case TypeCode.Double:
						case TypeCode.Decimal:
						case TypeCode.DateTime:
							double d = answer is DateTime ? ((DateTime)answer).ToOADate() : Convert.ToDouble(answer);
							if (double.IsNaN(d) || double.IsInfinity(d))
							{
								SetError(ErrorNo.NanValue);
								return;
							}
							if (d == 0) d = 0;   // -0 becomes 0
							result = BitConverter.GetBytes(d);
							value = d;
							grbit = 0;
							break;
						default:
							string s = answer.ToString();
							if (s.Length == 0) break;
							if (s.Length > 32767)
							{
								SetError(ErrorNo.NanValue);
								return;
							}
							result = new byte[] { 0x00, 0, 0, 0, 0, 0, 0xFF, 0xFF };
							using (MemoryStream stm = new MemoryStream())
							{
								bool compressed = XlsFile.IsCompressible(s);
								stm.Write(BitConverter.GetBytes((ushort)s.Length), 0, 2);
								stm.WriteByte((byte)(compressed ? 0 : 1));
								byte[] chars = compressed ? Encoding.GetEncoding(28591).GetBytes(s) : Encoding.Unicode.GetBytes(s);
								stm.Write(chars, 0, chars.Length);
								extra.Add(new XlsRecord(XlsFile.STRING, stm.ToArray()));
							}
							value = s;
							grbit = 0;
							break;
					}
				}
				catch
				{
					SetError(ErrorNo.NanValue);
					return;
				}
			}
			Array.Copy(result, 0, record, 6, 8);
			Array.Copy(BitConverter.GetBytes(grbit), 0, record, 14, 2);
			Array.Copy(BitConverter.GetBytes((ushort)rgce.Length), 0, record, 20, 2);
			Array.Copy(rgce, 0, record, 22, rgce.Length);
			foreach (Point p in AreaCells())
			{
				XlsCellData cell = book.Sheet.GetOrAddCell(p.X, p.Y);
				cell.value = value;
				cell.formulaRecord = record;
				cell.formulaExtra = new List<XlsRecord>(extra);
			}
		}

		/// <summary>
		/// One-based NAME index of a user name seen from the current sheet (its own local name
		/// first, then the book's); 0 when there is none.
		/// </summary>
		int FindNameIndex(string name)
		{
			XlsName found = FindName(name, book.sheetNo + 1) ?? FindName(name, 0);
			return found == null ? 0 : found.number;
		}

		/// <summary>
		/// Index into EXTERNSHEET of the XTI for one sheet of this book, adding the book's own
		/// SUPBOOK, the EXTERNSHEET and the XTI when missing (before the NAME records).
		/// </summary>
		int GetIxti(int sheet)
		{
			List<XlsRecord> records = book.nameRecords;
			int supbooks = 0, self = -1, externSheet = -1, firstName = records.Count, lastSupbook = -1;
			for (int i = 0; i < records.Count; i++)
			{
				XlsRecord rec = records[i];
				if (rec.id == XlsFile.SUPBOOK)
				{
					if (rec.data.Length == 4 && rec.data[2] == 0x01 && rec.data[3] == 0x04) self = supbooks;
					supbooks++;
					lastSupbook = i;
				}
				else if (rec.id == XlsFile.EXTERNSHEET && externSheet < 0) externSheet = i;
				else if (rec.id == XlsFile.NAME && firstName == records.Count) firstName = i;
			}
			if (self < 0)
			{
				int at = lastSupbook >= 0 ? lastSupbook + 1 : Math.Min(firstName, externSheet < 0 ? records.Count : externSheet);
				records.Insert(at, new XlsRecord(XlsFile.SUPBOOK, new byte[] { (byte)book.sheets.Count, (byte)(book.sheets.Count >> 8), 0x01, 0x04 }));
				self = supbooks;
				if (externSheet >= at) externSheet++;
				if (firstName >= at) firstName++;
				lastSupbook = at;
			}
			if (externSheet < 0)
			{
				externSheet = Math.Max(lastSupbook + 1, 0);
				records.Insert(externSheet, new XlsRecord(XlsFile.EXTERNSHEET, new byte[2]));
			}
			EXTERNSHEET ext = new EXTERNSHEET(records[externSheet].data);
			for (int i = 0; i < ext.rgXTI.Length; i++)
			{
				XTI xti = ext.rgXTI[i];
				if (xti.iSUPBOOK == self && xti.itabFirst == sheet && xti.itabLast == sheet) return i;
			}
			XTI[] list = new XTI[ext.rgXTI.Length + 1];
			Array.Copy(ext.rgXTI, list, ext.rgXTI.Length);
			list[ext.rgXTI.Length] = new XTI((ushort)self, (ushort)sheet, (ushort)sheet);
			ext.rgXTI = list;
			ext.cXTI = (ushort)list.Length;
			records[externSheet].data = ext.GetBytes();
			return list.Length - 1;
		}

		/// <summary>Sheet number an XTI of the first EXTERNSHEET points to; -1 when none.</summary>
		int SheetOfIxti(int ixti)
		{
			foreach (XlsRecord rec in book.nameRecords)
			{
				if (rec.id != XlsFile.EXTERNSHEET) continue;
				EXTERNSHEET ext = new EXTERNSHEET(rec.data);
				return ixti < ext.rgXTI.Length ? ext.rgXTI[ixti].itabFirst : -1;
			}
			return -1;
		}

		/// <summary>
		/// After ShiftCells on the current sheet: the references of the book's formulas (plain ones
		/// of this sheet, 3D ones to it) and of its names move the same way.
		/// </summary>
		void ShiftFormulaReferences(bool byColumn, int from, int delta)
		{
			int sheetNo = book.sheetNo;
			Func<int, bool> onSheet = ixti => SheetOfIxti(ixti) == sheetNo;
			for (int i = 0; i < book.sheets.Count; i++)
			{
				foreach (var line in book.sheets[i].rows.Values)
					foreach (XlsCellData cell in line.Values)
					{
						if (cell.formulaRecord == null) continue;
						byte[] record = (byte[])cell.formulaRecord.Clone();
						int cce = Math.Min(XlsBitConverter.ToUInt16(record, 20), record.Length - 22);
						byte[] rgce = new byte[cce];
						Array.Copy(record, 22, rgce, 0, cce);
						if (XlsFormula.ShiftReferences(rgce, byColumn, from, delta, i == sheetNo, onSheet))
						{
							Array.Copy(rgce, 0, record, 22, cce);
							cell.formulaRecord = record;
						}
					}
			}
			foreach (XlsName name in GetNames())
			{
				byte[] rgce = (byte[])name.rgce.Clone();
				if (XlsFormula.ShiftReferences(rgce, byColumn, from, delta, false, onSheet))
					SetNameFormula(name, rgce);
			}
		}

		#endregion

		#region defined names

		static readonly string[] builtinNames =
		{
			"Consolidate_Area", "Auto_Open", "Auto_Close", "Extract", "Database", "Criteria", "Print_Area",
			"Print_Titles", "Recorder", "Data_Form", "Auto_Activate", "Auto_Deactivate", "Sheet_Title", "_FilterDatabase",
		};

		/// <summary>
		/// A NAME record as read: its text (built-in names as "_xlnm." and their English name, as
		/// the xlsx engine has them), itab (0 for the book, sheet number + 1 for a local name), its
		/// formula tokens, and its one-based number among the NAME records.
		/// </summary>
		class XlsName
		{
			internal XlsRecord record;
			internal int number;
			internal string name;
			internal int itab;
			internal int prefixLength;
			internal byte[] rgce;
		}

		List<XlsName> GetNames()
		{
			List<XlsName> names = new List<XlsName>();
			foreach (XlsRecord rec in book.nameRecords)
			{
				if (rec.id != XlsFile.NAME) continue;
				NAME n = new NAME(rec.data);
				XlsName name = new XlsName();
				name.record = rec;
				name.number = names.Count + 1;
				name.itab = n.itab;
				bool high = n.rgch.Length > 0 && (n.rgch[0] & 0x01) != 0;
				int bytes = n.cch * (high ? 2 : 1);
				string text = high ? Encoding.Unicode.GetString(n.rgch, 1, bytes) : Encoding.GetEncoding(28591).GetString(n.rgch, 1, Math.Min(bytes, n.rgch.Length - 1));
				if ((n.grbit & 0x0020) != 0 && text.Length == 1 && text[0] < builtinNames.Length)
					text = "_xlnm." + builtinNames[text[0]];
				name.name = text;
				name.prefixLength = 14 + 1 + bytes;
				int cce = Math.Max(0, Math.Min(n.cce, rec.data.Length - name.prefixLength));
				name.rgce = new byte[cce];
				Array.Copy(rec.data, name.prefixLength, name.rgce, 0, cce);
				names.Add(name);
			}
			return names;
		}

		XlsName FindName(string text, int itab)
		{
			foreach (XlsName name in GetNames())
			{
				if (name.itab == itab && string.Equals(name.name, text, StringComparison.OrdinalIgnoreCase)) return name;
			}
			return null;
		}

		void SetNameFormula(XlsName name, byte[] rgce)
		{
			byte[] data = new byte[name.prefixLength + rgce.Length];
			Array.Copy(name.record.data, data, name.prefixLength);
			Array.Copy(BitConverter.GetBytes((ushort)rgce.Length), 0, data, 4, 2);
			Array.Copy(rgce, 0, data, name.prefixLength, rgce.Length);
			name.record.data = data;
			name.rgce = rgce;
		}

		/// <summary>
		/// Sets the areas of a built-in name of the current sheet (Print_Area 6, Print_Titles 7),
		/// adding the NAME record when the sheet has none.
		/// </summary>
		void SetBuiltinName(byte code, List<int[]> areas)
		{
			byte[] rgce = XlsFormula.MakeNameAreas(areas);
			XlsName name = FindName("_xlnm." + builtinNames[code], book.sheetNo + 1);
			if (name != null)
			{
				SetNameFormula(name, rgce);
				return;
			}
			byte[] data = new byte[16 + rgce.Length];
			data[0] = 0x20;                 // fBuiltin
			data[3] = 1;                    // cch
			Array.Copy(BitConverter.GetBytes((ushort)rgce.Length), 0, data, 4, 2);
			Array.Copy(BitConverter.GetBytes((ushort)(book.sheetNo + 1)), 0, data, 8, 2);
			data[15] = code;
			Array.Copy(rgce, 0, data, 16, rgce.Length);
			book.nameRecords.Add(new XlsRecord(XlsFile.NAME, data));
		}

		/// <summary>
		/// An area as the xlsx engine gives it: (first column, first row, last column, last row),
		/// the last ones -1 for a single cell; whole columns have rows -1, whole rows columns -1.
		/// </summary>
		static Rectangle AreaRectangle(int[] a)
		{
			if (a[1] == 0 && a[2] == MAX_ROW) return new Rectangle(a[3], -1, a[4], -1);
			if (a[3] == 0 && a[4] == MAX_COL) return new Rectangle(-1, a[1], -1, a[2]);
			if (a[1] == a[2] && a[3] == a[4]) return new Rectangle(a[3], a[1], -1, -1);
			return new Rectangle(a[3], a[1], a[4], a[2]);
		}

		/// <summary>The reverse of AreaRectangle, for sheet ixti.</summary>
		static int[] RectangleArea(int ixti, Rectangle rc)
		{
			if (rc.Y < 0 && rc.Height < 0 && rc.X >= 0) return new[] { ixti, 0, MAX_ROW, rc.X, rc.Width < 0 ? rc.X : rc.Width };
			if (rc.X < 0 && rc.Width < 0 && rc.Y >= 0) return new[] { ixti, rc.Y, rc.Height < 0 ? rc.Y : rc.Height, 0, MAX_COL };
			if (rc.Width < 0 || rc.Height < 0) return new[] { ixti, rc.Y, rc.Y, rc.X, rc.X };
			return new[] { ixti, rc.Y, rc.Height, rc.X, rc.Width };
		}

		/// <summary>
		/// One slot per NAME record in book order: the name when it is local to the current sheet
		/// or a book name with an area on it, else null. Null when the book has no names.
		/// </summary>
		internal string[] RangeNames()
		{
			if (!IsValid()) return null;
			List<XlsName> names = GetNames();
			if (names.Count == 0) return null;
			string[] result = new string[names.Count];
			for (int i = 0; i < names.Count; i++)
			{
				XlsName name = names[i];
				if (name.itab == book.sheetNo + 1)
				{
					result[i] = name.name;
				}
				else if (name.itab == 0)
				{
					foreach (int[] a in XlsFormula.NameAreas(name.rgce))
					{
						if (SheetOfIxti(a[0]) == book.sheetNo)
						{
							result[i] = name.name;
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The areas of the name (local to the current sheet first, then of the book) as
		/// AreaRectangle gives them; areas on other sheets as (-1, -1, -1, -1). Null when neither
		/// has an area on the current sheet.
		/// </summary>
		internal Rectangle[] NameRangePos(string cellName)
		{
			if (!IsValid()) return null;
			foreach (int itab in new[] { book.sheetNo + 1, 0 })
			{
				XlsName name = FindName(cellName, itab);
				if (name == null) continue;
				List<Rectangle> list = new List<Rectangle>();
				int hits = 0;
				foreach (int[] a in XlsFormula.NameAreas(name.rgce))
				{
					if (SheetOfIxti(a[0]) == book.sheetNo)
					{
						list.Add(AreaRectangle(a));
						hits++;
					}
					else
					{
						list.Add(new Rectangle(-1, -1, -1, -1));
					}
				}
				if (hits > 0) return list.ToArray();
			}
			return null;
		}

		/// <summary>Top-left cell of the name's first area when that lies on the current sheet.</summary>
		internal Point NamePos(string cellName)
		{
			if (!IsValid()) return new Point(-1, -1);
			if (string.IsNullOrEmpty(cellName)) return new Point(-1, -1);
			foreach (int itab in new[] { book.sheetNo + 1, 0 })
			{
				XlsName name = FindName(cellName, itab);
				if (name == null) continue;
				List<int[]> areas = XlsFormula.NameAreas(name.rgce);
				if (areas.Count > 0 && SheetOfIxti(areas[0][0]) == book.sheetNo) return new Point(areas[0][3], areas[0][1]);
			}
			return new Point(-1, -1);
		}

		/// <summary>
		/// Replaces the first area of the name on the current sheet equal to oldArea by newArea;
		/// Range when there is none or newArea is out of the sheet.
		/// </summary>
		internal void ModifyRange(string cellName, Rectangle oldArea, Rectangle newArea)
		{
			if (!IsValid()) return;
			if ((newArea.Width < 0 && newArea.Height < 0) || newArea.Width > MAX_COL || newArea.Height > MAX_ROW)
			{
				SetError(ErrorNo.Range);
				return;
			}
			if (newArea.X == -1 && newArea.Width >= 0) newArea.X = 0;
			if (newArea.Y == -1 && newArea.Height >= 0) newArea.Y = 0;
			foreach (int itab in new[] { book.sheetNo + 1, 0 })
			{
				XlsName name = FindName(cellName, itab);
				if (name == null) continue;
				List<int[]> areas = XlsFormula.NameAreas(name.rgce);
				for (int i = 0; i < areas.Count; i++)
				{
					if (SheetOfIxti(areas[i][0]) == book.sheetNo && AreaRectangle(areas[i]) == oldArea)
					{
						areas[i] = RectangleArea(areas[i][0], newArea);
						SetNameFormula(name, XlsFormula.MakeNameAreas(areas));
						return;
					}
				}
			}
			SetError(ErrorNo.Range);
		}

		/// <summary>Adds rc to the name when it already has an area on the current sheet.</summary>
		internal void AppendRange(string cellName, Rectangle rc)
		{
			if (!IsValid()) return;
			foreach (int itab in new[] { book.sheetNo + 1, 0 })
			{
				XlsName name = FindName(cellName, itab);
				if (name == null) continue;
				List<int[]> areas = XlsFormula.NameAreas(name.rgce);
				foreach (int[] a in areas)
				{
					if (SheetOfIxti(a[0]) == book.sheetNo)
					{
						areas.Add(RectangleArea(a[0], rc));
						SetNameFormula(name, XlsFormula.MakeNameAreas(areas));
						return;
					}
				}
			}
		}

		/// <summary>
		/// Removes the areas of the name on the current sheet equal to rc; a name left with no
		/// area is deleted.
		/// </summary>
		internal void DeleteRange(string cellName, Rectangle rc)
		{
			if (!IsValid()) return;
			foreach (int itab in new[] { book.sheetNo + 1, 0 })
			{
				XlsName name = FindName(cellName, itab);
				if (name == null) continue;
				List<int[]> areas = XlsFormula.NameAreas(name.rgce);
				int count = areas.Count;
				areas.RemoveAll(a => SheetOfIxti(a[0]) == book.sheetNo && AreaRectangle(a) == rc);
				if (areas.Count == count) continue;
				if (areas.Count == 0)
					DeleteName(cellName, itab - 1);
				else
					SetNameFormula(name, XlsFormula.MakeNameAreas(areas));
			}
		}

		/// <summary>
		/// Deletes the name of scope index (-1 the book's, else the sheet's local one), or with -2
		/// every name of that text. Formulas using later names are renumbered; ones using the
		/// deleted name get an unknown index.
		/// </summary>
		internal void DeleteName(string cellName, int index)
		{
			if (!IsValid()) return;
			List<XlsName> names = GetNames();
			for (int i = names.Count - 1; i >= 0; i--)
			{
				XlsName name = names[i];
				if (!string.Equals(name.name, cellName, StringComparison.OrdinalIgnoreCase)) continue;
				if (index != -2 && name.itab != index + 1) continue;
				book.nameRecords.Remove(name.record);
				foreach (XlsSheetData sheet in book.sheets)
					foreach (var line in sheet.rows.Values)
						foreach (XlsCellData cell in line.Values)
						{
							if (cell.formulaRecord == null) continue;
							byte[] record = (byte[])cell.formulaRecord.Clone();
							int cce = Math.Min(XlsBitConverter.ToUInt16(record, 20), record.Length - 22);
							byte[] rgce = new byte[cce];
							Array.Copy(record, 22, rgce, 0, cce);
							XlsFormula.RemoveNameIndex(rgce, name.number);
							Array.Copy(rgce, 0, record, 22, cce);
							cell.formulaRecord = record;
						}
				foreach (XlsName other in GetNames())
				{
					byte[] rgce = (byte[])other.rgce.Clone();
					XlsFormula.RemoveNameIndex(rgce, name.number);
					SetNameFormula(other, rgce);
				}
				if (index != -2) break;
			}
		}

		/// <summary>The print area of the current sheet: its Print_Area name.</summary>
		internal void PrintArea(int sx, int sy, int ex, int ey)
		{
			if (!IsValid()) return;
			if (sx < 0 || sx > MAX_COL || ex < 0 || ex > MAX_COL || sy < 0 || sy > MAX_ROW || ey < 0 || ey > MAX_ROW)
			{
				SetError(ErrorNo.ILLEGAL_COLUMN);
				return;
			}
			if (sx > ex) { int wk = ex; ex = sx; sx = wk; }
			if (sy > ey) { int wk = ey; ey = sy; sy = wk; }
			SetBuiltinName(6, new List<int[]> { new[] { GetIxti(book.sheetNo), sy, ey, sx, ex } });
		}

		/// <summary>
		/// Columns and rows printed on every page (Print_Titles); -1 for one end takes the other,
		/// both negative leaves that direction out; nothing given changes nothing.
		/// </summary>
		internal void PrintTitle(int sy, int ey, int sx, int ex)
		{
			if (!IsValid()) return;
			if (sx > MAX_COL || ex > MAX_COL || sy > MAX_ROW || ey > MAX_ROW)
			{
				SetError(ErrorNo.ILLEGAL_COLUMN);
				return;
			}
			if (sx == -1 && ex != -1) sx = ex; else if (sx != -1 && ex == -1) ex = sx;
			if (sy == -1 && ey != -1) sy = ey; else if (sy != -1 && ey == -1) ey = sy;
			List<int[]> areas = new List<int[]>();
			if (sx >= 0 && ex >= 0)
			{
				if (sx > ex) { int wk = ex; ex = sx; sx = wk; }
				areas.Add(new[] { GetIxti(book.sheetNo), 0, MAX_ROW, sx, ex });
			}
			if (sy >= 0 && ey >= 0)
			{
				if (sy > ey) { int wk = ey; ey = sy; sy = wk; }
				areas.Add(new[] { GetIxti(book.sheetNo), sy, ey, 0, MAX_COL });
			}
			if (areas.Count == 0) return;
			SetBuiltinName(7, areas);
		}

		#endregion

		#region variables

		string KeywordText => string.IsNullOrEmpty(keyword) ? "**" : keyword;

		bool IsKeyword(string s)
		{
			return !string.IsNullOrEmpty(s) && s.Length > KeywordText.Length && s.StartsWith(KeywordText, StringComparison.Ordinal);
		}

		/// <summary>
		/// Collects the "**name" cells of every sheet of a book read or opened, sorted by name, row
		/// and column, and empties their values (their formats stay), as the xlsx engine does.
		/// </summary>
		void CollectVarNames(XlsBookInfo info)
		{
			foreach (XlsSheetData sheet in info.sheets)
			{
				foreach (var line in sheet.rows)
					foreach (var pair in line.Value)
					{
						string s = pair.Value.value as string;
						if (pair.Value.formulaRecord != null || !IsKeyword(s)) continue;
						sheet.varNames.Add(new KeyValuePair<string, Point>(s.ToUpperInvariant(), new Point(pair.Key, line.Key)));
						pair.Value.value = null;
					}
				sheet.varNames.Sort((a, b) =>
				{
					int r = string.CompareOrdinal(a.Key, b.Key);
					if (r == 0) r = a.Value.Y - b.Value.Y;
					return r != 0 ? r : a.Value.X - b.Value.X;
				});
			}
		}

		List<Point> FindVar(string varName)
		{
			List<Point> list = new List<Point>();
			if (varName == null) return list;
			foreach (var pair in book.Sheet.varNames)
			{
				if (string.Equals(pair.Key, varName, StringComparison.OrdinalIgnoreCase)) list.Add(pair.Value);
			}
			return list;
		}

		/// <summary>Cell("**name"): the calls that write go to every cell of the variable.</summary>
		void SelectVariable(string varName, int cx, int cy)
		{
			List<Point> cells = FindVar(varName);
			if (cells.Count == 0)
			{
				SetError(ErrorNo.NoVarName);
				SelectNothing(ErrorNo.NOT_FIND);
				return;
			}
			List<Point> moved = new List<Point>();
			foreach (Point p in cells)
			{
				if (p.X + cx < 0 || p.X + cx > MAX_COL || p.Y + cy < 0 || p.Y + cy > MAX_ROW) continue;
				moved.Add(new Point(p.X + cx, p.Y + cy));
			}
			if (moved.Count == 0)
			{
				SetError(ErrorNo.NoCell);
				SelectNothing(ErrorNo.CELL_POS);
				return;
			}
			book.area = new Rectangle(moved[0].X, moved[0].Y, 1, 1);
			book.varCells = moved;
		}

		/// <summary>Cell of the index-th (from 0) occurrence of the variable; NOT_FIND and (-1, -1) else.</summary>
		internal Point VarNamePos(string varName, int index)
		{
			if (!IsValid()) return new Point(-1, -1);
			List<Point> cells = FindVar(varName);
			if (index < 0 || index >= cells.Count)
			{
				SetError(ErrorNo.NOT_FIND);
				return new Point(-1, -1);
			}
			return cells[index];
		}

		internal bool VarCheck(string varName)
		{
			if (!IsValid()) return false;
			if (string.IsNullOrEmpty(varName)) return false;
			return FindVar(varName).Count > 0;
		}

		/// <summary>Every variable cell of the current sheet with its name; null when it has none.</summary>
		internal CellPosition[] GetVarNames()
		{
			if (!IsValid()) return null;
			if (book.Sheet.varNames.Count == 0) return null;
			List<CellPosition> list = new List<CellPosition>();
			foreach (var pair in book.Sheet.varNames)
			{
				CellPosition cp = new CellPosition(pair.Value.X, pair.Value.Y);
				cp.VarName = pair.Key;
				list.Add(cp);
			}
			return list.ToArray();
		}

		#endregion

		#region rows, sizes and page

		/// <summary>Rows inserted as by RowInsert, taking the formats and height of the row pushed down.</summary>
		internal void TableRowInsert(int sy, int count)
		{
			if (!CheckRange(sy, count, MAX_ROW)) return;
			ShiftCells(false, sy, count);
			XlsSheetData sheet = book.Sheet;
			SortedDictionary<int, XlsCellData> source;
			if (!sheet.rows.TryGetValue(sy + count, out source)) return;
			byte[] rowRecord;
			sheet.rowRecords.TryGetValue(sy + count, out rowRecord);
			for (int y = sy; y < sy + count; y++)
			{
				foreach (var pair in source)
					sheet.GetOrAddCell(pair.Key, y).xf = pair.Value.xf;
				if (rowRecord != null) sheet.rowRecords[y] = rowRecord;
			}
		}

		internal void TableRowDelete(int sy, int count)
		{
			RowDelete(sy, count);
		}

		/// <summary>Width of one character of the default font in pixels (96 DPI).</summary>
		double DefaultCharWidth => Math.Max(1, Math.Round(defaultFontPoint * 96 / 72 / 2));

		/// <summary>
		/// First column at or after sx whose left edge is width pixels or more past the left edge
		/// of sx (column widths from COLINFO, else DEFCOLWIDTH, else 8.43 characters).
		/// </summary>
		internal int GetEndPointX(int sx, double width)
		{
			if (!IsValid()) return -1;
			double defaultWidth = 8.43;
			foreach (XlsRecord rec in book.Sheet.layoutRecords)
			{
				if (rec.id == XlsFile.DEFCOLWIDTH) defaultWidth = XlsBitConverter.ToUInt16(rec.data, 0);
			}
			double current = 0;
			int move = sx;
			while (current < width)
			{
				double chars = defaultWidth;
				foreach (XlsRecord rec in book.Sheet.layoutRecords)
				{
					if (rec.id == XlsFile.COLINFO && move >= XlsBitConverter.ToUInt16(rec.data, 0) && move <= XlsBitConverter.ToUInt16(rec.data, 2))
						chars = XlsBitConverter.ToUInt16(rec.data, 4) / 256.0;
				}
				current += chars * DefaultCharWidth;
				move++;
			}
			return move;
		}

		/// <summary>First row at or after sy whose top edge is height pixels or more below that of sy.</summary>
		internal int GetEndPointY(int sy, double height)
		{
			if (!IsValid()) return -1;
			double defaultHeight = 15 * 20;
			foreach (XlsRecord rec in book.Sheet.layoutRecords)
			{
				if (rec.id == XlsFile.DEFAULTROWHEIGHT) defaultHeight = XlsBitConverter.ToUInt16(rec.data, 2);
			}
			double current = 0;
			int move = sy;
			while (current < height)
			{
				byte[] row;
				double twips = book.Sheet.rowRecords.TryGetValue(move, out row) ? XlsBitConverter.ToUInt16(row, 6) & 0x7FFF : defaultHeight;
				current += twips / 20 * 96.0 / 72.0;
				move++;
			}
			return move;
		}

		/// <summary>
		/// A paper of its own size (millimetres): the PLS record gets a DEVMODE with the size in
		/// tenths of a millimetre, the orientation (portrait when height &gt;= width) and the form
		/// name; the sheet's paper number becomes 32767 as with the xlsx engine when the paper
		/// is not one of the printer's. No printer is asked here, so the DEVMODE is made anew or
		/// taken from the sheet's own PLS.
		/// </summary>
		internal void SetPaperSize(double height, double width, string paperName, string printerName)
		{
			if (!IsValid()) return;
			XlsSheetData sheet = book.Sheet;
			short h = (short)(height * 10), w = (short)(width * 10);
			byte[] devmode = sheet.printerSettings != null && sheet.printerSettings.Length >= 2 + 156 ? (byte[])sheet.printerSettings.Clone() : null;
			if (devmode == null)
			{
				// rt (2), then DEVMODEW: dmDeviceName (64), dmSpecVersion, dmDriverVersion, dmSize,
				// dmDriverExtra, dmFields, ...; 220 bytes.
				devmode = new byte[2 + 220];
				Array.Copy(BitConverter.GetBytes((ushort)0x0401), 0, devmode, 2 + 64, 2);
				Array.Copy(BitConverter.GetBytes((ushort)220), 0, devmode, 2 + 68, 2);
				if (!string.IsNullOrEmpty(printerName))
				{
					byte[] device = Encoding.Unicode.GetBytes(printerName.Length > 31 ? printerName.Substring(0, 31) : printerName);
					Array.Copy(device, 0, devmode, 2, device.Length);
				}
			}
			uint fields = XlsBitConverter.ToUInt32(devmode, 2 + 72) & 0xFFFFFFF0u;
			if (!string.IsNullOrEmpty(paperName)) fields |= 0x00010000u;
			Array.Copy(BitConverter.GetBytes(fields + 0x0Fu), 0, devmode, 2 + 72, 4);
			Array.Copy(BitConverter.GetBytes((short)(h >= w ? 1 : 2)), 0, devmode, 2 + 76, 2);
			Array.Copy(BitConverter.GetBytes((short)256), 0, devmode, 2 + 78, 2);   // DMPAPER_USER
			Array.Copy(BitConverter.GetBytes(h), 0, devmode, 2 + 80, 2);
			Array.Copy(BitConverter.GetBytes(w), 0, devmode, 2 + 82, 2);
			if (!string.IsNullOrEmpty(paperName))
			{
				byte[] form = new byte[64];
				byte[] text = Encoding.Unicode.GetBytes(paperName.Length > 31 ? paperName.Substring(0, 31) : paperName);
				Array.Copy(text, form, text.Length);
				Array.Copy(form, 0, devmode, 2 + 102, 64);
			}
			sheet.printerSettings = devmode;
			sheet.paperSize = 32767;
			// fNoPls cleared: the PLS counts.
			sheet.setupFlags = (ushort)(sheet.setupFlags & ~0x0004);
		}

		/// <summary>
		/// The first table of a DataSet from the current cell on, one column per field: integers,
		/// numbers, dates as serial numbers, everything else (DBNull too) as text.
		/// </summary>
		internal void SetDataSource(object dataSource)
		{
			if (!IsValid()) return;
			if (dataSource == null) return;
			int xPos = book.area.X, yPos = book.area.Y;
			DataTable table = ((DataSet)dataSource).Tables[0];
			int cntRow = Math.Min(table.Rows.Count + yPos, MAX_ROW);
			int cntCol = Math.Min(table.Columns.Count + xPos, MAX_COL);
			for (int iRow = yPos; iRow < cntRow; iRow++)
			{
				for (int iCol = xPos; iCol < cntCol; iCol++)
				{
					object obj = table.Rows[iRow - yPos][iCol - xPos];
					if (obj == null) continue;
					object value;
					switch (Type.GetTypeCode(obj.GetType()))
					{
						case TypeCode.Byte:
						case TypeCode.SByte:
						case TypeCode.Int16:
						case TypeCode.UInt16:
						case TypeCode.Int32:
							value = Convert.ToInt32(obj);
							break;
						case TypeCode.UInt32:
						case TypeCode.Int64:
						case TypeCode.UInt64:
						case TypeCode.Single:
						case TypeCode.Double:
						case TypeCode.Decimal:
						case TypeCode.DateTime:
							double d = obj is DateTime ? ((DateTime)obj).ToOADate() : Convert.ToDouble(obj);
							if (double.IsInfinity(d) || double.IsNaN(d))
							{
								SetError(ErrorNo.IllegalValueTimes);
								return;
							}
							value = d;
							break;
						default:
							value = obj.ToString();
							break;
					}
					XlsCellData cell = book.Sheet.GetOrAddCell(iCol, iRow);
					cell.value = value;
					cell.formulaRecord = null;
					cell.formulaExtra = null;
				}
			}
		}

		#endregion

		#region validations, conditional formats, hyperlinks, charts

		List<XlsRecord> FeatureRecords(ushort id)
		{
			return book.Sheet.featureRecords.FindAll(r => r.id == id);
		}

		/// <summary>"A1" or "A1:B2" of a Ref8U / CellRangeAddress (rows, then columns).</summary>
		static string RangeText(byte[] data, int p)
		{
			int r1 = XlsBitConverter.ToUInt16(data, p), r2 = XlsBitConverter.ToUInt16(data, p + 2);
			int c1 = XlsBitConverter.ToUInt16(data, p + 4) & 0xFF, c2 = XlsBitConverter.ToUInt16(data, p + 6) & 0xFF;
			string first = XlsFormula.ColumnName(c1) + (r1 + 1);
			return r1 == r2 && c1 == c2 ? first : first + ":" + XlsFormula.ColumnName(c2) + (r2 + 1);
		}

		string FormulaText(byte[] rgce, int row, int col)
		{
			return XlsFormula.Decompile(rgce, row, col, book, new List<XlsRecord>()) ?? "";
		}

		internal int GetDataValidationCount()
		{
			return IsValid() ? FeatureRecords(XlsFile.DV).Count : 0;
		}

		static readonly DataValidationOperator[] dvOperators =
		{
			DataValidationOperator.Between, DataValidationOperator.NotBetween, DataValidationOperator.Equal, DataValidationOperator.NotEqual,
			DataValidationOperator.GreaterThan, DataValidationOperator.LessThan, DataValidationOperator.GreaterThanOrEqual, DataValidationOperator.LessThanOrEqual,
		};

		/// <summary>
		/// The index-th DV record of the sheet as the xlsx engine reports a dataValidation: a list
		/// gives its items (of the text, or the values of the cells it refers to), a custom rule its
		/// formula, the others min / max when their formulas are numbers (else data).
		/// </summary>
		internal DataValidation GetDataValidation(int index)
		{
			if (!IsValid()) return null;
			List<XlsRecord> records = FeatureRecords(XlsFile.DV);
			if (index < 0 || index >= records.Count) return null;
			byte[] data = records[index].data;
			DataValidation dv = new DataValidation();
			uint flags = XlsBitConverter.ToUInt32(data, 0);
			dv.type = (DataValidationType)(flags & 0x0F);
			dv._operator = dvOperators[(flags >> 20) & 0x07];
			dv.allowBlank = (flags & 0x100) != 0 ? 1 : 0;
			dv.showInputMessage = (flags & 0x40000) != 0 ? 1 : 0;
			dv.showErrorMessage = (flags & 0x80000) != 0 ? 1 : 0;
			int p = 4;
			string[] texts = new string[4];
			for (int i = 0; i < 4; i++)
			{
				texts[i] = XlsFile.ReadString(data, ref p, true);
				// An empty text is stored as one NUL character.
				if (texts[i] == "\0") texts[i] = null;
			}
			dv.promptTitle = texts[0];
			dv.errorTitle = texts[1];
			dv.prompt = texts[2];
			dv.error = texts[3];
			byte[][] formulas = new byte[2][];
			for (int i = 0; i < 2; i++)
			{
				int cce = XlsBitConverter.ToUInt16(data, p);
				formulas[i] = new byte[cce];
				Array.Copy(data, p + 4, formulas[i], 0, cce);
				p += 4 + cce;
			}
			int cref = XlsBitConverter.ToUInt16(data, p);
			dv.cellPositions = new CellPositionCollection();
			int row = 0, col = 0;
			for (int i = 0; i < cref; i++)
			{
				if (i == 0)
				{
					row = XlsBitConverter.ToUInt16(data, p + 2);
					col = XlsBitConverter.ToUInt16(data, p + 6);
				}
				dv.cellPositions.Add(new CellPosition(RangeText(data, p + 2 + 8 * i)));
			}
			string formula1 = formulas[0].Length > 0 ? FormulaText(formulas[0], row, col) : null;
			string formula2 = formulas[1].Length > 0 ? FormulaText(formulas[1], row, col) : null;
			switch (dv.type)
			{
				case DataValidationType.List:
					if (formula1 == null) break;
					if (formulas[0][0] == 0x17)
					{
						// The items of a list given as text are separated by NUL characters.
						dv.data = formula1.Substring(1, formula1.Length - 2).Replace("\"\"", "\"").Split('\0');
					}
					else
					{
						List<string> items = new List<string>();
						Rectangle rc;
						List<Rectangle> areas = new List<Rectangle>();
						if (ParseArea(formula1, out rc))
						{
							areas.Add(rc);
						}
						else
						{
							Rectangle[] named = NameRangePos(formula1);
							if (named != null)
							{
								foreach (Rectangle r in named)
								{
									if (r.X < 0 && r.Y < 0) continue;
									areas.Add(new Rectangle(r.X, r.Y, (r.Width < 0 ? r.X : r.Width) - r.X + 1, (r.Height < 0 ? r.Y : r.Height) - r.Y + 1));
								}
							}
						}
						foreach (Rectangle area in areas)
							for (int y = area.Y; y < area.Bottom; y++)
								for (int x = area.X; x < area.Right; x++)
								{
									XlsCellData cell = book.Sheet.GetCell(x, y);
									if (cell != null && cell.value != null) items.Add(cell.value.ToString());
								}
						dv.data = items.ToArray();
					}
					break;
				case DataValidationType.Custom:
					if (formula1 != null) dv.data = new[] { formula1 };
					break;
				default:
					double value;
					if (formula1 != null)
					{
						if (double.TryParse(formula1, out value)) dv.min = value; else dv.data = new[] { formula1 };
					}
					if (formula2 != null)
					{
						if (double.TryParse(formula2, out value)) dv.max = value;
						else if (dv.data != null) dv.data = new[] { formula1, formula2 };
						else dv.data = new[] { formula2 };
					}
					break;
			}
			return dv;
		}

		/// <summary>Number of CFHEADER records (blocks of conditional formats) of the sheet.</summary>
		internal int GetConditionalFormattingCount()
		{
			return IsValid() ? FeatureRecords(XlsFile.CFHEADER).Count : 0;
		}

		/// <summary>ST_ConditionalFormattingOperatorType index of the CF comparison operators 1-8.</summary>
		static readonly int[] cfOperators = { -1, 6, 7, 2, 3, 5, 0, 4, 1 };

		/// <summary>
		/// The index-th block: its areas and its CF rules (cell value rules as cellIs with their
		/// operator, formula rules as expression), numbered in sheet order as their priority;
		/// the bold, italic and strike-out of the rule's font go to dxf.
		/// </summary>
		internal ConditionalFormatting GetConditionalFormatting(int index)
		{
			if (!IsValid()) return null;
			List<XlsRecord> records = book.Sheet.featureRecords;
			int block = -1, priority = 0;
			ConditionalFormatting result = null;
			int row = 0, col = 0;
			foreach (XlsRecord rec in records)
			{
				if (rec.id == XlsFile.CFHEADER)
				{
					block++;
					if (block == index)
					{
						result = new ConditionalFormatting();
						byte[] data = rec.data;
						int cref = XlsBitConverter.ToUInt16(data, 12);
						for (int i = 0; i < cref; i++)
							result.cellPositions.Add(new CellPosition(RangeText(data, 14 + 8 * i)));
						row = XlsBitConverter.ToUInt16(data, 4);
						col = XlsBitConverter.ToUInt16(data, 8);
					}
					else if (block > index)
					{
						break;
					}
				}
				else if (rec.id == XlsFile.CF && block >= 0)
				{
					priority++;
					if (block == index) result.cfRules.Add(ReadCfRule(rec.data, priority, row, col));
				}
			}
			return result;
		}

		ConditionalFormattingRule ReadCfRule(byte[] data, int priority, int row, int col)
		{
			ConditionalFormattingRule rule = new ConditionalFormattingRule();
			byte ct = data[0], cp = data[1];
			rule.type = ct == 1 ? 1 : 0;
			rule._operator = ct == 1 && cp < cfOperators.Length ? cfOperators[cp] : -1;
			rule.priority = priority;
			rule.stopIfTrue = -1;
			rule.rank = -1;
			rule.stdDev = -1;
			rule.timePeriod = string.Empty;
			rule.text = string.Empty;
			rule.aboveAverage = true;
			int cce1 = XlsBitConverter.ToUInt16(data, 2), cce2 = XlsBitConverter.ToUInt16(data, 4);
			// DXFN: 6 bytes of flags, then the number, font, alignment, border, pattern and
			// protection blocks that the flags say are there.
			uint flags = XlsBitConverter.ToUInt32(data, 6);
			ushort flags2 = XlsBitConverter.ToUInt16(data, 10);
			int p = 12;
			rule.dxf = new Formatting();
			if ((flags & (1u << 25)) != 0) p += (flags2 & 0x01) != 0 ? XlsBitConverter.ToUInt16(data, p) : 2;
			if ((flags & (1u << 26)) != 0)
			{
				uint ts = XlsBitConverter.ToUInt32(data, p + 68), tsNinch = XlsBitConverter.ToUInt32(data, p + 88);
				if (XlsBitConverter.ToUInt32(data, p + 100) == 0) rule.dxf.b = XlsBitConverter.ToUInt16(data, p + 72) >= 700 ? 1 : 0;
				if ((tsNinch & 0x02) == 0) rule.dxf.i = (ts & 0x02) != 0 ? 1 : 0;
				if ((tsNinch & 0x80) == 0) rule.dxf.strike = (ts & 0x80) != 0 ? 1 : 0;
				p += 118;
			}
			if ((flags & (1u << 27)) != 0) p += 8;
			if ((flags & (1u << 28)) != 0) p += 8;
			if ((flags & (1u << 29)) != 0) p += 4;
			if ((flags & (1u << 30)) != 0) p += 2;
			List<string> formulas = new List<string>();
			foreach (int cce in new[] { cce1, cce2 })
			{
				if (cce == 0) continue;
				byte[] rgce = new byte[Math.Min(cce, data.Length - p)];
				Array.Copy(data, p, rgce, 0, rgce.Length);
				formulas.Add(FormulaText(rgce, row, col));
				p += cce;
			}
			rule.formula = formulas.ToArray();
			return rule;
		}

		internal int GetHyperlinkCount()
		{
			return IsValid() ? FeatureRecords(XlsFile.HLINK).Count : 0;
		}

		/// <summary>
		/// The index-th HLINK of the sheet: its cells and its target (a URL, or a file path); null
		/// for a link only to a place in the book, as the xlsx engine gives null for a link
		/// without a relationship.
		/// </summary>
		internal Hyperlink GetHyperlink(int index)
		{
			if (!IsValid()) return null;
			List<XlsRecord> records = FeatureRecords(XlsFile.HLINK);
			if (index < 0 || index >= records.Count) return null;
			byte[] data = records[index].data;
			try
			{
				uint flags = XlsBitConverter.ToUInt32(data, 28);
				int p = 32;
				Func<string> hyperlinkString = () =>
				{
					int cch = XlsBitConverter.ToInt32(data, p);
					string s = Encoding.Unicode.GetString(data, p + 4, cch * 2).TrimEnd('\0');
					p += 4 + cch * 2;
					return s;
				};
				if ((flags & 0x14) == 0x14) hyperlinkString();    // display name
				if ((flags & 0x80) != 0) hyperlinkString();       // target frame
				if ((flags & 0x01) == 0) return null;
				string target;
				if ((flags & 0x100) != 0)
				{
					target = hyperlinkString();
				}
				else
				{
					Guid clsid = new Guid(Slice(data, p, 16));
					p += 16;
					if (clsid == new Guid("79EAC9E0-BAF9-11CE-8C82-00AA004BA90B"))
					{
						int length = XlsBitConverter.ToInt32(data, p);
						target = Encoding.Unicode.GetString(data, p + 4, length).Split('\0')[0];
					}
					else if (clsid == new Guid("00000303-0000-0000-C000-000000000046"))
					{
						int cAnti = XlsBitConverter.ToUInt16(data, p);
						int ansiLength = XlsBitConverter.ToInt32(data, p + 2);
						target = Encoding.Default.GetString(data, p + 6, ansiLength).TrimEnd('\0');
						int q = p + 6 + ansiLength + 2 + 2 + 16 + 4;
						if (XlsBitConverter.ToInt32(data, q) > 0)
						{
							int bytes = XlsBitConverter.ToInt32(data, q + 4);
							target = Encoding.Unicode.GetString(data, q + 10, bytes);
						}
						for (int i = 0; i < cAnti; i++) target = "..\\" + target;
					}
					else
					{
						return null;
					}
				}
				Hyperlink hyperlink = new Hyperlink();
				hyperlink.cellPosition = new CellPosition(RangeText(new byte[] { data[0], data[1], data[2], data[3], data[4], data[5], data[6], data[7] }, 0));
				hyperlink.hyperlink = target;
				return hyperlink;
			}
			catch (ArgumentException)
			{
				return null;
			}
			catch (IndexOutOfRangeException)
			{
				return null;
			}
		}

		static byte[] Slice(byte[] data, int start, int length)
		{
			byte[] r = new byte[length];
			Array.Copy(data, start, r, 0, length);
			return r;
		}

		internal int GetChartCount()
		{
			return IsValid() ? book.Sheet.charts.Count : 0;
		}

		/// <summary>
		/// The chart at pos (an embedded chart of the sheet as read): its title, and its series
		/// with their names and the chart type of their chart group. Position and drawing
		/// properties are not read from xls charts. chartData stays as it is when there is no
		/// chart at pos.
		/// </summary>
		internal void GetChartData(int pos, ref ChartData chartData, int resolution)
		{
			if (!IsValid()) return;
			if (pos < 0 || pos >= book.Sheet.charts.Count) return;
			if (chartData == null) chartData = new ChartData();
			List<XlsRecord> records = book.Sheet.charts[pos];
			var plotArea = new JalvoRia.Charting.Properties.PlotArea();
			plotArea.series = new List<JalvoRia.Charting.Properties.Series>();
			JalvoRia.Charting.Properties.ChartType chartType = JalvoRia.Charting.Properties.ChartType.Column;
			// Series (0x1003) come first, each with its SERIESTEXT (0x100D) inside BEGIN / END;
			// the TEXT (0x1025) of the title is linked by OBJECTLINK (0x1027) with wLinkObj 1.
			int depth = 0, seriesDepth = -1, textDepth = -1;
			string text = null;
			bool titleText = false;
			JalvoRia.Charting.Properties.Series current = null;
			foreach (XlsRecord rec in records)
			{
				switch (rec.id)
				{
					case 0x1033: depth++; break;   // BEGIN
					case 0x1034:                   // END
						depth--;
						if (depth == textDepth)
						{
							if (titleText && text != null)
							{
								chartData.chartTitle = new JalvoRia.Charting.Properties.ChartTitle();
								chartData.chartTitle.text = text;
							}
							textDepth = -1;
						}
						if (depth == seriesDepth) { seriesDepth = -1; current = null; }
						break;
					case 0x1003:                   // SERIES
						current = new JalvoRia.Charting.Properties.Series();
						plotArea.series.Add(current);
						seriesDepth = depth;
						break;
					case 0x1025:                   // TEXT
						textDepth = depth;
						text = null;
						titleText = false;
						break;
					case 0x1027:                   // OBJECTLINK
						if (textDepth >= 0 && XlsBitConverter.ToUInt16(rec.data, 0) == 1) titleText = true;
						break;
					case 0x100D:                   // SERIESTEXT
						{
							int cch = rec.data[2];
							bool high = (rec.data[3] & 0x01) != 0;
							string s = high ? Encoding.Unicode.GetString(rec.data, 4, cch * 2) : Encoding.GetEncoding(28591).GetString(rec.data, 4, cch);
							if (textDepth >= 0) text = s;
							else if (current != null) current.text = s;
						}
						break;
					case 0x1017: chartType = (rec.data[4] & 0x01) != 0 ? JalvoRia.Charting.Properties.ChartType.Bar : JalvoRia.Charting.Properties.ChartType.Column; break;
					case 0x1018: chartType = JalvoRia.Charting.Properties.ChartType.Line; break;
					case 0x1019: chartType = rec.data.Length >= 4 && XlsBitConverter.ToUInt16(rec.data, 2) > 0 ? JalvoRia.Charting.Properties.ChartType.Doughnut : JalvoRia.Charting.Properties.ChartType.Pie; break;
					case 0x101A: chartType = JalvoRia.Charting.Properties.ChartType.Area; break;
					case 0x101B: chartType = JalvoRia.Charting.Properties.ChartType.Scatter; break;
					case 0x103E: chartType = JalvoRia.Charting.Properties.ChartType.Radar; break;
				}
			}
			foreach (var series in plotArea.series) series.chartType = chartType;
			chartData.plotArea = plotArea;
			chartData.resolution = resolution;
		}

		#endregion
	}
}
