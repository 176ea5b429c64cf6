using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Formula text to BIFF8 parsed tokens (rgce), the reverse of Decompile; and the walk over
	/// the tokens that moves cell references when rows or columns are inserted or deleted.
	/// </summary>
	internal static partial class XlsFormula
	{
		/// <summary>
		/// Tokens of formula (with or without the leading '='), or null when the text is no formula
		/// this compiler can write: numbers, strings, TRUE / FALSE, error values, cell and area
		/// references (with $ and with a sheet name), the operators by Excel's precedence,
		/// parentheses, the functions of the function table, and the book's defined names.
		/// getIxti gives the EXTERNSHEET index of a sheet number; nameIndex the one-based NAME
		/// index of a name (0 when unknown).
		/// </summary>
		internal static byte[] Compile(string formula, XlsBookInfo book, Func<int, int> getIxti, Func<string, int> nameIndex)
		{
			if (string.IsNullOrEmpty(formula)) return null;
			if (formula[0] == '=') formula = formula.Substring(1);
			Compiler compiler = new Compiler(formula, book, getIxti, nameIndex);
			try
			{
				compiler.Expression();
				compiler.SkipSpaces();
				if (compiler.pos != formula.Length) return null;
				return compiler.output.ToArray();
			}
			catch (FormatException)
			{
				return null;
			}
		}

		/// <summary>Recursive descent over the text, writing tokens in reverse Polish order.</summary>
		class Compiler
		{
			readonly string text;
			readonly XlsBookInfo book;
			readonly Func<int, int> getIxti;
			readonly Func<string, int> nameIndex;
			internal int pos;
			internal MemoryStream output = new MemoryStream();

			internal Compiler(string text, XlsBookInfo book, Func<int, int> getIxti, Func<string, int> nameIndex)
			{
				this.text = text;
				this.book = book;
				this.getIxti = getIxti;
				this.nameIndex = nameIndex;
			}

			static Exception Fail()
			{
				return new FormatException();
			}

			internal void SkipSpaces()
			{
				while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
			}

			bool Take(string s)
			{
				SkipSpaces();
				if (string.CompareOrdinal(text, pos, s, 0, s.Length) != 0) return false;
				pos += s.Length;
				return true;
			}

			void Emit(params byte[] bytes)
			{
				output.Write(bytes, 0, bytes.Length);
			}

			void Emit16(int v)
			{
				Emit((byte)v, (byte)(v >> 8));
			}

			// Comparison operators are the loosest, then &, + -, * /, ^, %, and unary signs.
			internal void Expression()
			{
				Concat();
				while (true)
				{
					byte op;
					if (Take("<>")) op = 0x0E;
					else if (Take("<=")) op = 0x0A;
					else if (Take(">=")) op = 0x0C;
					else if (Take("<")) op = 0x09;
					else if (Take(">")) op = 0x0D;
					else if (Take("=")) op = 0x0B;
					else return;
					Concat();
					Emit(op);
				}
			}

			void Concat()
			{
				Additive();
				while (Take("&"))
				{
					Additive();
					Emit(0x08);
				}
			}

			void Additive()
			{
				Term();
				while (true)
				{
					byte op;
					if (Take("+")) op = 0x03;
					else if (Take("-")) op = 0x04;
					else return;
					Term();
					Emit(op);
				}
			}

			void Term()
			{
				Power();
				while (true)
				{
					byte op;
					if (Take("*")) op = 0x05;
					else if (Take("/")) op = 0x06;
					else return;
					Power();
					Emit(op);
				}
			}

			void Power()
			{
				Percent();
				while (Take("^"))
				{
					Percent();
					Emit(0x07);
				}
			}

			void Percent()
			{
				Unary();
				while (Take("%")) Emit(0x14);
			}

			void Unary()
			{
				if (Take("-"))
				{
					Unary();
					Emit(0x13);
				}
				else if (Take("+"))
				{
					Unary();
					Emit(0x12);
				}
				else
				{
					Primary();
				}
			}

			void Primary()
			{
				SkipSpaces();
				if (pos >= text.Length) throw Fail();
				char c = text[pos];
				if (c == '(')
				{
					pos++;
					Expression();
					if (!Take(")")) throw Fail();
					Emit(0x15);
					return;
				}
				if (c == '"')
				{
					StringLiteral();
					return;
				}
				if (c == '#')
				{
					ErrorLiteral();
					return;
				}
				if (c == '\'')
				{
					// 'Sheet name'!A1
					int end = pos + 1;
					StringBuilder name = new StringBuilder();
					while (true)
					{
						if (end >= text.Length) throw Fail();
						if (text[end] == '\'')
						{
							if (end + 1 < text.Length && text[end + 1] == '\'') { name.Append('\''); end += 2; continue; }
							break;
						}
						name.Append(text[end++]);
					}
					pos = end + 1;
					if (pos >= text.Length || text[pos] != '!') throw Fail();
					pos++;
					Reference(SheetIndex(name.ToString()));
					return;
				}
				if (char.IsDigit(c) || c == '.')
				{
					int start = pos;
					if (TryReference(-1)) return;
					pos = start;
					NumberLiteral();
					return;
				}
				int wordStart = pos;
				while (pos < text.Length && IsWordChar(text[pos])) pos++;
				if (pos == wordStart) throw Fail();
				string word = text.Substring(wordStart, pos - wordStart);
				if (pos < text.Length && text[pos] == '(')
				{
					pos++;
					Function(word);
					return;
				}
				if (pos < text.Length && text[pos] == '!')
				{
					pos++;
					Reference(SheetIndex(word));
					return;
				}
				string upper = word.ToUpperInvariant();
				if (upper == "TRUE" || upper == "FALSE")
				{
					Emit(0x1D, (byte)(upper == "TRUE" ? 1 : 0));
					return;
				}
				pos = wordStart;
				if (TryReference(-1)) return;
				pos = wordStart + word.Length;
				int index = nameIndex(word);
				if (index <= 0) throw Fail();
				Emit(0x43);
				Emit16(index);
				Emit16(0);
			}

			static bool IsWordChar(char c)
			{
				return char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '$' || c == '\\' || c > 0x7F;
			}

			int SheetIndex(string name)
			{
				for (int i = 0; i < book.sheets.Count; i++)
				{
					if (string.Equals(book.sheets[i].name, name, StringComparison.OrdinalIgnoreCase)) return i;
				}
				throw Fail();
			}

			void Reference(int sheet)
			{
				if (!TryReference(sheet)) throw Fail();
			}

			/// <summary>
			/// A1, $A$1, A1:B2, A:B or 1:2 at pos; sheet -1 for a reference without sheet. The
			/// reference tokens are written in value class; Function turns a lone argument into
			/// reference class.
			/// </summary>
			bool TryReference(int sheet)
			{
				int col1, row1, col2, row2;
				bool colRel1, rowRel1, colRel2, rowRel2;
				int save = pos;
				if (ReadCell(out col1, out row1, out colRel1, out rowRel1))
				{
					int afterFirst = pos;
					if (pos < text.Length && text[pos] == ':')
					{
						pos++;
						if (ReadCell(out col2, out row2, out colRel2, out rowRel2) && !EndsInWord())
						{
							WriteArea(sheet, row1, row2, col1, col2, rowRel1, rowRel2, colRel1, colRel2);
							return true;
						}
					}
					pos = afterFirst;
					if (!EndsInWord())
					{
						WriteRef(sheet, row1, col1, rowRel1, colRel1);
						return true;
					}
					pos = save;
					return false;
				}
				// Whole columns (A:C) and whole rows (1:3).
				pos = save;
				if (ReadColumn(out col1, out colRel1) && pos < text.Length && text[pos] == ':')
				{
					pos++;
					if (ReadColumn(out col2, out colRel2) && !EndsInWord())
					{
						WriteArea(sheet, 0, XlsCore.MAX_ROW, col1, col2, false, false, colRel1, colRel2);
						return true;
					}
				}
				pos = save;
				if (ReadRow(out row1, out rowRel1) && pos < text.Length && text[pos] == ':')
				{
					pos++;
					if (ReadRow(out row2, out rowRel2) && !EndsInWord())
					{
						WriteArea(sheet, row1, row2, 0, XlsCore.MAX_COL, rowRel1, rowRel2, false, false);
						return true;
					}
				}
				pos = save;
				return false;
			}

			/// <summary>True when a word or a call goes on at pos, so what was read is no reference.</summary>
			bool EndsInWord()
			{
				return pos < text.Length && (IsWordChar(text[pos]) || text[pos] == '(' || text[pos] == '!');
			}

			/// <summary>A cell like $B$3 at pos.</summary>
			bool ReadCell(out int col, out int row, out bool colRel, out bool rowRel)
			{
				row = -1;
				rowRel = false;
				int save = pos;
				if (!ReadColumn(out col, out colRel))
				{
					pos = save;
					return false;
				}
				if (!ReadRow(out row, out rowRel))
				{
					pos = save;
					return false;
				}
				return true;
			}

			bool ReadColumn(out int col, out bool rel)
			{
				col = 0;
				rel = true;
				int p = pos;
				if (p < text.Length && text[p] == '$') { rel = false; p++; }
				int letters = 0;
				while (p < text.Length && ((text[p] >= 'A' && text[p] <= 'Z') || (text[p] >= 'a' && text[p] <= 'z')))
				{
					col = col * 26 + (char.ToUpperInvariant(text[p]) - 'A' + 1);
					p++;
					letters++;
				}
				if (letters == 0 || letters > 3 || col - 1 > XlsCore.MAX_COL) return false;
				col--;
				pos = p;
				return true;
			}

			bool ReadRow(out int row, out bool rel)
			{
				row = 0;
				rel = true;
				int p = pos;
				if (p < text.Length && text[p] == '$') { rel = false; p++; }
				int digits = 0;
				long value = 0;
				while (p < text.Length && char.IsDigit(text[p]) && digits < 6)
				{
					value = value * 10 + (text[p] - '0');
					p++;
					digits++;
				}
				if (digits == 0 || value < 1 || value - 1 > XlsCore.MAX_ROW || (p < text.Length && char.IsDigit(text[p]))) return false;
				row = (int)value - 1;
				pos = p;
				return true;
			}

			static int ColField(int col, bool rowRel, bool colRel)
			{
				return col | (colRel ? 0x4000 : 0) | (rowRel ? 0x8000 : 0);
			}

			void WriteRef(int sheet, int row, int col, bool rowRel, bool colRel)
			{
				if (sheet >= 0)
				{
					Emit(0x5A);
					Emit16(getIxti(sheet));
				}
				else
				{
					Emit(0x44);
				}
				Emit16(row);
				Emit16(ColField(col, rowRel, colRel));
			}

			void WriteArea(int sheet, int row1, int row2, int col1, int col2, bool rowRel1, bool rowRel2, bool colRel1, bool colRel2)
			{
				if (sheet >= 0)
				{
					Emit(0x5B);
					Emit16(getIxti(sheet));
				}
				else
				{
					Emit(0x45);
				}
				Emit16(row1);
				Emit16(row2);
				Emit16(ColField(col1, rowRel1, colRel1));
				Emit16(ColField(col2, rowRel2, colRel2));
			}

			void NumberLiteral()
			{
				int start = pos;
				while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
				if (pos < text.Length && (text[pos] == 'E' || text[pos] == 'e'))
				{
					int p = pos + 1;
					if (p < text.Length && (text[p] == '+' || text[p] == '-')) p++;
					if (p < text.Length && char.IsDigit(text[p]))
					{
						pos = p;
						while (pos < text.Length && char.IsDigit(text[pos])) pos++;
					}
				}
				double value;
				if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value)) throw Fail();
				if (value >= 0 && value <= 65535 && value == Math.Floor(value) && text.IndexOfAny(new[] { '.', 'E', 'e' }, start, pos - start) < 0)
				{
					Emit(0x1E);
					Emit16((int)value);
				}
				else
				{
					Emit(0x1F);
					Emit(BitConverter.GetBytes(value));
				}
			}

			void StringLiteral()
			{
				StringBuilder s = new StringBuilder();
				pos++;
				while (true)
				{
					if (pos >= text.Length) throw Fail();
					if (text[pos] == '"')
					{
						if (pos + 1 < text.Length && text[pos + 1] == '"') { s.Append('"'); pos += 2; continue; }
						pos++;
						break;
					}
					s.Append(text[pos++]);
				}
				if (s.Length > 255) throw Fail();
				string str = s.ToString();
				bool compressed = XlsFile.IsCompressible(str);
				Emit(0x17, (byte)str.Length, (byte)(compressed ? 0 : 1));
				foreach (char ch in str)
				{
					if (compressed) Emit((byte)ch); else Emit16(ch);
				}
			}

			static readonly string[] errorTexts = { "#NULL!", "#DIV/0!", "#VALUE!", "#REF!", "#NAME?", "#NUM!", "#N/A" };
			static readonly byte[] errorCodes = { 0x00, 0x07, 0x0F, 0x17, 0x1D, 0x24, 0x2A };

			void ErrorLiteral()
			{
				for (int i = 0; i < errorTexts.Length; i++)
				{
					if (string.Compare(text, pos, errorTexts[i], 0, errorTexts[i].Length, StringComparison.OrdinalIgnoreCase) == 0)
					{
						pos += errorTexts[i].Length;
						Emit(0x1C, errorCodes[i]);
						return;
					}
				}
				throw Fail();
			}

			/// <summary>
			/// name( args ): tFunc for the functions of fixed argument count (the count must
			/// match), tFuncVar for the others; an empty argument is tMissArg.
			/// </summary>
			void Function(string name)
			{
				int iftab = -1;
				foreach (var pair in functions)
				{
					if (string.Equals(pair.Value, name, StringComparison.OrdinalIgnoreCase)) { iftab = pair.Key; break; }
				}
				if (iftab < 0) throw Fail();
				int args = 0;
				if (!Take(")"))
				{
					while (true)
					{
						SkipSpaces();
						long start = output.Length;
						if (pos < text.Length && (text[pos] == ',' || text[pos] == ')'))
							Emit(0x16);
						else
							Expression();
						ToReferenceClass(start);
						args++;
						if (Take(")")) break;
						if (!Take(",")) throw Fail();
					}
				}
				if (args > 30) throw Fail();
				int fixedCount;
				if (fixedArgs.TryGetValue(iftab, out fixedCount))
				{
					if (fixedCount != args) throw Fail();
					Emit(0x41);
					Emit16(iftab);
				}
				else
				{
					Emit(0x42, (byte)args);
					Emit16(iftab);
				}
			}

			/// <summary>An argument that is a single reference or name is passed as a reference.</summary>
			void ToReferenceClass(long start)
			{
				byte[] bytes = output.GetBuffer();
				int length = (int)(output.Length - start);
				byte ptg = bytes[start];
				bool single = (ptg == 0x43 || ptg == 0x44 || ptg == 0x45 || ptg == 0x5A || ptg == 0x5B) && TokenSize(bytes, (int)start) == length;
				if (single) bytes[start] = (byte)(ptg - 0x20);
			}
		}

		/// <summary>Size of the token at p (its ptg byte included); -1 for one not known.</summary>
		static int TokenSize(byte[] rgce, int p)
		{
			byte ptg = rgce[p];
			int baseType = ptg < 0x20 ? ptg : (ptg & 0x1F) | 0x20;
			switch (baseType)
			{
				case 0x01: case 0x02: return 5;
				case 0x17: return 3 + rgce[p + 1] * ((rgce[p + 2] & 0x01) != 0 ? 2 : 1);
				case 0x19: return 4 + ((rgce[p + 1] & 0x04) != 0 ? (XlsBitConverter.ToUInt16(rgce, p + 2) + 1) * 2 : 0);
				case 0x1C: case 0x1D: return 2;
				case 0x1E: return 3;
				case 0x1F: return 9;
				case 0x20: return 8;
				case 0x21: return 3;
				case 0x22: return 4;
				case 0x23: case 0x24: case 0x2A: case 0x2C: return 5;
				case 0x25: case 0x2B: case 0x2D: return 9;
				case 0x26: case 0x27: case 0x28: return 7;
				case 0x29: case 0x2E: case 0x2F: return 3;
				case 0x39: case 0x3A: case 0x3C: return 7;
				case 0x3B: case 0x3D: return 11;
			}
			return baseType >= 0x03 && baseType <= 0x16 ? 1 : -1;
		}

		/// <summary>
		/// Moves the references of rgce for rows (or columns, byColumn) inserted or deleted on
		/// sheet: coordinates at or past from move by delta; with delta &lt; 0 the ones in
		/// [from + delta, from) are deleted, a single cell becoming #REF! and an area shrinking.
		/// Whole rows or columns across the moved direction stay. onSheet(ixti) tells whether a 3D
		/// reference points to that sheet; plain references count when plainOnSheet.
		/// Returns false when nothing changed.
		/// </summary>
		internal static bool ShiftReferences(byte[] rgce, bool byColumn, int from, int delta, bool plainOnSheet, Func<int, bool> onSheet)
		{
			bool changed = false;
			int max = byColumn ? XlsCore.MAX_COL : XlsCore.MAX_ROW;
			for (int p = 0; p < rgce.Length;)
			{
				int size = TokenSize(rgce, p);
				if (size < 0) return changed;
				byte ptg = rgce[p];
				int baseType = ptg < 0x20 ? ptg : (ptg & 0x1F) | 0x20;
				int body = -1;
				bool area = false;
				if ((baseType == 0x24 || baseType == 0x25) && plainOnSheet) { body = p + 1; area = baseType == 0x25; }
				else if ((baseType == 0x3A || baseType == 0x3B) && onSheet(XlsBitConverter.ToUInt16(rgce, p + 1))) { body = p + 3; area = baseType == 0x3B; }
				if (body >= 0)
				{
					if (!area)
					{
						int v = Coordinate(rgce, byColumn ? body + 2 : body, byColumn);
						if (delta < 0 && v >= from + delta && v < from || v >= from && v + delta > max)
						{
							rgce[p] = (byte)(ptg + (baseType == 0x24 ? 0x06 : 0x02));   // to tRefErr / tRefErr3d
							changed = true;
						}
						else if (v >= from)
						{
							SetCoordinate(rgce, byColumn ? body + 2 : body, byColumn, v + delta);
							changed = true;
						}
					}
					else
					{
						int o1 = byColumn ? body + 4 : body, o2 = byColumn ? body + 6 : body + 2;
						int v1 = Coordinate(rgce, o1, byColumn), v2 = Coordinate(rgce, o2, byColumn);
						if (!(v1 == 0 && v2 == max) && v2 >= (delta < 0 ? from + delta : from))
						{
							int n1 = v1, n2 = v2;
							if (delta > 0)
							{
								if (v1 >= from) n1 += delta;
								n2 = Math.Min(max, v2 + delta);
							}
							else
							{
								int first = from + delta;
								if (v1 >= from) n1 = v1 + delta; else if (v1 >= first) n1 = first;
								n2 = v2 >= from ? v2 + delta : first - 1;
							}
							if (n1 > max || n2 < n1)
								rgce[p] = (byte)(ptg + (baseType == 0x25 ? 0x06 : 0x02));   // to tAreaErr / tAreaErr3d
							else
							{
								SetCoordinate(rgce, o1, byColumn, n1);
								SetCoordinate(rgce, o2, byColumn, n2);
							}
							changed = true;
						}
					}
				}
				p += size;
			}
			return changed;
		}

		static int Coordinate(byte[] rgce, int p, bool byColumn)
		{
			int v = XlsBitConverter.ToUInt16(rgce, p);
			return byColumn ? v & 0xFF : v;
		}

		static void SetCoordinate(byte[] rgce, int p, bool byColumn, int value)
		{
			int v = byColumn ? (XlsBitConverter.ToUInt16(rgce, p) & 0xFF00) | value : value;
			rgce[p] = (byte)v;
			rgce[p + 1] = (byte)(v >> 8);
		}

		/// <summary>
		/// Renumbers the tName tokens of rgce after NAME record removed (one-based) was deleted.
		/// </summary>
		internal static void RemoveNameIndex(byte[] rgce, int removed)
		{
			for (int p = 0; p < rgce.Length;)
			{
				int size = TokenSize(rgce, p);
				if (size < 0) return;
				byte ptg = rgce[p];
				if (((ptg & 0x1F) | 0x20) == 0x23 && ptg >= 0x20)
				{
					int index = XlsBitConverter.ToUInt16(rgce, p + 1);
					if (index > removed) index--;
					else if (index == removed) index = 0xFFFF;
					rgce[p + 1] = (byte)index;
					rgce[p + 2] = (byte)(index >> 8);
				}
				p += size;
			}
		}

		/// <summary>
		/// The areas of a name's rgce: 3D references and areas as (ixti, first row, last row,
		/// first column, last column); other tokens are stepped over.
		/// </summary>
		internal static List<int[]> NameAreas(byte[] rgce)
		{
			List<int[]> areas = new List<int[]>();
			for (int p = 0; p < rgce.Length;)
			{
				int size = TokenSize(rgce, p);
				if (size < 0) break;
				byte ptg = rgce[p];
				int baseType = ptg < 0x20 ? ptg : (ptg & 0x1F) | 0x20;
				if (baseType == 0x3A)
				{
					int rw = XlsBitConverter.ToUInt16(rgce, p + 3), col = XlsBitConverter.ToUInt16(rgce, p + 5) & 0xFF;
					areas.Add(new[] { XlsBitConverter.ToUInt16(rgce, p + 1), rw, rw, col, col });
				}
				else if (baseType == 0x3B)
				{
					areas.Add(new[] { XlsBitConverter.ToUInt16(rgce, p + 1), XlsBitConverter.ToUInt16(rgce, p + 3), XlsBitConverter.ToUInt16(rgce, p + 5),
						XlsBitConverter.ToUInt16(rgce, p + 7) & 0xFF, XlsBitConverter.ToUInt16(rgce, p + 9) & 0xFF });
				}
				p += size;
			}
			return areas;
		}

		/// <summary>
		/// rgce of a list of absolute 3D areas (ixti, first row, last row, first column, last
		/// column), joined by the union operator.
		/// </summary>
		internal static byte[] MakeNameAreas(List<int[]> areas)
		{
			using (MemoryStream stm = new MemoryStream())
			{
				for (int i = 0; i < areas.Count; i++)
				{
					int[] a = areas[i];
					stm.WriteByte(0x3B);
					foreach (int v in a)
					{
						stm.WriteByte((byte)v);
						stm.WriteByte((byte)(v >> 8));
					}
					if (i > 0) stm.WriteByte(0x10);
				}
				return stm.ToArray();
			}
		}
	}
}
