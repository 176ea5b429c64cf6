/*
 * Reads and writes the value and style of the cell or range named by cellString. Each accessor
 * first checks IsValid and the current sheet. It then resolves cellString through CellToPosition
 * into a Rectangle, plus any cell text still left to handle and any name returned in Struct.
 * Getters read only the cell at the rectangle's top-left corner. Value setters write every cell in
 * the range and repeat for each chained cell and each named variable definition. Failures are
 * reported through SetError instead of being thrown, while style setters pass their arguments on
 * to SetCellStyles.
 */
using System;
using System.Data;
using System.Drawing;

using JalvoRia.Xlsx;

namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// AXLSXCORE.DLL Source Code
    /// </summary>
    public partial class XlsxCore:IDisposable
    {
        #region [4] プロパティ
        /// <summary>
        /// Write-only and private; the Value setter uses it for DateTime values when the workbook
        /// is strict. The date is stored as DateString text in the sortable pattern
        /// yyyy-MM-ddTHH:mm:ss, with no fraction or offset.
        /// </summary>
        private DateTime Date
        {
            set
            {
                // An invalid instance returns here without calling SetError.
                if (!IsValid()) return;

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    SetError(ErrorNo.NoCurrentSheet);
                    return;
                }

                string cellString = this.cellString;
                // CellToPosition fills newCell with the cell text still to be handled. When it is
                // non-empty, the next pass of the loop resolves that text in place of cellString.
                string newCell = null;
                string Struct = "";
                ErrorNo errorCode = ErrorNo.None;

                bool success = false;

                // One cell value is built before the loop and reused for every cell written in
                // every pass.
                XlsxCellValue cellValue = new XlsxCellValue();
                cellValue.valueType = XlsxCellValueType.DateString;
                cellValue.s = value.ToString("s");

                do
                {
                    if (!string.IsNullOrEmpty(newCell)) cellString = newCell;
                    // The loops below treat rect.X and rect.Y as the start column and row, and
                    // Width and Height as the inclusive end column and row. A value of -1 in Width
                    // or Height means a single column or row.
                    Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData, cellString, ref newCell, ref Struct);

                    // 構造体名の場合はシーケンシャルでセットする
                    if (!string.IsNullOrEmpty(Struct))
                    {
                        // Struct names are refused in Web stream mode. The return skips the final
                        // SetError, so cells written in earlier passes keep their values.
                        if (streamMode == StreamMode.Web)
                        {
                            SetError(ErrorNo.IllegalOperation);
                            return;
                        }

                        int iIdxVarNameDef = -1;
                        int iCountVarNameDef = -1;

                        // On success this yields the index of the first variable definition for
                        // the name and the number of definitions to walk.
                        success = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(Struct, ref iIdxVarNameDef, ref iCountVarNameDef);

                        if (success)
                        {
                            for (int i = 0; i < iCountVarNameDef; i++)
                            {
                                // Each definition holds an offset from the resolved origin. For
                                // example, sx=2 and sy=1 with rect at column 3, row 5 write to
                                // column 5, row 6.
                                XlsxVarNameDef varNameDef = xlsxBookInfo.xlsxSheetData.GetVarNameDef(iIdxVarNameDef + i);

                                // A text box receives value.ToString(), which is current-culture
                                // text rather than the sortable form held in cellValue.
                                if (varNameDef.txtBoxId != 0 && varNameDef.txBody != null)
                                {
                                    // テキストボックスの場合
                                    success = varNameDef.txBody.ChangeString(value.ToString());

                                }
                                else
                                {

                                    success = xlsxBookInfo.xlsxSheetData.WriteValue(
                                                varNameDef.sx + rect.X,
                                                varNameDef.sy + rect.Y,
                                                cellValue);

                                }

                                // The first failed write ends the walk. Any failure, from the
                                // lookup, WriteValue or ChangeString, is reported below as
                                // VarNameNotFound. A count of zero leaves success true from the
                                // lookup.
                                if (!success)
                                {
                                    break;
                                }
                            }
                        }

                        if (!success)
                        {
                            errorCode = ErrorNo.VarNameNotFound;
                            break;
                        }

                        // Struct is cleared so a name from this pass cannot carry into the next
                        // CellToPosition call. The continue jumps to the while test, which moves
                        // on to newCell or ends the loop.
                        Struct = "";
                        continue;
                    }

                    // Coordinates equal to _MAX_COLUMN or _MAX_ROW pass, because only larger
                    // values are rejected. This return skips the final SetError, so earlier passes
                    // stay written.
                    if (rect.X == -1 || rect.Y == -1 || rect.X > _MAX_COLUMN || rect.Y > _MAX_ROW)
                    {
                        SetError(ErrorNo.IllegalValue);
                        return;
                    }

                    // Both bounds are inclusive. For example, X=1, Y=2, Width=3, Height=-1 writes
                    // columns 1 to 3 of row 2 only.
                    for (int iRow = rect.Y; iRow <= (rect.Height == -1 ? rect.Y : rect.Height); iRow++)
                    {
                        for (int iCol = rect.X; iCol <= (rect.Width == -1 ? rect.X : rect.Width); iCol++)
                        {
                            if (!xlsxBookInfo.xlsxSheetData.WriteValue(iCol, iRow, cellValue))
                            {
                                errorCode = ErrorNo.UnusableCORE;
                                break;
                            }
                        }
                        // The inner break only leaves the column loop, so the error is checked
                        // again here to leave the row loop. The while condition then stops the
                        // outer loop.
                        if (errorCode != ErrorNo.None) break;
                    }
                } while (!string.IsNullOrEmpty(newCell) && errorCode == ErrorNo.None);

                // SetError is called even when errorCode is still None.
                SetError(errorCode);
            }
        }

        /// <summary>
        /// Getter returns 0 for an invalid instance, a missing sheet, an empty cell or an unhandled
        /// value type. Only a failed conversion also sets IllegalValueTimes.
        /// </summary>
        public Double Double
		{
			get{
				double num = 0;
				if(!IsValid()) return num;

				if(xlsxBookInfo.xlsxSheetData == null)
				{
					SetError(ErrorNo.NoCurrentSheet);
					return num;
				}

				string cellString = this.cellString;
                string range = null;
                string Struct = null;
				// The range and Struct outputs are discarded, so a range or Struct name reads a
				// single cell.
				Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData,cellString,ref range,ref Struct);

				CT_c Cell = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(rect.X,rect.Y);
				// A missing cell returns 0 without an error, so it cannot be told apart from a
				// stored zero.
				if(Cell == null) return num;

				XlsxCellValue v = new XlsxCellValue();
				Cell.GetCellValue(ref v);
				try
				{
					// The Error value type is read from dblVal in the same way as a Double.
					switch(v.valueType)
					{
                        case XlsxCellValueType.Int64:
                            num = Convert.ToDouble (v.i64Val);
                            break;
                        case XlsxCellValueType.Long:
                            num = v.lVal;
                            break;
                        case XlsxCellValueType.Error:
                        case XlsxCellValueType.Double:
                            num = v.dblVal;
                            break;
                        case XlsxCellValueType.String:
                            num = Convert.ToDouble(v.s);
                            break;
                        case XlsxCellValueType.FormulaS:
                            num = Convert.ToDouble(v.strVal);
                            break;
                        case XlsxCellValueType.DateString:
                            // A DateString is parsed and returned as an OLE Automation date, a day
                            // count whose fraction is the time of day; noon adds 0.5.
                            DateTime date = DateTime.Parse(v.s);
                            num = date.ToOADate();
                            break;
                        default:
                            // Types not listed here, such as those without a numeric reading,
                            // return 0 without setting an error.
                            return num;
					}
				} catch
				{
					// num is only assigned after a successful conversion, so a parse or overflow
					// failure still returns 0.
					SetError(ErrorNo.IllegalValueTimes);
				}

				return num;
			}
            set
            {
                if (!IsValid()) return;

                if (xlsxBookInfo.xlsxSheetData == null)
				{
					SetError(ErrorNo.NoCurrentSheet);
					return;
				}
				// NaN and infinities are refused before anything is written.
				if(Double.IsNaN(value) || Double.IsInfinity(value))
				{
					SetError(ErrorNo.IllegalValueTimes);
					return;
				}

                string cellString = this.cellString;
                string newCell = null;
                string Struct = "";
                ErrorNo errorCode = 0;

                bool success = false;

                XlsxCellValue cellValue = new XlsxCellValue();
                cellValue.valueType = XlsxCellValueType.Double;
                cellValue.dblVal = value;
                // The current doubleCellValueMode field is copied into the value, so every cell
                // written by this assignment uses the mode in force at the time of the call.
                cellValue.doubleCellValueMode = doubleCellValueMode;

                do
                {
                    if (!string.IsNullOrEmpty(newCell)) cellString = newCell;
                    Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData, cellString, ref newCell, ref Struct);

                    // 構造体名の場合はシーケンシャルでセットする
                    if (!string.IsNullOrEmpty(Struct))
                    {
                        if (streamMode == StreamMode.Web)
                        {
                            SetError(ErrorNo.IllegalOperation);
                            return;
                        }

                        int iIdxVarNameDef = -1;
                        int iCountVarNameDef = -1;

                        success = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(Struct, ref iIdxVarNameDef, ref iCountVarNameDef);

                        if (success)
                        {
                            for (int i = 0; i < iCountVarNameDef; i++)
                            {
                                XlsxVarNameDef varNameDef = xlsxBookInfo.xlsxSheetData.GetVarNameDef(iIdxVarNameDef + i);

                                // A text box receives value.ToString() in the current culture;
                                // other definitions receive the Double value itself.
                                if (varNameDef.txtBoxId != 0 && varNameDef.txBody != null)
                                {
                                    // テキストボックスの場合
                                    success = varNameDef.txBody.ChangeString(value.ToString());

                                }
                                else
                                {

                                    success = xlsxBookInfo.xlsxSheetData.WriteValue(
                                                varNameDef.sx + rect.X,
                                                varNameDef.sy + rect.Y,
                                                cellValue);

                                }

                                if (!success)
                                {
                                    break;
                                }
                            }
                        }

                        // Any failure in the variable walk is reported as VarNameNotFound and ends
                        // the outer loop.
                        if (!success)
                        {
                            errorCode = ErrorNo.VarNameNotFound;
                            break;
                        }

                        Struct = "";
                        continue;
                    }

                    // Same bounds rule as the Date setter: values equal to the maximums pass, and
                    // the return skips the final SetError.
                    if (rect.X == -1 || rect.Y == -1 || rect.X > _MAX_COLUMN || rect.Y > _MAX_ROW)
				    {
                        SetError(ErrorNo.IllegalValue);
                        return;
				    }

                    // Inclusive row and column loops over the resolved rectangle; -1 in Height or
                    // Width limits the write to one row or column.
                    for (int iRow = rect.Y; iRow <= (rect.Height == -1 ? rect.Y : rect.Height); iRow++)
				    {
                        for (int iCol = rect.X; iCol <= (rect.Width == -1 ? rect.X : rect.Width); iCol++)
					    {
						    if(!xlsxBookInfo.xlsxSheetData.WriteValue(iCol,iRow,cellValue))
						    {
                                    errorCode = ErrorNo.UnusableCORE;
                                    break;
						    }
					    }
					    if(errorCode != ErrorNo.None) break;
				    }
                }while(!string.IsNullOrEmpty(newCell) && errorCode == ErrorNo.None);

				// SetError is called even when errorCode is still zero (None).
				SetError(errorCode);
			}
		}

        /// <summary>
        /// Reads the top-left cell as a 64-bit integer and writes a 64-bit integer to every target
        /// cell.
        /// </summary>
        public Int64 Int64 {
            get {
                long num = 0;
                if (!IsValid()) return num;

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    SetError(ErrorNo.NoCurrentSheet);
                    return num;
                }

                string cellString = this.cellString;
                string range = null;
                string Struct = null;
                Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData, cellString, ref range, ref Struct);

                CT_c Cell = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(rect.X, rect.Y);
                if (Cell == null) return num;

                XlsxCellValue v = new XlsxCellValue();
                Cell.GetCellValue(ref v);
                try
                {
                    switch (v.valueType)
                    {
                        case XlsxCellValueType.Int64:
                            num = v.i64Val;
                            break;
                        case XlsxCellValueType.Long:
                            num = v.lVal;
                            break;
                        case XlsxCellValueType.Error:
                        case XlsxCellValueType.Double:
                            // Convert.ToInt64 rounds a double to the nearest integer, with ties
                            // going to the even value: 2.5 gives 2 and 3.5 gives 4. Values outside
                            // the long range throw an exception, which is caught below.
                            num = Convert.ToInt64(v.dblVal);
                            break;
                        case XlsxCellValueType.String:
                            // String text must be a whole number in current-culture form, so "1.5"
                            // throws and the catch below sets IllegalValueTimes.
                            num = Convert.ToInt64(v.s);
                            break;
                        case XlsxCellValueType.FormulaS:
                            num = Convert.ToInt64(v.strVal);
                            break;
                        default:
                            // DateString cells fall here and read as 0, unlike the Double getter,
                            // which converts them.
                            return num;
                    }
                } catch
                {
                    SetError(ErrorNo.IllegalValueTimes);
                }

                return num;
            }
            set
            {
                if (!IsValid()) return;

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    SetError(ErrorNo.NoCurrentSheet);
                    return;
                }

                string cellString = this.cellString;
                string newCell = null;
                string Struct = "";
                ErrorNo errorCode = 0;

                bool success = false;

                XlsxCellValue cellValue = new XlsxCellValue();
                // The value is stored as Int64 type, and text boxes in a Struct walk get
                // value.ToString().
                cellValue.valueType = XlsxCellValueType.Int64;
                cellValue.i64Val = value;

                do
                {
                    if (!string.IsNullOrEmpty(newCell)) cellString = newCell;
                    Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData, cellString, ref newCell, ref Struct);

                    // 構造体名の場合はシーケンシャルでセットする
                    if (!string.IsNullOrEmpty(Struct))
                    {
                        if (streamMode == StreamMode.Web)
                        {
                            SetError(ErrorNo.IllegalOperation);
                            return;
                        }

                        int iIdxVarNameDef = -1;
                        int iCountVarNameDef = -1;

                        success = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(Struct, ref iIdxVarNameDef, ref iCountVarNameDef);

                        if (success)
                        {
                            for (int i = 0; i < iCountVarNameDef; i++)
                            {
                                XlsxVarNameDef varNameDef = xlsxBookInfo.xlsxSheetData.GetVarNameDef(iIdxVarNameDef + i);

                                if (varNameDef.txtBoxId != 0 && varNameDef.txBody != null)
                                {
                                    // テキストボックスの場合
                                    success = varNameDef.txBody.ChangeString(value.ToString());

                                }
                                else
                                {

                                    success = xlsxBookInfo.xlsxSheetData.WriteValue(
                                                varNameDef.sx + rect.X,
                                                varNameDef.sy + rect.Y,
                                                cellValue);

                                }

                                if (!success)
                                {
                                    break;
                                }
                            }
                        }

                        if (!success)
                        {
                            errorCode = ErrorNo.VarNameNotFound;
                            break;
                        }

                        Struct = "";
                        continue;
                    }

                    if (rect.X == -1 || rect.Y == -1 || rect.X > _MAX_COLUMN || rect.Y > _MAX_ROW)
                    {
                        SetError(ErrorNo.IllegalValue);
                        return;
                    }

                    for (int iRow = rect.Y; iRow <= (rect.Height == -1 ? rect.Y : rect.Height); iRow++)
                    {
                        for (int iCol = rect.X; iCol <= (rect.Width == -1 ? rect.X : rect.Width); iCol++)
                        {
                            if (!xlsxBookInfo.xlsxSheetData.WriteValue(iCol, iRow, cellValue))
                            {
                                errorCode = ErrorNo.UnusableCORE;
                                break;
                            }
                        }
                        if (errorCode != ErrorNo.None) break;
                    }
                } while (!string.IsNullOrEmpty(newCell) && errorCode == ErrorNo.None);

                SetError(errorCode);
            }
        }
        /// <summary>
        /// Despite its name, this property is a 32-bit int. Reads narrow stored values to int, and
        /// writes go through the WriteValue overload that takes the int directly.
        /// </summary>
        public int Long {
            get {
                int num = 0;
                if (!IsValid()) return num;

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    SetError(ErrorNo.NoCurrentSheet);
                    return num;
                }

                string cellString = this.cellString;
                string range = null;
                string Struct = null;
                Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData, cellString, ref range, ref Struct);

                CT_c Cell = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(rect.X, rect.Y);
                if (Cell == null) return num;

                XlsxCellValue v = new XlsxCellValue();
                Cell.GetCellValue(ref v);
                try
                {
                    switch (v.valueType)
                    {
                        case XlsxCellValueType.Int64:
                            // Convert.ToInt32 throws for a stored Int64 outside the int range. The
                            // catch then sets IllegalValueTimes and returns 0.
                            num = Convert.ToInt32(v.i64Val);
                            break;
                        case XlsxCellValueType.Long:
                            num = v.lVal;
                            break;
                        case XlsxCellValueType.Error:
                        case XlsxCellValueType.Double:
                            // Doubles are rounded to the nearest int with ties to even, so 7.5
                            // reads as 8 and 6.5 reads as 6.
                            num = Convert.ToInt32(v.dblVal);
                            break;
                        case XlsxCellValueType.String:
                            num = Convert.ToInt32(v.s);
                            break;
                        case XlsxCellValueType.FormulaS:
                            num = Convert.ToInt32(v.strVal);
                            break;
                        default:
                            return num;
                    }
                } catch
                {
                    SetError(ErrorNo.IllegalValueTimes);
                }

                return num;
            }
            set
            {
                if (!IsValid()) return;

                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    SetError(ErrorNo.NoCurrentSheet);
                    return;
                }

                string cellString = this.cellString;
                string newCell = null;
                string Struct = "";
                ErrorNo errorCode = 0;

                bool success = false;

                // Unlike the other setters, no XlsxCellValue is built. Each write passes the int
                // and null to a separate WriteValue overload.
                do
                {
                    if (!string.IsNullOrEmpty(newCell)) cellString = newCell;
                    Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData, cellString, ref newCell, ref Struct);

                    // 構造体名の場合はシーケンシャルでセットする
                    if (!string.IsNullOrEmpty(Struct))
                    {
                        if (streamMode == StreamMode.Web)
                        {
                            SetError(ErrorNo.IllegalOperation);
                            return;
                        }

                        int iIdxVarNameDef = -1;
                        int iCountVarNameDef = -1;

                        success = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(Struct, ref iIdxVarNameDef, ref iCountVarNameDef);

                        if (success)
                        {
                            for (int i = 0; i < iCountVarNameDef; i++)
                            {
                                XlsxVarNameDef varNameDef = xlsxBookInfo.xlsxSheetData.GetVarNameDef(iIdxVarNameDef + i);

                                if (varNameDef.txtBoxId != 0 && varNameDef.txBody != null)
                                {
                                    // テキストボックスの場合
                                    success = varNameDef.txBody.ChangeString(value.ToString());

                                }
                                else
                                {

                                    // Same offset rule as the other setters, using the int
                                    // overload of WriteValue.
                                    success = xlsxBookInfo.xlsxSheetData.WriteValue(
                                                varNameDef.sx + rect.X,
                                                varNameDef.sy + rect.Y,
                                                value,
                                                null);

                                }

                                if (!success)
                                {
                                    break;
                                }
                            }
                        }

                        if (!success)
                        {
                            errorCode = ErrorNo.VarNameNotFound;
                            break;
                        }

                        Struct = "";
                        continue;
                    }

                    // Values equal to the maximums pass; the return skips the final SetError, so
                    // earlier passes stay written.
                    if (rect.X == -1 || rect.Y == -1 || rect.X > _MAX_COLUMN || rect.Y > _MAX_ROW)
                    {
                        SetError(ErrorNo.IllegalValue);
                        return;
                    }

                    for (int iRow = rect.Y; iRow <= (rect.Height == -1 ? rect.Y : rect.Height); iRow++)
                    {
                        for (int iCol = rect.X; iCol <= (rect.Width == -1 ? rect.X : rect.Width); iCol++)
                        {
                            if (!xlsxBookInfo.xlsxSheetData.WriteValue(iCol, iRow, value, null))
                            {
                                errorCode = ErrorNo.UnusableCORE;
                                break;
                            }
                        }
                        if (errorCode != ErrorNo.None) break;
                    }
                } while (!string.IsNullOrEmpty(newCell) && errorCode == ErrorNo.None);

                SetError(errorCode);
            }
        }
        
        /// <summary>
        /// Getter returns the stored value boxed as its own type. The setter picks a typed setter
        /// from the runtime type of the assigned object.
        /// </summary>
        public object Value
		{
			get{
				object v = null;
				if(!IsValid()) return v;

				if(xlsxBookInfo.xlsxSheetData == null)
				{
					SetError(ErrorNo.NoCurrentSheet);
					return v;
				}

				string cellString = this.cellString;
                string range = null;
                string Struct = null;
				Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData,cellString,ref range,ref Struct);

				CT_c Cell = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(rect.X,rect.Y);
				// A missing cell gives null without an error.
				if(Cell == null) return v;

				XlsxCellValue value = new XlsxCellValue();
				Cell.GetCellValue(ref value);
				try{
                        // Int64 comes back as long, Long as int, Error and Double as double,
                        // String and FormulaS as string, and DateString as DateTime.
                        switch (value.valueType)
                        {
                            case XlsxCellValueType.Int64:
                                v = value.i64Val;
                                break;
                            case XlsxCellValueType.Long:
                                v = value.lVal;
                                break;
                            case XlsxCellValueType.Error:
                            case XlsxCellValueType.Double:
                                v = value.dblVal;
                                break;
                            case XlsxCellValueType.String:
                                v = value.s;
                                break;
                            case XlsxCellValueType.FormulaS:
                                v = value.strVal;
                                break;
                            case XlsxCellValueType.DateString:
                                // DateTime.Parse may throw on malformed text. The catch then sets
                                // IllegalValueTimes and null is returned.
                                v = DateTime.Parse(value.s);
                                break;
                            default:
                                return v;
					}
				}catch{
					SetError(ErrorNo.IllegalValueTimes);
				}

				return v;
			}
			set
			{
				if(!IsValid()) return;
				// Assigning null does nothing and sets no error.
				if(value == null) return;
				double dbl = 0;

				// Dispatch uses the TypeCode of the runtime type, so boxed enums map to the
				// TypeCode of their underlying integer type.
				System.TypeCode typeCode = Type.GetTypeCode(value.GetType());
				try{
					switch(typeCode)
					{
						case System.TypeCode.Byte:
						case System.TypeCode.SByte:
							Long = Convert.ToInt32(value);
							break;
                                // Decimal and floating values go through Double. A break inside
                                // the NaN check leaves the switch, so nothing is written.
                                case System.TypeCode.Decimal:
						case System.TypeCode.Double:
						case System.TypeCode.Single:
							dbl = Convert.ToDouble(value);
							if(Double.IsInfinity(dbl) || Double.IsNaN(dbl)) 
							{
								SetError(ErrorNo.IllegalValueTimes);
								break;
							}
							Double = dbl;
							break;
						// A strict workbook stores the date as DateString text through Date.
						// Otherwise it is stored as its OLE Automation day number through Double.
						case System.TypeCode.DateTime:
							DateTime dt = Convert.ToDateTime(value);
							dbl = dt.ToOADate();
							if(Double.IsInfinity(dbl) || Double.IsNaN(dbl)) 
							{
								SetError(ErrorNo.IllegalValueTimes);
								break;
							}
							if(xlsxBookInfo.xlsxBookData.isStrict)
                                    this.Date = dt;
							else
								Double = dbl;
							break;
						// Types that always fit in an int go to Long.
						case System.TypeCode.Int16:
						case System.TypeCode.Int32:
						case System.TypeCode.UInt16:
							Long = Convert.ToInt32(value);
							break;
						// UInt32 goes to Int64 because values above int.MaxValue, such as
						// 4000000000, would not fit in an int.
						case System.TypeCode.Int64:
						case System.TypeCode.UInt32:
							Int64 = Convert.ToInt64(value);
							break;
						// UInt64 goes through Double because it can exceed long. Values above 2^53
						// may lose their lowest digits.
						case System.TypeCode.UInt64:
							Double = Convert.ToDouble(value);
							break;
						// Strings and every other TypeCode, including Boolean and Char, are
						// written as text. A Boolean becomes "True" or "False".
						default:
							string str = value.ToString();
							// Text starting with '=' and at least two characters long is treated
							// as a formula, so "=A1" goes to Func. A lone "=" is stored as plain
							// text.
							if(str.Length > 1 && str[0] == '=')
								this.Func = str;
							else
								this.Str = str;
							break;
					}
				}catch{
					// This also catches exceptions thrown inside the property setters called
					// above.
					SetError(ErrorNo.IllegalValueTimes);
				}
			}
		}
        #endregion

        #region [5] DataSet

        /// <summary>
        /// Copies the first table of a DataSet into the sheet, starting at the current position.
        /// Data row 0 goes to the start row, with no header row. cellString ranges and Struct names
        /// play no part here.
        /// </summary>
        public void SetDataSource(object dataSource)
		{
			if(!IsValid()) return;
			if(dataSource == null) return;

			ErrorNo errorCode = 0;
			int xPos = -1;
			int yPos = -1;
			try
			{
				// If GetCurrentPos throws, the copy starts at column 0, row 0; a -1 from it is
				// also replaced by 0 below.
				GetCurrentPos(ref xPos,ref yPos);
			}
			catch
			{
				xPos = yPos = 0;
			}

			// An argument that is not a DataSet makes this cast throw, and nothing here catches
			// it.
			DataSet dataSourc2 = (DataSet)dataSource;

			if(yPos == -1) yPos = 0 ;
			if(xPos == -1) xPos = 0 ;
			// The end index is clipped to the limits. For example, yPos=3 with 5 data rows gives
			// cntRow=8, so sheet rows 3 to 7 receive data rows 0 to 4.
			int cntRow = Math.Min((dataSourc2.Tables[0].Rows.Count+yPos),_MAX_ROW);
			int cntCol = Math.Min((dataSourc2.Tables[0].Columns.Count+xPos),_MAX_COLUMN);
			for(int iRow=yPos;iRow<cntRow;iRow++)
			{
				for(int iCol=xPos;iCol<cntCol;iCol++)
				{
					// DataRow returns DBNull for missing data rather than null. DBNull falls into
					// the default branch and is written as the empty text DBNull.ToString gives.
					object obj = dataSourc2.Tables[0].Rows[iRow-yPos][iCol-xPos];
					if(obj == null) continue;
					XlsxCellValue cellValue = new XlsxCellValue();
					System.TypeCode typeCode = Type.GetTypeCode(obj.GetType());
					// This mapping mirrors the Value setter, except that text starting with '=' is
					// stored as a plain string rather than a formula.
					switch(typeCode)
					{
						case System.TypeCode.Byte:
						case System.TypeCode.SByte:
						case System.TypeCode.Int16:
						case System.TypeCode.UInt16:
						case System.TypeCode.Int32:
							cellValue.valueType = XlsxCellValueType.Long;
							cellValue.lVal = Convert.ToInt32(obj);
							break;
						case System.TypeCode.UInt64:
						case System.TypeCode.Single:
						case System.TypeCode.Double:
						case System.TypeCode.Decimal:
							cellValue.valueType = XlsxCellValueType.Double;
							cellValue.dblVal = Convert.ToDouble(obj);
							// A NaN or infinity ends the whole copy at once. Cells already written
							// stay, and the final SetError is skipped.
							if(Double.IsInfinity(cellValue.dblVal) || Double.IsNaN(cellValue.dblVal)) 
							{
								SetError(ErrorNo.IllegalValueTimes);
								return;
							}
							break;
						case System.TypeCode.DateTime:
							DateTime dt = Convert.ToDateTime(obj);
							// Dates follow the same strict rule as the Value setter: sortable text
							// when strict, otherwise an OLE Automation day number.
							if(xlsxBookInfo.xlsxBookData.isStrict)
							{
                                    cellValue.valueType = XlsxCellValueType.DateString;
								cellValue.s = dt.ToString("s");
							}
							else
							{
								cellValue.valueType = XlsxCellValueType.Double;
								cellValue.dblVal = dt.ToOADate();
								if(Double.IsInfinity(cellValue.dblVal) || Double.IsNaN(cellValue.dblVal)) 
								{
									SetError(ErrorNo.IllegalValueTimes);
									return;
								}
							}
							break;
						case System.TypeCode.UInt32:
						case System.TypeCode.Int64:
							cellValue.valueType = XlsxCellValueType.Int64;
							cellValue.i64Val = Convert.ToInt64(obj);
							break;
						default:
							cellValue.valueType = XlsxCellValueType.String;
							cellValue.s = obj.ToString();
							break;
					}
					// A failed write sets UnusableCORE; the break leaves the column loop, and the
					// check after it leaves the row loop.
					if(!xlsxBookInfo.xlsxSheetData.WriteValue(iCol,iRow,cellValue))
					{
                            errorCode = ErrorNo.UnusableCORE;
						break;
					}
				}
				if(errorCode != ErrorNo.None) break;
			}

			SetError(errorCode);
		}

		/// <summary>
		/// Returns the data type code GetDataType reports for the top-left cell, or 0 when the
		/// instance or sheet is not usable.
		/// </summary>
		public int DataType {
			get{
				if(!IsValid()) return 0;
				if(xlsxBookInfo.xlsxSheetData == null)
				{
					SetError(ErrorNo.NoCurrentSheet);
					return 0;
				}

				string cellString = this.cellString;
                string dummy = null;
                string Struct = null;
				Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData,cellString,ref dummy,ref Struct);
				return GetDataType(rect.X,rect.Y);
			}
		}
		#endregion

		#region [6] 式や書式を設定する
		/// <summary>
		/// Write-only and passed straight to Func2; the Value setter also uses it for text that
		/// starts with '='.
		/// </summary>
		public string Func {
            set
			{
				Func2(value);
			}
		}
		/// <summary>
		/// Returns the formula text of the top-left cell, or an empty string when there is no cell
		/// or no formula-bearing value.
		/// </summary>
		public string Formula {
			get{
				if(!IsValid()) return "";

				string str = "";
				if(xlsxBookInfo.xlsxSheetData == null)
				{
					SetError(ErrorNo.NoCurrentSheet);
					return str;
				}

				string cellString = this.cellString;
				string Range = null;
                string Struct = null;
				Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData,cellString,ref Range,ref Struct);

				CT_c Cell = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(rect.X,rect.Y);
				if(Cell == null) return str;

                // 修正あれば更新する
                if (Cell.f != null)
                {
                    // A formula whose control has pending edits is flushed and reloaded first, so
                    // the text read below reflects those edits.
                    if (Cell.f.formulaCtrl.isModify)
                    {
                        Cell.f.FlashString();
                        Cell.f.LoadCtrlString();
                    }
                }

				XlsxCellValue value = new XlsxCellValue();
				Cell.GetCellValue(ref value);
                // For numeric and FormulaS values, the formula text is carried in value.s. An
                // empty s leaves the result as an empty string.
                switch (value.valueType)
                {
                    case XlsxCellValueType.Int64:
                    case XlsxCellValueType.Long:
                    case XlsxCellValueType.Double:
                    case XlsxCellValueType.FormulaS:
                        if (!string.IsNullOrEmpty(value.s)) str = value.s;
                        break;
					default:
						return str;
				}

				return str;
			}
			set
			{
                Func2(value);
			}
        }
        /// <summary>
        /// Reads and writes the clearVarNameFlg field directly, with no validity check.
        /// </summary>
        public bool ClearVarNameFlg
        {
            get { return clearVarNameFlg; }
            set { clearVarNameFlg = value; }
        }

			/// <summary>
			/// Getter returns the number format that GetFormat reports for the top-left cell.
			/// </summary>
			public string Format {
			get{
				if(!IsValid()) return "";

				if(xlsxBookInfo.xlsxSheetData == null)
				{
					SetError(ErrorNo.NoCurrentSheet);
					return "";
				}


				string cellString = this.cellString;
				string Range = null;
                string Struct = null;
				Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData,cellString,ref Range,ref Struct);
				return GetFormat(rect.X,rect.Y);
			}
			set
			{
				if(!IsValid()) return;
				if(string.IsNullOrEmpty(value)) return;
				// The length limit is checked against the text as given, before the keyword
				// replacements below change its length.
				if(value.Length > _MAX_FORMAT)
				{
					SetError(ErrorNo.OutOfNumericRange);
					return;
				}

				// Japanese-locale format keywords, the localized General token and the bracketed
				// colour names, are replaced with their English keywords. Replace works on the
				// whole string, so matching characters anywhere in the format are converted.
				value = value.Replace("G/標準",       "General");
				value = value.Replace("g/標準",       "General");
				value = value.Replace("赤",           "Red"    );
				value = value.Replace("色",           "Color"  );
				value = value.Replace("青",           "Blue"   );
				value = value.Replace("緑",           "Green"  );
				value = value.Replace("黄",           "Yellow" );
				value = value.Replace("白",           "White"  );
				value = value.Replace("黒",           "Black"  );
				value = value.Replace("水",           "Cyan"   );
				value = value.Replace("紫",           "Magenta");
				SetCellStyles(CellStyles.Format, value);
			}
		}
		public string FontName {
			set{
				if(!IsValid()) return;
				if(string.IsNullOrEmpty(value)) return;
				// Font names longer than 32 characters are refused with OutOfNumericRange.
				if(value.Length > 32)
				{
					SetError(ErrorNo.OutOfNumericRange);
					return;
				}
				SetCellStyles(CellStyles.FontName, value);
			}
		}
		public double FontPoint {
			set{
				if(!IsValid()) return;
				// Point sizes from 1 to 409 inclusive are accepted; anything else sets
				// OutOfNumericRange.
				if(value < 1d || value > 409d)
				{
					SetError(ErrorNo.OutOfNumericRange);
					return;
				}
				SetCellStyles(CellStyles.FontPoint, "", value, 0);
			}
		}
		public Color FontColor {
			set{
				if(!IsValid()) return;
				// The alpha byte is masked off. For example, opaque red, 0xFFFF0000 from ToArgb,
				// is passed as 0x00FF0000.
				SetCellStyles(CellStyles.FontColor, "", 0d, value.ToArgb() & 0x00ffffff);
			}
		}
		public xlColor FontColor2 {
			set{
				if(!IsValid()) return;
				// A palette value is passed with the 0x70000000 bits set. BackColor2's getter adds
				// the same bits to a palette index.
				SetCellStyles(CellStyles.FontColor, "", 0d, (int)value | 0x70000000);
			}
		}
        public FontStyle FontStyle
        {
            set
            {
                if (!IsValid()) return;
                // The enum's integer value is passed unchanged for SetCellStyles to interpret.
                SetCellStyles(CellStyles.FontStyle, "", 0d, (int)value);
            }
        }
        public FontULine FontULine {
			set{
				if(!IsValid()) return;
                SetCellStyles(CellStyles.FontULine, "", 0d, (int)value);
            }
        }
        public Pattern Pattern
        {
			set
			{
				if(!IsValid()) return;
				SetCellStyles(CellStyles.Pattern, "", 0d, (int)value);
			}
		}
		public Color ForeColor {
			set{
				if(!IsValid()) return;
				// Unlike FontColor, the full ARGB value is kept. Opaque red arrives as the int
				// -65536 (0xFFFF0000).
				SetCellStyles(CellStyles.ForeColor, "", 0d, unchecked((int)(value.ToArgb() & 0xffffffff)));
			}
		}
		public xlColor ForeColor2 {
			set{
				if(!IsValid()) return;
				SetCellStyles(CellStyles.ForeColor, "", 0d, (int)value | 0x70000000);
			}
		}
		public Color BackColor {
			get{
				// A cell with no attribute number (AttrNo -1) reads as white.
				int xfId = this.AttrNo;
				if( xfId == -1) 
					return System.Drawing.Color.White;
                CellAttrInfo attrInfo = new CellAttrInfo();
                this.GetAttr(xfId, ref attrInfo);
				// icvBack is read with red in the low byte, green in the next and blue in the
				// third. For example, 0x00FF00 gives green and 0x0000FF gives red, always fully
				// opaque.
				Color c = Color.FromArgb(attrInfo.icvBack & 0xff,(attrInfo.icvBack & 0xff00)>>8,(attrInfo.icvBack & 0xff0000) >> 16);
				return c;
			}
			set{
				if(!IsValid()) return;
				SetCellStyles(CellStyles.BackColor, "", 0d, unchecked((int)(value.ToArgb() & 0xffffffff)));
			}
		}
		public xlColor BackColor2 {
			get{
				Color c = BackColor;
				xlColor ret;
				int icv = 0;
				// The colour is compared with the first 66 default palette entries by full ARGB
				// value, and the first match wins.
				for(; icv < 66; icv++)
				{
					if(Tools.GetDefaultPalette(icv).ToArgb() == c.ToArgb()) break;
				}
				// A match at index 5 returns 0x70000005. No match returns 0x70000000, the same
				// value as a match at index 0.
				ret = (icv == 66) ? (xlColor)0x70000000 : (xlColor)(icv | 0x70000000);
				return ret;
			}
			set{
				if(!IsValid()) return;
				SetCellStyles(CellStyles.BackColor, "", 0d, (int)value | 0x70000000);
			}
		}
		public HorizontalAlignment HorizontalAlignment {
			set{
				if(!IsValid()) return;
				SetCellStyles(CellStyles.HorizontalAlignment, "", 0d, (int)value);
			}
		}
		public VerticalAlignment VerticalAlignment {
			set{
				if(!IsValid()) return;
				SetCellStyles(CellStyles.VerticalAlignment, "", 0d, (int)value);
			}
		}

		public Orientation Orientation {
			set{
				if(!IsValid()) return;
				SetCellStyles(CellStyles.Orientation, "", 0d, (int)value);
			}
		}
        public bool WrapText
        {
            set
            {
                if (!IsValid()) return;
                // Boolean style settings are passed to SetCellStyles as 1 for true and 0 for
                // false.
                SetCellStyles(CellStyles.WrapText, "", 0d, (value ? 1 : 0));
            }
        }
        public bool ShrinkToFit
        {
            set
            {
                if (!IsValid()) return;
                SetCellStyles(CellStyles.ShrinkToFit, "", 0d, value ? 1 : 0);
            }
        }
        public bool MergeCells
        {
            set
            {
                if (!IsValid()) return;
                SetCellStyles(CellStyles.MergeCells, "", 0d, value ? 1 : 0);
            }
        }

        public bool Locked {
			get{
				// An invalid instance reads as unlocked, but a missing sheet, bad position or
				// missing cell reads as locked and sets an error.
				if(!IsValid()) return false;

				if(xlsxBookInfo.xlsxSheetData == null)
				{
					SetError(ErrorNo.NoCurrentSheet);
					return true;
				}

				string cellString = this.cellString;
                string Range = null;
                string Struct = null;
				Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData,cellString,ref Range,ref Struct);
				if(rect.X == -1 || rect.Y == -1)
				{
					SetError(ErrorNo.IllegalValue);
					return true;
				}

				CT_c Cell = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(rect.X,rect.Y);
				if(Cell == null)
				{
					SetError(ErrorNo.IllegalReference);
					return true;
				}
				CellAttrInfo cellAttrInfo = new CellAttrInfo();
				// fLocked is preset to 1 so the cell reads as locked unless GetAttr clears it.
				cellAttrInfo.fLocked = 1;
				this.GetAttr(Cell.internals,ref cellAttrInfo);
				return cellAttrInfo.fLocked != 0;
			}
			set	{
				if(!IsValid()) return;
				SetCellStyles(CellStyles.Locked, "", 0d, value ? 1 : 0);
			}
		}
		#endregion
	}
}
