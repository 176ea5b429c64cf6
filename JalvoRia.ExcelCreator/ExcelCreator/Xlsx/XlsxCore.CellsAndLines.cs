/*
 * Provides the cell-addressing and writing side of XlsxCore. Cell and Pos record a target as
 * either an A1-style string or raw coordinates and set cellMode. The write, clear, copy, paste and
 * activate methods then resolve that target through CellToPosition against the current sheet in
 * xlsxBookInfo. For multi-part targets, the writers and Activate keep calling CellToPosition with
 * the returned remainder until it comes back empty, and they handle variable names separately from
 * plain ranges. Every public operation reports its outcome through SetError, and most return early
 * when IsValid is false, so a target must be selected before a value or border is written.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using SC = System.Collections;

using JalvoRia.ExcelCreator;
using JalvoRia.Xlsx;

namespace JalvoRia.ExcelCreator.Xlsx {
public partial class XlsxCore {
	//==========================================================
	// セル指定メソッド

	// セルをＡ１式で指定
	public XlsxCore Cell(string cell) {
		return Cell(cell, 0, 0);
	}

	// セルをＡ１式で指定、有効セルの左上座標の補正
	public XlsxCore Cell(string cell, int cx, int cy) {
		if (!IsValid()) {
			return this;
		}
		if (string.IsNullOrEmpty(cell)) {
			return this;
		}

		// SetCell receives the offsets cx and cy along with the string, and its result replaces
		// the stored target. A null or empty string leaves both the previous target and the mode
		// untouched.
		cellString = SetCell(cell, cx, cy);

		cellMode = CellMode.Cell;
		return this;
	}

	// セルを直接座標で指定
	public XlsxCore Pos(int sx, int sy) {
		return Pos(sx, sy, -1, -1);
	}

	// セルを直接座標で指定
	public XlsxCore Pos(int sx, int sy, int ex, int ey) {
		if (!IsValid()) {
			return this;
		}

		// Width and Height hold the end column and end row, not a size. The writers loop up to and
		// including them, and -1 means the range is the single cell at X/Y.
		cellRectangle.X = sx;
		cellRectangle.Y = sy;
		cellRectangle.Width = ex;
		cellRectangle.Height = ey;

		cellMode = CellMode.Pos;
		return this;
	}

	//==========================================================
	// 値出力メソッド
	
	// 文字列
	public void Str2(string value, int attr) {
		if (!IsValid()) {
			return;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return;
		}

		string _cellString = cellString;
		string cellString2 = "";
		string varString = "";
		// A leading apostrophe is dropped, so "'0123" is stored as "0123" and a lone "'" becomes
		// an empty string.
		string _value = value.Length >= 1 && value[0] == '\'' ? value.Substring(1) : value;
		ErrorNo error = ErrorNo.Success;
		bool result = false;

		XlsxCellValue xlsxCellValue = new XlsxCellValue();
		xlsxCellValue.valueType = XlsxCellValueType.String;
		xlsxCellValue.s = _value;
		xlsxCellValue.xfno = attr;

		// Each pass resolves one part of the target. CellToPosition hands back any remainder in
		// cellString2, which becomes the next pass's input, and the loop stops once no remainder
		// is left or an error is recorded.
		do {
			if (!string.IsNullOrEmpty(cellString2)) {
				_cellString = cellString2;
			}
			Rectangle op = CellToPosition(xlsxBookInfo.xlsxBookData, _cellString, ref cellString2, ref varString);

			// A non-empty varString means this part named a variable rather than a cell range. Its
			// definitions are located by index, and the value goes to each definition's sx/sy
			// shifted by op.X/op.Y.
			if (!string.IsNullOrEmpty(varString)) {
				int topVariableIndex = -1;
				int varCount = -1;
				result = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varString, ref topVariableIndex, ref varCount);
				if (result) {
					for (int i = 0; i < varCount; i ++) {
						XlsxVarNameDef xvnd = xlsxBookInfo.xlsxSheetData.GetVarNameDef(topVariableIndex + i);

						// 文字列として代入。
						if (xvnd.txtBoxId == 0 || xvnd.txBody == null) {
							result = xlsxBookInfo.xlsxSheetData.WriteValue(xvnd.sx + op.X, xvnd.sy + op.Y, xlsxCellValue);
							if (!result) {
								break;
							}

							// A value containing a line feed also gets wrap-text alignment. The
							// cell's current alignment is copied first, so only the wrap flag
							// changes.
							if (_value.Contains("\n")) {
								// セルに書式設定されている情報を取得
								AlignmentKey alignment = new AlignmentKey();
								int xfKey = 0;
								// SelectCell is read after WriteValue, so it sees the style index
								// now in effect for that cell. When no style index is recorded,
								// style index 0 is used.
								CT_c c2 = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(xvnd.sx + op.X, xvnd.sy + op.Y);

								if (c2 != null && c2.internals != -1) {
									xfKey = c2.internals;
								}

								CT_xf cx2 = xlsxBookInfo.xlsxBookData.GetXf(xfKey);
								if (cx2 != null && cx2.xfKey.alignmentKey != null) {
									cx2.xfKey.alignmentKey.CopyTo(ref alignment);
								}
								alignment.wrapText = 1;
								xlsxBookInfo.xlsxSheetData.SetAlignment(xvnd.sx + op.X, xvnd.sy + op.Y, xvnd.sx + op.X, xvnd.sy + op.Y, alignment);
							}
						}
					}
				}
				// result reflects both the lookup and the last write, so a missing name or a
				// failed write is reported as NoVarName. varString is cleared so the next pass
				// does not reuse it.
				if (!result) {
					error = ErrorNo.NoVarName;
				}
				varString = "";

			} else {
				// A start coordinate of -1 or one beyond the sheet limits aborts the whole call
				// with NoCell. Parts written by earlier passes stay written.
				if (op.X == -1 || op.Y == -1 ||
					op.X > _MAX_COLUMN || op.Y > _MAX_ROW) {
					SetError(ErrorNo.NoCell);
					return;
				}
				// For example, A1:C2 resolves to X=0..2 and Y=0..1 in zero-based terms, giving six
				// writes. For a single cell, the -1 ends collapse to the start and the loops run
				// once.
				op.Width = op.Width == -1 ? op.X : op.Width;
				op.Height = op.Height == -1 ? op.Y : op.Height;

				for (int sy = op.Y; sy <= op.Height; sy ++) {
					for (int sx = op.X; sx <= op.Width; sx ++) {
						// Rows are the outer loop and columns the inner one. The first failed
						// write stops both loops and, through the while condition, any remaining
						// parts.
						if (!xlsxBookInfo.xlsxSheetData.WriteValue(sx, sy, xlsxCellValue)) {
							error = ErrorNo.WriteError;
							break;
						}

						if (_value.Contains("\n")) {
							// セルに書式設定されている情報を取得
							AlignmentKey alignment = new AlignmentKey();
							int xfKey = 0;
							CT_c c2 = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(sx, sy);

							if (c2 != null && c2.internals != -1) {
								xfKey = c2.internals;
							}

							CT_xf cx2 = xlsxBookInfo.xlsxBookData.GetXf(xfKey);
							if (cx2 != null && cx2.xfKey.alignmentKey != null) {
								cx2.xfKey.alignmentKey.CopyTo(ref alignment);
							}
							alignment.wrapText = 1;
							xlsxBookInfo.xlsxSheetData.SetAlignment(sx, sy, sx, sy, alignment);
						}
					}
					if (error != ErrorNo.Success) {
						break;
					}
				}
			}
		} while (!string.IsNullOrEmpty(cellString2) && error == ErrorNo.Success);
		SetError(error);
	}
	
	// 整数
	public void Long2(int value, int attr) {
		if (!IsValid()) {
			return;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return;
		}

		string _cellString = cellString;
		string cellString2 = "";
		string varString = "";
		ErrorNo error = ErrorNo.Success;
		bool result = false;

		XlsxCellValue xlsxCellValue = new XlsxCellValue();
		xlsxCellValue.valueType = XlsxCellValueType.Long;
		xlsxCellValue.lVal = value;
		xlsxCellValue.xfno = attr;

		do {
			if (!string.IsNullOrEmpty(cellString2)) {
				_cellString = cellString2;
			}
			Rectangle op = CellToPosition(xlsxBookInfo.xlsxBookData, _cellString, ref cellString2, ref varString);

			if (!string.IsNullOrEmpty(varString)) {
				int topVariableIndex = -1;
				int varCount = -1;
				result = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varString, ref topVariableIndex, ref varCount);
				if (result) {
					for (int i = 0; i < varCount; i ++) {
						XlsxVarNameDef xvnd = xlsxBookInfo.xlsxSheetData.GetVarNameDef(topVariableIndex + i);
						if (xvnd.txtBoxId == 0 || xvnd.txBody == null) {
							result = xlsxBookInfo.xlsxSheetData.WriteValue(xvnd.sx + op.X, xvnd.sy + op.Y, xlsxCellValue);
							if (!result) {
								break;
							}
						}
					}
				}
				if (!result) {
					error = ErrorNo.NoVarName;
				}
				varString = "";
				
			} else {
				if (op.X == -1 || op.Y == -1 ||
					op.X > _MAX_COLUMN || op.Y > _MAX_ROW) {
					SetError(ErrorNo.NoCell);
					return;
				}
				op.Width = op.Width == -1 ? op.X : op.Width;
				op.Height = op.Height == -1 ? op.Y : op.Height;

				for (int sy = op.Y; sy <= op.Height; sy ++) {
					for (int sx = op.X; sx <= op.Width; sx ++) {
						if (!xlsxBookInfo.xlsxSheetData.WriteValue(sx, sy, xlsxCellValue)) {
							error = ErrorNo.WriteError;
							break;
						}
					}
					if (error != ErrorNo.Success) {
						break;
					}
				}
			}
		} while (!string.IsNullOrEmpty(cellString2) && error == ErrorNo.Success);
		SetError(error);
	}
	
	// 浮動小数点
	public void Double2(double value, int attr) {
		if (!IsValid()) {
			return;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return;
		}

		// NaN and infinities are refused before any cell is touched, because they cannot be stored
		// as a numeric cell value.
		if (double.IsNaN(value) || double.IsInfinity(value)) {
			SetError(ErrorNo.NanValue);
			return;
		}

		string _cellString = cellString;
		string cellString2 = "";
		string varString = "";
		ErrorNo error = ErrorNo.Success;
		bool result = false;

		XlsxCellValue xlsxCellValue = new XlsxCellValue();
		xlsxCellValue.valueType = XlsxCellValueType.Double;
		xlsxCellValue.dblVal = value;
		// The instance-wide doubleCellValueMode is captured into the value, so the mode in effect
		// at call time governs how this number is written.
		xlsxCellValue.doubleCellValueMode = doubleCellValueMode;
		xlsxCellValue.xfno = attr;

		do {
			if (!string.IsNullOrEmpty(cellString2)) {
				_cellString = cellString2;
			}
			Rectangle op = CellToPosition(xlsxBookInfo.xlsxBookData, _cellString, ref cellString2, ref varString);

			if (!string.IsNullOrEmpty(varString)) {
				int topVariableIndex = -1;
				int varCount = -1;
				result = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varString, ref topVariableIndex, ref varCount);
				if (result) {
					for (int i = 0; i < varCount; i ++) {
						XlsxVarNameDef xvnd = xlsxBookInfo.xlsxSheetData.GetVarNameDef(topVariableIndex + i);
						if (xvnd.txtBoxId == 0 || xvnd.txBody == null) {
							result = xlsxBookInfo.xlsxSheetData.WriteValue(xvnd.sx + op.X, xvnd.sy + op.Y, xlsxCellValue);
							if (!result) {
								break;
							}
						}
					}
				}
				if (!result) {
					error = ErrorNo.NoVarName;
				}
				varString = "";
				
			} else {
				if (op.X == -1 || op.Y == -1 ||
					op.X > _MAX_COLUMN || op.Y > _MAX_ROW) {
					SetError(ErrorNo.NoCell);
					return;
				}
				op.Width = op.Width == -1 ? op.X : op.Width;
				op.Height = op.Height == -1 ? op.Y : op.Height;

				for (int sy = op.Y; sy <= op.Height; sy ++) {
					for (int sx = op.X; sx <= op.Width; sx ++) {
						if (!xlsxBookInfo.xlsxSheetData.WriteValue(sx, sy, xlsxCellValue)) {
							error = ErrorNo.WriteError;
							break;
						}
					}
					if (error != ErrorNo.Success) {
						break;
					}
				}
			}
		} while (!string.IsNullOrEmpty(cellString2) && error == ErrorNo.Success);
		SetError(error);
	}
	
	// 整数(64ビット)
	public void Int642(long value, int attr) {
		if (!IsValid()) {
			return;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return;
		}

		string _cellString = cellString;
		string cellString2 = "";
		string varString = "";
		ErrorNo error = ErrorNo.Success;
		bool result = false;

		XlsxCellValue xlsxCellValue = new XlsxCellValue();
		xlsxCellValue.valueType = XlsxCellValueType.Int64;
		xlsxCellValue.i64Val = value;
		xlsxCellValue.xfno = attr;

		do {
			if (!string.IsNullOrEmpty(cellString2)) {
				_cellString = cellString2;
			}
			Rectangle op = CellToPosition(xlsxBookInfo.xlsxBookData, _cellString, ref cellString2, ref varString);

			if (!string.IsNullOrEmpty(varString)) {
				int topVariableIndex = -1;
				int varCount = -1;
				result = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varString, ref topVariableIndex, ref varCount);
				if (result) {
					for (int i = 0; i < varCount; i ++) {
						XlsxVarNameDef xvnd = xlsxBookInfo.xlsxSheetData.GetVarNameDef(topVariableIndex + i);
						if (xvnd.txtBoxId == 0 || xvnd.txBody == null) {
							result = xlsxBookInfo.xlsxSheetData.WriteValue(xvnd.sx + op.X, xvnd.sy + op.Y, xlsxCellValue);
							if (!result) {
								break;
							}
						}
					}
				}
				if (!result) {
					error = ErrorNo.NoVarName;
				}
				varString = "";
				
			} else {
				if (op.X == -1 || op.Y == -1 ||
					op.X > _MAX_COLUMN || op.Y > _MAX_ROW) {
					SetError(ErrorNo.NoCell);
					return;
				}
				op.Width = op.Width == -1 ? op.X : op.Width;
				op.Height = op.Height == -1 ? op.Y : op.Height;

				for (int sy = op.Y; sy <= op.Height; sy ++) {
					for (int sx = op.X; sx <= op.Width; sx ++) {
						if (!xlsxBookInfo.xlsxSheetData.WriteValue(sx, sy, xlsxCellValue)) {
							error = ErrorNo.WriteError;
							break;
						}
					}
					if (error != ErrorNo.Success) {
						break;
					}
				}
			}
		} while (!string.IsNullOrEmpty(cellString2) && error == ErrorNo.Success);
		SetError(error);
	}
	
	/// <summary>
	/// Chooses a typed writer from the runtime type. A null value is ignored without setting an
	/// error, and any exception from conversion or writing is reported as NanValue.
	/// </summary>
	public void Value2(object value, int attr) {
		if (!IsValid()) {
			return;
		}

		if (value == null) {
			return;
		}

		double xDouble = 0.0;
		Type type = value.GetType();

		try {
			switch (Type.GetTypeCode(type)) {
			// --- 整数型統合 ---
			case TypeCode.Byte:
			case TypeCode.SByte:
				Long2(Convert.ToInt32(value), attr);
				break;

			case TypeCode.Double:
				xDouble = Convert.ToDouble(value);

				if (double.IsNaN(xDouble) || double.IsInfinity(xDouble)) {
					SetError(ErrorNo.NanValue);
					return;
				}
				Double2(xDouble, attr);
				break;

			case TypeCode.Single:
				xDouble = Convert.ToDouble(value);

				if (double.IsNaN(xDouble) || double.IsInfinity(xDouble)) {
					SetError(ErrorNo.NanValue);
					return;
				}
				Double2(xDouble, attr);
				break;

			case TypeCode.DateTime:
				// A DateTime is turned into its OLE Automation serial number and written as a
				// double. For example, midnight at the start of 1900-01-01 becomes 2.0.
				xDouble = Convert.ToDateTime(value).ToOADate();

				if (double.IsNaN(xDouble) || double.IsInfinity(xDouble)) {
					SetError(ErrorNo.NanValue);
					return;
				}
				Double2(xDouble, attr);
				break;

			case TypeCode.Decimal:
				xDouble = Convert.ToDouble(value);

				if (double.IsNaN(xDouble) || double.IsInfinity(xDouble)) {
					SetError(ErrorNo.NanValue);
					return;
				}
				Double2(xDouble, attr);
				break;

			case TypeCode.Int16:
			case TypeCode.UInt16:
				Long2(Convert.ToInt32(value), attr);
				break;

			case TypeCode.Int32:
				Long2(Convert.ToInt32(value), attr);
				break;

			// UInt32 can exceed int.MaxValue, so it is widened to long together with Int64.
			case TypeCode.UInt32:
			case TypeCode.Int64:
				Int642(Convert.ToInt64(value), attr);
				break;

			// UInt64 can exceed long.MaxValue, so it is written as a double. Very large values may
			// therefore lose low-order digits.
			case TypeCode.UInt64:
				Double2(Convert.ToDouble(value), attr);
				break;

			default:
				// Every remaining type code is written as text through ToString, including
				// Boolean, Char, String and DBNull.
				Str2(value.ToString(), attr);
				break;
			}
		} catch {
			SetError(ErrorNo.NanValue);
		}
	}

	// 式
	public void Func2(string function, object answer) {
		if (!IsValid()) {
			return;
		}

		if (string.IsNullOrEmpty(function)) {
			return;
		}
		
		// 式は２文字以上必要
		if (function.Length <= 1) {
			SetError(ErrorNo.NoFormula);
			return;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return;
		}

		string _cellString = cellString;
		string cellString2 = "";
		string varString = "";
		ErrorNo error = ErrorNo.Success;
		bool result = false;

		XlsxCellValue xlsxCellValue = new XlsxCellValue();
		xlsxCellValue.valueType = XlsxCellValueType.FormulaS;
		// The formula is stored without its leading '=', so "=SUM(A1:A3)" is kept as "SUM(A1:A3)".
		if (function[0] == '=') {
			function = function.Substring(1);
		}
		xlsxCellValue.s = function;

		// answer is the cached result written alongside the formula. Numbers and dates switch the
		// value type to FormulaV, and a non-empty string keeps FormulaS with the text in strVal.
		if (answer != null) {
			try {
				switch (Type.GetTypeCode(answer.GetType())) {
				case TypeCode.Double:
					xlsxCellValue.valueType = XlsxCellValueType.FormulaV;
					xlsxCellValue.dblVal = Convert.ToDouble(answer);
					xlsxCellValue.doubleCellValueMode = doubleCellValueMode;
					break;

				// --- 整数型統合 ---
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.SByte:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Decimal:
					xlsxCellValue.valueType = XlsxCellValueType.FormulaV;
					xlsxCellValue.dblVal = Convert.ToDouble(answer);
					xlsxCellValue.doubleCellValueMode = doubleCellValueMode;
					// -0を0にする
					if(xlsxCellValue.dblVal == -0.0) {
						xlsxCellValue.dblVal = 0;
					}
					if (double.IsNaN(xlsxCellValue.dblVal) || double.IsInfinity(xlsxCellValue.dblVal)) {
						SetError(ErrorNo.NanValue);
						return;
					}
					break;

				case TypeCode.DateTime:
					DateTime xDateTime = Convert.ToDateTime(answer);

					xlsxCellValue.valueType = XlsxCellValueType.FormulaV;
					xlsxCellValue.dblVal = xDateTime.ToOADate();
					break;

				// DBNull leaves the value as a formula with no cached result.
				case TypeCode.DBNull:
					break;

				default:
					string xStr = answer.ToString();

					if (xStr.Length > 0) {
						xlsxCellValue.valueType = XlsxCellValueType.FormulaS;
						xlsxCellValue.strVal = xStr;
					}
					break;
				}
			} catch {
				SetError(ErrorNo.NanValue);
			}
		} else {
			// With no answer at all, the value is flagged with isNonValueTag so the formula is
			// written without a cached value.
			xlsxCellValue.valueType = XlsxCellValueType.FormulaV;
			xlsxCellValue.isNonValueTag = true;
		}

		do {
			if (!string.IsNullOrEmpty(cellString2)) {
				_cellString = cellString2;
			}
			Rectangle op = CellToPosition(xlsxBookInfo.xlsxBookData, _cellString, ref cellString2, ref varString);

			if (!string.IsNullOrEmpty(varString)) {
				
				// ストリーム出力設定されている場合は変数指定が無効
				if (streamMode == StreamMode.zip) {
					SetError(ErrorNo.StreamMode);
					return;
				}
				
				int topVariableIndex = -1;
				int varCount = -1;
				result = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varString, ref topVariableIndex, ref varCount);
				if (result) {
					for (int i = 0; i < varCount; i ++) {
						XlsxVarNameDef xvnd = xlsxBookInfo.xlsxSheetData.GetVarNameDef(topVariableIndex + i);
						if (xvnd.txtBoxId == 0 || xvnd.txBody == null) {
							result = xlsxBookInfo.xlsxSheetData.WriteValue(xvnd.sx + op.X, xvnd.sy + op.Y, xlsxCellValue);
							if (!result) {
								break;
							}
						}
					}
				}
				if (!result) {
					error = ErrorNo.NoVarName;
				}
				varString = "";
				
			} else {
				if (op.X == -1 || op.Y == -1 ||
					op.X > _MAX_COLUMN || op.Y > _MAX_ROW) {
					SetError(ErrorNo.NoCell);
					return;
				}
				op.Width = op.Width == -1 ? op.X : op.Width;
				op.Height = op.Height == -1 ? op.Y : op.Height;

				for (int sy = op.Y; sy <= op.Height; sy ++) {
					for (int sx = op.X; sx <= op.Width; sx ++) {
						if (!xlsxBookInfo.xlsxSheetData.WriteValue(sx, sy, xlsxCellValue)) {
							error = ErrorNo.WriteError;
							break;
						}
					}
					if (error != ErrorNo.Success) {
						break;
					}
				}
			}
		} while (!string.IsNullOrEmpty(cellString2) && error == ErrorNo.Success);
		SetError(error);
	}

	//=========================================
	// インスタンスメソッド
	
	// ヘッダー
	public void Header(string left, string center, string right) {
		SetHeaderFooter(left, center, right, false, HeaderFooterType.Odd);
	}

	// ヘッダー
	public void Header2(string left, string center, string right, HeaderFooterType hfType) {
		SetHeaderFooter(left, center, right, false, hfType);
	}

	public void Footer(string left, string center, string right) {
		SetHeaderFooter(left, center, right, true, HeaderFooterType.Odd);
	}

	public void Footer2(string left, string center, string right, HeaderFooterType hfType) {
		SetHeaderFooter(left, center, right, true, hfType);
	}

	// クリア(削除)
	public void Clear() {
		if (!IsValid()) {
			return;
		}

		if (streamMode == StreamMode.zip) {
			SetError(ErrorNo.StreamMode);
			return;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return;
		}

		string _cellString = cellString;
		string cellString2 = null;
		string varString = null;

		Rectangle p = CellToPosition(xlsxBookInfo.xlsxBookData, _cellString, ref cellString2, ref varString);

		// セルの座標が正しくない
		if (p.X == -1 || p.Y == -1) {
			SetError(ErrorNo.NonClear);
			return;
		}

		ErrorNo error = ErrorNo.Success;
		// BlockClear takes a size rather than end coordinates. For example, X=2 with Width=4 gives
		// 4-2+1=3 columns, and -1 gives a size of 1.
		if (!xlsxBookInfo.xlsxSheetData.BlockClear(p.X, p.Y, p.Width != -1 ? p.Width - p.X + 1 : 1, p.Height != -1 ? p.Height - p.Y + 1 : 1)) {
			error = ErrorNo.NonClear;
		}
		SetError(error);
	}

	// クリア(削除)
	public void Clear(CellClearMode cellClearMode) {
		if (!IsValid()) {
			return;
		}
		
		if (streamMode == StreamMode.zip) {
			SetError(ErrorNo.StreamMode);
			return;
		}
		
		// ValueOnly delegates to the parameterless Clear. Every other mode overwrites existing
		// cells in place instead of removing the block.
		if (cellClearMode == CellClearMode.ValueOnly) {
			Clear();
			return;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return;
		}

		string _cellString = cellString;
		string cellString2 = null;
		string varString = null;

		Rectangle p = CellToPosition(xlsxBookInfo.xlsxBookData, _cellString, ref cellString2, ref varString);

		// セルの座標が正しくない
		if (p.X == -1 || p.Y == -1) {
			SetError(ErrorNo.NonClear);
			return;
		}

		XlsxCellValue xlsxCellValue = new XlsxCellValue();
		xlsxCellValue.valueType = XlsxCellValueType.InitValue;
		// FormatOnly resets the style index to -1 and also drops conditional formatting over the
		// same range. Other modes write InitValue.
		if (cellClearMode == CellClearMode.FormatOnly) {
			xlsxCellValue.valueType = XlsxCellValueType.XFNO;
			xlsxCellValue.xfno = -1;
			
			// 条件付き書式削除
			int ex = p.Width  == -1 ? p.X : p.Width;
			int ey = p.Height == -1 ? p.Y : p.Height;
			xlsxBookInfo.xlsxSheetData.ClearConditionalFormatting(p.X, p.Y, ex, ey);
		}

		ErrorNo error = ErrorNo.Success;
		for (int sy = p.Y; sy <= (p.Height == -1 ? p.Y : p.Height); sy ++) {
			for (int sx = p.X; sx <= (p.Width == -1 ? p.X : p.Width); sx ++) {
				// Cells that have no record are skipped, so clearing never creates new cell
				// entries.
				if (xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(sx, sy) == null) {
					continue;
				}
				if (!xlsxBookInfo.xlsxSheetData.WriteValue(sx, sy, xlsxCellValue)) {
					error = ErrorNo.NonClear;
					break;
				}
			}
		}
		SetError(error);
	}

	// クリップボードにコピー
	public void Copy(string cell) {
		if (!IsValid()) {
			return;
		}

		if (streamMode == StreamMode.zip) {
			SetError(ErrorNo.StreamMode);
			return;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return;
		}

		string _cellString = cellString;
		string cellString2 = null;
		string varString = null;

		Rectangle p = CellToPosition(xlsxBookInfo.xlsxBookData, _cellString, ref cellString2, ref varString);

		// セルの座標が正しくない
		if (p.X == -1 || p.Y == -1) {
			SetError(ErrorNo.NonClip);
			return;
		}

		Rectangle pp = new Rectangle(-1, -1, -1, -1);
		if (cell != null && cell.Length > 0) {
			CellMode cellModeOld = cellMode;
			// cellMode is switched to Cell for this parse and restored afterwards, so the
			// destination is read as a cell string even when the current target came from Pos.
			cellMode = CellMode.Cell;
			pp = CellToPosition(xlsxBookInfo.xlsxBookData, cell, ref cellString2, ref varString);
			cellMode = cellModeOld;

			// 指定したセルの座標が正しくない
			if (pp.X == -1 || pp.Y == -1) {
				SetError(ErrorNo.NonClip);
				return;
			}
		}

		ErrorNo error = ErrorNo.Success;
		if (!xlsxBookInfo.xlsxSheetData.BlockClip(p.X, p.Y,
				p.Width != -1 ? p.Width - p.X + 1 : 1,
				p.Height != -1 ? p.Height - p.Y + 1 : 1)) {
			error = ErrorNo.NonClip;
		}

		if (pp.X != -1) {
			// A paste failure replaces any clip error, so NonPaste is what gets reported in that
			// case.
			if (!xlsxBookInfo.xlsxSheetData.BlockPaste(pp.X, pp.Y)) {
				error = ErrorNo.NonPaste;
			}
		}
		SetError(error);
	}

	// クリップボードからペースト
	public void Paste() {
		if (!IsValid()) {
			return;
		}

		if (streamMode == StreamMode.zip) {
			SetError(ErrorNo.StreamMode);
			return;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return;
		}

		string _cellString = cellString;
		string cellString2 = null;
		string varString = null;

		Rectangle p = CellToPosition(xlsxBookInfo.xlsxBookData, _cellString, ref cellString2, ref varString);

		// セルの座標が正しくない
		if (p.X == -1 || p.Y == -1) {
			SetError(ErrorNo.NonPaste);
			return;
		}

		ErrorNo error = ErrorNo.Success;
		if (!xlsxBookInfo.xlsxSheetData.BlockPaste(p.X, p.Y)) {
			error = ErrorNo.NonPaste;
		}
		SetError(error);
	}

	// Activateメソッドの指定範囲をセット
	public void Activate() {
		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return;
		}

		if (string.IsNullOrEmpty(cellString)) {
			return;
		}

		string _cellString = cellString;
		string cellString2 = "";
		string varString = "";
		ErrorNo error = ErrorNo.Success;

		StringBuilder cells = new StringBuilder();

		// 変数に指定して書く処理
		do {
			if (!string.IsNullOrEmpty(cellString2)) {
				_cellString = cellString2;
			}
			Rectangle op = CellToPosition(xlsxBookInfo.xlsxBookData, _cellString, ref cellString2, ref varString);

			if (!string.IsNullOrEmpty(varString)) {
				int topVariableIndex = -1;
				int varCount = -1;
				if (xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varString, ref topVariableIndex, ref varCount)) {
					for (int i = 0; i < varCount; i ++) {
						XlsxVarNameDef xvnd = xlsxBookInfo.xlsxSheetData.GetVarNameDef(topVariableIndex + i);

						if (cells.Length > 0) {
							cells.Append(' ');
						}
						
						// Variable definitions contribute their own sx/sy positions, and the op
						// offset used by the writers is not applied here.
						CellPosition xcp = new CellPosition(xvnd.sx, xvnd.sy);
						cells.Append(xcp.CellString);
					}
				}
			} else {
				// Only a part whose X and Y are both -1 is rejected, and unlike the writers there
				// is no upper-bound check.
				if ((op.X == -1 && op.Y == -1)) {
					SetError(ErrorNo.NoCell);
					return;
				}

				if (op.Width == -1) {
					op.Width = op.X;
				}
				if (op.Height == -1) {
					op.Height = op.Y;
				}

				if (cells.Length > 0) {
					cells.Append(' ');
				}

				// The rectangle passed here carries end coordinates, with -1 ends already
				// collapsed to the start cell.
				CellPosition activate = new CellPosition(op);
				cells.Append(activate.CellString);
			}
		} while (!string.IsNullOrEmpty(cellString2) && error == ErrorNo.Success);

		//-----------------------------------------
		// Activateメソッドの指定範囲をセット
		if (cells.Length > 0) {
			xlsxBookInfo.xlsxSheetData.SetActivate(cells.ToString());
		}
		SetError(error);
	}

	//===============================================
	// パブリックメソッド

	// 罫線
	public void LineRight(BorderStyle borderStyle, xlColor borderColor) {
		if (!IsValid()) {
			return;
		}

		// INDEXEDColorのビットをたてる。
		WriteLine(CellStyles.LineRight, borderStyle, (int) borderColor | 0x70000000);
	}
	public void LineRight(BorderStyle borderStyle, System.Drawing.Color borderColor) {
		if (!IsValid()) {
			return;
		}

		// ＲＧＢを unsigned int で取り出しマスクをかける
		WriteLine(CellStyles.LineRight, borderStyle, borderColor.ToArgb() & 0x00FFFFFF);
	}

	// 罫線
	public void LineLeft(BorderStyle borderStyle, xlColor borderColor) {
		if (!IsValid()) {
			return;
		}

		// INDEXEDColorのビットをたてる。
		WriteLine(CellStyles.LineLeft, borderStyle, (int) borderColor | 0x70000000);
	}
	public void LineLeft(BorderStyle borderStyle, System.Drawing.Color borderColor) {
		if (!IsValid()) {
			return;
		}

		// ＲＧＢを unsigned int で取り出しマスクをかける
		WriteLine(CellStyles.LineLeft, borderStyle, borderColor.ToArgb() & 0x00FFFFFF);
	}

	// 罫線
	public void LineTop(BorderStyle borderStyle, xlColor borderColor) {
		if (!IsValid()) {
			return;
		}

		// INDEXEDColorのビットをたてる。
		WriteLine(CellStyles.LineTop, borderStyle, (int) borderColor | 0x70000000);
	}
	public void LineTop(BorderStyle borderStyle, System.Drawing.Color borderColor) {
		if (!IsValid()) {
			return;
		}

		// ＲＧＢを unsigned int で取り出しマスクをかける
		WriteLine(CellStyles.LineTop, borderStyle, borderColor.ToArgb() & 0x00FFFFFF);
	}

	// 罫線
	public void LineBottom(BorderStyle borderStyle, xlColor borderColor) {
		if (!IsValid()) {
			return;
		}

		// INDEXEDColorのビットをたてる。
		WriteLine(CellStyles.LineBottom, borderStyle, (int) borderColor | 0x70000000);
	}
	public void LineBottom(BorderStyle borderStyle, System.Drawing.Color borderColor) {
		if (!IsValid()) {
			return;
		}

		// ＲＧＢを unsigned int で取り出しマスクをかける
		WriteLine(CellStyles.LineBottom, borderStyle, borderColor.ToArgb() & 0x00FFFFFF);
	}

	// 罫線
	public void LineRightUp(BorderStyle borderStyle, xlColor borderColor) {
		if (!IsValid()) {
			return;
		}

		// INDEXEDColorのビットをたてる。
		WriteLine(CellStyles.LineRightUp, borderStyle, (int) borderColor | 0x70000000);
	}
	public void LineRightUp(BorderStyle borderStyle, System.Drawing.Color borderColor) {
		if (!IsValid()) {
			return;
		}

		// ＲＧＢを unsigned int で取り出しマスクをかける
		WriteLine(CellStyles.LineRightUp, borderStyle, borderColor.ToArgb() & 0x00FFFFFF);
	}

	// 罫線
	public void LineLeftUp(BorderStyle borderStyle, xlColor borderColor) {
		if (!IsValid()) {
			return;
		}

		// INDEXEDColorのビットをたてる。
		WriteLine(CellStyles.LineLeftUp, borderStyle, (int) borderColor | 0x70000000);
	}

	// 罫線
	public void LineLeftUp(BorderStyle borderStyle, System.Drawing.Color borderColor) {
		if (!IsValid()) {
			return;
		}

		// ＲＧＢを unsigned int で取り出しマスクをかける
		WriteLine(CellStyles.LineLeftUp, borderStyle, borderColor.ToArgb() & 0x00FFFFFF);
	}

	// 枠線
	public void Box(BorderStyle borderStyle, BoxType boxType, xlColor borderColor) {
		// Uses the same colour encoding as the Line methods, with 0x70000000 marking a palette
		// index.
		WriteBox(borderStyle, boxType, (int) borderColor | 0x70000000);
	}
	public void Box(BorderStyle borderStyle, BoxType boxType, System.Drawing.Color borderColor) {
		// Uses the same colour encoding as the Line methods, with the mask keeping only RGB.
		WriteBox(borderStyle, boxType, borderColor.ToArgb() & 0x00FFFFFF);
	}

	// 結合されているセルの数を返します。
	public int GetMergeCellCount() {
		if (!IsValid()) {
			return 0;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return 0;
		}
		return xlsxBookInfo.xlsxSheetData.GetMergeCellCount();
	}

	// 結合されているセルの範囲を返します。
	public Rectangle[] GetMergeCellScope() {
		if (!IsValid()) {
			return null;
		}

		if (xlsxBookInfo.xlsxSheetData == null) {
			SetError(ErrorNo.NoSheet);
			return null;
		}

		int count = GetMergeCellCount();
		if (count == 0) {
			return null;
		}

		List<Rectangle> rectList = new List<Rectangle>();

		for (int i = 0; i < count; i ++) {
			int sx = -1;
			int sy = -1;
			int ex = -1;
			int ey = -1;
			xlsxBookInfo.xlsxSheetData.GetMergeCell(i, ref sx, ref sy, ref ex, ref ey);
			// As with Pos, the returned Width and Height hold the end column and end row of each
			// merged range, not its size.
			Rectangle rect = new Rectangle(sx, sy, ex, ey);
			rectList.Add(rect);
		}
		
		return rectList.ToArray();
	}
}
}
