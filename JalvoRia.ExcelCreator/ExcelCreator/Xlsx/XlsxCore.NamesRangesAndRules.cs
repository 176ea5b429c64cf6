/*
 * Reads and edits the workbook's defined names, and reads shared strings, data validations and
 * conditional formatting for the selected sheet. Most entry points first call IsValid. For
 * sheet-level work they also check that xlsxBookInfo has a selected sheet, and otherwise record
 * SheetSelect through SetError. A name is looked up first in the scope of the selected sheet and
 * then in workbook scope; its formula text is parsed by a FormulaCtrl, which walks its areas one
 * at a time and compares each area's sheet number with the selected sheet's sheetId. Edits go
 * through the name's own formulaCtrl, are written back into nodeValue, re-parsed and flagged with
 * SetModify, while GetDataValidation uses NameRangePos to resolve list sources given as names.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using JalvoRia.Xlsx;

namespace JalvoRia.ExcelCreator.Xlsx
{
    public partial class XlsxCore : IDisposable
    {
        /// <summary>
        /// Builds an array with one slot per defined name, in definedNames order. A slot holds the
        /// name only if the name is scoped to the selected sheet, or is workbook-scoped with an
        /// area on that sheet; otherwise the slot stays null. Returns null when there are no names,
        /// so callers must skip null slots rather than expect a compact list. Example: names Total
        /// (this sheet), Rate (another sheet) and Grid (book scope, area on this sheet) give
        /// {Total, null, Grid}.
        /// </summary>
        public string[] RangeNames()
        {
            if (!IsValid())
            {
                return null;
            }
            // A selected sheet is needed because every slot is decided by comparing against that
            // sheet's local id or sheetId.
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return null;
            }
            int count = 0;
            CT_workbook workbook = xlsxBookInfo.xlsxBookData.workbook;
            // A missing workbook or definedNames element leaves count at zero, which returns null
            // below instead of an empty array.
            if (workbook != null && workbook.definedNames != null)
            {
                count = workbook.definedNames.GetMainChildCount();
            }
            if (count == 0)
            {
                return null;
            }
            string[] rangeNames = new string[count];
            for (int i = 0; i < count; i++)
            {
                // The cast expects every node in definedNames.mainNodeList to be a CT_definedName.
                CT_definedName definedName = (CT_definedName)workbook.definedNames.mainNodeList[i];
                int sheetNo = 0;
                // Scope is compared using GetLocalSheetId, whereas the area checks below parse the
                // sheet's sheetId attribute instead.
                sheetNo = xlsxBookInfo.xlsxSheetData.GetLocalSheetId();
                if (sheetNo == definedName.internalLocalSheetId)
                {
                    rangeNames[i] = definedName.name.value;
                }
                else if (definedName.internalLocalSheetId == -1)
                {
                    // An internalLocalSheetId of -1 marks a workbook-scoped name, kept only when
                    // one of its formula areas lies on the selected sheet. The formula is re-read
                    // through GetDefinedName(i), so index i must refer to the same name in
                    // mainNodeList and in GetDefinedName.
                    CT_definedName cT_definedName = xlsxBookInfo.xlsxBookData.GetDefinedName(i);
                    if (definedName != null)
                    {
                        int area = 1;
                        int column = -1;
                        int row = -1;
                        int width = -1;
                        int height = -1;
                        FormulaCtrl formulactrl = new FormulaCtrl();
                        formulactrl.AnalysString(cT_definedName.nodeValue, null, xlsxBookInfo.xlsxBookData);
                        int areaSize = 0;
                        int j = 0;
                        // The call with index 0 both reports the area count in areaSize and fills
                        // in area 0; the area's sheet number arrives in the variable named area.
                        // Later areas are fetched inside the loop, so index 0 is not fetched
                        // twice.
                        bool hit = formulactrl.GetAreaAddress(j, ref areaSize, ref area, ref column, ref row, ref width, ref height);
                        if (hit && areaSize > 0)
                        {
                            for (j = 0; j < areaSize; j++)
                            {
                                if (j > 0)
                                {
                                    hit = formulactrl.GetAreaAddress(j, ref areaSize, ref area, ref column, ref row, ref width, ref height);
                                }
                                sheetNo = 0;
                                // If sheetId is not numeric, TryParse leaves sheetNo at 0, which
                                // only matches areas reporting sheet 0. One matching area is
                                // enough, so the loop breaks at the first.
                                Int32.TryParse(xlsxBookInfo.xlsxSheetData.sheet.sheetId.value, out sheetNo);
                                if (hit && sheetNo == area)
                                {
                                    rangeNames[i] = definedName.name.value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return rangeNames;
        }
        /// <summary>
        /// Shorthand for the three-argument overload with allSheet false; the sheet-number list it
        /// fills is thrown away.
        /// </summary>
        public Rectangle[] NameRangePos(string cellName)
        {
            List<int> sheetNop = new List<int>();
            return this.NameRangePos(cellName, false, ref sheetNop);
        }
        /// <summary>
        /// Returns the areas of the named range as rectangles, trying the name scoped to
        /// xlsxBookInfo.sheetNo first and then the workbook-scoped name. X and Y hold column and
        /// row, and Width and Height hold the other two values from GetAreaAddress, which
        /// GetDataValidation reads as last column and row. With allSheet false, areas on other
        /// sheets appear as (-1,-1,-1,-1) placeholders so indexes keep the formula's area order;
        /// with allSheet true every area is returned. Returns null when no lookup yields a hit.
        /// </summary>
        public Rectangle[] NameRangePos(string cellName, bool allSheet, ref List<int> sheetNoList)
        {
            if (!IsValid())
            {
                return null;
            }

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return null;
            }
            DefinedNameKey key = new DefinedNameKey();
            key.name = cellName;
            key.createMode = false;
            // The search starts in the local scope; the loop below switches key.localSheetId to -1
            // for the second and last pass.
            key.localSheetId = xlsxBookInfo.sheetNo;
            while (true)
            {
                int index = xlsxBookInfo.xlsxBookData.SearchDefinedNameNo(key);
                if (index >= 0)
                {
                    CT_definedName definedName = xlsxBookInfo.xlsxBookData.GetDefinedName(index);
                    if (definedName != null)
                    {
                        // sheetNo starts at 1 and is overwritten by each GetAreaAddress call with
                        // the sheet number of the area it returns.
                        int sheetNo = 1;
                        int column = -1;
                        int row = -1;
                        int width = -1;
                        int height = -1;
                        FormulaCtrl formulactrl = new FormulaCtrl();
                        formulactrl.AnalysString(definedName.nodeValue, null, xlsxBookInfo.xlsxBookData);
                        int areaSize = 0;
                        int i = 0;
                        bool hit = formulactrl.GetAreaAddress(i, ref areaSize, ref sheetNo, ref column, ref row, ref width, ref height);
                        if (hit && areaSize > 0)
                        {
                            List<System.Drawing.Rectangle> area = new List<System.Drawing.Rectangle>();
                            int hitCount = 0;
                            for (i = 0; i < areaSize; i++)
                            {
                                if (i > 0)
                                {
                                    hit = formulactrl.GetAreaAddress(i, ref areaSize, ref sheetNo, ref column, ref row, ref width, ref height);
                                }
                                int sheetNo_this = 0;
                                // The selected sheet's sheetId is parsed again for each area; a
                                // non-numeric value gives 0.
                                Int32.TryParse(xlsxBookInfo.xlsxSheetData.sheet.sheetId.value, out sheetNo_this);
                                if (hit && sheetNo_this == sheetNo)
                                {
                                    Rectangle rc = new Rectangle(column, row, width, height);
                                    area.Add(rc);
                                    ++hitCount;
                                }
                                else if (!allSheet)
                                {
                                    // A placeholder added without counting as a hit, so a name
                                    // with no area on this sheet ends with hitCount 0 and moves on
                                    // to the book-scope search.
                                    Rectangle rc = new Rectangle(-1, -1, -1, -1);
                                    area.Add(rc);
                                }
                                else
                                {
                                    Rectangle rc = new Rectangle(column, row, width, height);
                                    area.Add(rc);
                                    ++hitCount;
                                }
                                // The caller's list is only appended to, one sheet number per area
                                // in rectangle order, and never cleared here, so each call should
                                // get a new list.
                                sheetNoList.Add(sheetNo);
                            }
                            // With hitCount 0 the collected rectangles are dropped and the search
                            // goes on with the workbook-scoped name.
                            if (hitCount > 0)
                            {
                                return area.ToArray();
                            }
                        }
                    }
                }
                // 検索モードの場合、同名のローカルシート名前定義が
                // 該当しない場合、ブック名前定義の検索を実施
                // 　 When searching mode, 
                // 　 If local sheet name definition doesn't fit, 
                // 　 Do book name definition search
                if (key.localSheetId == -1)
                {
                    break;
                }
                else
                {
                    key.localSheetId = -1;
                }
            }
            // Reached when both lookups fail; no error is recorded here, only null is returned.
            return null;
        }
        /// <summary>
        /// Replaces newArea for the first area of the named range that lies on the selected sheet
        /// and equals oldArea exactly, searching the sheet-scoped name before the workbook-scoped
        /// one. Records ErrorNo.Range when newArea is out of bounds or no area matches.
        /// </summary>
        public void ModifyRange(string cellName, Rectangle oldArea, Rectangle newArea)
        {
            if (!IsValid())
            {
                return;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return;
            }
            // Rejects an area whose Width and Height are both negative, or whose Width exceeds
            // _MAX_COLUMN or Height exceeds _MAX_ROW. A single negative value passes: Width -1
            // with Height 5 is accepted, Width -1 with Height -1 is not.
            if ((newArea.Width < 0 && newArea.Height < 0) || (newArea.Width > _MAX_COLUMN || newArea.Height > _MAX_ROW))
            {
                SetError(ErrorNo.Range);
                return;
            }
            // An X of -1 with a non-negative Width becomes 0, and the same holds for Y with
            // Height; an X of -1 with a negative Width is kept.
            if (newArea.X == -1 && newArea.Width >= 0)
            {
                newArea.X = 0;
            }
            if (newArea.Y == -1 && newArea.Height >= 0)
            {
                newArea.Y = 0;
            }
            DefinedNameKey key = new DefinedNameKey();
            key.name = cellName;
            key.createMode = false;
            key.localSheetId = xlsxBookInfo.sheetNo;
            while (true)
            {
                int index = xlsxBookInfo.xlsxBookData.SearchDefinedNameNo(key);
                if (index >= 0)
                {
                    CT_definedName mCT_DefinedName = xlsxBookInfo.xlsxBookData.GetDefinedName(index);
                    if (mCT_DefinedName != null)
                    {
                        int sheetNo = 1;
                        int column = -1;
                        int row = -1;
                        int width = -1;
                        int height = -1;
                        FormulaCtrl formulactrl = new FormulaCtrl();
                        formulactrl.AnalysString(mCT_DefinedName.nodeValue, null, xlsxBookInfo.xlsxBookData);
                        int areaSize = 0;
                        int i = 0;
                        // Each GetAreaAddress call fetches area i and refreshes areaSize. The loop
                        // ends once the call fails or reports no areas, so a name without areas
                        // stops at once.
                        for (i = 0; formulactrl.GetAreaAddress(i, ref areaSize, ref sheetNo, ref column, ref row, ref width, ref height)
                                && areaSize != 0; i++)
                        {
                            int sheetNo_this = 0;
                            Int32.TryParse(xlsxBookInfo.xlsxSheetData.sheet.sheetId.value, out sheetNo_this);
                            // Rectangle equality compares all four fields built as in
                            // NameRangePos, so oldArea is best taken from a NameRangePos result.
                            if (sheetNo_this == sheetNo && new Rectangle(column, row, width, height) == oldArea)
                            {
                                // The match was found with the local parser, but the edit goes to
                                // the name's own formulaCtrl; index i names the same area because
                                // both were parsed from the same nodeValue.
                                mCT_DefinedName.formulaCtrl.SetAreaAddress(i,
                                    sheetNo, newArea.X, newArea.Y, newArea.Width, newArea.Height);
                                // FlashString receives nodeValue by reference to rewrite the
                                // stored formula text, and AnalysString re-parses it so the
                                // formulaCtrl and the text agree; the workbook is reached through
                                // the name's parent chain.
                                mCT_DefinedName.formulaCtrl.FlashString(ref mCT_DefinedName.nodeValue);
                                mCT_DefinedName.formulaCtrl.AnalysString(
                                    mCT_DefinedName.nodeValue, null,
                                    ((CT_workbook)mCT_DefinedName.parent.parent).xlsxBookData);
                                // Returning here means only the first matching area is replaced,
                                // even if others equal oldArea.
                                mCT_DefinedName.SetModify();
                                return;
                            }
                        }
                    }
                }
                // 検索モードの場合、同名のローカルシート名前定義が
                // 該当しない場合、ブック名前定義の検索を実施
                // 　 When searching mode, 
                // 　 If local sheet name definition doesn't fit, 
                // 　 Do book name definition search
                if (key.localSheetId == -1)
                {
                    break;
                }
                else
                {
                    key.localSheetId = -1;
                }
            }
            // Reached only when neither the sheet-scoped nor the workbook-scoped name had a
            // matching area.
            SetError(ErrorNo.Range);
        }
        /// <summary>
        /// Adds rc as an extra area of the named range, using the sheet-scoped name when it has an
        /// area on the selected sheet, else the workbook-scoped name. The new area takes the sheet
        /// number of the first such area. If neither name has one, nothing changes and, unlike
        /// ModifyRange, no error is recorded; rc is not range-checked.
        /// </summary>
        public void AppendRange(string cellName, Rectangle rc)
        {
            if (!IsValid())
            {
                return;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return;
            }

            DefinedNameKey key = new DefinedNameKey();
            key.name = cellName;
            key.createMode = false;
            key.localSheetId = xlsxBookInfo.sheetNo;
            while (true)
            {
                int index = xlsxBookInfo.xlsxBookData.SearchDefinedNameNo(key);
                if (index >= 0)
                {
                    CT_definedName mCT_DefinedName = xlsxBookInfo.xlsxBookData.GetDefinedName(index);
                    if (mCT_DefinedName != null)
                    {
                        int sheetNo = 1;
                        int column = -1;
                        int row = -1;
                        int width = -1;
                        int height = -1;
                        FormulaCtrl formulactrl = new FormulaCtrl();
                        formulactrl.AnalysString(mCT_DefinedName.nodeValue, null, xlsxBookInfo.xlsxBookData);
                        int areaSize = 0;
                        int i = 0;
                        for (i = 0; formulactrl.GetAreaAddress(i, ref areaSize, ref sheetNo, ref column, ref row, ref width, ref height)
                                && areaSize != 0; i++)
                        {
                            int sheetNo_this = 0;
                            Int32.TryParse(xlsxBookInfo.xlsxSheetData.sheet.sheetId.value, out sheetNo_this);
                            // Only the sheet must match; the first area on the selected sheet
                            // decides where rc goes, whatever that area's coordinates.
                            if (sheetNo_this == sheetNo)
                            {
                                // Index -1 is passed instead of an existing area index; the
                                // write-back, re-parse and SetModify steps follow the same order
                                // as in ModifyRange.
                                mCT_DefinedName.formulaCtrl.SetAreaAddress(-1,
                                    sheetNo, rc.X, rc.Y, rc.Width, rc.Height);
                                mCT_DefinedName.formulaCtrl.FlashString(ref mCT_DefinedName.nodeValue);
                                mCT_DefinedName.formulaCtrl.AnalysString(
                                    mCT_DefinedName.nodeValue, null,
                                    ((CT_workbook)mCT_DefinedName.parent.parent).xlsxBookData);
                                mCT_DefinedName.SetModify();
                                return;
                            }
                        }
                    }
                }
                // 検索モードの場合、同名のローカルシート名前定義が
                // 該当しない場合、ブック名前定義の検索を実施
                // 　 When searching mode, 
                // 　 If local sheet name definition doesn't fit, 
                // 　 Do book name definition search
                if (key.localSheetId == -1)
                {
                    break;
                }
                else
                {
                    key.localSheetId = -1;
                }
            }
        }
        /// <summary>
        /// Removes every area of the named range that lies on the selected sheet and equals rc,
        /// first in the sheet-scoped name and then in the workbook-scoped one, since removing an
        /// area does not end the search. When the matching area is the name's only area, the whole
        /// name goes through DeleteName instead. Nothing is recorded when no area matches.
        /// </summary>
        public void DeleteRange(string cellName, Rectangle rc)
        {
            if (!IsValid())
            {
                return;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return;
            }

            DefinedNameKey key = new DefinedNameKey();
            key.name = cellName;
            key.createMode = false;
            key.localSheetId = xlsxBookInfo.sheetNo;
            while (true)
            {
                int index = xlsxBookInfo.xlsxBookData.SearchDefinedNameNo(key);
                if (index >= 0)
                {
                    CT_definedName mCT_DefinedName = xlsxBookInfo.xlsxBookData.GetDefinedName(index);
                    if (mCT_DefinedName != null)
                    {
                        int sheetNo = 1;
                        int column = -1;
                        int row = -1;
                        int width = -1;
                        int height = -1;
                        FormulaCtrl formulactrl = new FormulaCtrl();
                        formulactrl.AnalysString(mCT_DefinedName.nodeValue, null, xlsxBookInfo.xlsxBookData);
                        int areaSize = 0;
                        int i = 0;
                        for (i = 0; formulactrl.GetAreaAddress(i, ref areaSize, ref sheetNo, ref column, ref row, ref width, ref height)
                                && areaSize != 0; i++)
                        {
                            int sheetNo_this = 0;
                            Int32.TryParse(xlsxBookInfo.xlsxSheetData.sheet.sheetId.value, out sheetNo_this);
                            // The four coordinates are compared one by one, the same test as the
                            // Rectangle equality in ModifyRange.
                            if (sheetNo_this == sheetNo && column == rc.X && row == rc.Y && width == rc.Width && height == rc.Height)
                            {
                                // Removing the only area would leave the name empty, so the name
                                // itself is deleted in the scope it was found in: the sheet
                                // number, or -1 for the workbook-scoped name.
                                if (areaSize == 1)
                                {
                                    DeleteName(cellName, key.localSheetId);
                                    return;
                                }
                                mCT_DefinedName.formulaCtrl.DelAreaAddress(i);
                                mCT_DefinedName.formulaCtrl.FlashString(ref mCT_DefinedName.nodeValue);
                                mCT_DefinedName.formulaCtrl.AnalysString(
                                    mCT_DefinedName.nodeValue, null,
                                    ((CT_workbook)mCT_DefinedName.parent.parent).xlsxBookData);
                                mCT_DefinedName.SetModify();
                                // After SetElementData, the local parser is re-read from the new
                                // text so later GetAreaAddress calls see the shorter area list and
                                // its new areaSize.
                                xlsxBookInfo.xlsxBookData.SetElementData();
                                formulactrl.AnalysString(
                                    mCT_DefinedName.nodeValue, null,
                                    xlsxBookInfo.xlsxBookData);
                                // Steps back so the next pass reads index i again, which now holds
                                // the area that followed the deleted one. Example: areas A,B,B,C
                                // with rc equal to B delete index 1, revisit index 1 to delete the
                                // second B, then reach C.
                                --i;
                            }
                        }
                    }
                }
                // 検索モードの場合、同名のローカルシート名前定義が
                // 該当しない場合、ブック名前定義の検索を実施
                // 　 When searching mode, 
                // 　 If local sheet name definition doesn't fit, 
                // 　 Do book name definition search
                if (key.localSheetId == -1)
                {
                    break;
                }
                else
                {
                    key.localSheetId = -1;
                }
            }
        }

        /// <summary>
        /// セル名前定義の削除
        /// 　 Delete cell name definition
        /// </summary>
        /// <param name="cellName">
        /// セル名 CELL名
        /// 　 Cell name
        /// </param>
        /// <param name="index">
        /// ローカルシート番号　-2すべてのブック
        /// 　 Local sheet No.
        /// </param>
        public void DeleteName(string cellName, int index)
        {
            if (!IsValid())
            {
                return;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return;
            }
            // -2 removes every defined name equal to cellName ignoring case, whatever its scope;
            // this path expects the workbook to have a definedNames element.
            if (index == -2)
            {
                CT_workbook workbook = xlsxBookInfo.xlsxBookData.workbook;
                int count = workbook.definedNames.mainNodeList.Count;
                for (int i = 0; i < count; i++)
                {
                    string defName = ((CT_definedName)workbook.definedNames.mainNodeList[i]).name.value;
                    if (String.Compare(cellName, defName, true) == 0)
                    {
                        // RemoveAt shifts the later names down by one, so count and i are both
                        // decremented and the same index is checked again.
                        workbook.definedNames.mainNodeList.RemoveAt(i);
                        workbook.definedNames.SetModify();
                        --count;
                        --i;
                    }
                }
            }
            else
            {
                DefinedNameKey key = new DefinedNameKey();
                key.name = cellName;
                key.createMode = false;
                key.localSheetId = index;
                // For any other index only the single name found in that scope is removed; the
                // search result is used both for GetDefinedName and as the position in
                // mainNodeList.
                int cellNo = xlsxBookInfo.xlsxBookData.SearchDefinedNameNo(key);
                if (cellNo >= 0)
                {
                    CT_definedName cT_definedName = xlsxBookInfo.xlsxBookData.GetDefinedName(cellNo);
                    if (cT_definedName != null)
                    {
                        string defName = cT_definedName.name.value;
                        // The name is compared again ignoring case before removal; a mismatch
                        // leaves the list untouched.
                        if (String.Compare(cellName, defName, true) == 0)
                        {
                            CT_workbook workbook = xlsxBookInfo.xlsxBookData.workbook;
                            cT_definedName = null;
                            workbook.definedNames.mainNodeList.RemoveAt(cellNo);
                            workbook.definedNames.SetModify();
                        }
                    }
                }
            }
            // SetElementData runs on both paths, including when nothing was removed.
            xlsxBookInfo.xlsxBookData.SetElementData();
        }

        /// <summary>
        /// Write-only property passed on to the selected sheet's data; without a valid core or a
        /// selected sheet the value is dropped.
        /// </summary>
        public bool MergeCellAreaCheckMode
        {
            set
            {
                if (!IsValid())
                {
                    return;
                }
                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                    return;
                }
                xlsxBookInfo.xlsxSheetData.MergeCellAreaCheckMode = value;
            }
        }
        
        /// <summary>
        /// Shared strings belong to the workbook, so no selected sheet is needed; returns 0 when
        /// the core is not valid.
        /// </summary>
        public int SharedStringCount
        {
            get
            {
                if (!IsValid())
                {
                    return 0;
                }
                return xlsxBookInfo.xlsxBookData.GetSharedStringCount();
            }
        }
        /// <summary>
        /// Returns the workbook's shared string at index, or null when the core is not valid; index
        /// bounds are left to the book data's GetSharedString.
        /// </summary>
        public string GetSharedString(int index)
        {
            if (!IsValid())
            {
                return null;
            }
            return xlsxBookInfo.xlsxBookData.GetSharedString(index);
        }
        /// <summary>
        /// Returns 0 both when the sheet has no data validations and when the core or sheet
        /// selection is not valid.
        /// </summary>
        public int GetDataValidationCount()
        {
            if (!IsValid())
            {
                return 0;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return 0;
            }
            return xlsxBookInfo.xlsxSheetData.GetDataValidationCount();
        }
        /// <summary>
        /// Converts the index-th data validation of the selected sheet into a DataValidation, or
        /// returns null when there is none. Attributes are copied only when present, so absent ones
        /// keep DataValidation's defaults; enum fields take the position of the value in the ST_
        /// lookup tables. formula1 and formula2 are then read by type: list sources become their
        /// values, custom formulas stay text, other types become min and max when numeric.
        /// </summary>
        public DataValidation GetDataValidation(int index)
        {
            if (!IsValid())
            {
                return null;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return null;
            }
            DataValidation retData = null;
            CT_dataValidation cT_dataValidation = xlsxBookInfo.xlsxSheetData.GetDataValidation(index);
            if (cT_dataValidation != null)
            {
                retData = new DataValidation();
                if (XlsxBaseAttr.IsValid(cT_dataValidation.type))
                {
                    retData.type = (DataValidationType)(ST_DataValidationType.GetIndex(cT_dataValidation.type.value));
                }
                if (XlsxBaseAttr.IsValid(cT_dataValidation._operator))
                {
                    retData._operator = (DataValidationOperator)(ST_DataValidationOperatorType.GetIndex(cT_dataValidation._operator.value));
                }
                if (XlsxBaseAttr.IsValid(cT_dataValidation.allowBlank))
                {
                    // Flag attributes go through Convert.ToInt32, so they are stored as numbers
                    // rather than bool.
                    retData.allowBlank = Convert.ToInt32(cT_dataValidation.allowBlank.value);
                }
                if (XlsxBaseAttr.IsValid(cT_dataValidation.showInputMessage))
                {
                    retData.showInputMessage = Convert.ToInt32(cT_dataValidation.showInputMessage.value);
                }
                if (XlsxBaseAttr.IsValid(cT_dataValidation.showErrorMessage))
                {
                    retData.showErrorMessage = Convert.ToInt32(cT_dataValidation.showErrorMessage.value);
                }
                if (XlsxBaseAttr.IsValid(cT_dataValidation.promptTitle))
                {
                    retData.promptTitle = cT_dataValidation.promptTitle.value;
                }
                if (XlsxBaseAttr.IsValid(cT_dataValidation.prompt))
                {
                    retData.prompt = cT_dataValidation.prompt.value;
                }
                if (XlsxBaseAttr.IsValid(cT_dataValidation.errorTitle))
                {
                    retData.errorTitle = cT_dataValidation.errorTitle.value;
                }
                if (XlsxBaseAttr.IsValid(cT_dataValidation.error))
                {
                    retData.error = cT_dataValidation.error.value;
                }
                if (XlsxBaseAttr.IsValid(cT_dataValidation.sqref))
                {
                    // sqref holds space-separated references, each turned into a CellPosition;
                    // A1:A5 C3 gives two. The cast requires CellPositionCollection to be a
                    // List<CellPosition>.
                    string[] strAdds = cT_dataValidation.sqref.value.Split(' ');
                    retData.cellPositions = new CellPositionCollection();
                    for (int i = 0; i < strAdds.Length; i++)
                    {
                        ((List<CellPosition>)retData.cellPositions).Add(new CellPosition(strAdds[i]));
                    }
                }
                double tempValue;
                switch (retData.type)
                {
                    case DataValidationType.List:
                        if (cT_dataValidation.formula1 != null)
                        {
                            // A quote marks an inline list: outer quotes are trimmed and the rest
                            // split on commas, so the quoted text Yes,No gives Yes and No. Items
                            // keep any spaces around them.
                            if (cT_dataValidation.formula1.nodeValue.Contains("\""))
                            {
                                string strValue = cT_dataValidation.formula1.nodeValue.Trim('\"');
                                retData.data = strValue.Split(',');
                            }
                            else
                            {
                                int pos1X = -1, pos1Y = -1, pos1Width = -1, pos1Height = -1, sheetNoStart = -1, sheetNoEnd = -1;
                                List<string> retList = new List<string>();
                                // Otherwise the formula is tried as a cell reference through
                                // A1toXYW; the sheet numbers it reports are not used, and cells
                                // are read from the selected sheet through Pos.
                                bool IsFormula = XlsxShared.A1toXYW(cT_dataValidation.formula1.nodeValue,
                                    ref pos1X, ref pos1Y, ref pos1Width, ref pos1Height, ref sheetNoStart, ref sheetNoEnd);
                                if (IsFormula)
                                {
                                    // The loops treat pos1Width and pos1Height as last column and
                                    // row, and a negative value is set to the start. Example:
                                    // B2:C3 is read row by row as B2, C2, B3, C3, skipping empty
                                    // cells.
                                    if (pos1Width < 0)
                                    {
                                        pos1Width = pos1X;
                                    }
                                    if (pos1Height < 0)
                                    {
                                        pos1Height = pos1Y;
                                    }
                                    for (int y = pos1Y; y <= pos1Height; y++)
                                    {
                                        for (int x = pos1X; x <= pos1Width; x++)
                                        {
                                            object data = this.Pos(x, y).Value;
                                            if (data != null)
                                            {
                                                retList.Add(data.ToString());
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Anything else is resolved as a defined name with allSheet
                                    // true, so areas on other sheets come back too, each paired by
                                    // index with its sheet number in sheetNoListE.
                                    int sheetNo = 0;
                                    List<int> sheetNoListE = new List<int>();
                                    Rectangle[] pos1Ranges = this.NameRangePos(cT_dataValidation.formula1.nodeValue, true, ref sheetNoListE);                                   
                                    if (pos1Ranges != null)
                                    {
                                        Int32.TryParse(xlsxBookInfo.xlsxSheetData.sheet.sheetId.value, out sheetNo);
                                        for (int i = 0; i < pos1Ranges.Length; i++)
                                        {
                                            Rectangle rc = pos1Ranges[i];
                                            int sheetNoDefinedName = sheetNoListE[i];
                                            // Width and Height act as last column and row; a
                                            // negative value limits the area to its start column
                                            // or row.
                                            int YMax = (rc.Height >= 0) ? rc.Height : rc.Y;
                                            int XMax = (rc.Width >= 0) ? rc.Width : rc.X;
                                            for (int y = rc.Y; y <= YMax; y++)
                                            {
                                                for (int x = rc.X; x <= XMax; x++)
                                                {
                                                    // Areas on the selected sheet are read through Pos;
                                                    // others are read from the sheet in sheetDataList
                                                    // whose sheetId matches.
                                                    if (sheetNoDefinedName == sheetNo)
                                                    {
                                                        object data = this.Pos(x, y).Value;
                                                        if (data != null)
                                                        {
                                                            retList.Add(data.ToString());
                                                        }
                                                    } 
                                                    else
                                                    {
                                                        for (int c = 0, countE = xlsxBookInfo.xlsxBookData.sheetDataList.Count; c < countE; c++)
                                                        {
                                                            int sheetNo_this = 0;
                                                            Int32.TryParse(xlsxBookInfo.xlsxBookData.sheetDataList[c].sheet.sheetId.value, out sheetNo_this);
                                                            if (sheetNoDefinedName == sheetNo_this)
                                                            {
                                                                CT_c cSel = xlsxBookInfo.xlsxBookData.sheetDataList[c].worksheet.sheetData.SelectCell(x, y);
                                                                // A missing cell adds nothing, and the break also
                                                                // ends the sheet search for this cell.
                                                                if (cSel == null) {
                                                                    break;
                                                                }
                                                                object data = null;
                                                                XlsxCellValue cellValue = new XlsxCellValue();
                                                                cSel.GetCellValue(ref cellValue);
                                                                // The value is boxed by type, and error cells are
                                                                // read through dblVal. Types not listed leave data
                                                                // null, and a DateString that DateTime.Parse rejects
                                                                // is swallowed by the empty catch, so those cells
                                                                // are skipped too.
                                                                try
                                                                {
                                                                    switch (cellValue.valueType)
                                                                    {
                                                                        case XlsxCellValueType.Int64:
                                                                            data = cellValue.i64Val;
                                                                            break;
                                                                        case XlsxCellValueType.Long:
                                                                            data = cellValue.lVal;
                                                                            break;
                                                                        case XlsxCellValueType.Error:
                                                                        case XlsxCellValueType.Double:
                                                                            data = cellValue.dblVal;
                                                                            break;
                                                                        case XlsxCellValueType.String:
                                                                            data = cellValue.s;
                                                                            break;
                                                                        case XlsxCellValueType.FormulaS:
                                                                            data = cellValue.strVal;
                                                                            break;
                                                                        case XlsxCellValueType.DateString:
                                                                            data = DateTime.Parse(cellValue.s);
                                                                            break;
                                                                    }
                                                                }
                                                                catch { }
                                                                if (data == null)
                                                                {
                                                                    break;
                                                                }
                                                                retList.Add(data.ToString());
                                                                // The first sheet with a matching sheetId settles
                                                                // the cell; later sheets are not searched.
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }    
                                // The list can be empty when every referenced cell is blank or the
                                // name does not resolve, giving an empty array rather than null.
                                retData.data = retList.ToArray();
                            }
                        }
                        break;
                    case DataValidationType.Custom:
                        if (cT_dataValidation.formula1 != null)
                        {
                            // Custom validation keeps formula1 verbatim as its only entry.
                            retData.data = new string[] { cT_dataValidation.formula1.nodeValue };
                        }
                        break;
                    default:
                        // formula1 becomes min and formula2 becomes max when each parses as a
                        // double in the current culture; text that does not parse goes into data.
                        // Example: 10 and B1 give min 10 and data {B1}; A1 and B1 give data {A1,
                        // B1}.
                        tempValue = 0;
                        if (cT_dataValidation.formula1 != null)
                        {
                            if (double.TryParse(cT_dataValidation.formula1.nodeValue, out tempValue))
                            {
                                retData.min = tempValue;
                            }
                            else
                            {
                                retData.data = new string[] { cT_dataValidation.formula1.nodeValue };
                            }
                        }
                        if (cT_dataValidation.formula2 != null)
                        {
                            if (double.TryParse(cT_dataValidation.formula2.nodeValue, out tempValue))
                            {
                                retData.max = tempValue;
                            }
                            else
                            {
                                // data was set above only when formula1 did not parse, so both
                                // texts are kept in order; otherwise formula2 is the only entry.
                                if (retData.data != null && cT_dataValidation.formula1 != null)
                                {
                                    retData.data = new string[] { cT_dataValidation.formula1.nodeValue, 
                                        cT_dataValidation.formula2.nodeValue };
                                }
                                else
                                {
                                    retData.data = new string[] { cT_dataValidation.formula2.nodeValue };
                                }
                            }
                        }
                        break;
                }
            }
            return retData;
        }

        /// <summary>
        /// Collects every standard and extension conditional formatting rule of the selected sheet
        /// into one list ordered by priority. SortedList.Add throws ArgumentException on a
        /// duplicate key, so priorities must be unique across both kinds; two rules without a
        /// priority attribute both get -1 and collide. There is no IsValid check here, but the
        /// count methods then return 0 and the list stays empty.
        /// </summary>
        public SortedList<int, ConditionalFormattingRule> GetSortedConditionalFormattingRules()
        {
            SortedList<int, ConditionalFormattingRule> sortedCondFormattingRules
                    = new SortedList<int, ConditionalFormattingRule>();
            int countMain, countExt;
            // 標準
            {
                countMain = GetConditionalFormattingCount();
                for(int i = 0; i < countMain; i++)
                {
                    ConditionalFormatting condFormatting = GetConditionalFormatting(i);
                    foreach (var rule in condFormatting.cfRules)
                    {
                        // Each rule gets the cell positions of the formatting it belongs to before
                        // being keyed by priority.
                        rule.cellPositions = condFormatting.cellPositions;
                        sortedCondFormattingRules.Add(rule.priority, rule);
                    }
                }
            }
            // 拡張
            {
                countExt = GetExtConditionalFormattingCount();
                for (int i = 0; i < countExt; i++)
                {
                    ConditionalFormatting condFormatting = GetExtConditionalFormatting(i);
                    foreach (var rule in condFormatting.cfRules)
                    {
                        rule.cellPositions = condFormatting.cellPositions;
                        sortedCondFormattingRules.Add(rule.priority, rule);
                    }
                }
            }
           return sortedCondFormattingRules;
        }

        public int GetExtConditionalFormattingCount()
        {
            if (!IsValid())
            {
                return 0;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return 0;
            }
            return xlsxBookInfo.xlsxSheetData.GetExtConditionalFormattingCount();
        }

        /// <summary>
        /// Converts the index-th extension conditional formatting of the selected sheet into a
        /// ConditionalFormatting holding exactly one rule, or returns null when there is none.
        /// </summary>
        public ConditionalFormatting GetExtConditionalFormatting(int index)
        {
            if (!IsValid())
            {
                return null;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return null;
            }
            ConditionalFormatting retData = null;
            // 拡張　実際、ヘッダ登録などの都合で、rulesが単一でしか運用できないため
            // 　　　スタンダードと異なり、冗長なインスタンス参照とならない
            CT_EXT_conditionalFormatting cT_condFormatting = xlsxBookInfo.xlsxSheetData.GetExtConditionalFormatting(index);
            if (cT_condFormatting != null)
            {
                // The extension element keeps its references as element text, hence
                // sqref.nodeValue, where GetConditionalFormatting reads the sqref.value attribute.
                retData = new ConditionalFormatting();
                // メイン定義
                foreach (string strAdd in cT_condFormatting.sqref.nodeValue.Split(' '))
                {
                    retData.cellPositions.Add(new CellPosition(strAdd));
                }
                // 拡張定義
                ConditionalFormattingRule cfRule = new ConditionalFormattingRule();
                CT_EXT_cfRule cT_cfRule = cT_condFormatting.cfRule;
                // A missing type, stopIfTrue, operator or priority becomes -1.
                cfRule.type = (XlsxBaseAttr.IsValid(cT_cfRule.type)) ? ST_CfType.GetIndex(cT_cfRule.type.value) : -1;
                // The formatting is converted from the dxf inside the rule, while standard rules
                // look up a dxfId through GetFormatting. timePeriod, rank, text and the average
                // flags are not read here and keep the rule's defaults.
                cfRule.dxf = ConvertFormatting(cT_cfRule.dxf);
                cfRule.stopIfTrue = (XlsxBaseAttr.IsValid(cT_cfRule.stopIfTrue)) ? Convert.ToInt32(cT_cfRule.stopIfTrue.value) : -1;
                cfRule._operator = (XlsxBaseAttr.IsValid(cT_cfRule._operator)) ? ST_ConditionalFormattingOperatorType.GetIndex(cT_cfRule._operator.value) : -1;
                cfRule.priority = (XlsxBaseAttr.IsValid(cT_cfRule.priority)) ? Convert.ToInt32(cT_cfRule.priority.value) : -1;
                // Each child node of the rule gives one formula string, in document order.
                int countE = cT_cfRule.mainNodeList.Count;
                cfRule.formula = new string[countE];
                for (int c = 0; c < countE; c++)
                {
                    cfRule.formula[c] = cT_cfRule.mainNodeList[c].nodeValue;
                }
                retData.cfRules.Add(cfRule);
            }
            return retData;
        }

        /// <summary>
        /// Returns 0 when the sheet has no standard conditional formatting and also when the core
        /// or sheet selection is not valid.
        /// </summary>
        public int GetConditionalFormattingCount()
        {
            if (!IsValid())
            {
                return 0;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return 0;
            }
            return xlsxBookInfo.xlsxSheetData.GetConditionalFormattingCount();
        }

        /// <summary>
        /// Converts the index-th standard conditional formatting of the selected sheet, with one
        /// rule per cfRule child, or returns null when there is none.
        /// </summary>
        public ConditionalFormatting GetConditionalFormatting(int index)
        {
            if (!IsValid())
            {
                return null;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(JalvoRia.ExcelCreator.ErrorNo.SheetSelect);
                return null;
            }
            ConditionalFormatting retData = null;
            // メイン
            CT_conditionalFormatting cT_condFormatting = xlsxBookInfo.xlsxSheetData.GetConditionalFormatting(index);
            if (cT_condFormatting != null)
            {
                retData = new ConditionalFormatting();
                // sqref is a space-separated attribute; each reference becomes one CellPosition.
                foreach (string strAdd in cT_condFormatting.sqref.value.Split(' '))
                {
                    retData.cellPositions.Add(new CellPosition(strAdd));
                }
                // 条件
                {
                    int countE = cT_condFormatting.mainNodeList.Count;
                    for (int i = 0; i < countE; i++)
                    {
                        CT_cfRule cT_cfRule = (CT_cfRule)cT_condFormatting.mainNodeList[i];
                        ConditionalFormattingRule cfRule = new ConditionalFormattingRule();
                        cfRule.type = (XlsxBaseAttr.IsValid(cT_cfRule.type)) ? ST_CfType.GetIndex(cT_cfRule.type.value) : -1;
                        // A missing dxfId is passed on to GetFormatting as -1.
                        int dxfId = (XlsxBaseAttr.IsValid(cT_cfRule.dxfId)) ? Convert.ToInt32(cT_cfRule.dxfId.value) : -1;
                        cfRule.dxf = GetFormatting(dxfId);
                        cfRule.stopIfTrue = (XlsxBaseAttr.IsValid(cT_cfRule.stopIfTrue)) ? Convert.ToInt32(cT_cfRule.stopIfTrue.value) : -1;
                        cfRule._operator = (XlsxBaseAttr.IsValid(cT_cfRule._operator)) ? ST_ConditionalFormattingOperatorType.GetIndex(cT_cfRule._operator.value) : -1;
                        cfRule.priority = (XlsxBaseAttr.IsValid(cT_cfRule.priority)) ? Convert.ToInt32(cT_cfRule.priority.value) : -1;
                        // Missing attributes become -1 for numbers, an empty string for text and
                        // false for flags; a flag is true only when its value converts to 1.
                        cfRule.timePeriod = (XlsxBaseAttr.IsValid(cT_cfRule.timePeriod)) ? cT_cfRule.timePeriod.value.ToString() : string.Empty;
                        cfRule.rank = (XlsxBaseAttr.IsValid(cT_cfRule.rank)) ? Convert.ToInt32(cT_cfRule.rank.value) : -1;
                        cfRule.percent = (XlsxBaseAttr.IsValid(cT_cfRule.percent)) ? Convert.ToInt32(cT_cfRule.percent.value) == 1 : false;
                        cfRule.bottom = (XlsxBaseAttr.IsValid(cT_cfRule.bottom)) ? Convert.ToInt32(cT_cfRule.bottom.value) == 1 : false;
                        // aboveAverage is the exception: it is true when the attribute object is
                        // null, matching the SpreadsheetML default of true, and is tested for null
                        // rather than with IsValid.
                        cfRule.aboveAverage = (cT_cfRule.aboveAverage == null || Convert.ToInt32(cT_cfRule.aboveAverage.value) == 1);
                        cfRule.equalAverage = (XlsxBaseAttr.IsValid(cT_cfRule.equalAverage)) ? Convert.ToInt32(cT_cfRule.equalAverage.value) == 1 : false;
                        cfRule.stdDev = (XlsxBaseAttr.IsValid(cT_cfRule.stdDev)) ? Convert.ToInt32(cT_cfRule.stdDev.value) : -1;
                        cfRule.text = (XlsxBaseAttr.IsValid(cT_cfRule.text)) ? cT_cfRule.text.value.ToString() : string.Empty;
                        // Formulas come from the rule's child nodes in order; a rule without any
                        // gets an empty array.
                        int countEE = cT_cfRule.mainNodeList.Count;
                        cfRule.formula = new string[countEE];
                        for (int c = 0; c < countEE; c++)
                        {
                            cfRule.formula[c] = cT_cfRule.mainNodeList[c].nodeValue;
                        }
                        retData.cfRules.Add(cfRule);
                    }
                }
            }
            return retData;
        }
    }
}
