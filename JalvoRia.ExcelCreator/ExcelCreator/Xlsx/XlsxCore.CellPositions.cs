/*
 * Reads text box layout and run formatting from the open sheet's drawings, classifies cell values
 * by number format, and converts between cell address strings and zero-based column/row
 * coordinates. Each public method here first calls IsValid, which needs loaded book data, and the
 * text box methods also need xlsxBookInfo.xlsxSheetData for the current sheet, reporting failures
 * through SetError. Address text comes in through cellString. CellToPosition parses one
 * comma-separated piece at a time into a start and an inclusive end, resolving defined names and
 * template variables, and GetCurrentPos, GetCellScope and SetCellStyles build on it. An "_[x:y]"
 * suffix written by SetCell and read by CellToOffset shifts the parsed position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using JalvoRia.Xlsx;

namespace JalvoRia.ExcelCreator.Xlsx
{
	public partial class XlsxCore : IDisposable
	{
		/// <summary>
		/// Returns false when the book isn't valid, no sheet is open, or the drawing at pos is not
		/// a text box; a pos with no drawing returns true with textBoxInfo untouched. On success
		/// row holds the paragraph count and col[i] the run count of paragraph i, which bound the
		/// row and col arguments of GetTextBoxData.
		/// </summary>
		public bool GetTextBoxInfo(int pos, ref TEXTBOXINFO textBoxInfo)
		{
			if (!IsValid())
			{
				return false;
			}
			if (xlsxBookInfo.xlsxSheetData == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return false;
			}
			XlsxDrawValue drawValue = xlsxBookInfo.xlsxSheetData.GetDrawValue(pos);
			if (drawValue != null)
			{
				if (!drawValue.isTextBox)
				{
					return false;
				}
				// alcV starts from the body anchor and rot from the vertical text setting, both as
				// enum indexes; they are normalized and then remapped together below.
				textBoxInfo.alcV = (short)drawValue.txBody.anchor;
				textBoxInfo.rot = (short)drawValue.txBody.vert;
				textBoxInfo.row = drawValue.txBody.ps.Count;
				textBoxInfo.col = new int[textBoxInfo.row];
				for (int i = 0; i < textBoxInfo.row; i++)
				{
					XlsxDrawTxBody_p paragraph = drawValue.txBody.ps[i];
					// Only the first paragraph's alignment sets alcH; a negative index from
					// GetIndex is clamped to 0 by the following check.
					if (i == 0)
					{
						textBoxInfo.alcH = (short)ST_TextAlignType.GetIndex(paragraph.pPr_algn);
					}
					if (textBoxInfo.alcH < 0)
					{
						textBoxInfo.alcH = 0;
					}
					textBoxInfo.col[i] = paragraph.rs.Count;
				}
				// Order matters: an unset alcH becomes 5, a nonzero anchorCtr then overrides it to
				// 1, and an unset alcV becomes 1, so the switch below only sees these normalized
				// values.
				if (textBoxInfo.alcH == 0)
				{
					textBoxInfo.alcH = 5;
				}
				if (drawValue.txBody.anchorCtr != 0)
				{
					textBoxInfo.alcH = 1;
				}
				if (textBoxInfo.alcV == 0)
				{
					textBoxInfo.alcV = 1;
				}
				// For rot 1 or 7, 4 and 5 the horizontal and vertical values are remapped as
				// pairs; other rot values keep the normalized pair. Example: rot 4 with alcH 5 and
				// alcV 2 becomes alcV 1, alcH 1, while rot 5 turns the same pair into alcV 3, alcH
				// 1.
				switch (textBoxInfo.rot)
				{
				case 1:
				case 7:
					// Under rot 1 or 7, combinations not listed in the inner switches, such as
					// alcH 1 with alcV 2, pass through unchanged.
					switch (textBoxInfo.alcH)
					{
					case 1:
						switch (textBoxInfo.alcV)
						{
						case 1:
							textBoxInfo.alcV = 2;
							textBoxInfo.alcH = 6;
							break;
						case 3:
							textBoxInfo.alcV = 2;
							textBoxInfo.alcH = 5;
							break;
						}
						break;
					case 5:
						switch (textBoxInfo.alcV)
						{
						case 1:
							textBoxInfo.alcH = 6;
							break;
						case 2:
							textBoxInfo.alcV = 1;
							textBoxInfo.alcH = 1;
							break;
						case 3:
							textBoxInfo.alcV = 1;
							break;
						}
						break;
					case 6:
						switch (textBoxInfo.alcV)
						{
						case 1:
							textBoxInfo.alcV = 3;
							break;
						case 2:
							textBoxInfo.alcV = 3;
							textBoxInfo.alcH = 1;
							break;
						case 3:
							textBoxInfo.alcV = 3;
							textBoxInfo.alcH = 5;
							break;
						}
						break;
					default:
						switch (textBoxInfo.alcV)
						{
						case 1:
							textBoxInfo.alcV = (short)((drawValue.txBody.anchorCtr == 0) ? 1 : 2);
							textBoxInfo.alcH = 6;
							break;
						case 2:
							textBoxInfo.alcV = (short)((drawValue.txBody.anchorCtr == 0) ? 1 : 2);
							textBoxInfo.alcH = 1;
							break;
						case 3:
							textBoxInfo.alcV = (short)((drawValue.txBody.anchorCtr == 0) ? 1 : 2);
							textBoxInfo.alcH = 5;
							break;
						}
						break;
					}
					break;
				// Unlike rot 1 or 7, each alcH branch here has a default, so any alcV is rewritten
				// once alcH is 1, 5 or 6.
				case 4:
					switch (textBoxInfo.alcH)
					{
					case 1:
						switch (textBoxInfo.alcV)
						{
						case 1:
							textBoxInfo.alcV = 2;
							textBoxInfo.alcH = 6;
							break;
						case 2:
							textBoxInfo.alcV = 2;
							textBoxInfo.alcH = 1;
							break;
						default:
							textBoxInfo.alcV = 2;
							textBoxInfo.alcH = 5;
							break;
						}
						break;
					case 5:
						switch (textBoxInfo.alcV)
						{
						case 1:
							textBoxInfo.alcV = 1;
							textBoxInfo.alcH = 6;
							break;
						case 2:
							textBoxInfo.alcV = 1;
							textBoxInfo.alcH = 1;
							break;
						default:
							textBoxInfo.alcV = 1;
							textBoxInfo.alcH = 5;
							break;
						}
						break;
					case 6:
						switch (textBoxInfo.alcV)
						{
						case 1:
							textBoxInfo.alcV = 3;
							textBoxInfo.alcH = 6;
							break;
						case 2:
							textBoxInfo.alcV = 3;
							textBoxInfo.alcH = 1;
							break;
						default:
							textBoxInfo.alcV = 3;
							textBoxInfo.alcH = 5;
							break;
						}
						break;
					}
					break;
				case 5:
					switch (textBoxInfo.alcH)
					{
					case 1:
						switch (textBoxInfo.alcV)
						{
						case 1:
							textBoxInfo.alcV = 2;
							textBoxInfo.alcH = 5;
							break;
						case 2:
							textBoxInfo.alcV = 2;
							textBoxInfo.alcH = 1;
							break;
						default:
							textBoxInfo.alcV = 2;
							textBoxInfo.alcH = 6;
							break;
						}
						break;
					case 5:
						switch (textBoxInfo.alcV)
						{
						case 1:
							textBoxInfo.alcV = 3;
							textBoxInfo.alcH = 5;
							break;
						case 2:
							textBoxInfo.alcV = 3;
							textBoxInfo.alcH = 1;
							break;
						default:
							textBoxInfo.alcV = 3;
							textBoxInfo.alcH = 6;
							break;
						}
						break;
					case 6:
						switch (textBoxInfo.alcV)
						{
						case 1:
							textBoxInfo.alcV = 1;
							textBoxInfo.alcH = 5;
							break;
						case 2:
							textBoxInfo.alcV = 1;
							textBoxInfo.alcH = 1;
							break;
						default:
							textBoxInfo.alcV = 1;
							textBoxInfo.alcH = 6;
							break;
						}
						break;
					}
					break;
				}
			}
			return true;
		}

		/// <summary>
		/// Fills textBoxData for run col of paragraph row in the text box at pos; row and col index
		/// the lists without checks, so they must be within the counts GetTextBoxInfo reports.
		/// Nothing is written when pos has no drawing.
		/// </summary>
		public void GetTextBoxData(int pos, int row, int col, ref TEXTBOXDATA textBoxData)
		{
			if (!IsValid())
			{
				return;
			}
			if (xlsxBookInfo.xlsxSheetData == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return;
			}
			XlsxDrawValue drawValue = xlsxBookInfo.xlsxSheetData.GetDrawValue(pos);
			if (drawValue != null)
			{
				XlsxDrawTxBody_r run = drawValue.txBody.ps[row].rs[col];
				// An empty run text becomes a single space.
				textBoxData.text = ((!string.IsNullOrEmpty(run.t)) ? run.t : " ");
				// A linked run shows the linked cell's string when drawTextLinkMode is on and the
				// link is set and not "#REF!"; with the mode off it shows a space, and with an
				// empty or "#REF!" link it keeps the text from above.
				if (run.isTextLink)
				{
					if (drawTextLinkMode)
					{
						if (!string.IsNullOrEmpty(drawValue.textLink) && drawValue.textLink != "#REF!")
						{
							string linkText = Cell(drawValue.textLink).Str;
							if (linkText == null)
							{
								linkText = "";
							}
							textBoxData.text = linkText;
						}
					}
					else
					{
						textBoxData.text = " ";
					}
				}
				// This runs after the link handling and tests the run's own text, so a keyword or
				// empty run takes the text of the first run of the first raw paragraph whenever
				// that node has a value, replacing any linked value.
				if (xlsxBookInfo.xlsxBookData.IsKeyword(run.t) || string.IsNullOrEmpty(run.t))
				{
					CT_p paragraph = (CT_p)drawValue.txBody_DontTouch.GetFirstChild();
					if (paragraph != null)
					{
						CT_r firstRun = (CT_r)paragraph.GetFirstChild();
						if (firstRun != null && firstRun.t != null && firstRun.t.nodeValue != null)
						{
							textBoxData.text = firstRun.t.nodeValue;
						}
					}
				}
				textBoxData.fontName = "";
				// "+mn-lt" is the DrawingML reference to the theme's minor Latin font, so it and
				// an empty typeface leave fontName empty.
				if (!string.IsNullOrEmpty(run.latin.typeface) && string.Compare(run.latin.typeface, "+mn-lt", true) != 0)
				{
					textBoxData.fontName = run.latin.typeface;
				}
				// sz is in hundredths of a point, e.g. 1050 gives 10.5; a zero sz leaves fontPoint
				// as the caller set it.
				if (run.sz != 0)
				{
					textBoxData.fontPoint = run.sz / 100.0;
				}
				// Style bits are OR-ed into fontStyle and never cleared, so bits the caller
				// already set remain: 1 bold, 2 italic, 4 single strike, 8 for a positive baseline
				// and DC_PAPERNAMES for a negative one.
				if (run.b != 0)
				{
					textBoxData.fontStyle |= 1;
				}
				if (run.i != 0)
				{
					textBoxData.fontStyle |= 2;
				}
				if (string.Compare(run.strike, "sngStrike", true) == 0)
				{
					textBoxData.fontStyle |= 4;
				}
				if (run.baseline > 0)
				{
					textBoxData.fontStyle |= 8;
				}
				else if (run.baseline < 0)
				{
					textBoxData.fontStyle |= DC_PAPERNAMES;
				}
				// fontULine is set only when the run has an underline value.
				if (run.u != null)
				{
					textBoxData.fontULine = ST_CompoundLine.GetIndex(run.u);
				}
				// Color precedence: the run's theme color with its lumMod, lumOff and shade
				// modifiers, then the run's hex RGB, then the shape style's font theme color
				// without modifiers, and finally black.
				if (run.rPr_solidFill.schemeClr_val != 0)
				{
					textBoxData.fontColor = (int)GetSchemeColor(Tools.GetColorRGB(GetThemeSchemeColorFromIndex(run.rPr_solidFill.schemeClr_val)), run.rPr_solidFill.schemeClr_lumMod_val, run.rPr_solidFill.schemeClr_lumOff_val, run.rPr_solidFill.schemeClr_shade_val);
				}
				else if (!string.IsNullOrEmpty(run.rPr_solidFill.srgbClr_val))
				{
					textBoxData.fontColor = Tools.GetColorRGB((int)XlsxShared.hexToUint(run.rPr_solidFill.srgbClr_val));
				}
				else if (drawValue.style.fontRef.schemeClr_val != 0)
				{
					textBoxData.fontColor = (int)GetSchemeColor(Tools.GetColorRGB(GetThemeSchemeColorFromIndex(drawValue.style.fontRef.schemeClr_val)), 0, 0, 0);
				}
				else
				{
					textBoxData.fontColor = (int)Tools.RGB(0, 0, 0);
				}
			}
		}

		/// <summary>
		/// Classifies the cell at column x, row y: 0 for a missing cell, an XFNO value or any other
		/// value type, a starting 2 for a double and 3 for error, long or 64-bit values.
		/// Tools.GetDataType then refines that start from the cell's number format code.
		/// </summary>
		public int GetDataType(int x, int y)
		{
			if (!IsValid())
			{
				return 0;
			}
			int dataType = 0;
			CT_c cell = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(x, y);
			if (cell == null)
			{
				return dataType;
			}
			XlsxCellValue type = new XlsxCellValue();
			cell.GetCellValue(ref type);
			switch (type.valueType)
			{
			case XlsxCellValueType.XFNO:
			case XlsxCellValueType.Error:
			case XlsxCellValueType.Long:
			case XlsxCellValueType.Int64:
			case XlsxCellValueType.Double:
				if (type.valueType == XlsxCellValueType.XFNO)
				{
					dataType = 0;
				}
				else if (type.valueType == XlsxCellValueType.Double)
				{
					dataType = 2;
				}
				else
				{
					dataType = 3;
				}
				CT_xf xf = xlsxBookInfo.xlsxBookData.GetXf(type.xfno);
				if (xf != null)
				{
					XFKey xfKey = xf.xfKey;
					CT_numFmt numFmt = xlsxBookInfo.xlsxBookData.GetNumFmtId(xfKey.numFmtId);
					// The format code comes from the built-in table when the id has no custom
					// entry and lies in 1.._MAX_BUILTINFMT, otherwise from the custom entry; an id
					// of 0 without a custom entry leaves the code empty, and it is still passed
					// on.
					string text = "";
					if (numFmt == null && xfKey.numFmtId > 0 && xfKey.numFmtId <= _MAX_BUILTINFMT)
					{
						text = CT_numFmt.GetBuiltinNumFmt(xfKey.numFmtId);
					}
					else if (numFmt != null)
					{
						text = numFmt.numFmtKey.formatCode;
					}
					if (text != null)
					{
						dataType = Tools.GetDataType(text, dataType);
					}
				}
				break;
			default:
				dataType = 0;
				break;
			}
			return dataType;
		}

		/// <summary>
		/// Returns the top-left corner of the first merge range, in index order, that contains (x,
		/// y); (x, y) itself comes back when the book is invalid, the cell doesn't exist, its style
		/// index has no xf, or no range contains it.
		/// </summary>
		public Point GetMergeTop(int x, int y)
		{
			Point point = new Point(x, y);
			if (!IsValid())
			{
				return point;
			}
			CT_c cell = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(x, y);
			if (cell == null)
			{
				return point;
			}
			XlsxCellValue type = new XlsxCellValue();
			cell.GetCellValue(ref type);
			if (xlsxBookInfo.xlsxBookData.GetXf(type.xfno) == null)
			{
				return point;
			}
			int count = xlsxBookInfo.xlsxSheetData.GetMergeCellCount();
			for (int i = 0; i < count; i++)
			{
				int sx = -1;
				int sy = -1;
				int ex = -1;
				int ey = -1;
				xlsxBookInfo.xlsxSheetData.GetMergeCell(i, ref sx, ref sy, ref ex, ref ey);
				// Passing (x, y) as both corners tests a single cell against the range.
				if (XlsxShared.IntersectRect(sx, sy, ex, ey, x, y, x, y))
				{
					point.X = sx;
					point.Y = sy;
					return point;
				}
			}
			return point;
		}

		private void Initialize(bool clearError)
		{
			PositionToCell(0, 0, 0, 0);
			// The error state is reset only when clearError is true.
			if (clearError)
			{
				errorNo = ErrorNo.Success;
			}
		}

		/// <summary>
		/// Puts bookInfo into the not-open state with empty names, the default font at 11 points
		/// and no zip, book or sheet data; it disposes nothing, and TermBookInfo is the method that
		/// disposes the zip and book data.
		/// </summary>
		private void InitBookInfo(XlsxBookInfo bookInfo)
		{
			if (bookInfo != null)
			{
				bookInfo.openMode = OpenMode.NotOpen;
				bookInfo.sheetNo = 0;
				bookInfo.fileName = "";
				bookInfo.embedName = "";
				bookInfo.defaultFontName = XlsxInitial.DEFAULTFONTNAME;
				bookInfo.defaultFontPoint = 11.0;
				bookInfo.outStream = null;
				bookInfo.xlsxZip = null;
				bookInfo.xlsxBookData = null;
				bookInfo.xlsxSheetData = null;
				bookInfo.defaultColWidth = 0;
				bookInfo.defaultCharWidth = 0;
				bookInfo.initFormulaAnswer = false;
				bookInfo.fullCalcOnLoad = false;
			}
		}

		/// <summary>
		/// Disposes the zip and book data and clears their references, so a second call finds them
		/// null and disposes nothing again.
		/// </summary>
		private void TermBookInfo(XlsxBookInfo bookInfo)
		{
			if (bookInfo != null)
			{
				if (bookInfo.xlsxZip != null)
				{
					bookInfo.xlsxZip.Dispose();
					bookInfo.xlsxZip = null;
				}
				if (bookInfo.xlsxBookData != null)
				{
					bookInfo.xlsxBookData.Dispose();
					bookInfo.xlsxBookData = null;
				}
				bookInfo = null;
			}
		}

		/// <summary>
		/// Records NotBook when there is no book info or no loaded book data.
		/// </summary>
		private bool IsValid()
		{
			if (xlsxBookInfo == null || xlsxBookInfo.xlsxBookData == null)
			{
				SetError(ErrorNo.NotBook);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Appends an offset suffix that CellToOffset reads back, e.g. ("Name", 2, 3) gives
		/// "Name_[2:3]"; a zero offset leaves the string as is.
		/// </summary>
		private string SetCell(string cell, int x, int y)
		{
			string text = cell;
			if (x != 0 || y != 0)
			{
				text = string.Format("{0}_[{1}:{2}]", text, x, y);
			}
			return text;
		}

		/// <summary>
		/// Builds an A1-style address from zero-based column and row, adding ":end" unless ex is
		/// -1. Columns from 702 get three letters: 27 gives "AB", 701 "ZZ" and 702 "AAA", since the
		/// first letter is (sx-702)/676 and the middle one (sx/26-1)%26.
		/// </summary>
		private string PositionToCell(int sx, int sy, int ex, int ey)
		{
			int length = 0;
			char[] buffer = new char[256];
			if (sx >= 702)
			{
				buffer[length++] = (char)(65 + (sx - 702) / 676);
			}
			if (sx >= 26)
			{
				buffer[length++] = (char)(65 + (sx / 26 - 1) % 26);
			}
			buffer[length++] = (char)(65 + sx % 26);
			string text = $"{sy + 1}";
			text.CopyTo(0, buffer, length, text.Length);
			length += text.Length;
			if (ex == -1)
			{
				return new string(buffer, 0, length);
			}
			buffer[length++] = ':';
			if (ex >= 702)
			{
				buffer[length++] = (char)(65 + (ex - 702) / 676);
			}
			if (ex >= 26)
			{
				buffer[length++] = (char)(65 + (ex / 26 - 1) % 26);
			}
			buffer[length++] = (char)(65 + ex % 26);
			text = $"{ey + 1}";
			text.CopyTo(0, buffer, length, text.Length);
			length += text.Length;
			return new string(buffer, 0, length);
		}

		/// <summary>
		/// Reads x and y back from an "_[x:y]" suffix, e.g. "A1_[2:3]" gives (2, 3). A missing
		/// suffix, colon or closing bracket stops with what was read so far, and a part that fails
		/// to parse counts as 0.
		/// </summary>
		private Point CellToOffset(string cell)
		{
			Point result = new Point(0, 0);
			if (string.IsNullOrEmpty(cell))
			{
				return result;
			}
			int index = cell.IndexOf("_[");
			if (index < 0)
			{
				return result;
			}
			string text = cell.Substring(index + 2);
			index = text.IndexOf(':');
			if (index < 0)
			{
				return result;
			}
			string s = text.Substring(0, index);
			int value = 0;
			int.TryParse(s, out value);
			result.X = value;
			s = text.Substring(index + 1);
			index = s.IndexOf(']');
			if (index < 0)
			{
				return result;
			}
			s = s.Substring(0, index);
			value = 0;
			int.TryParse(s, out value);
			result.Y = value;
			return result;
		}

		/// <summary>
		/// Parses the first comma-separated piece of cell. The Rectangle holds the start column and
		/// row in X and Y and the inclusive end column and row in Width and Height, all zero-based,
		/// with -1 meaning unset; text after the first comma goes to nextCell for the caller's next
		/// call.
		/// </summary>
		private Rectangle CellToPosition(XlsxBookData bookData, string cell, ref string nextCell, ref string varCell)
		{
			// In CellMode.Pos the stored cellRectangle is returned and cell, nextCell and varCell
			// are not touched.
			if (cellMode == CellMode.Pos)
			{
				return cellRectangle;
			}
			Point point = CellToOffset(cell);
			Rectangle result = new Rectangle(0, 0, -1, -1);
			int i = 0;
			nextCell = "";
			// A keyword is a template variable: it is cut at the first comma, or at "_[" if there
			// is none, stored in varCell, and its offset becomes X and Y. Callers passing a null
			// varCell, such as GetCellScope, get X and Y of -1 instead.
			if (bookData.IsKeyword(cell))
			{
				if (varCell == null)
				{
					result.X = -1;
					result.Y = -1;
					return result;
				}
				i = cell.IndexOf(',');
				if (i >= 0)
				{
					nextCell = cell.Substring(i + 1);
				}
				if (i < 0)
				{
					i = cell.IndexOf("_[");
				}
				if (i >= 0)
				{
					cell = cell.Substring(0, i);
				}
				varCell = cell;
				result.X = point.X;
				result.Y = point.Y;
				return result;
			}
			string text = cell.ToUpper();
			bool isRange = false;
			// isName starts true, so a first non-space character that is neither a letter nor a
			// digit ends the scan as a name; later characters not tested below are skipped.
			bool isName = true;
			for (i = 0; i < cell.Length; i++)
			{
				if (text[i] == ' ')
				{
					continue;
				}
				// Letters build a one-based column in base 26 with A as 1, and digits a one-based
				// decimal row; "AB12" gives column 28, row 12. A start column above 16384 or start
				// row above 1048576, the sheet limits, makes the text a name, so "TOTAL" becomes
				// one when its fourth letter pushes the column to 362181.
				if (text[i] >= 'A' && text[i] <= 'Z')
				{
					isName = false;
					if (isRange)
					{
						result.Width = result.Width * 26 + (text[i] - 65 + 1);
					}
					else
					{
						result.X = result.X * 26 + (text[i] - 65 + 1);
					}
					if (result.X > 16384)
					{
						isName = true;
					}
				}
				if (text[i] >= '0' && text[i] <= '9')
				{
					isName = false;
					if (isRange)
					{
						result.Height = result.Height * 10 + (text[i] - 48);
					}
					else
					{
						result.Y = result.Y * 10 + (text[i] - 48);
					}
					if (result.Y > 1048576)
					{
						isName = true;
					}
				}
				if (isName)
				{
					break;
				}
				// A colon switches accumulation to Width and Height, which restart from 0 instead
				// of -1.
				if (text[i] == ':')
				{
					isRange = true;
					result.Width = (result.Height = 0);
				}
				// A comma or "_[" ends the address; an underscore, backslash or character at
				// U+0100 or above marks the whole piece as a name.
				if (text[i] == ',' || (text[i] == '_' && i + 1 < text.Length && text[i + 1] == '['))
				{
					break;
				}
				if (text[i] == '_' || text[i] == '\\' || text[i] >= '\u0100')
				{
					isName = true;
					break;
				}
			}
			if (isName)
			{
				// The name is upper-cased and cut at the first comma or "_["; nextCell here also
				// comes from the upper-cased text.
				i = cell.IndexOf(',');
				if (i >= 0)
				{
					nextCell = text.Substring(i + 1);
				}
				else
				{
					nextCell = "";
				}
				if (i < 0)
				{
					i = cell.IndexOf("_[");
				}
				if (i >= 0)
				{
					text = text.Substring(0, i);
				}
				result.X = (result.Y = -1);
				string name = text;
				DefinedNameKey key = new DefinedNameKey();
				key.name = name;
				key.createMode = false;
				key.localSheetId = xlsxBookInfo.sheetNo;
				// The name is looked up first as local to the current sheet and then, with
				// localSheetId -1, as book-wide; it resolves only when its formula's first address
				// lies on the current sheet, otherwise X and Y stay -1.
				while (true)
				{
					i = bookData.SearchDefinedNameNo(key);
					if (i >= 0)
					{
						CT_definedName definedName = bookData.GetDefinedName(i);
						if (definedName != null)
						{
							int sheetNo = 1;
							int sx = -1;
							int sy = -1;
							int ex = -1;
							int ey = -1;
							FormulaCtrl formulaCtrl = new FormulaCtrl();
							formulaCtrl.AnalysString(definedName.nodeValue, null, xlsxBookInfo.xlsxBookData);
							if (formulaCtrl.GetFirstAddress(ref sheetNo, ref sx, ref sy, ref ex, ref ey) && int.Parse(xlsxBookInfo.xlsxSheetData.sheet.sheetId.value) == sheetNo)
							{
								result.X = sx;
								result.Y = sy;
								result.Width = ex;
								result.Height = ey;
								// A single-cell name gets its end set equal to its start, and the
								// "_[x:y]" offset shifts both corners.
								if (result.Width == -1)
								{
									result.Width = result.X;
								}
								if (result.Height == -1)
								{
									result.Height = result.Y;
								}
								result.X += point.X;
								result.Y += point.Y;
								result.Width += point.X;
								result.Height += point.Y;
								break;
							}
						}
					}
					if (key.localSheetId == -1)
					{
						break;
					}
					key.localSheetId = -1;
				}
			}
			else
			{
				// Converts the one-based values to zero-based and adds the offset, e.g.
				// "AB12_[1:2]" gives X 28 and Y 13; a single address leaves Width and Height at
				// -1.
				result.X += point.X - 1;
				result.Y += point.Y - 1;
				if (isRange)
				{
					result.Width += point.X - 1;
					result.Height += point.Y - 1;
				}
				// i is where the scan stopped, so only a stop on a comma yields a following piece.
				if (i < cell.Length && text[i] == ',')
				{
					nextCell = cell.Substring(i + 1);
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves cellString to a position. A non-null varCell lets variables resolve to their
		/// first occurrence outside a text box plus the offset; the lookup result is returned even
		/// when every occurrence is in a text box, leaving x and y unchanged. Other addresses
		/// return false only when both coordinates are -1.
		/// </summary>
		private bool GetCurrentPos(XlsxBookData bookData, ref int x, ref int y)
		{
			if (xlsxBookInfo.xlsxSheetData == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return false;
			}
			string cell = cellString;
			string varCell = "";
			// cell is reused as the nextCell output, so the remainder after a comma is discarded.
			Rectangle rectangle = CellToPosition(bookData, cell, ref cell, ref varCell);
			if (!string.IsNullOrEmpty(varCell))
			{
				int startIndex = -1;
				int count = -1;
				bool varIndexPosition = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varCell, ref startIndex, ref count);
				if (varIndexPosition)
				{
					for (int i = 0; i < count; i++)
					{
						XlsxVarNameDef varNameDef = xlsxBookInfo.xlsxSheetData.GetVarNameDef(startIndex + i);
						if (varNameDef.txtBoxId == 0 || varNameDef.txBody == null)
						{
							x = varNameDef.sx + rectangle.X;
							y = varNameDef.sy + rectangle.Y;
							break;
						}
					}
				}
				return varIndexPosition;
			}
			x = rectangle.X;
			y = rectangle.Y;
			if (rectangle.X == -1 && rectangle.Y == -1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Moves rectCell, parsed from a template variable, by the offsets of the variable's first
		/// occurrence on the current sheet; a variable inside a text box leaves it unchanged.
		/// Variable names cannot be resolved in DataSet stream mode (NotPorscenium), and a name
		/// with no occurrence on the sheet gives NotFoundVarName; both return false.
		/// </summary>
		private bool OffsetByVarName(string varName, ref Rectangle rectCell)
		{
			if (this.streamMode == StreamMode.DataSet)
			{
				this.SetError(ErrorNo.NotPorscenium);
				return false;
			}
			int varNameIndexStart = -1;
			int varNameIndexEnd = -1;
			bool result = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varName, ref varNameIndexStart, ref varNameIndexEnd);
			if (result)
			{
				var varNameData = xlsxBookInfo.xlsxSheetData.GetVarNameDef(varNameIndexStart);
				if (varNameData.txtBoxId == 0 && varNameData.txBody == null)
				{
					rectCell.X += varNameData.sx;
					rectCell.Y += varNameData.sy;
				}
			}
			// varNameIndexEnd is used as a count of occurrences, and the Str setter loops over it,
			// so zero means the name is defined nowhere on the sheet.
			if (!result || varNameIndexEnd == 0)
			{
				this.SetError(ErrorNo.NotFoundVarName);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the target of cellString as an inclusive range. Variables and unresolved names,
		/// which come back at -1, fall back to the position from the two-argument GetCurrentPos,
		/// and a missing end is set to the start, so "B3" gives (1, 2, 1, 2).
		/// </summary>
		private Rectangle GetCellScope()
		{
			Rectangle rectangle = new Rectangle(-1, -1, -1, -1);
			string nextCell = null;
			string varCell = null;
			rectangle = CellToPosition(xlsxBookInfo.xlsxBookData, cellString, ref nextCell, ref varCell);
			if (rectangle.X == -1 || rectangle.Y == -1)
			{
				int x = 0;
				int y = 0;
				GetCurrentPos(ref x, ref y);
				rectangle.X = x;
				rectangle.Y = y;
			}
			if (rectangle.Width == -1)
			{
				rectangle.Width = rectangle.X;
			}
			if (rectangle.Height == -1)
			{
				rectangle.Height = rectangle.Y;
			}
			return rectangle;
		}

		/// <summary>
		/// The Size carries the column in Width and the row in Height, not a size; both are -1
		/// before A1toXY runs.
		/// </summary>
		private Size GetCellPosition(string cell)
		{
			Size result = new Size(-1, -1);
			int x = -1;
			int y = -1;
			int width = 0;
			XlsxShared.A1toXY(cell, ref x, ref y, ref width);
			result.Width = x;
			result.Height = y;
			return result;
		}

		/// <summary>
		/// Applies one style setting to each piece of the comma-separated cellString in turn, with
		/// text carrying the rest of the list into the next CellToPosition call. The loop stops
		/// after the first failed piece, and the final SetError records Success or that piece's
		/// error; the early returns record their own error instead. One XFKey instance is passed to
		/// every SetCellStyle call.
		/// </summary>
		private void SetCellStyles(CellStyles cellStyles, string s, double dbl, int val)
		{
			if (xlsxBookInfo.xlsxSheetData == null)
			{
				SetError(ErrorNo.NotOpenBook);
				return;
			}
			string cell = cellString;
			string text = "";
			string varCell = "";
			ErrorNo error = ErrorNo.Success;
			bool result = false;
			XFKey xfKey = new XFKey();
			do
			{
				if (!string.IsNullOrEmpty(text))
				{
					cell = text;
				}
				Rectangle rectangle = CellToPosition(xlsxBookInfo.xlsxBookData, cell, ref text, ref varCell);
				// Merging needs a real range; outside CellMode.Pos a variable piece comes back
				// with Width -1, so a variable cannot be merged here.
				if (cellStyles == CellStyles.MergeCells && (rectangle.Width == -1 || (rectangle.X == rectangle.Width && rectangle.Y == rectangle.Height)))
				{
					SetError(ErrorNo.MergeNotRange);
					return;
				}
				if (!string.IsNullOrEmpty(varCell))
				{
					// Variables can't be styled in ReadWriteStream mode, which reports
					// NotCurrentPosition.
					if (streamMode == StreamMode.ReadWriteStream)
					{
						SetError(ErrorNo.NotCurrentPosition);
						return;
					}
					int startIndex = -1;
					int count = -1;
					result = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varCell, ref startIndex, ref count);
					if (result)
					{
						// Each occurrence outside a text box gets the style at its own cell plus
						// the piece's offset; the first failure stops the rest.
						for (int i = 0; i < count; i++)
						{
							XlsxVarNameDef varNameDef = xlsxBookInfo.xlsxSheetData.GetVarNameDef(startIndex + i);
							if (varNameDef.txtBoxId == 0 || varNameDef.txBody == null)
							{
								result = SetCellStyle(xlsxBookInfo.xlsxSheetData, varNameDef.sx + rectangle.X, varNameDef.sy + rectangle.Y, -1, -1, cellStyles, s, dbl, val, xfKey);
								if (!result)
								{
									break;
								}
							}
						}
					}
					if (!result)
					{
						error = ErrorNo.StyleNotVariable;
					}
					// varCell is only set for keyword pieces, so clearing it keeps the next piece
					// from being treated as the same variable.
					varCell = "";
				}
				else
				{
					// Unresolved pieces, or columns and rows beyond _MAX_COLUMN or _MAX_ROW, end
					// the whole call with NotPosition.
					if (rectangle.X == -1 || rectangle.Y == -1 || rectangle.X > _MAX_COLUMN || rectangle.Y > _MAX_ROW)
					{
						SetError(ErrorNo.NotPosition);
						return;
					}
					if (rectangle.Height == -1)
					{
						rectangle.Height = rectangle.Y;
					}
					if (rectangle.Width == -1)
					{
						rectangle.Width = rectangle.X;
					}
					if (cellStyles == CellStyles.MergeCells)
					{
						// A merge passes whether val is zero as the last argument and sets no
						// style.
						xlsxBookInfo.xlsxSheetData.SetMergeCell(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, val == 0);
					}
					else
					{
						// Cells are styled row by row, left to right, and the first failure breaks
						// both loops.
						for (int j = rectangle.Y; j <= rectangle.Height; j++)
						{
							for (int k = rectangle.X; k <= rectangle.Width; k++)
							{
								result = SetCellStyle(xlsxBookInfo.xlsxSheetData, k, j, -1, -1, cellStyles, s, dbl, val, xfKey);
								if (!result)
								{
									break;
								}
							}
							if (!result)
							{
								break;
							}
						}
						if (!result)
						{
							error = ErrorNo.SetStyle;
						}
					}
				}
			}
			while (!string.IsNullOrEmpty(text) && error == ErrorNo.Success);
			SetError(error);
		}
	}
}
