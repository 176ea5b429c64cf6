/*
 * Turns BIFF8 formula tokens back into formula text by walking the tokens with a stack of text
 * pieces. Operands push their text, and operators pop two pieces and push them joined. Function
 * tokens pop their arguments, and tExp switches to the tokens of the shared formula found among
 * the extra records. References are written in A1 style through Ref, Area, CellText and
 * ColumnName, while sheet and name tokens look up EXTERNSHEET and NAME records in
 * book.nameRecords. The functions and fixedArgs tables also serve Compile, so a new entry changes
 * both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Turns the parsed tokens (rgce) of a BIFF8 formula back into its text, e.g. "SUM(A1:B2)*2".
	/// Returns null for tokens or functions it does not know.
	/// </summary>
	internal static partial class XlsFormula
	{
		/// <summary>Names of the built-in functions by their index (iftab); the common ones.</summary>
		static readonly Dictionary<int, string> functions = new Dictionary<int, string>
		{
			{ 0, "COUNT" }, { 1, "IF" }, { 2, "ISNA" }, { 3, "ISERROR" }, { 4, "SUM" }, { 5, "AVERAGE" }, { 6, "MIN" },
			{ 7, "MAX" }, { 8, "ROW" }, { 9, "COLUMN" }, { 10, "NA" }, { 11, "NPV" }, { 12, "STDEV" }, { 13, "DOLLAR" },
			{ 14, "FIXED" }, { 15, "SIN" }, { 16, "COS" }, { 17, "TAN" }, { 18, "ATAN" }, { 19, "PI" }, { 20, "SQRT" },
			{ 21, "EXP" }, { 22, "LN" }, { 23, "LOG10" }, { 24, "ABS" }, { 25, "INT" }, { 26, "SIGN" }, { 27, "ROUND" },
			{ 28, "LOOKUP" }, { 29, "INDEX" }, { 30, "REPT" }, { 31, "MID" }, { 32, "LEN" }, { 33, "VALUE" },
			{ 34, "TRUE" }, { 35, "FALSE" }, { 36, "AND" }, { 37, "OR" }, { 38, "NOT" }, { 39, "MOD" }, { 48, "TEXT" },
			{ 56, "PV" }, { 57, "FV" }, { 58, "NPER" }, { 59, "PMT" }, { 60, "RATE" }, { 63, "RAND" }, { 64, "MATCH" },
			{ 65, "DATE" }, { 66, "TIME" }, { 67, "DAY" }, { 68, "MONTH" }, { 69, "YEAR" }, { 70, "WEEKDAY" },
			{ 71, "HOUR" }, { 72, "MINUTE" }, { 73, "SECOND" }, { 74, "NOW" }, { 76, "ROWS" }, { 77, "COLUMNS" },
			{ 78, "OFFSET" }, { 82, "SEARCH" }, { 83, "TRANSPOSE" }, { 86, "TYPE" }, { 97, "ATAN2" }, { 98, "ASIN" },
			{ 99, "ACOS" }, { 100, "CHOOSE" }, { 101, "HLOOKUP" }, { 102, "VLOOKUP" }, { 105, "ISREF" }, { 109, "LOG" },
			{ 111, "CHAR" }, { 112, "LOWER" }, { 113, "UPPER" }, { 114, "PROPER" }, { 115, "LEFT" }, { 116, "RIGHT" },
			{ 117, "EXACT" }, { 118, "TRIM" }, { 119, "REPLACE" }, { 120, "SUBSTITUTE" }, { 121, "CODE" },
			{ 124, "FIND" }, { 125, "CELL" }, { 126, "ISERR" }, { 127, "ISTEXT" }, { 128, "ISNUMBER" },
			{ 129, "ISBLANK" }, { 130, "T" }, { 131, "N" }, { 140, "DATEVALUE" }, { 141, "TIMEVALUE" },
			{ 148, "INDIRECT" }, { 162, "CLEAN" }, { 169, "COUNTA" }, { 183, "PRODUCT" }, { 184, "FACT" },
			{ 190, "ISNONTEXT" }, { 197, "TRUNC" }, { 198, "ISLOGICAL" }, { 212, "ROUNDUP" }, { 213, "ROUNDDOWN" },
			{ 216, "RANK" }, { 219, "ADDRESS" }, { 220, "DAYS360" }, { 221, "TODAY" }, { 227, "MEDIAN" },
			{ 228, "SUMPRODUCT" }, { 285, "FLOOR" }, { 288, "CEILING" }, { 336, "CONCATENATE" }, { 337, "POWER" },
			{ 342, "RADIANS" }, { 343, "DEGREES" }, { 344, "SUBTOTAL" }, { 345, "SUMIF" }, { 346, "COUNTIF" },
			{ 347, "COUNTBLANK" }, { 354, "ROMAN" }, { 359, "HYPERLINK" }, { 361, "AVERAGEA" }, { 362, "MAXA" },
			{ 363, "MINA" },
		};

		/// <summary>Fixed argument counts of the functions tFunc calls.</summary>
		static readonly Dictionary<int, int> fixedArgs = new Dictionary<int, int>
		{
			{ 2, 1 }, { 3, 1 }, { 8, 1 }, { 9, 1 }, { 10, 0 }, { 15, 1 }, { 16, 1 }, { 17, 1 }, { 18, 1 }, { 19, 0 },
			{ 20, 1 }, { 21, 1 }, { 22, 1 }, { 23, 1 }, { 24, 1 }, { 25, 1 }, { 26, 1 }, { 27, 2 }, { 30, 2 },
			{ 31, 3 }, { 32, 1 }, { 33, 1 }, { 34, 0 }, { 35, 0 }, { 38, 1 }, { 39, 2 }, { 48, 2 }, { 63, 0 },
			{ 65, 3 }, { 66, 3 }, { 67, 1 }, { 68, 1 }, { 69, 1 }, { 71, 1 }, { 72, 1 }, { 73, 1 }, { 74, 0 },
			{ 76, 1 }, { 77, 1 }, { 83, 1 }, { 86, 1 }, { 97, 2 }, { 98, 1 }, { 99, 1 }, { 105, 1 }, { 111, 1 },
			{ 112, 1 }, { 113, 1 }, { 114, 1 }, { 117, 2 }, { 118, 1 }, { 119, 4 }, { 121, 1 }, { 126, 1 },
			{ 127, 1 }, { 128, 1 }, { 129, 1 }, { 130, 1 }, { 131, 1 }, { 140, 1 }, { 141, 1 }, { 162, 1 },
			{ 184, 1 }, { 190, 1 }, { 198, 1 }, { 212, 2 }, { 213, 2 }, { 220, 2 }, { 221, 0 }, { 285, 2 },
			{ 288, 2 }, { 337, 2 }, { 342, 1 }, { 343, 1 }, { 346, 2 }, { 347, 1 },
		};

		/// <summary>
		/// Indexed by the base ptg, 0x03 through 0x11; the first three slots stay null because
		/// those ptgs are not operators. The last three are intersection (space), union (comma) and
		/// range (colon), so tAdd 0x03 gives "+".
		/// </summary>
		static readonly string[] binaryOperators = { null, null, null, "+", "-", "*", "/", "^", "&", "<", "<=", "=", ">=", ">", "<>", " ", ",", ":" };

		/// <summary>
		/// Text of the formula of the cell at (row, col), without the leading '='; rgce of a shared
		/// formula (tRefN / tAreaN) is read relative to that cell.
		/// </summary>
		internal static string Decompile(byte[] rgce, int row, int col, XlsBookInfo book, List<XlsRecord> extra)
		{
			// Each entry is the text of one finished subexpression; a well-formed rgce leaves
			// exactly one.
			Stack<string> stack = new Stack<string>();
			int p = 0;
			try
			{
				while (p < rgce.Length)
				{
					byte ptg = rgce[p++];
					// Operand ptgs carry a class in bits 5 and 6, which is folded away here: 0x44
					// gives (0x04)|0x20 = 0x24 and 0x5A gives 0x3A, so tRef in any class shares
					// one case.
					int baseType = ptg < 0x20 ? ptg : (ptg & 0x1F) | 0x20;
					switch (baseType)
					{
						case 0x01:   // tExp: the shared formula this cell belongs to
							{
								foreach (XlsRecord rec in extra)
								{
									if (rec.id == XlsFile.SHRFMLA)
									{
										// In SHRFMLA data the token length sits at offset 8 and
										// the tokens start at 10; only the first SHRFMLA in extra
										// is used, and the recursion gets an empty list so a
										// nested tExp returns null.
										int cce = XlsBitConverter.ToUInt16(rec.data, 8);
										byte[] shared = new byte[cce];
										Array.Copy(rec.data, 10, shared, 0, cce);
										return Decompile(shared, row, col, book, new List<XlsRecord>());
									}
								}
								return null;
							}
						case 0x03: case 0x04: case 0x05: case 0x06: case 0x07: case 0x08: case 0x09: case 0x0A:
						case 0x0B: case 0x0C: case 0x0D: case 0x0E: case 0x0F: case 0x10: case 0x11:
							{
								// The right operand is popped first because in reverse Polish
								// order the left one was pushed earlier; an empty stack throws and
								// ends as null.
								string right = stack.Pop(), left = stack.Pop();
								stack.Push(left + binaryOperators[baseType] + right);
							}
							break;
						case 0x12: stack.Push("+" + stack.Pop()); break;
						case 0x13: stack.Push("-" + stack.Pop()); break;
						case 0x14: stack.Push(stack.Pop() + "%"); break;
						case 0x15: stack.Push("(" + stack.Pop() + ")"); break;
						// tMissArg becomes an empty piece, so IF(A1,,2) keeps its blank argument
						// after the join.
						case 0x16: stack.Push(""); break;
						case 0x17:
							{
								int cch = rgce[p++];
								bool high = (rgce[p++] & 0x01) != 0;
								// cch counts characters; with flag bit 0 set they are UTF-16LE at
								// two bytes each, otherwise Latin-1 at one byte each, and embedded
								// quotes are doubled for the formula text.
								string s = high ? Encoding.Unicode.GetString(rgce, p, cch * 2) : Encoding.GetEncoding(28591).GetString(rgce, p, cch);
								p += high ? cch * 2 : cch;
								stack.Push("\"" + s.Replace("\"", "\"\"") + "\"");
							}
							break;
						case 0x19:   // tAttr
							{
								byte grbit = rgce[p];
								ushort w = XlsBitConverter.ToUInt16(rgce, p + 1);
								p += 3;
								// tAttr has a flag byte and a 16-bit word; a choose attribute is
								// followed by w+1 two-byte jump offsets, and the sum attribute
								// wraps the single operand as SUM(...). The remaining attribute
								// kinds add no text.
								if ((grbit & 0x04) != 0) p += (w + 1) * 2;        // tAttrChoose jump table
								if ((grbit & 0x10) != 0) stack.Push("SUM(" + stack.Pop() + ")");
							}
							break;
						case 0x1C: stack.Push(new XlsErrorValue(rgce[p++]).ToString()); break;
						case 0x1D: stack.Push(rgce[p++] != 0 ? "TRUE" : "FALSE"); break;
						// tInt is an unsigned 16-bit value; tNum below is an 8-byte double printed
						// with "R" so that it reads back unchanged.
						case 0x1E: stack.Push(XlsBitConverter.ToUInt16(rgce, p).ToString(CultureInfo.InvariantCulture)); p += 2; break;
						case 0x1F: stack.Push(BitConverter.ToDouble(rgce, p).ToString("R", CultureInfo.InvariantCulture)); p += 8; break;
						case 0x21:   // tFunc
						case 0x22:   // tFuncVar
							{
								int args;
								int iftab;
								if (baseType == 0x21)
								{
									iftab = XlsBitConverter.ToUInt16(rgce, p);
									p += 2;
									// tFunc stores no argument count, so a function missing from
									// fixedArgs cannot be shown.
									if (!fixedArgs.TryGetValue(iftab, out args)) return null;
								}
								else
								{
									// tFuncVar keeps the count in the low 7 bits of its first byte
									// and the function index in the low 15 bits of the following
									// word.
									args = rgce[p] & 0x7F;
									iftab = XlsBitConverter.ToUInt16(rgce, p + 1) & 0x7FFF;
									p += 3;
								}
								string name;
								if (!functions.TryGetValue(iftab, out name)) return null;
								string[] list = new string[args];
								// Arguments are popped last to first so that list keeps their
								// written order.
								for (int i = args - 1; i >= 0; i--) list[i] = stack.Pop();
								stack.Push(name + "(" + string.Join(",", list) + ")");
							}
							break;
						case 0x23:   // tName
							{
								string name = NameText(book, XlsBitConverter.ToUInt16(rgce, p));
								if (name == null) return null;
								stack.Push(name);
								// After the ptg come the 2-byte name index and two more bytes,
								// which Compile writes as zero.
								p += 4;
							}
							break;
						case 0x24: stack.Push(Ref(rgce, p, row, col, false)); p += 4; break;
						// tRefN and tAreaN, the shared-formula forms, hold offsets from (row, col)
						// in their relative parts.
						case 0x2C: stack.Push(Ref(rgce, p, row, col, true)); p += 4; break;
						case 0x25: stack.Push(Area(rgce, p, row, col, false)); p += 8; break;
						case 0x2D: stack.Push(Area(rgce, p, row, col, true)); p += 8; break;
						// tRefErr and tAreaErr keep their 4- or 8-byte bodies but show only #REF!.
						case 0x2A: stack.Push("#REF!"); p += 4; break;
						case 0x2B: stack.Push("#REF!"); p += 8; break;
						case 0x3A:
						case 0x3B:
						case 0x3C:
						case 0x3D:
							{
								// 3D tokens put a 2-byte EXTERNSHEET index in front of the same
								// body as the plain tokens.
								string sheet = SheetText(book, XlsBitConverter.ToUInt16(rgce, p));
								if (sheet == null) return null;
								p += 2;
								if (baseType == 0x3A) { stack.Push(sheet + "!" + Ref(rgce, p, row, col, false)); p += 4; }
								else if (baseType == 0x3B) { stack.Push(sheet + "!" + Area(rgce, p, row, col, false)); p += 8; }
								else if (baseType == 0x3C) { stack.Push(sheet + "!#REF!"); p += 4; }
								else { stack.Push(sheet + "!#REF!"); p += 8; }
							}
							break;
						// These tokens only announce a subexpression; their reserved bytes and
						// length are stepped over, and the tokens that follow are decoded as
						// usual.
						case 0x26: case 0x27: p += 6; break;     // tMemArea, tMemErr: the subexpression follows
						case 0x29: p += 2; break;                 // tMemFunc
						default:
							return null;
					}
				}
				// Anything other than one piece left means the tokens did not balance, so no text
				// is given.
				return stack.Count == 1 ? stack.Pop() : null;
			}
			catch (InvalidOperationException)
			{
				// An empty stack, a read past the end of rgce, or a bad range in the encoders all
				// make the formula unreadable rather than an error.
				return null;
			}
			catch (IndexOutOfRangeException)
			{
				return null;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>
		/// A cell reference; relative parts get no $. With relative true (tRefN) the relative parts
		/// are offsets from the cell: a signed row and a signed 8-bit column.
		/// </summary>
		static string Ref(byte[] rgce, int p, int row, int col, bool relative)
		{
			// rw is the 0-based row; c holds the column in its low 8 bits and the relative flags
			// in bits 14 and 15.
			int rw = XlsBitConverter.ToUInt16(rgce, p);
			int c = XlsBitConverter.ToUInt16(rgce, p + 2);
			return CellText(rw, c, row, col, relative);
		}

		static string Area(byte[] rgce, int p, int row, int col, bool relative)
		{
			int rw1 = XlsBitConverter.ToUInt16(rgce, p), rw2 = XlsBitConverter.ToUInt16(rgce, p + 2);
			int c1 = XlsBitConverter.ToUInt16(rgce, p + 4), c2 = XlsBitConverter.ToUInt16(rgce, p + 6);
			return CellText(rw1, c1, row, col, relative) + ":" + CellText(rw2, c2, row, col, relative);
		}

		static string CellText(int rw, int c, int row, int col, bool relative)
		{
			// For tRefN the offsets wrap: at 0-based row 5 an rw of 0xFFFF is -1, giving row 4 and
			// text "5"; at column 2 an x of 0xFF is -1, giving column 1 and text "B".
			bool rowRel = (c & 0x8000) != 0, colRel = (c & 0x4000) != 0;
			int x = c & 0xFF;
			if (relative)
			{
				if (rowRel) rw = (row + (short)rw) & 0xFFFF;
				if (colRel) x = (col + (sbyte)(byte)x) & 0xFF;
			}
			return (colRel ? "" : "$") + ColumnName(x) + (rowRel ? "" : "$") + (rw + 1).ToString(CultureInfo.InvariantCulture);
		}

		internal static string ColumnName(int x)
		{
			string name = "";
			// Bijective base 26 on the 0-based column: x 27 becomes 28, then 27 % 26 gives 'B', x
			// becomes 1, then 0 % 26 gives 'A', which yields "AB".
			for (x++; x > 0; x = (x - 1) / 26)
				name = (char)('A' + (x - 1) % 26) + name;
			return name;
		}

		static string SheetText(XlsBookInfo book, int ixti)
		{
			// Only the first EXTERNSHEET record is read, and only itabFirst of the entry is used;
			// an index past its entries or a sheet past book.sheets gives null.
			foreach (XlsRecord rec in book.nameRecords)
			{
				if (rec.id != XlsFile.EXTERNSHEET) continue;
				EXTERNSHEET ext = new EXTERNSHEET(rec.data);
				if (ixti >= ext.rgXTI.Length) return null;
				int itab = ext.rgXTI[ixti].itabFirst;
				if (itab >= book.sheets.Count) return null;
				string name = book.sheets[itab].name;
				bool plain = true;
				// A name containing anything other than letters, digits or '_' is quoted, with its
				// quotes doubled, which is the form Compile reads back.
				foreach (char ch in name) if (!char.IsLetterOrDigit(ch) && ch != '_') plain = false;
				return plain ? name : "'" + name.Replace("'", "''") + "'";
			}
			return null;
		}

		static string NameText(XlsBookInfo book, int index)
		{
			int n = 0;
			foreach (XlsRecord rec in book.nameRecords)
			{
				// index is one-based and counts NAME records only, in the order they appear in
				// nameRecords.
				if (rec.id != XlsFile.NAME || ++n != index) continue;
				NAME name = new NAME(rec.data);
				// Built-in names (fBuiltin, bit 5) are stored as one code byte.
				if ((name.grbit & 0x20) != 0) return null;
				int cch = name.cch;
				if (name.rgch.Length < 1) return null;
				// The first byte of rgch holds the option flags, where bit 0 means UTF-16, and the
				// characters start at byte 1.
				bool high = (name.rgch[0] & 0x01) != 0;
				return high ? Encoding.Unicode.GetString(name.rgch, 1, cch * 2) : Encoding.GetEncoding(28591).GetString(name.rgch, 1, cch);
			}
			return null;
		}
	}
}
