/*
 * Handles rows and columns for one sheet: inserting, deleting, row heights and column widths. It
 * also keeps a clipboard for copying and pasting rows, columns and ranges, edits merged ranges,
 * and looks up variable-name definitions. Most row and column edits pass straight to
 * worksheet.sheetData. Heights and widths fall back to the sheet's sheetFormatPr, and row height
 * falls back further to the book's default font. The clipboard is static, so a paste must follow a
 * clip and reads whatever the most recent clip on any sheet left there. Merged ranges are read
 * from and written to the "ref" attribute of the worksheet's mergeCells children.
 */
using System;
using System.Collections.Generic;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 行・列 (挿入、削除、高さと幅、コピーと貼り付け)、結合、変数名
    /// </summary>
    internal partial class XlsxSheetData
    {
        //------------------------------------------
        //              行・列の挿入と削除
        //------------------------------------------

        internal bool RowInsert(int sy, int count)
        {
            // Returns whatever sheetData reports.
            return worksheet.sheetData.RowInsert(sy, count);
        }

        /// <summary>
        /// condense が true なら下の行を詰め、false なら行の中身を消すだけ
        /// </summary>
        internal bool RowDelete(int sy, int count, bool condense)
        {
            return worksheet.sheetData.RowDelete(sy, count, condense);
        }

        internal bool ColumnInsert(int sx, int count)
        {
            return worksheet.sheetData.ColumnInsert(sx, count);
        }

        /// <summary>
        /// condense が true なら右の列を詰め、false なら列の中身を消すだけ
        /// </summary>
        internal bool ColumnDelete(int sx, int count, bool condense)
        {
            return worksheet.sheetData.ColumnDelete(sx, count, condense);
        }

        /// <summary>
        /// 表の行として挿入する。挿入した行には、押し下げられた行の書式と高さを写す (値は写さない)
        /// </summary>
        internal bool TableRowInsert(int sy, int count)
        {
            // The insert runs first so the row that was at sy now sits at sy + count and can serve
            // as the format source.
            if (!RowInsert(sy, count))
            {
                return false;
            }

            // If no row element exists below the inserted block there is nothing to copy, and the
            // insertion alone counts as success.
            CT_row source = worksheet.sheetData.SelectRow(sy + count, false);
            if (source == null)
            {
                return true;
            }
            // The height is copied only when the source row stores one; otherwise the new rows
            // keep whatever height the insert gave them.
            double height = -1;
            bool hasHeight = worksheet.sheetData.GetRowHeight(sy + count, ref height);
            for (int y = sy; y < sy + count; y++)
            {
                foreach (CT_c c in source.mainNodeList)
                {
                    // Only the style number is written, taken from the source cell's internals
                    // field, so no value is copied. For example, inserting 2 rows at 5 takes row
                    // 7's cells and writes their styles into rows 5 and 6 at the same columns.
                    XlsxCellValue cellValue = new XlsxCellValue();
                    cellValue.valueType = XlsxCellValueType.XFNO;
                    cellValue.xfno = c.internals;
                    // A failure here returns false, but rows already written stay changed.
                    if (!WriteValue(c.rx, y, cellValue))
                    {
                        return false;
                    }
                }
                if (hasHeight)
                {
                    worksheet.sheetData.SetRowHeight(y, height);
                }
            }
            return true;
        }

        /// <summary>
        /// 表の行として削除し、下の行を詰める
        /// </summary>
        internal bool TableRowDelete(int sy, int count)
        {
            return RowDelete(sy, count, true);
        }

        //------------------------------------------
        //                 行の高さ
        //------------------------------------------

        /// <summary>
        /// 行の高さ (ポイント)。sy が -1 なら既定の高さ (シートに無ければフォントから)。高さを持たない行は -1 を返して false
        /// </summary>
        internal bool GetRowHeight(int sy, ref double rowHeight)
        {
            return GetRowHeight(sy, ref rowHeight, false);
        }

        /// <summary>
        /// useDefault のとき、高さを持たない行は既定の高さを返す
        /// </summary>
        internal bool GetRowHeight(int sy, ref double rowHeight, bool useDefault)
        {
            // Any negative sy, not only -1, skips the per-row lookup and goes to the sheet
            // default.
            if (sy >= 0)
            {
                if (worksheet.sheetData.GetRowHeight(sy, ref rowHeight))
                {
                    return true;
                }
                // Reset so that a false result always leaves -1 for the caller.
                rowHeight = -1;
                if (!useDefault)
                {
                    return false;
                }
            }

            // The stored default height is a string and is used only if it parses as a double;
            // otherwise the font fallback below applies.
            if (worksheet.sheetFormatPr != null && ToDouble(worksheet.sheetFormatPr.defaultRowHeight, ref rowHeight))
            {
                return true;
            }
            // シートに既定の高さが無ければ、既定のフォントから新しいシートと同じ高さを出す
            string fontName = null;
            double fontPoint = 0;
            xlsxBookData.GetDefaultFont(ref fontName, ref fontPoint);
            // The default path always ends in true.
            rowHeight = XlsxInitial.DefaultRowHeight(fontName, fontPoint);
            return true;
        }

        /// <summary>
        /// 行の高さを設定する。0 は非表示、sy が -1 なら既定の高さ
        /// </summary>
        internal bool SetRowHeight(int sy, double rowHeight)
        {
            // Only -1 means the sheet default; other negative values go to sheetData unchanged.
            if (sy == -1)
            {
                if (rowHeight < 0)
                {
                    return false;
                }
                if (worksheet.sheetFormatPr == null)
                {
                    // The sheetFormatPr element is created on first need so the default can be
                    // stored.
                    worksheet.sheetFormatPr = worksheet.CreateChild<CT_sheetFormatPr>("sheetFormatPr");
                }
                SetAttr(worksheet.sheetFormatPr, ref worksheet.sheetFormatPr.defaultRowHeight, "defaultRowHeight", ToStr(rowHeight));
                return true;
            }
            // A height of 0 is passed through like any other value.
            return worksheet.sheetData.SetRowHeight(sy, rowHeight);
        }

        internal CT_row GetRow(int index)
        {
            // The index is a position in the row element list, not a row number (ry).
            return (CT_row)worksheet.sheetData.mainNodeList[index];
        }

        internal int GetRowCount()
        {
            return worksheet.sheetData.GetMainChildCount();
        }

        //------------------------------------------
        //                  列の幅
        //------------------------------------------

        internal int GetColCount()
        {
            // Counts col elements, not columns.
            return (worksheet.cols == null) ? 0 : worksheet.cols.GetMainChildCount();
        }

        internal CT_col GetCol(int index)
        {
            // Throws if the sheet has no cols element, so callers should check GetColCount first.
            return (CT_col)worksheet.cols.mainNodeList[index];
        }

        /// <summary>
        /// 列 x を含む col 要素。無ければ null
        /// </summary>
        internal CT_col SelectColumn(int x)
        {
            return (worksheet.cols == null) ? null : worksheet.cols.SelectColumn(x, false);
        }

        /// <summary>
        /// 列の書式番号。指定が無ければ -1
        /// </summary>
        internal int GetColXfNo(int x)
        {
            CT_col col = SelectColumn(x);
            if (col == null)
            {
                return -1;
            }
            // Gives -1 when the style attribute is absent or fails to parse.
            return ToInt(col.style, -1);
        }

        /// <summary>
        /// 列の幅 (文字数)。x が -1 なら既定の幅 (無ければ -1)。非表示の列は 0。幅を持たなければ false
        /// </summary>
        internal bool GetColWidth(int x, ref double colWidth)
        {
            if (x == -1)
            {
                if (worksheet.sheetFormatPr != null && ToDouble(worksheet.sheetFormatPr.defaultColWidth, ref colWidth))
                {
                    return true;
                }
                colWidth = -1;   // 呼び出し側がブックの既定の幅を使う
                return false;
            }

            CT_col col = SelectColumn(x);
            if (col == null)
            {
                return false;
            }
            // A hidden column reports width 0 whatever width it stores, which matches SetColWidth
            // treating 0 as hide.
            if (IsTrue(col.hidden))
            {
                colWidth = 0;
                return true;
            }
            return ToDouble(col.width, ref colWidth);
        }

        /// <summary>
        /// 列の幅を設定する。範囲を持つ col 要素は分けて、列 x だけを変える
        /// </summary>
        internal bool SetColWidth(int x, double width)
        {
            // Column indexes run from 0 to 16383, the xlsx limit of 16384 columns.
            if (x < 0 || x > 16383 || width < 0)
            {
                return false;
            }

            if (worksheet.cols == null)
            {
                worksheet.cols = worksheet.CreateChild<CT_cols>("cols");
            }
            // The true argument makes the col element for x available, splitting a ranged element
            // if needed.
            CT_col col = worksheet.cols.SelectColumn(x, true);
            if (width == 0)
            {
                // Hiding leaves the stored width attribute in place.
                SetAttr(col, ref col.hidden, "hidden", "1");
            }
            else
            {
                RemoveAttr(col, ref col.hidden, "hidden");
                SetAttr(col, ref col.width, "width", ToStr(width));
                SetAttr(col, ref col.customWidth, "customWidth", "1");
            }
            return true;
        }

        //------------------------------------------
        //           コピーと貼り付け (クリップボード)
        //------------------------------------------

        // コピーしたセル一つ分。行・列のコピーでは x, y はシート上の位置、
        // 範囲のコピーでは範囲の左上からの位置
        private class ClipCell
        {
            /// <summary>
            /// Position of the copied cell after its clip offset has been subtracted.
            /// </summary>
            internal int x;
            internal int y;
            internal XlsxCellValue value;
        }

        // シートをまたいで貼り付けられるよう、クリップボードは一つだけ持つ
        private static List<ClipCell> clipCells = new List<ClipCell>();
        /// <summary>
        /// Row heights or column widths from the last row or column clip, keyed by distance from
        /// the first copied row or column.
        /// </summary>
        private static Dictionary<int, double> clipSizes = new Dictionary<int, double>();
        /// <summary>
        /// Number of rows or columns in the last row or column clip; BlockClip does not update it.
        /// </summary>
        private static int clipCount;
        /// <summary>
        /// Subtracted from each cell's position at clip time and used at paste time to work out how
        /// far formula references move.
        /// </summary>
        private static int clipOffsetX, clipOffsetY;

        // 範囲のセルをクリップボードに取る
        private void ClipCells(int sx, int sy, int ex, int ey, int offsetX, int offsetY)
        {
            // Each clip throws away whatever the previous clip stored, including clips taken from
            // other sheets.
            clipCells.Clear();
            clipSizes.Clear();
            clipOffsetX = offsetX;
            clipOffsetY = offsetY;

            // Walks every stored row and cell, so the cost follows the number of populated cells,
            // not the size of the range.
            foreach (CT_row row in worksheet.sheetData.mainNodeList)
            {
                if (row.ry < sy || row.ry > ey)
                {
                    continue;
                }
                foreach (CT_c c in row.mainNodeList)
                {
                    if (c.rx < sx || c.rx > ex)
                    {
                        continue;
                    }
                    ClipCell clip = new ClipCell();
                    clip.x = c.rx - offsetX;
                    clip.y = row.ry - offsetY;
                    clip.value = new XlsxCellValue();
                    c.GetCellValue(ref clip.value);
                    // 数式は結果の値だけにせず、数式のまま写す
                    if (c.f != null && !string.IsNullOrEmpty(clip.value.s) && clip.value.valueType != XlsxCellValueType.FormulaS)
                    {
                        // The flag is OR-ed so a flag already set stays set; it is added when the
                        // cached result is not a number.
                        clip.value.isNonValueTag |= clip.value.valueType != XlsxCellValueType.Double;
                        // From here on the cell is written back as a formula, not as its last
                        // result.
                        clip.value.valueType = XlsxCellValueType.FormulaV;
                    }
                    clipCells.Add(clip);
                }
            }
        }

        // クリップボードのセルを (dx, dy) だけずらして書き込む
        private bool PasteCells(int dx, int dy)
        {
            foreach (ClipCell clip in clipCells)
            {
                // Each cell is written at its stored position plus (dx, dy).
                if (!WriteValue(clip.x + dx, clip.y + dy, clip.value))
                {
                    return false;
                }
                // 数式の相対参照は貼り付けた位置に合わせて移す
                CT_c c = worksheet.sheetData.SelectCell(clip.x + dx, clip.y + dy);
                if (c != null && c.f != null)
                {
                    c.f.LoadCtrlString();
                    // The shift equals the paste origin minus the clip origin. For example,
                    // RowClip(3, 2) stores y = 0 and 1 with clipOffsetY = 3, and RowPaste(10)
                    // writes rows 10 and 11 and moves relative references down by 10 - 3 = 7 rows.
                    c.f.formulaCtrl.ChangeCtrlAddress(worksheet.ownSheetIndex, 0, 0, 0, 0, dx - clipOffsetX, dy - clipOffsetY, false, true);
                    c.f.FlashString();
                }
            }
            return true;
        }

        /// <summary>
        /// 行 sy から count 行をコピーする
        /// </summary>
        internal bool RowClip(int sy, int count)
        {
            // The row offset is sy and the column offset is 0, so y is stored relative to sy while
            // x stays the sheet column.
            ClipCells(0, sy, 16383, sy + count - 1, 0, sy);
            for (int y = sy; y < sy + count; y++)
            {
                double height = -1;
                if (worksheet.sheetData.GetRowHeight(y, ref height))
                {
                    // Only rows that store a height are recorded; the keys are distinct because
                    // ClipCells cleared the dictionary.
                    clipSizes.Add(y - sy, height);
                }
            }
            clipCount = count;
            return true;
        }

        /// <summary>
        /// コピーした行を行 dy から貼り付ける (貼り付け先の行は置き換わる)
        /// </summary>
        internal bool RowPaste(int dy)
        {
            // Rows run from 0 to 1048575, the xlsx limit, and the whole pasted block must fit.
            if (dy < 0 || dy + clipCount - 1 > 1048575)
            {
                return false;
            }
            // Clears every column of the target rows first, so the paste replaces them instead of
            // merging with them.
            BlockClear(0, dy, 16384, clipCount);
            // dx is 0 because row clips keep the sheet column in x.
            if (!PasteCells(0, dy))
            {
                return false;
            }
            foreach (KeyValuePair<int, double> size in clipSizes)
            {
                worksheet.sheetData.SetRowHeight(dy + size.Key, size.Value);
            }
            return true;
        }

        /// <summary>
        /// 列 sx から count 列をコピーする
        /// </summary>
        internal bool ColumnClip(int sx, int count)
        {
            // Mirror of RowClip: x is stored relative to sx and y stays the sheet row.
            ClipCells(sx, 0, sx + count - 1, 1048575, sx, 0);
            for (int x = sx; x < sx + count; x++)
            {
                double width = -1;
                // A hidden column comes back as width 0, so the paste hides the target column as
                // well.
                if (GetColWidth(x, ref width))
                {
                    clipSizes.Add(x - sx, width);
                }
            }
            clipCount = count;
            return true;
        }

        /// <summary>
        /// コピーした列を列 dx から貼り付ける (貼り付け先の列は置き換わる)
        /// </summary>
        internal bool ColumnPaste(int dx)
        {
            if (dx < 0 || dx + clipCount - 1 > 16383)
            {
                return false;
            }
            BlockClear(dx, 0, clipCount, 1048576);
            if (!PasteCells(dx, 0))
            {
                return false;
            }
            foreach (KeyValuePair<int, double> size in clipSizes)
            {
                // SetColWidth's result is ignored; an out-of-range column was already excluded by
                // the check above.
                SetColWidth(dx + size.Key, size.Value);
            }
            return true;
        }

        /// <summary>
        /// (sx, sy) から幅 w、高さ h の範囲をコピーする
        /// </summary>
        internal bool BlockClip(int sx, int sy, int w, int h)
        {
            // Both coordinates are stored relative to the top-left corner, so the paste position
            // is the new top-left.
            ClipCells(sx, sy, sx + w - 1, sy + h - 1, sx, sy);
            return true;
        }

        /// <summary>
        /// コピーした範囲を (dx, dy) を左上として貼り付ける
        /// </summary>
        internal bool BlockPaste(int dx, int dy)
        {
            // Unlike the row and column pastes, this neither clears the target nor checks its
            // bounds.
            return PasteCells(dx, dy);
        }

        //------------------------------------------
        //                   結合
        //------------------------------------------

        internal int GetMergeCellCount()
        {
            return (worksheet.mergeCells == null) ? 0 : worksheet.mergeCells.GetMainChildCount();
        }

        /// <summary>
        /// index 番目の結合範囲 (0 始まりの列・行、終点を含む)
        /// </summary>
        internal void GetMergeCell(int index, ref int sx, ref int sy, ref int ex, ref int ey)
        {
            // The merge range is read from the element's ref attribute as an A1-style string.
            CT_mergeCell mergeCell = (CT_mergeCell)worksheet.mergeCells.mainNodeList[index];
            int sRel = 0, eRel = 0;
            // A single-cell reference leaves ex and ey at -1, so they are set equal to the start;
            // "B2" gives sx = ex = 1 and sy = ey = 1.
            XlsxShared.A1toXYW(mergeCell.reference.value, ref sx, ref sy, ref ex, ref ey, ref sRel, ref eRel);
            if (ex == -1)
            {
                ex = sx;
            }
            if (ey == -1)
            {
                ey = sy;
            }
        }

        /// <summary>
        /// 範囲を結合する。clear が true なら範囲と重なる結合を外す。
        /// MergeCellAreaCheckMode のときは、結合する範囲と重なる結合も先に外す
        /// </summary>
        internal bool SetMergeCell(int sx, int sy, int ex, int ey, bool clear)
        {
            if (clear || MergeCellAreaCheckMode)
            {
                // Walks backwards so removing an element does not shift the indexes still to be
                // checked.
                for (int i = GetMergeCellCount() - 1; i >= 0; i--)
                {
                    int msx = -1, msy = -1, mex = -1, mey = -1;
                    GetMergeCell(i, ref msx, ref msy, ref mex, ref mey);
                    if (XlsxShared.IntersectRect(sx, sy, ex, ey, msx, msy, mex, mey))
                    {
                        worksheet.mergeCells.RemoveChild(i, 1);
                    }
                }
                if (worksheet.mergeCells != null)
                {
                    worksheet.mergeCells.SetModify();
                    if (worksheet.mergeCells.GetMainChildCount() == 0)
                    {
                        // An empty mergeCells element is removed from the sheet and the field is
                        // set to null, so later code must recreate it.
                        worksheet.RemoveChildNode(worksheet.mergeCells);
                        worksheet.mergeCells = null;
                    }
                }
                // With clear set, only the overlapping merges are removed and no new merge is
                // added.
                if (clear)
                {
                    return true;
                }
            }

            if (worksheet.mergeCells == null)
            {
                worksheet.mergeCells = worksheet.CreateChild<CT_mergeCells>("mergeCells");
            }
            CT_mergeCell newCell = new CT_mergeCell();
            newCell.SetParent(worksheet.mergeCells, "mergeCell");
            // Builds a reference such as "A1:C3"; a one-cell range becomes "A1:A1".
            string reference = new XlsxShared.Cells(sx, sy).GetName() + ":" + new XlsxShared.Cells(ex, ey).GetName();
            SetAttr(newCell, ref newCell.reference, "ref", reference);
            // Without clear or MergeCellAreaCheckMode the new range is added even if it overlaps
            // an existing merge.
            worksheet.mergeCells.mainNodeList.Add(newCell);
            worksheet.mergeCells.SetModify();
            return true;
        }

        //------------------------------------------
        //                  変数名
        //------------------------------------------

        /// <summary>
        /// 変数名 s の定義の先頭位置と数。無ければ false
        /// </summary>
        internal bool GetVarIndexPosition(string s, ref int startPos, ref int varCount)
        {
            // Passes the lookup to the varName object unchanged.
            return varName.GetVarIndexPosition(s, ref startPos, ref varCount);
        }

        internal XlsxVarNameDef GetVarNameDef(int index)
        {
            return varName.GetVarNameDef(index);
        }
    }
}
