/*
 * Opens and closes workbooks held in an XlsxBookInfo and derives default sizes from their fonts
 * and print settings. OpenBook loads a file or template through XlsxZip and XlsxBookData while
 * holding a mutex, then records the default font size, which SetDefaultWidth turns into default
 * column and character widths. When asked to save, CloseBook refreshes custom document properties
 * from their linked cells, serializes the book, writes the file, optionally copies it to an output
 * stream, and tears the book down. The remaining methods edit header and footer strings, patch a
 * printer-settings byte block with paper data from the printer driver, and convert drawing anchors
 * and fonts into pixel sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using JalvoRia.Xlsx;


namespace JalvoRia.ExcelCreator.Xlsx
{
    public partial class XlsxCore : IDisposable
    {
        /// <summary>
        /// Returns 0 on success and -1 on any failure; the reason is recorded through SetError,
        /// except when bookInfo is null. When templateName is given, the content is read from the
        /// template, fileName is kept only as the save target, and the book is marked Reuse.
        /// Otherwise fileName is both read now and written later, and the book is marked Write.
        /// </summary>
        private int OpenBook(string fileName, string templateName, string password, ref XlsxBookInfo bookInfo)
        {
            if (bookInfo == null)
            {
                return -1;
            }

            // A book already open in this info is closed without saving before it is replaced.
            if (bookInfo.openMode != OpenMode.NotOpen)
            {
                CloseBook(false, bookInfo);
            }

            // Runs after any close above, since CloseBook itself ends with Initialize(false).
            Initialize(true);
            if (string.IsNullOrEmpty(fileName))
            {
                SetError(ErrorNo.ParameterNullOrEmpty_402);
                return -1;
            }

            // Both names are limited to 516 characters; a null or empty template name skips its
            // check.
            if (fileName.Length > 516 ||
                (!string.IsNullOrEmpty(templateName) && templateName.Length > 516))
            {
                SetError(ErrorNo.ParameterOutOfRange_401);
                return -1;
            }

            // The mutex is held from here through loading, and every exit below releases it with
            // MutexReset before returning.
            if (!MutexSet(waitTimeout))
            {
                SetError(ErrorNo.WaitOut_400);
                return -1;
            }

            string tempName = (string.IsNullOrEmpty(templateName) ? fileName : templateName);

            bookInfo.xlsxZip = new XlsxZip();
            bookInfo.xlsxBookData = new XlsxBookData();
            // These options are set before GetElementData so they are in effect while it parses
            // the workbook. Insert mode and keyword are applied only in UpDn mode.
            bookInfo.xlsxBookData.SetVarNameMode(varNameMode);
            if (varNameMode == VarNameMode.UpDn)
            {
                bookInfo.xlsxBookData.SetInsertMode((int)insertMode);
                bookInfo.xlsxBookData.SetKeyword(keyword);
            }

            // These settings must be copied before LoadXlsx, because the zip reads them during
            // loading.
            bookInfo.xlsxZip.streamMode = streamMode;
            bookInfo.xlsxZip.temporaryPath = temporaryPath;

            try
            {
                // Each failure tears down bookInfo through TermBookInfo, so a half-loaded zip or
                // half-filled book data is not left attached.
                if (!bookInfo.xlsxZip.LoadXlsx(tempName, password))
                {
                    MutexReset();
                    SetError(ErrorNo.ReadFile_001);
                    TermBookInfo(bookInfo);
                    return -1;
                }

                if (!bookInfo.xlsxBookData.GetElementData(bookInfo.xlsxZip, clearVarNameFlg))
                {
                    MutexReset();
                    SetError(ErrorNo.ReadFile_001);
                    TermBookInfo(bookInfo);
                    return -1;
                }
            }
            catch (NotSupportedException)
            {
                MutexReset();
                SetError(ErrorNo.ReadFile_001);
                TermBookInfo(bookInfo);
                return -1;
            }
            catch
            {
                MutexReset();
                SetError(ErrorNo.ReadFile_001);
                TermBookInfo(bookInfo);
                return -1;
            }
            MutexReset();

            // Font 0 of the workbook supplies the default point size; if font 0 is missing,
            // defaultFontPoint keeps its previous value.
            CT_font font = bookInfo.xlsxBookData.GetFont(0);
            if (font != null)
            {
                FontKey fontKey = font.fontKey;
                bookInfo.defaultFontPoint = fontKey.attr.sz;
            }

            // Must follow the font read above, because the widths are derived from
            // defaultFontPoint.
            SetDefaultWidth(bookInfo);

            bookInfo.fileName = fileName;
            bookInfo.openMode = (string.IsNullOrEmpty(templateName) ? OpenMode.Write : OpenMode.Reuse);
            // Sheet 0 becomes the current sheet after every successful open.
            bookInfo.xlsxSheetData = bookInfo.xlsxBookData.SelectSheet(0);

            return 0;
        }

        /// <summary>
        /// When closeMode is true and the book was not opened in Read mode, the book is saved;
        /// otherwise only teardown happens. In both cases the embed file is deleted, the resulting
        /// error code is set (Success when nothing failed), bookInfo is torn down and
        /// Initialize(false) runs. Nothing happens at all when IsValid is false.
        /// </summary>
        private void CloseBook(bool closeMode, XlsxBookInfo bookInfo)
        {
            if (!IsValid())
                return;

            ErrorNo errorNo = ErrorNo.Success;
            if (closeMode && bookInfo.openMode != OpenMode.Read)
            {
                if (bookInfo.initFormulaAnswer)
                {
                    bookInfo.xlsxBookData.InitFormulaAnswer();
                }

                if (bookInfo.fullCalcOnLoad)
                {
                    bookInfo.xlsxBookData.FullCalcOnLoad();
                }

                // SetCustom runs before SetElementData so that the refreshed property values are
                // part of what gets serialized. A failure there is recorded, but saving still goes
                // ahead.
                errorNo = SetCustom(bookInfo) ? ErrorNo.Success : ErrorNo.WriteFile_005;

                try
                {
                    // SaveXlsx is reached only when SetElementData succeeds. Only
                    // NotSupportedException is caught here, so other exceptions from these two
                    // calls propagate out of CloseBook.
                    if (!bookInfo.xlsxBookData.SetElementData())
                    {
                        errorNo = ErrorNo.WriteFile_005;
                    }
                    else if (!bookInfo.xlsxZip.SaveXlsx(bookInfo.fileName))
                    {
                        errorNo = ErrorNo.WriteFile_005;
                    }
                }
                catch (NotSupportedException)
                {
                    // This path repeats the normal teardown and returns early, which skips the
                    // copy to the output stream.
                    if (!string.IsNullOrEmpty(bookInfo.embedName))
                    {
                        File.Delete(bookInfo.embedName);
                    }
                    SetError(ErrorNo.WriteFile_005);
                    TermBookInfo(bookInfo);
                    Initialize(false);
                    return;
                }

                // When an output stream is attached, the saved file is read back from disk and
                // copied to it. This step depends on SaveXlsx having written bookInfo.fileName.
                if (bookInfo.outStream != null)
                {
                    try
                    {
                        using (System.IO.FileStream fs = new System.IO.FileStream(bookInfo.fileName, System.IO.FileMode.Open))
                        {
                            // The whole saved file is read into one buffer sized from fs.Length.
                            // If the copy throws, for example because SaveXlsx did not produce the
                            // file, errorNo becomes SpreadSheet_303 and replaces any earlier code.
                            byte[] buffer = new byte[fs.Length];
                            fs.Read(buffer, 0, (int)fs.Length);
                            bookInfo.outStream.Write(buffer, 0, (int)fs.Length);
                        }
                    }
                    catch
                    {
                        errorNo = ErrorNo.SpreadSheet_303;
                    }
                }
            }

            // Runs for both close modes and removes the embed file whenever a name is set.
            if (!string.IsNullOrEmpty(bookInfo.embedName))
            {
                File.Delete(bookInfo.embedName);
            }
            SetError(errorNo);
            TermBookInfo(bookInfo);
            Initialize(false);

            return;
        }

        /// <summary>
        /// Refreshes each custom property that has a valid linkTarget with the current value of its
        /// linked cell. Returns false only when the sheet that was current at the start cannot be
        /// reselected; a link that resolves to no cell is skipped silently. While searching, it
        /// changes bookInfo.sheetNo, bookInfo.xlsxSheetData and this instance's cellMode.
        /// </summary>
        private bool SetCustom(XlsxBookInfo bookInfo)
        {
            if (bookInfo.xlsxBookData.xlsxCustom != null)
            {
                XlsxSheetData xlsxSheetData = null;
                // The current sheet is saved because the search below switches bookInfo to each
                // candidate sheet in turn.
                int sheetBackup = bookInfo.sheetNo;
                int customCount = bookInfo.xlsxBookData.xlsxCustom.GetCount();
                for (int i = 0; i < customCount; i++)
                {
                    CT_property property = bookInfo.xlsxBookData.xlsxCustom.GetProperty(i);
                    if (property != null &&
                        XlsxBaseAttr.IsValid(property.linkTarget))
                    {
                        string linkTarget = property.linkTarget.value;
                        string sheetName = "";
                        int sheetNo = -1;
                        Rectangle rc = new Rectangle(-1, -1, -1, -1);
                        // A target of the form "Sheet!Address" is split into a sheet name and an
                        // address; for example, "Data!B3" gives sheetName "Data" and linkTarget
                        // "B3". A target with no '!', or one that starts with '!', is looked up as
                        // a defined name, which can fill rc and give a sheet index.
                        int delimiter = linkTarget.IndexOf('!');
                        if (delimiter > 0)
                        {
                            sheetName = linkTarget.Substring(0, delimiter);
                            ++delimiter;
                            linkTarget = linkTarget.Substring(delimiter, linkTarget.Length - delimiter);
                        }
                        else
                        {
                            sheetNo = NameSheetNo(linkTarget, bookInfo, ref rc);
                        }

                        int sheetCount = bookInfo.xlsxBookData.GetSheetCount();
                        int s = 0;
                        // A resolved defined name starts the scan at its own sheet; otherwise the
                        // scan starts at sheet 0. Without a sheet name, the first sheet from that
                        // point that holds the cell wins.
                        if (sheetNo >= 0)
                        {
                            s = sheetNo;
                        }
                        for (; s < sheetCount; s++)
                        {
                            try
                            {
                                xlsxSheetData = bookInfo.xlsxBookData.SelectSheet(s);
                                if (xlsxSheetData == null)
                                    continue;

                                bookInfo.sheetNo = s;
                                bookInfo.xlsxSheetData = xlsxSheetData;

                                // With an explicit sheet name, only the sheet of that name is
                                // used. rc is reset so that the address after '!' is parsed below
                                // rather than any defined-name range.
                                if (sheetName != "")
                                {
                                    string wk = bookInfo.xlsxSheetData.GetSheetName();
                                    if( sheetName != wk )
                                        continue;
                                    rc.X = -1;
                                    rc.Y = -1;
                                    rc.Width = -1;
                                    rc.Height = -1;
                                }

                                // rc is still unresolved when the target is a plain address or the
                                // defined-name lookup failed, so it is parsed as a cell reference.
                                // This also switches the shared cellMode to Cell.
                                if (rc.X == -1 && rc.Y == -1)
                                {
                                    cellMode = CellMode.Cell;
                                    string str1, str2;
                                    str1 = str2 = null;
                                    rc = CellToPosition(bookInfo.xlsxBookData, linkTarget, ref str1, ref str2);
                                }


                                // Only the top-left corner of rc is used, so a defined name that
                                // spans a range links to its first cell. A missing cell moves the
                                // scan on to the next sheet.
                                CT_c cell = bookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(rc.X, rc.Y);
                                if (cell == null)
                                    continue;

                                object obj = null;
                                XlsxCellValue cellValue = new XlsxCellValue();
                                cell.GetCellValue(ref cellValue);
                                // Error values are read from dblVal, the same as doubles. Any
                                // exception in this block sends the loop on to the next sheet,
                                // including one raised when obj stays null for a value type not
                                // listed here.
                                switch (cellValue.valueType)
                                {
                                    case XlsxCellValueType.Int64:
                                        obj = cellValue.i64Val;
                                        break;
                                    case XlsxCellValueType.Long:
                                        obj = cellValue.lVal;
                                                break;
                                    case XlsxCellValueType.Error:
                                    case XlsxCellValueType.Double:
                                        obj = cellValue.dblVal;
                                        break;
                                    case XlsxCellValueType.String:
                                        obj = cellValue.s;
                                        break;
                                    case XlsxCellValueType.FormulaS:
                                        obj = cellValue.strVal;
                                        break;
                                }
                                string type = obj.ToString();
                                TypeCode typeCode = Type.GetTypeCode(obj.GetType());
                                // Numeric values are stored with the type "vt:r8", and everything
                                // else, including strings and formula strings, is stored with a
                                // null type. For example, an Int64 cell holding 42 is stored as
                                // "42" with "vt:r8".
                                switch (typeCode)
                                {
                                    case TypeCode.Int32:
                                    case TypeCode.Int64:
                                    case TypeCode.Double:
                                        property.SetData(type, "vt:r8");
                                        break;
                                    default:
                                        property.SetData(type, null);
                                        break;
                                }
                            }
                            catch
                            {
                                continue;
                            }
                            // Reached only after a property has been written, so the sheet scan
                            // stops at the first success.
                            break;
                        }
                    }
                }
                // The saved sheet is made current again, so callers see the same sheet as before
                // the refresh.
                xlsxSheetData = bookInfo.xlsxBookData.SelectSheet(sheetBackup);
                if (xlsxSheetData == null)
                {
                    return false;
                }
                bookInfo.sheetNo = sheetBackup;
                bookInfo.xlsxSheetData = xlsxSheetData;
            }
            return true;
        }

        /// <summary>
        /// Overload for the current book that discards the range it finds.
        /// </summary>
        private int NameSheetNo(string cellName)
        {
            Rectangle rc = new Rectangle(-1,-1,-1,-1);
            return NameSheetNo(cellName, xlsxBookInfo, ref rc);
        }

        /// <summary>
        /// Resolves a defined name to a zero-based sheet index and fills rc with its first area. X
        /// and Y take left and top, while Width and Height take the right and bottom coordinates,
        /// not sizes. Returns -1 when the book is invalid, no sheet is current, the name is unknown
        /// or no area is found.
        /// </summary>
        private int NameSheetNo(string cellName, XlsxBookInfo bookInfo, ref Rectangle rc)
        {
            if (!IsValid())
                return -1;

            if (bookInfo.xlsxSheetData == null)
                return -1;

            DefinedNameKey key = new DefinedNameKey();
            key.name = cellName;
            key.createMode = false;
            key.localSheetId = -1;
            int no = bookInfo.xlsxBookData.SearchDefinedNameNo(key);
            if (no >= 0)
            {
                CT_definedName definedName = bookInfo.xlsxBookData.GetDefinedName(no);
                if (definedName != null)
                {
                    // sheetNo starts at 1, so if GetAreaAddress leaves it unchanged the result is
                    // sheet 0. The value is one-based here and is converted to zero-based on
                    // return.
                    int sheetNo = 1;
                    int left = -1;
                    int top = -1;
                    int right = -1;
                    int bottom = -1;
                    FormulaCtrl fc = new FormulaCtrl();
                    fc.AnalysString(definedName.nodeValue, null, bookInfo.xlsxBookData);
                    int areaCount = 0;
                    int afterNo = 0;
                    // Success needs both a true return and at least one area.
                    if (fc.GetAreaAddress(afterNo, ref areaCount, ref sheetNo, ref left, ref top, ref right, ref bottom)
                        && areaCount > 0)
                    {
                        rc.X = left;
                        rc.Y = top;
                        rc.Width = right;
                        rc.Height = bottom;
                        return sheetNo - 1;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Wrapper that does nothing when no book info is current.
        /// </summary>
        private void SetDefaultWidth()
        {
            if (xlsxBookInfo == null)
                return;

            SetDefaultWidth(xlsxBookInfo);
        }
        /// <summary>
        /// Stores the derived widths both on bookInfo and in this instance's fields.
        /// GetDefaultColWidth and GetDefCharWidth fall back to those fields when no book is usable.
        /// </summary>
        private void SetDefaultWidth(XlsxBookInfo bookInfo)
        {
            // The point size is scaled by 96/72 and rounded, then halved and rounded again. For
            // example, 11 pt gives 14.67 + 0.5, truncated to 15, then 7.5 + 0.5, truncated to 8.
            // So defaultCharWidth is 8 and defaultColWidth is 2048 + 256 = 2304.
            int height = (int)((int)(bookInfo.defaultFontPoint * 96.0 / 72.0 + 0.5) / 2.0 + 0.5);
            bookInfo.defaultColWidth = 2048 + 2048 / height;
            bookInfo.defaultCharWidth = height;
            defaultColWidth = bookInfo.defaultColWidth;
            defaultCharWidth = bookInfo.defaultCharWidth;
        }

        /// <summary>
        /// Prefers the open book's width, computing it on first use while it is still 0. Next it
        /// uses the value last cached on this instance. Last comes a constant from a character
        /// height of 15: 15 / 2.0 + 0.5 truncates to 8, giving 2048 + 256 = 2304.
        /// </summary>
        private int GetDefaultColWidth()
        {
            const int DEF_CHAR_HEIGHT = 15;
            if (xlsxBookInfo != null && xlsxBookInfo.xlsxBookData != null && xlsxBookInfo.xlsxSheetData != null)
            {
                if (xlsxBookInfo.defaultColWidth == 0)
                {
                    SetDefaultWidth();
                }
                if (xlsxBookInfo.defaultColWidth > 0)
                {
                    return xlsxBookInfo.defaultColWidth;
                }
            }

            if (defaultColWidth > 0)
            {
                return defaultColWidth;
            }

            int height = (int)(DEF_CHAR_HEIGHT / 2.0 + 0.5);
            return (2048 + 2048 / height);
        }
        /// <summary>
        /// Uses the same fallback order as GetDefaultColWidth; the final fallback returns 8 from
        /// the same constant.
        /// </summary>
        private int GetDefCharWidth()
        {
            const int DEF_CHAR_HEIGHT = 15;

            if (xlsxBookInfo != null && xlsxBookInfo.xlsxBookData != null && xlsxBookInfo.xlsxSheetData != null)
            {
                if (xlsxBookInfo.defaultCharWidth == 0)
                {
                    SetDefaultWidth();
                }
                if (xlsxBookInfo.defaultCharWidth > 0)
                {
                    return xlsxBookInfo.defaultCharWidth;
                }
            }

            if (defaultCharWidth > 0)
            {
                return defaultCharWidth;
            }

            return (int)(DEF_CHAR_HEIGHT / 2.0 + 0.5);
        }

        /// <summary>
        /// For each sheet, sets the sheet-wide default row height (row index -1) to the tallest
        /// default row height among the fonts used by its column styles. Sheets whose sheetFormatPr
        /// has customHeight "1" or "true" and that already contain rows are left unchanged.
        /// Requires xlsxBookInfo and its book data to be set.
        /// </summary>
        private void SetDefaultRowHeight()
        {
            // Heights are cached by font index across all sheets, so each font's height is
            // computed only once per call.
            Dictionary<int, double> hdic = new Dictionary<int, double>();
            int sheetCount = xlsxBookInfo.xlsxBookData.GetSheetCount();
            for (int sheetNo = 0; sheetNo < sheetCount; sheetNo++)
            {
                XlsxSheetData sheetData = xlsxBookInfo.xlsxBookData.SelectSheet(sheetNo);
                if (sheetData == null)
                    continue;
                if (sheetData.worksheet.sheetFormatPr != null &&
                    XlsxBaseAttr.IsValid(sheetData.worksheet.sheetFormatPr.customHeight))
                {
                    string value = sheetData.worksheet.sheetFormatPr.customHeight.value;
                    if ((string.Compare(value, "1") == 0 ||
                        string.Compare(value, "true") == 0) &&
                        sheetData.worksheet.sheetData.GetMainChildCount() > 0)
                    {
                        continue;
                    }
                }

                double hmax = 0;
                // Columns are stepped one range at a time: a col element covers columns up to
                // internalMax, so the loop jumps to internalMax + 1, while columns without an
                // element advance one at a time. Columns without a style use font 0. A style id or
                // font id that does not parse becomes 0, because TryParse yields 0 on failure.
                for (int left = 0; left <= _MAX_COLUMN; )
                {
                    int index = 0;
                    CT_col col = sheetData.SelectColumn(left);
                    if (col != null)
                    {
                        if (XlsxBaseAttr.IsValid(col.style))
                        {
                            int styleid;
                            int.TryParse(col.style.value, out styleid);
                            CT_xf xf = xlsxBookInfo.xlsxBookData.GetXf(styleid);
                            if (xf != null)
                            {
                                if (XlsxBaseAttr.IsValid(xf.fontId))
                                {
                                    int.TryParse(xf.fontId.value, out index);
                                }
                            }
                        }
                    }
                    if (!hdic.ContainsKey(index))
                    {
                        string fontName = "";
                        double fontPoint = 0.0;
                        int bold = 0;
                        int italic = 0;
                        int underline = 0;
                        GetFont(index, ref fontName, ref fontPoint, ref bold, ref italic, ref underline);
                        hdic.Add(index, Tools.GetDefaultRowHeight(fontName, fontPoint));
                    }
                    double hwork = hdic[index];
                    if (hmax < hwork)
                    {
                        hmax = hwork;
                    }
                    left = (col != null) ? col.internalMax + 1 : (left + 1);
                }
                sheetData.SetRowHeight(-1, hmax);
            }
        }

        /// <summary>
        /// Builds a header or footer string from left, center and right parts and stores it on the
        /// current sheet. A null part keeps the matching part of the existing string at index 0 of
        /// GetHeaderString or GetFooterString. An empty string drops that part.
        /// </summary>
        private void SetHeaderFooter(
            string left,
            string center,
            string right,
            bool footerMode,
            HeaderFooterType hfType)
        {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.IllegalFunction_004);
                return;
            }

            string strLeft = (left == null ? "" : left);
            string strCenter = (center == null ? "" : center);
            string strRight = (right == null ? "" : right);
            StringBuilder headerFooter = new StringBuilder();
            if (left == null || center == null || right == null)
            {
                string oldLeft = "", oldCenter = "", oldRight = "";
                string sourceString = "";
                if (!footerMode)
                {
                    sourceString = xlsxBookInfo.xlsxSheetData.GetHeaderString(0);
                }
                else
                {
                    sourceString = xlsxBookInfo.xlsxSheetData.GetFooterString(0);
                }
                SplitHeaderFooter(sourceString == null ? "" : sourceString, ref oldLeft, ref oldCenter, ref oldRight);
                if (left == null)
                {
                    strLeft = oldLeft;
                }
                if (center == null)
                {
                    strCenter = oldCenter;
                }
                if (right == null)
                {
                    strRight = oldRight;
                }
            }
            // Each non-empty part gets its &L, &C or &R marker in front unless the part already
            // contains that marker anywhere. For example, left "A", center null and right "" over
            // an existing "&LX&CY&RZ" produce "&LA&CY".
            if (strLeft.Length > 0)
            {
                if (!strLeft.Contains("&L"))
                {
                    headerFooter.Append(@"&L");
                }
                headerFooter.Append(strLeft);
            }
            if (strCenter.Length > 0)
            {
                if (!strCenter.Contains("&C"))
                {
                    headerFooter.Append(@"&C");
                }
                headerFooter.Append(strCenter);
            }
            if (strRight.Length > 0)
            {
                if (!strRight.Contains("&R"))
                {
                    headerFooter.Append(@"&R");
                }
                headerFooter.Append(strRight);
            }
            // When every part ends up empty, nothing is written and the error state is left as it
            // was.
            if (headerFooter.Length == 0)
                return;

            ErrorNo errorNo = ErrorNo.Success;
            if (!xlsxBookInfo.xlsxSheetData.SetHeaderFooter(headerFooter.ToString(), footerMode, (int)hfType))
            {
                errorNo = ErrorNo.WriteFile_005;
            }

            SetError(errorNo);
        }

        /// <summary>
        /// Splits a string at the first &amp;L, &amp;C and &amp;R markers. Each section runs from
        /// just after its marker to the next &amp;L, &amp;C or &amp;R, or to the end. Parts whose
        /// marker is absent keep the values passed in. For example, "&amp;LPage &amp;P&amp;CTitle"
        /// gives left "Page &amp;P" and center "Title", because &amp;P is not a section marker. A
        /// non-empty string with no marker at all becomes the center part.
        /// </summary>
        private void SplitHeaderFooter(string sourceString, ref string left, ref string center, ref string right)
        {
            int sourcePointer = 0;
            string work = "";
            bool find = false;
            int lastPostion = sourceString.IndexOf("&L");
            if (lastPostion >= 0)
            {
                find = true;
                work = sourceString.Substring(lastPostion);
                char[] cleft = new char[work.Length];
                for (sourcePointer = 2; sourcePointer < work.Length; sourcePointer++)
                {
                    if (work[sourcePointer] == '&' && sourcePointer + 1 < work.Length &&
                        (work[sourcePointer + 1] == 'L' || work[sourcePointer + 1] == 'C' || work[sourcePointer + 1] == 'R'))
                        break;

                    cleft[sourcePointer - 2] = work[sourcePointer];
                }
                left = new string(cleft, 0, sourcePointer - 2);
            }
            lastPostion = sourceString.IndexOf("&C");
            if (lastPostion >= 0)
            {
                find = true;
                work = sourceString.Substring(lastPostion);
                char[] center2 = new char[work.Length];
                for (sourcePointer = 2; sourcePointer < work.Length; sourcePointer++)
                {
                    if (work[sourcePointer] == '&' && sourcePointer + 1 < work.Length &&
                        (work[sourcePointer + 1] == 'L' || work[sourcePointer + 1] == 'C' || work[sourcePointer + 1] == 'R'))
                        break;
                    center2[sourcePointer - 2] = work[sourcePointer];
                }
                center = new string(center2, 0, sourcePointer - 2);
            }
            lastPostion = sourceString.IndexOf("&R");
            if (lastPostion >= 0)
            {
                find = true;
                work = sourceString.Substring(lastPostion);
                char[] right2 = new char[work.Length];
                for (sourcePointer = 2; sourcePointer < work.Length; sourcePointer++)
                {
                    if (work[sourcePointer] == '&' && sourcePointer + 1 < work.Length &&
                        (work[sourcePointer + 1] == 'L' || work[sourcePointer + 1] == 'C' || work[sourcePointer + 1] == 'R'))
                        break;

                    right2[sourcePointer - 2] = work[sourcePointer];
                }
                right = new string(right2, 0, sourcePointer - 2);
            }
            if (!find && sourceString.Length > 0)
            {
                center = sourceString;
            }
        }

        /// <summary>
        /// Fills printerSettingsBin with a DEVMODE block patched for the given paper. The block
        /// comes from the named printer, or from the default printer when printerName is empty. If
        /// that fails, the sheet's existing printer settings are used instead. Returns the driver's
        /// paper number for paperName; 32767 when no name is given, the name is not found or the
        /// driver block is unavailable; and -1 when neither source gives data.
        /// </summary>
        private int SetPaperSize(short height, short width, string paperName, string printerName, ref XlsxPrinterSettingsBin printerSettingsBin)
        {
	        int size = 32767;
            PrintDocument printDocument = new PrintDocument();
            if (!string.IsNullOrEmpty(printerName))
            {
                printDocument.PrinterSettings.PrinterName = printerName;
            }

            IntPtr hDevmode = IntPtr.Zero;
            IntPtr pDevmode = IntPtr.Zero;
            DEVMODE dm = new DEVMODE();
            try
            {
                // The handle is locked only long enough to copy out the structure. If anything
                // throws, the handle is freed and both pointers are cleared, which sends the code
                // down the fallback path below.
                hDevmode = printDocument.PrinterSettings.GetHdevmode();
                pDevmode = GlobalLock(hDevmode);
                dm = (DEVMODE)Marshal.PtrToStructure(pDevmode, typeof(DEVMODE));
            }
            catch
            {
                if (hDevmode != IntPtr.Zero)
                {
                    GlobalUnlock(hDevmode);
                    GlobalFree(hDevmode);
                }
                hDevmode = IntPtr.Zero;
                pDevmode = IntPtr.Zero;
            }

            byte[] dmFlag = new byte[4];
            if (hDevmode != IntPtr.Zero)
            {
                if (!string.IsNullOrEmpty(paperName))
                {
                    size = GetPaperNumber(paperName, printDocument.PrinterSettings.PrinterName);
                    if (size == -1)
                    {
                        size = 32767;
                    }
                }
                // The copy covers the structure plus the driver's extra bytes. A total of zero
                // returns before printerSettingsBin is touched.
                int dmTotalSize = dm.dmSize + dm.dmDriverExtra;
                if (dmTotalSize == 0)
                {
                    GlobalUnlock(hDevmode);
                    GlobalFree(hDevmode);
                    return size;
                }
                printerSettingsBin.data = new byte[dmTotalSize];
                printerSettingsBin.size = (uint)dmTotalSize;
                Marshal.Copy(pDevmode, printerSettingsBin.data, 0, dmTotalSize);

                // The four bytes at offset 72 are kept so that their other bits survive the patch
                // below. On the fallback path dmFlag stays zero.
                Array.Copy(printerSettingsBin.data, 72, dmFlag, 0, 4);
            }
            else
            {
                if (!xlsxBookInfo.xlsxSheetData.GetPrinterSettingsBin(ref printerSettingsBin))
                {
                    GlobalUnlock(hDevmode);
                    GlobalFree(hDevmode);
                    return -1;
                }
                size = 32767;
            }

            // The low four bits of this word are cleared and then set by adding 0x0F, and
            // 0x00010000 is added when a paper name is given. For example, the fallback path with
            // a paper name writes 0x0001000F.
            uint dm_PaperSize = BitConverter.ToUInt32(dmFlag, 0) & 0xFFFFFFF0u;
            if (!string.IsNullOrEmpty(paperName))
            {
                dm_PaperSize |= 0x00010000u;
            }

            Array.Copy(BitConverter.GetBytes(dm_PaperSize + 0x0Fu), 
			    0, printerSettingsBin.data, 72, 4);
            // Offset 76 gets 1 when height is at least width and 2 otherwise. Offset 78 gets the
            // first two bytes of size as BitConverter lays them out, and offsets 80 and 82 get
            // height and width.
            Array.Copy(BitConverter.GetBytes((height >= width) ? (short)1 : (short)2), 0, printerSettingsBin.data, 76, 2);
            Array.Copy(BitConverter.GetBytes(size), 0, printerSettingsBin.data, 78, 2);
            Array.Copy(BitConverter.GetBytes((short)height), 0, printerSettingsBin.data, 80, 2);
            Array.Copy(BitConverter.GetBytes((short)width), 0, printerSettingsBin.data, 82, 2);
            // The name is padded with NUL characters to 64 characters, and its first 32 UTF-16
            // characters (64 bytes) are written at offset 102.
            if (!string.IsNullOrEmpty(paperName))
            {
                char[] work1 = new char[64];
                paperName.CopyTo(0, work1, 0, paperName.Length);
                string work2 = new string(work1);
                Array.Copy(Encoding.Unicode.GetBytes(work2), 0, printerSettingsBin.data, 102, 2 * 32);
            }

            if (hDevmode != IntPtr.Zero)
            {
                GlobalUnlock(hDevmode);
                GlobalFree(hDevmode);
            }

            return size;
        }

        /// <summary>
        /// Finds the driver's paper number for a name using two DeviceCapabilities passes; the
        /// first pass uses a null buffer to get the count. Returns -1 when the printer reports no
        /// papers or no name matches.
        /// </summary>
        private unsafe int GetPaperNumber(string paperName, string printerName)
        {
            int paperNumber = -1;
            const int PAPER_COUNT = 64;
            const int DC_PAPERS = 0x02;
            int number = DeviceCapabilities(printerName, "", DC_PAPERNAMES, IntPtr.Zero, IntPtr.Zero);
            if (number <= 0)
            {
                return paperNumber;
            }

            // Names arrive as fixed 64-byte ANSI entries, so entry k starts at byte k * 64.
            IntPtr pbufPapers = Marshal.AllocHGlobal(number * PAPER_COUNT);
            DeviceCapabilities(printerName, "", DC_PAPERNAMES, pbufPapers, IntPtr.Zero);
            Int64 aPapers = pbufPapers.ToInt64();
            uint paperIndex = 0;
            for (; paperIndex < number; paperIndex++)
            {
                // Only the first paperName.Length characters are compared, case-sensitively, so
                // the first entry that begins with the name matches. For example, "A4" matches an
                // entry "A4 Extra" if that entry comes before "A4".
                if (string.Compare(Marshal.PtrToStringAnsi(new IntPtr(aPapers + paperIndex * PAPER_COUNT)), 0, paperName, 0, paperName.Length, false) == 0)
                {
                    break;
                }
            }
            Marshal.FreeHGlobal(pbufPapers);

            if (paperIndex == number)
            {
                return paperNumber;
            }

            // Paper numbers are 16-bit values in the same order as the names, so the matched index
            // picks the number.
            IntPtr pbufPapersize = Marshal.AllocHGlobal(number * 2);
            DeviceCapabilities(printerName, "", DC_PAPERS, pbufPapersize, IntPtr.Zero);
            aPapers = pbufPapersize.ToInt64();
            paperNumber = Marshal.ReadInt16(new IntPtr(aPapers + paperIndex * 2));

            Marshal.FreeHGlobal(pbufPapersize);

            return paperNumber;
        }

        /// <summary>
        /// Converts a drawing anchor, given as from and to cells plus offsets, into pixel width,
        /// height and top-left offsets at the given resolution. Uses the current sheet's column
        /// widths and row heights, falling back to the sheet default and then to
        /// GetDefaultColWidth.
        /// </summary>
        private void GetShapePosition(XlsxDrawValue drawValue, ref int width, ref int height, ref int offsetX, ref int offsetY, int resolution)
        {
            double columnWidth = 0, length1 = 0, length2 = 0, length3 = 0;
            int i, col1, row1, col2, row2, colOff1, rowOff1, colOff2, rowOff2;
            int charWidth = 0, charHeight = 0;

            col1 = drawValue.from.col;
            row1 = drawValue.from.row;
            col2 = drawValue.to.col;
            row2 = drawValue.to.row;
            // Offsets are divided by 9525 using integer division, and zero or negative offsets
            // count as 0.
            colOff1 = drawValue.from.colOff <= 0 ? 0 : drawValue.from.colOff / 9525;
            rowOff1 = drawValue.from.rowOff <= 0 ? 0 : drawValue.from.rowOff / 9525;
            colOff2 = drawValue.to.colOff <= 0 ? 0 : drawValue.to.colOff / 9525;
            rowOff2 = drawValue.to.rowOff <= 0 ? 0 : drawValue.to.rowOff / 9525;

            // Column widths are in character units and are multiplied by the pixel width of "9" in
            // the default font. Row heights are scaled by the default font's height from the
            // fontHeight table.
            GetCharSize(DefaultFontName, DefaultFontPoint, ref charWidth, ref charHeight, resolution);
            int height0 = GetFontHeight((int)(DefaultFontPoint * 10)) * resolution / 300;
            for (i = col1; i <= col2; i++)
            {
                columnWidth = -1;
                xlsxBookInfo.xlsxSheetData.GetColWidth(i, ref columnWidth);
                if (columnWidth < 0)
                {
                    xlsxBookInfo.xlsxSheetData.GetColWidth(-1, ref columnWidth);
                    if (columnWidth < 0)
                    {
                        columnWidth = (double)GetDefaultColWidth() / 256.0;
                    }
                }
                length1 += columnWidth * charWidth;
            }
            // After the loop, columnWidth holds the last column's width, so that column is
            // subtracted in full and only colOff2 of it is added back.
            length3 = columnWidth * charWidth;

            double rowLength = 0.0;
            for (i = row1; i <= row2; i++)
            {
                rowLength = 0.0;
                // The sheet default is used only when GetRowHeight fails and leaves a non-positive
                // value. Each row's pixel height is truncated before it is summed.
                if (!xlsxBookInfo.xlsxSheetData.GetRowHeight(i, ref rowLength))
                {
                    if (rowLength <= 0)
                    {
                        xlsxBookInfo.xlsxSheetData.GetRowHeight(-1, ref rowLength);
                    }
                }
                length2 += (int)(rowLength * height0 / 409.0);
            }
            double height2 = (int)(rowLength * height0 / 409.0);
            // For example, columns 1 to 2, each 10 characters wide with charWidth 7, give length1
            // 140 and length3 70. With colOff1 5 and colOff2 20, width is 140 - 5 - 70 + 20 = 85
            // and offsetX is 5.
            width = (int)length1;
            height = (int)length2;
            width = width - colOff1;
            height = height - rowOff1;
            offsetX = colOff1;
            width = width - (int)length3 + colOff2;
            offsetY = rowOff1;
            height = height - (int)height2 + rowOff2;
        }
        /// <summary>
        /// point is in tenths of a point, since GetShapePosition passes DefaultFontPoint * 10, and
        /// the table is indexed from 10. Values above 399 fall back to the first table entry. For
        /// example, 11 pt is 110 and reads fontHeight[100].
        /// </summary>
        public static int GetFontHeight(int point)
        {
            if (point > 399)
            {
                return fontHeight[0];
            }
            return fontHeight[point - 10];
        }

        /// <summary>
        /// Measures the digit "9" on a device context from Hdc(""), in a Regular font sized in
        /// pixels by Tools.Round5 from resolution * fontPoint and 72.0. The width and height come
        /// back through cWidth and cHeight, and the return value is the font's Height divided by
        /// its Size. The font, graphics and device context are disposed before returning.
        /// </summary>
        public double GetCharSize(string fontName, double fontPoint, ref int cWidth, ref int cHeight, int resolution)
        {
            Hdc hdc = new Hdc("");
            JalvoRia.Drawing.Graphics graphics = JalvoRia.Drawing.Graphics.FromHdc(hdc.HDC);
            JalvoRia.Drawing.Font font = new JalvoRia.Drawing.Font(fontName, (float)Tools.Round5((double)resolution * fontPoint, 72.0), JalvoRia.Drawing.FontStyle.Regular, JalvoRia.Drawing.GraphicsUnit.Pixel, 0);
            Size size = XlsxCore.MeasureText(graphics, "9", font);
            cWidth = size.Width;
            cHeight = size.Height;
            double result = font.Height / font.Size;
            font.Dispose();
            graphics.Dispose();
            hdc.Dispose();
            return result;
        }
        /// <summary>
        /// Selects an HFONT made from font into the device context, measures text with
        /// GetTextExtentPoint32, then selects the previous object back and deletes the handle that
        /// comes back, which is the font handle. The previous object is reselected first because a
        /// GDI object should not be deleted while it is selected. The device context is released
        /// before returning.
        /// </summary>
        public static Size MeasureText(JalvoRia.Drawing.Graphics graphics, string text, JalvoRia.Drawing.Font font)
        {
            Size result = Size.Empty;
            IntPtr hdc;
            hdc = graphics.GetHdc();
            IntPtr hObject = hdc;
            IntPtr hObject2 = Tools.SelectObject(hObject, font.ToHfont());
            XlsxCore.GetTextExtentPoint32(hdc, text, text.Length, out result);
            Tools.DeleteObject(Tools.SelectObject(hObject, hObject2));
            graphics.ReleaseHdc(hdc);
            return result;
        }
    }
}
