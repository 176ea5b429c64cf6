/*
 * Writes cell values and changes cell formats on one worksheet, passing value work to
 * worksheet.sheetData and format lookups to xlsxBookData. Every format setter goes through
 * ChangeXf, which reads each cell's current format number and copies that format's XFKey. It then
 * lets a delegate change one part, asks the book for the matching format number and writes that
 * number back to the cell. OverLine, UnderLine, LeftLine and RightLine cut the rectangle down to
 * one edge. They then call SetBorder, which rebuilds the border from the cell's current one so
 * that sides already set are kept.
 */
using System;
using System.Collections.Generic;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// セルの値と書式 (フォント・塗りつぶし・表示形式・配置・保護・罫線)
    /// </summary>
    internal partial class XlsxSheetData
    {
        //------------------------------------------
        //                   値
        //------------------------------------------

        /// <summary>
        /// 値を書き込む。範囲外の位置なら false
        /// </summary>
        internal bool WriteValue(int sx, int sy, XlsxCellValue cellValue)
        {
            return worksheet.sheetData.WriteValue(sx, sy, cellValue);
        }

        /// <summary>
        /// s が null なら整数 value を、そうでなければ文字列 s を書き込む
        /// </summary>
        internal bool WriteValue(int sx, int sy, int value, string s)
        {
            // For example, WriteValue(0, 0, 5, null) stores the number 5, while WriteValue(0, 0,
            // 5, "5") stores the text "5" and ignores value.
            XlsxCellValue cellValue = new XlsxCellValue();
            if (s == null)
            {
                cellValue.valueType = XlsxCellValueType.Long;
                cellValue.lVal = value;
            }
            else
            {
                cellValue.valueType = XlsxCellValueType.String;
                cellValue.s = s;
            }
            return WriteValue(sx, sy, cellValue);
        }

        /// <summary>
        /// セルの走査を先頭から始める (続きは next で取る)
        /// </summary>
        internal void top()
        {
            // Restarts the scan at position (0, 0); call it before the first next, which continues
            // that scan.
            worksheet.sheetData.start(0, 0);
        }

        /// <summary>
        /// 次のセルを返す。もう無ければ false
        /// </summary>
        internal bool next(ref int sx, ref int sy, ref CT_row row, ref CT_c cell)
        {
            return worksheet.sheetData.next(ref sx, ref sy, ref row, ref cell);
        }

        /// <summary>
        /// 入力済みセルの最終位置。dataOnly は値のあるセルだけ、xOnly は列を全行の最大にする
        /// </summary>
        internal bool GetLastPos(ref int sx, ref int sy, bool dataOnly, bool xOnly)
        {
            return worksheet.sheetData.GetLastPos(ref sx, ref sy, dataOnly, xOnly);
        }

        /// <summary>
        /// (sx, sy) から幅 w、高さ h のセルを取り除く (値も書式も消える)
        /// </summary>
        internal bool BlockClear(int sx, int sy, int w, int h)
        {
            CT_sheetData sheetData = worksheet.sheetData;
            // Rows outside sy to sy + h - 1 are skipped, so with sy = 2 and h = 3 only rows 2, 3
            // and 4 are touched. Columns follow the same rule with sx and w.
            foreach (CT_row row in sheetData.mainNodeList)
            {
                if (row.ry < sy || row.ry >= sy + h)
                {
                    continue;
                }
                // Column numbers are gathered first and removed afterwards, so the row's cell list
                // is not changed while it is being enumerated.
                List<int> removeList = new List<int>();
                foreach (CT_c c in row.mainNodeList)
                {
                    if (c.rx >= sx && c.rx < sx + w)
                    {
                        removeList.Add(c.rx);
                    }
                }
                foreach (int x in removeList)
                {
                    row.RemoveCell(x);
                }
            }
            // The sheet is marked modified and true is returned even when no cell fell in the
            // block.
            sheetData.SetModify();
            return true;
        }

        //------------------------------------------
        //                   書式
        //------------------------------------------

        private delegate void XfChange(XFKey key);

        // セルの書式番号 (セル、行、列の順に探し、無ければ 0)
        private int GetCellXfNo(int x, int y)
        {
            // An existing cell decides the answer by itself, even when it has no format (internals
            // -1 gives 0). The row format, then the column format, apply only to positions with no
            // cell.
            CT_c c = worksheet.sheetData.SelectCell(x, y);
            if (c != null)
            {
                return (c.internals != -1) ? c.internals : 0;
            }
            int xf = worksheet.sheetData.GetRowXfNo(y);
            if (xf < 0)
            {
                xf = GetColXfNo(x);
            }
            return (xf < 0) ? 0 : xf;
        }

        // 範囲の各セルの書式を change で変えた書式に置き換える
        private bool ChangeXf(int sx, int sy, int ex, int ey, XfChange change)
        {
            // An end of -1 collapses the range to its start, so (3, 4, -1, -1) changes only the
            // cell at (3, 4).
            if (ex == -1)
            {
                ex = sx;
            }
            if (ey == -1)
            {
                ey = sy;
            }

            // Maps each old format number to its new one, so each distinct format is looked up in
            // the book once. If all cells of a 100-cell range use format 5, change and SearchXfNo
            // run once and the result is reused for the other 99 cells.
            Dictionary<int, int> done = new Dictionary<int, int>();
            for (int y = sy; y <= ey; y++)
            {
                for (int x = sx; x <= ex; x++)
                {
                    int xf = GetCellXfNo(x, y);
                    int newXf;
                    if (!done.TryGetValue(xf, out newXf))
                    {
                        // When no format is stored under xf, the change starts from a default
                        // XFKey.
                        XFKey key = new XFKey();
                        CT_xf ctXf = xlsxBookData.GetXf(xf);
                        if (ctXf != null)
                        {
                            ctXf.xfKey.CopyTo(ref key);
                        }
                        change(key);
                        newXf = xlsxBookData.SearchXfNo(key);
                        done.Add(xf, newXf);
                    }
                    // A negative number from SearchXfNo stops the whole call with false. Cells
                    // already written earlier in the loop keep their new format.
                    if (newXf < 0)
                    {
                        return false;
                    }

                    // The value has type XFNO and carries only the new format number.
                    XlsxCellValue cellValue = new XlsxCellValue();
                    cellValue.valueType = XlsxCellValueType.XFNO;
                    cellValue.xfno = newXf;
                    if (!WriteValue(x, y, cellValue))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 範囲のセルのフォントを fontKey にする
        /// </summary>
        internal bool SetFont(int sx, int sy, int ex, int ey, FontKey fontKey)
        {
            // The font number is looked up once for the whole range. A negative result returns
            // false before any cell is touched, and SetFill and SetNumFmt work the same way.
            int fontId = xlsxBookData.SearchFontNo(fontKey);
            if (fontId < 0)
            {
                return false;
            }
            return ChangeXf(sx, sy, ex, ey, delegate(XFKey key)
            {
                // ApplyFlags records which parts of the format are set; the setters here use 1 for
                // number format, 2 font, 4 fill, 8 border, 16 alignment and 32 protection.
                key.fontId = fontId;
                key.ApplyFlags |= 2;
            });
        }

        /// <summary>
        /// 範囲のセルの塗りつぶしを fillKey にする
        /// </summary>
        internal bool SetFill(int sx, int sy, int ex, int ey, FillKey fillKey)
        {
            int fillId = xlsxBookData.SearchFillNo(fillKey);
            if (fillId < 0)
            {
                return false;
            }
            return ChangeXf(sx, sy, ex, ey, delegate(XFKey key)
            {
                key.fillId = fillId;
                key.ApplyFlags |= 4;
            });
        }

        /// <summary>
        /// 範囲のセルの表示形式を numFmtKey にする
        /// </summary>
        internal bool SetNumFmt(int sx, int sy, int ex, int ey, NumFmtKey numFmtKey)
        {
            int numFmtId = xlsxBookData.SearchNumFmtNo(numFmtKey);
            if (numFmtId < 0)
            {
                return false;
            }
            return ChangeXf(sx, sy, ex, ey, delegate(XFKey key)
            {
                key.numFmtId = numFmtId;
                key.ApplyFlags |= 1;
            });
        }

        /// <summary>
        /// 範囲のセルの配置を alignmentKey にする
        /// </summary>
        internal bool SetAlignment(int sx, int sy, int ex, int ey, AlignmentKey alignmentKey)
        {
            return ChangeXf(sx, sy, ex, ey, delegate(XFKey key)
            {
                // A new AlignmentKey is made for the format key and filled with CopyTo, rather
                // than pointing the key at the caller's alignmentKey; SetProtection does the same.
                key.alignmentKey = new AlignmentKey();
                alignmentKey.CopyTo(ref key.alignmentKey);
                key.ApplyFlags |= 16;
            });
        }

        /// <summary>
        /// 範囲のセルの保護を protectionKey にする
        /// </summary>
        internal bool SetProtection(int sx, int sy, int ex, int ey, ProtectionKey protectionKey)
        {
            return ChangeXf(sx, sy, ex, ey, delegate(XFKey key)
            {
                key.protectionKey = new ProtectionKey();
                protectionKey.CopyTo(ref key.protectionKey);
                key.ApplyFlags |= 32;
            });
        }

        //------------------------------------------
        //                   罫線
        //------------------------------------------

        // 範囲のセルの罫線 side (0 左, 1 右, 2 上, 3 下, 4 斜め) を borderDefine にする。
        // 斜め線では diagonal (1 左上から, 2 右上から) を加える
        private bool SetBorder(int sx, int sy, int ex, int ey, BorderDefine borderDefine, int side, int diagonal)
        {
            return ChangeXf(sx, sy, ex, ey, delegate(XFKey key)
            {
                BorderKey borderKey = new BorderKey();
                // The format's current border is the starting point, so drawing a bottom line
                // keeps any left, right or top line already there. A format with no border starts
                // from an empty BorderKey.
                CT_border border = xlsxBookData.GetBorder(key.borderId);
                if (border != null)
                {
                    border.borderKey.CopyTo(ref borderKey);
                }
                // Only the given side is replaced, and diagonal bits are ORed in. A cell that
                // already has mode 1 and then gets mode 2 ends with both (value 3).
                borderKey.pos[side] = new BorderDefine();
                borderDefine.CopyTo(ref borderKey.pos[side]);
                borderKey.diagonal |= diagonal;
                key.borderId = xlsxBookData.SearchBorderNo(borderKey);
                key.ApplyFlags |= 8;
            });
        }

        /// <summary>
        /// 範囲の上辺に線を引く
        /// </summary>
        internal bool OverLine(int sx, int sy, int ex, int ey, BorderDefine borderDefine)
        {
            // The range is cut to its first row, so OverLine(1, 1, 3, 4, d) sets the top side of
            // cells (1, 1) to (3, 1) only. UnderLine, LeftLine and RightLine do the same with the
            // last row, the first column and the last column.
            return SetBorder(sx, sy, ex, sy, borderDefine, 2, 0);
        }

        /// <summary>
        /// 範囲の下辺に線を引く
        /// </summary>
        internal bool UnderLine(int sx, int sy, int ex, int ey, BorderDefine borderDefine)
        {
            return SetBorder(sx, ey, ex, ey, borderDefine, 3, 0);
        }

        /// <summary>
        /// 範囲の左辺に線を引く
        /// </summary>
        internal bool LeftLine(int sx, int sy, int ex, int ey, BorderDefine borderDefine)
        {
            return SetBorder(sx, sy, sx, ey, borderDefine, 0, 0);
        }

        /// <summary>
        /// 範囲の右辺に線を引く
        /// </summary>
        internal bool RightLine(int sx, int sy, int ex, int ey, BorderDefine borderDefine)
        {
            return SetBorder(ex, sy, ex, ey, borderDefine, 1, 0);
        }

        /// <summary>
        /// 範囲を線で囲む
        /// </summary>
        internal bool BoxLine(int sx, int sy, int ex, int ey, BorderDefine borderDefine)
        {
            // The four edges are applied in order, and && stops at the first failure, leaving
            // edges already drawn in place.
            return OverLine(sx, sy, ex, ey, borderDefine)
                && UnderLine(sx, sy, ex, ey, borderDefine)
                && LeftLine(sx, sy, ex, ey, borderDefine)
                && RightLine(sx, sy, ex, ey, borderDefine);
        }

        /// <summary>
        /// 範囲の全セルを格子の線で囲む
        /// </summary>
        internal bool LtcLine(int sx, int sy, int ex, int ey, BorderDefine borderDefine)
        {
            // Here every cell gets all four sides, so inner lines are drawn as well as the
            // outline. On a 2 by 2 range, each shared edge is set on both neighbouring cells.
            return SetBorder(sx, sy, ex, ey, borderDefine, 0, 0)
                && SetBorder(sx, sy, ex, ey, borderDefine, 1, 0)
                && SetBorder(sx, sy, ex, ey, borderDefine, 2, 0)
                && SetBorder(sx, sy, ex, ey, borderDefine, 3, 0);
        }

        /// <summary>
        /// 範囲の全セルに斜め線を引く。mode 1 は左上から右下、2 は右上から左下
        /// </summary>
        internal bool DiagLine(int sx, int sy, int ex, int ey, BorderDefine borderDefine, int mode)
        {
            // Side 4 holds the line definition and mode goes into the diagonal bits, so mode 0
            // sets the line without adding a direction.
            return SetBorder(sx, sy, ex, ey, borderDefine, 4, mode);
        }
    }
}
