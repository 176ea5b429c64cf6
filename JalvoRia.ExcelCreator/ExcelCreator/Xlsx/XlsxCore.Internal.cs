/*
 * Internal helpers for XlsxCore that edit the open book held in xlsxBookInfo. SetCellStyle reads
 * the style record of a range's first cell, copies the font, fill, alignment or protection part,
 * changes one attribute and passes the copy to the sheet data for the whole range. WriteLine and
 * WriteBox walk the cell spec in cellString one segment at a time, either as an explicit range or
 * as a variable name expanded to its recorded offsets, and draw borders, leaving the outcome in
 * errorNo through SetError. Packed int arguments are decoded by small bit helpers, and GetColor
 * turns a stored color definition back into RGB through theme, direct RGB or palette lookups.
 * CreateBook and ReadBook build a fresh zip and book model while holding the shared mutex, and
 * release it on every exit once it has been taken.
 */
using ExcelCreatorXLSX = JalvoRia.Xlsx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.XPath;
using System.Drawing;
using System.Drawing.Imaging;

namespace JalvoRia.ExcelCreator.Xlsx
{
    public partial class XlsxCore : IDisposable
    {

        #region 内部処理用

        /// <summary>
        /// Returns false only when the start cell's font or fill entry cannot be found. Any other
        /// style value, handled or not, returns true. The caller's value arrives in s (names and
        /// format codes), dbl (font size) or val (packed colors, flags and enum values). Only the
        /// style of the start cell (sx, sy) is read. Its copy, with one change, is then applied to
        /// every cell of the range.
        /// </summary>
        private bool SetCellStyle(ExcelCreatorXLSX.XlsxSheetData sheetData, int sx, int sy, int ex, int ey, CellStyles cellStyles, string s, double dbl, int val, ExcelCreatorXLSX.XFKey xfKey = null)
        {
            // 終了位置が設定されていないときは開始位置と一致させる
            
            if (ex == -1) ex = sx;
            // An end of -1 means a single cell. For example, sx=3, sy=5, ex=-1, ey=-1 becomes the
            // range 3..3 by 5..5.
            if (ey == -1) ey = sy;

            ExcelCreatorXLSX.FontKey fontKey = null;
            ExcelCreatorXLSX.FillKey fillKey = null;
            ExcelCreatorXLSX.AlignmentKey alignmentKey = null;
            ExcelCreatorXLSX.ProtectionKey protectionKey = null;

            // どのフォーマットで使用しているか

            int internals = 0;
            // A cell that does not exist yet, or one whose internals is -1, keeps internals at 0,
            // so the book's first xf record is used as the base style.
            ExcelCreatorXLSX.CT_c cellSt = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(sx,sy);
            if (cellSt != null)
            {
                if (cellSt.internals != -1) internals = cellSt.internals;
            }

            // ctXF may be null. The branches below then fall back to font 0 and fill 0, and to
            // empty alignment and protection keys.
            ExcelCreatorXLSX.CT_xf ctXF = xlsxBookInfo.xlsxBookData.GetXf(internals);

            // 属性内容の取得（参照属性は更新される可能性があるためコピーを残す）

            if (cellStyles >= CellStyles.FontName && cellStyles <= CellStyles.FontULine)
            {
                // These range checks depend on the declaration order of CellStyles: every member
                // from FontName to FontULine is treated as a font attribute.
                int internalsFont = (ctXF != null) ? ctXF.xfKey.fontId : 0;
                ExcelCreatorXLSX.CT_font ctFont = xlsxBookInfo.xlsxBookData.GetFont(internalsFont);
                if (ctFont == null)
                    return false;

                fontKey = new ExcelCreatorXLSX.FontKey();
                // The key is copied into a new object before it is edited, so the font entry that
                // other cells still point to is not changed in place.
                ctFont.fontKey.CopyTo(ref fontKey);
                // The scheme attribute is set to -1 on the copy before the requested change is
                // made.
                fontKey.attr.scheme = -1;
            }

            if (cellStyles >= CellStyles.Pattern && cellStyles <= CellStyles.BackColor)
            {
                int internalsFill = (ctXF != null) ? ctXF.xfKey.fillId : 0;
                ExcelCreatorXLSX.CT_fill ctFill = xlsxBookInfo.xlsxBookData.GetFill(internalsFill);
                if (ctFill == null)
                    return false;

                fillKey = new ExcelCreatorXLSX.FillKey();
                ctFill.fillKey.CopyTo(ref fillKey);
            }

            if (cellStyles >= CellStyles.HorizontalAlignment && cellStyles <= CellStyles.ShrinkToFit)
            {

                // When the xf record has no alignment, the new key starts from default values, so
                // only the attribute set below carries a value.
                alignmentKey = new ExcelCreatorXLSX.AlignmentKey();
                if (ctXF != null && ctXF.xfKey.alignmentKey != null)
                {
                    ctXF.xfKey.alignmentKey.CopyTo(ref alignmentKey);
                }
            }

            if (cellStyles == CellStyles.Locked)
            {
                protectionKey = new ExcelCreatorXLSX.ProtectionKey();
                // Bit 32 of ApplyFlags decides whether the existing protection settings are
                // carried over. Without it, a default key is used.
                if (ctXF != null && (ctXF.xfKey.ApplyFlags & 32) != 0)
                {
                    ctXF.xfKey.protectionKey.CopyTo(ref protectionKey);
                }
            }

            ExcelCreatorXLSX.ColorDefine colorDefine = null;

            // スタイル処理

            switch (cellStyles)
            {
                case CellStyles.FontName:
                    fontKey.name = s;
                    xlsxBookInfo.xlsxSheetData.SetFont(sx, sy, ex, ey, fontKey);
                    break;

                case CellStyles.FontPoint:
                    fontKey.attr.sz = dbl;
                    xlsxBookInfo.xlsxSheetData.SetFont(sx, sy, ex, ey, fontKey);
                    break;

                case CellStyles.FontColor:
                    colorDefine = new ExcelCreatorXLSX.ColorDefine();
                    // A value whose top byte is 0x70 is a palette index. For example, 0x70000005
                    // gives index 5 and becomes an indexed color, and index 0 becomes automatic.
                    // Any other value is stored as a raw RGB value.
                    if (IsIndex(val))
                    {
                        uint colVal = GetColorPal(val);
                        if (colVal == 0)
                            colorDefine.Set_auto(colVal);
                        else
                            colorDefine.Set_indexed(colVal);
                    }
                    else colorDefine.Set_rgb((uint)val);

                    fontKey.attr.col = colorDefine;
                    xlsxBookInfo.xlsxSheetData.SetFont(sx, sy, ex, ey, fontKey);
                    break;

                case CellStyles.FontStyle:

                    // val is a set of bit flags. 0 clears bold, italic, strike and vertical
                    // alignment together. Otherwise, only the flagged attributes are set and the
                    // rest keep their current values. Bold, italic and strike receive val itself,
                    // which is nonzero, rather than 1.
                    if (val == 0)
                    {
                        fontKey.attr.b = 0;
                        fontKey.attr.i = 0;
                        fontKey.attr.strike = 0;
                        fontKey.attr.vertAlign = 0;
                    }
                    else
                    {
                        if ((val & 1) != 0) fontKey.attr.b = val;
                        if ((val & 2) != 0) fontKey.attr.i = val;
                        if ((val & 4) != 0) fontKey.attr.strike = val;
                        if ((val & 8) != 0)
                            fontKey.attr.vertAlign = ExcelCreatorXLSX.ST_VerticalAlignRun.GetIndex("superscript");
                        // The subscript test comes after the superscript test, so when both bits
                        // are present the result is subscript.
                        if ((val & DC_PAPERNAMES) != 0)
                            fontKey.attr.vertAlign = ExcelCreatorXLSX.ST_VerticalAlignRun.GetIndex("subscript");
                    }

                    xlsxBookInfo.xlsxSheetData.SetFont(sx, sy, ex, ey, fontKey);
                    break;

                case CellStyles.FontULine:
                    fontKey.attr.u = val;
                    xlsxBookInfo.xlsxSheetData.SetFont(sx, sy, ex, ey, fontKey);
                    break;

                case CellStyles.Format:
                    // A new number format key is built that holds only the format code. Nothing
                    // from the cell's current number format is copied.
                    ExcelCreatorXLSX.NumFmtKey numFmt = new ExcelCreatorXLSX.NumFmtKey();
                    numFmt.formatCode = s;
                    xlsxBookInfo.xlsxSheetData.SetNumFmt(sx, sy, ex, ey, numFmt);
                    break;

                case CellStyles.Pattern:
                    // The pattern number sits in bits 24 to 30 of val. Any result outside 1..19,
                    // including 0, falls back to 1.
                    int pattern = GetPattern(val);
                    if (pattern < 1 || pattern > 19) pattern = 1;

                    if (pattern != fillKey.attr.patternType)
                    {
                        // When the fill switches into or out of pattern 2, the foreground and
                        // background colors swap places. This keeps each color in the slot that
                        // ForeColor and BackColor read for the new pattern.
                        if (pattern == 2 || fillKey.attr.patternType == 2)
                        {
                            colorDefine = fillKey.attr.fgcol;
                            fillKey.attr.fgcol = fillKey.attr.bgcol;
                            fillKey.attr.bgcol = colorDefine;
                        }
                    }

                    fillKey.attr.patternType = pattern;

                    // Under pattern 2, a missing color or a zero RGB value gets a default: index
                    // 65 for the foreground and 64 for the background. Under any other pattern,
                    // those two indexes are marked invalid so that they are not written out.
                    if (fillKey.attr.patternType == 2)
                    {
                        if (fillKey.attr.fgcol.validFlgs == 0 || fillKey.attr.fgcol.rgb == 0)
                            fillKey.attr.fgcol.Set_indexed(65);
                        if (fillKey.attr.bgcol.validFlgs == 0 || fillKey.attr.bgcol.rgb == 0)
                            fillKey.attr.bgcol.Set_indexed(64);
                    }
                    else
                    {
                        if (fillKey.attr.fgcol.indexed == 64 || fillKey.attr.fgcol.indexed == 65)
                        {
                            fillKey.attr.fgcol.validFlgs = 0;
                        }
                        if (fillKey.attr.bgcol.indexed == 64 || fillKey.attr.bgcol.indexed == 65)
                        {
                            fillKey.attr.bgcol.validFlgs = 0;
                        }
                    }
                    xlsxBookInfo.xlsxSheetData.SetFill(sx, sy, ex, ey, fillKey);
                    break;

                case CellStyles.ForeColor:

                    // With pattern type 1, the fore color is ignored and nothing is written, but
                    // the method still returns true.
                    if (fillKey.attr.patternType != 1)
                    {
                        colorDefine = new ExcelCreatorXLSX.ColorDefine();
                        if (IsIndex(val))
                        {
                            uint colVal = GetColorPal(val);
                            // A palette index of 0 here becomes automatic with argument 1, while
                            // the font color branch passes 0.
                            if (colVal == 0)
                                colorDefine.Set_auto(1);
                            else
                                colorDefine.Set_indexed(colVal);
                        }
                        else colorDefine.Set_rgb((uint)val);
                        // Under pattern 2, the fore color is stored in bgcol, which matches the
                        // slot swap made in the Pattern branch.
                        if (fillKey.attr.patternType == 2)
                            fillKey.attr.bgcol = colorDefine;
                        else
                            fillKey.attr.fgcol = colorDefine;

                        xlsxBookInfo.xlsxSheetData.SetFill(sx, sy, ex, ey, fillKey);
                    }
                    break;

                case CellStyles.BackColor:

                    colorDefine = new ExcelCreatorXLSX.ColorDefine();
                    if (IsIndex(val))
                    {
                        uint colVal = GetColorPal(val);
                        if (colVal == 0)
                            colorDefine.Set_auto(1);
                        else
                            colorDefine.Set_indexed(colVal);
                    }
                    else colorDefine.Set_rgb((uint)val);

                    // For pattern types 0 to 2, a fill that is not pattern 2 is switched to solid,
                    // and its old foreground moves to the background. The new color then becomes
                    // the foreground. For any higher pattern, only the background changes.
                    if (fillKey.attr.patternType <= 2)
                    {
                        if (fillKey.attr.patternType != 2)
                        {
                            fillKey.attr.patternType = ExcelCreatorXLSX.ST_PatternType.GetIndex("solid");
                            fillKey.attr.bgcol = fillKey.attr.fgcol;
                        }

                        fillKey.attr.fgcol = colorDefine;

                        // GetColorPal is applied to val whether or not val is a palette index. An
                        // RGB value of 0 therefore also resets the background to index 64, just as
                        // palette index 0 does.
                        if (fillKey.attr.bgcol.validFlgs == 0 || GetColorPal(val) == 0)
                            fillKey.attr.bgcol.Set_indexed(64);
                    }
                    else
                        fillKey.attr.bgcol = colorDefine;

                    xlsxBookInfo.xlsxSheetData.SetFill(sx, sy, ex, ey, fillKey);
                    break;

                case CellStyles.HorizontalAlignment:
                    // Values of 20 and above select an alignment enum index of val-20+1, so 20
                    // gives 1 and 22 gives 3. Values below 20 mean left alignment with an indent
                    // of val, so 3 gives left alignment with an indent of 3.
                    if (val >= 20)
                    {
                        alignmentKey.horizontal = val - 20 + 1;
                    }
                    else
                    {
                        alignmentKey.horizontal = ExcelCreatorXLSX.ST_HorizontalAlignment.GetIndex("left");
                        alignmentKey.indent = val;
                    }

                    xlsxBookInfo.xlsxSheetData.SetAlignment(sx, sy, ex, ey, alignmentKey);
                    break;

                case CellStyles.VerticalAlignment:
                    alignmentKey.vertical = val;
                    xlsxBookInfo.xlsxSheetData.SetAlignment(sx, sy, ex, ey, alignmentKey);
                    break;

                case CellStyles.Orientation:
                    switch (val)
                    {
                        case (int)Orientation.VERZERO:
                            alignmentKey.textRotation = 0;
                            break;
                        case (int)Orientation.VERUP90:
                            // The VERUP90 case stores the constant _MAX_FORMAT rather than a
                            // literal angle.
                            alignmentKey.textRotation = _MAX_FORMAT;
                            break;
                        case (int)Orientation.VERDOWN90:
                            alignmentKey.textRotation = 90;
                            break;
                        case (int)Orientation.VER180:
                            alignmentKey.textRotation = 180;
                            break;
                        default:
                            // Values below -90, from 91 to 99, or above 103 become 0. The values
                            // 100 to 103 pass through unchanged. A negative angle becomes
                            // |val-90|, so -45 gives 135 and -90 gives 180.
                            if (val < -90 || (val > 90 && val < 100) || val > 103) val = 0;
                            if (val < 0) val = Math.Abs(val - 90);
                            alignmentKey.textRotation = val;
                            break;
                    }

                    xlsxBookInfo.xlsxSheetData.SetAlignment(sx, sy, ex, ey, alignmentKey);
                    break;

                case CellStyles.WrapText:
                    alignmentKey.wrapText = (val != 0) ? 1 : 0;
                    xlsxBookInfo.xlsxSheetData.SetAlignment(sx, sy, ex, ey, alignmentKey);
                    break;

                case CellStyles.ShrinkToFit:
                    alignmentKey.shrinkToFit = (val != 0) ? 1 : 0;
                    xlsxBookInfo.xlsxSheetData.SetAlignment(sx, sy, ex, ey, alignmentKey);
                    break;

                case CellStyles.Locked:
                    // valid=1 marks the protection entry as present, so the locked flag is written
                    // even when it is 0.
                    protectionKey.locked = (val != 0) ? 1 : 0;
                    protectionKey.valid = 1;
                    xlsxBookInfo.xlsxSheetData.SetProtection(sx, sy, ex, ey, protectionKey);
                    break;

            }

            return true;

        }

        /// <summary>
        /// Draws one border side or diagonal on every cell spec in cellString. CellToPosition
        /// returns the start column and row in X and Y and the end column and row in Width and
        /// Height, and puts any remaining spec into cellEnd. The loop repeats until nothing remains
        /// or an error is recorded. Segments processed before a failure keep their borders.
        /// </summary>
        private void WriteLine(CellStyles cellStyles, BorderStyle borderStyle, int borderColor)
        {
            if (IsValid() == false) return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.InvalidSheetData);
                return;
            }

            string cell = cellString;
            string cellEnd = "";
            string posVarName = "";
            ErrorNo errNo = ErrorNo.NoError;
            bool rtn = false;

            ExcelCreatorXLSX.BorderDefine borderDefine = new ExcelCreatorXLSX.BorderDefine();
            if (IsIndex(borderColor))
            {
                uint colVal = GetColorPal(borderColor);
                if (colVal == 0)
                    borderDefine.col.Set_auto(colVal);
                else
                    borderDefine.col.Set_indexed(colVal);
            }
            else borderDefine.col.Set_rgb((uint)borderColor);
            // The line type is the top byte of the border style plus one. For example, a style
            // whose top byte is 1 gives styleNo 2.
            borderDefine.styleNo = GetLineType((int)borderStyle) + 1;

            do
            {
                if (!string.IsNullOrEmpty(cellEnd)) cell = cellEnd;

                Rectangle cellPos = CellToPosition(xlsxBookInfo.xlsxBookData, cell, ref cellEnd, ref posVarName);

                // An end coordinate of -1 means a single cell, so the end is set equal to the
                // start.
                if (cellPos.Height == -1) cellPos.Height = cellPos.Y;
                if (cellPos.Width == -1) cellPos.Width = cellPos.X;

                if (!string.IsNullOrEmpty(posVarName))
                {
                    int varIndex = -1;
                    int varCount = -1;

                    // For a variable name, this returns the index of its first definition and the
                    // number of its definitions. Each definition's offset is added to the
                    // segment's start cell.
                    rtn = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(posVarName, ref varIndex, ref varCount);

                    if (rtn)
                    {
                        for (int v = 0; v < varCount; v++)
                        {
                            ExcelCreatorXLSX.XlsxVarNameDef varDef;

                            varDef = xlsxBookInfo.xlsxSheetData.GetVarNameDef(varIndex + v);

                            // Definitions bound to a text box, that is with a nonzero txtBoxId and
                            // a txBody, are skipped. Only cell-based positions receive borders.
                            if (varDef.txtBoxId == 0 || varDef.txBody == null)
                            {
                                int sx = cellPos.X + varDef.sx;
                                int sy = cellPos.Y + varDef.sy;
                            
                                switch (cellStyles)
                                {
                                    // 罫線
                                    case CellStyles.LineLeft:
                                        rtn = xlsxBookInfo.xlsxSheetData.LeftLine(sx, sy, sx, sy, borderDefine);
                                        break;
                                    case CellStyles.LineTop:
                                        rtn = xlsxBookInfo.xlsxSheetData.OverLine(sx, sy, sx, sy, borderDefine);
                                        break;
                                    case CellStyles.LineRight:
                                        rtn = xlsxBookInfo.xlsxSheetData.RightLine(sx, sy, sx, sy, borderDefine);
                                        break;
                                    case CellStyles.LineBottom:
                                        rtn = xlsxBookInfo.xlsxSheetData.UnderLine(sx, sy, sx, sy, borderDefine);
                                        break;
                                    case CellStyles.LineRightUp:
                                        // The last argument picks the diagonal direction: 2 for
                                        // the rising line and 1 for the falling line.
                                        rtn = xlsxBookInfo.xlsxSheetData.DiagLine(sx, sy, sx, sy, borderDefine, 2);
                                        break;
                                    case CellStyles.LineLeftUp:
                                        rtn = xlsxBookInfo.xlsxSheetData.DiagLine(sx, sy, sx, sy, borderDefine, 1);
                                        break;
                                }

                                // The first failed draw stops the remaining definitions. If the
                                // variable has no definitions, rtn keeps the result of the lookup.
                                if (!rtn) break;
                            }
                        }
                    }

                    if (!rtn) errNo = ErrorNo.InvalidVarFunc;
                    // The name is cleared so that the next pass of the loop starts with an empty
                    // name, as the first pass does.
                    posVarName = "";
                }
                else
                {
                    // A position that is out of range sets InvalidPath and returns at once.
                    // Borders already drawn by earlier segments stay in place.
                    if (cellPos.X == -1 || cellPos.Y == -1 || cellPos.X > _MAX_COLUMN || cellPos.Y > _MAX_ROW)
                    {
                        SetError(ErrorNo.InvalidPath);
                        return;
                    }

                    switch (cellStyles)
                    {
                        case CellStyles.LineLeft:
                            rtn = xlsxBookInfo.xlsxSheetData.LeftLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine);
                            break;
                        case CellStyles.LineTop:
                            rtn = xlsxBookInfo.xlsxSheetData.OverLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine);
                            break;
                        case CellStyles.LineRight:
                            rtn = xlsxBookInfo.xlsxSheetData.RightLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine);
                            break;
                        case CellStyles.LineBottom:
                            rtn = xlsxBookInfo.xlsxSheetData.UnderLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine);
                            break;
                        case CellStyles.LineRightUp:
                            rtn = xlsxBookInfo.xlsxSheetData.DiagLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine, 2);
                            break;
                        case CellStyles.LineLeftUp:
                            rtn = xlsxBookInfo.xlsxSheetData.DiagLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine, 1);
                            break;
                    }

                    if (!rtn) errNo = ErrorNo.InvalidVarFuncPos;
                }

            } while (!string.IsNullOrEmpty(cellEnd) && errNo == ErrorNo.NoError);

            // This always runs after the loop. When every segment succeeded, it writes NoError and
            // so overwrites any earlier error code.
            SetError(errNo);

        }

        /// <summary>
        /// Works like WriteLine, but boxType chooses the sides to draw. Any box type not listed in
        /// the switch falls to the default case, which draws all four sides of the range through
        /// BoxLine.
        /// </summary>
        private void WriteBox(BorderStyle borderStyle, BoxType boxType, int borderColor)
        {
            if (IsValid() == false) return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.InvalidSheetData);
                return;
            }

            string cell = cellString;
            string cellEnd = "";
            string posVarName = "";
            ErrorNo errNo = ErrorNo.NoError;
            bool rtn = false;

            ExcelCreatorXLSX.BorderDefine borderDefine = new ExcelCreatorXLSX.BorderDefine();
            if (IsIndex(borderColor))
            {
                uint colVal = GetColorPal(borderColor);
                if (colVal == 0)
                    borderDefine.col.Set_auto(colVal);
                else
                    borderDefine.col.Set_indexed(colVal);
            }
            else
                borderDefine.col.Set_rgb((uint)borderColor);
            borderDefine.styleNo = GetLineType((int)borderStyle) + 1;
            
            do
            {
                if (!string.IsNullOrEmpty(cellEnd)) cell = cellEnd;

                Rectangle cellPos = CellToPosition(xlsxBookInfo.xlsxBookData, cell, ref cellEnd, ref posVarName);

                // In this method, the -1 end values are filled in only on the explicit-range path.
                // The variable path uses only X and Y plus each definition's offset.
                if (!string.IsNullOrEmpty(posVarName))
                {
                    int varIndex = -1;
                    int varCount = -1;

                    rtn = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(posVarName, ref varIndex, ref varCount);

                    if (rtn)
                    {
                        for (int v = 0; v < varCount; v++)
                        {
                            ExcelCreatorXLSX.XlsxVarNameDef varDef;

                            varDef = xlsxBookInfo.xlsxSheetData.GetVarNameDef(varIndex + v);

                            if (varDef.txtBoxId == 0 || varDef.txBody == null)
                            {
                                int sx = cellPos.X + varDef.sx;
                                int sy = cellPos.Y + varDef.sy;
                            
                                switch (boxType)
                                {
                                    case BoxType.LeftTopCorner:
                                        rtn = xlsxBookInfo.xlsxSheetData.LtcLine(sx, sy, sx, sy, borderDefine);
                                        break;
                                    case BoxType.OverBar:
                                        rtn = xlsxBookInfo.xlsxSheetData.OverLine(sx, sy, sx, sy, borderDefine);
                                        break;
                                    case BoxType.UnderBar:
                                        rtn = xlsxBookInfo.xlsxSheetData.UnderLine(sx, sy, sx, sy, borderDefine);
                                        break;
                                    case BoxType.LeftBar:
                                        rtn = xlsxBookInfo.xlsxSheetData.LeftLine(sx, sy, sx, sy, borderDefine);
                                        break;
                                    case BoxType.RightBar:
                                        rtn = xlsxBookInfo.xlsxSheetData.RightLine(sx, sy, sx, sy, borderDefine);
                                        break;
                                    default:
                                        rtn = xlsxBookInfo.xlsxSheetData.BoxLine(sx, sy, sx, sy, borderDefine);
                                        break;
                                }

                                // Stops at the first definition that fails to draw, as in
                                // WriteLine.
                                if (!rtn) break;
                            }
                        }
                    }

                    if (!rtn) errNo = ErrorNo.InvalidVarFunc;
                    posVarName = "";
                }
                else
                {
                    // An end of -1 collapses the range to the start cell before the bounds check
                    // runs.
                    if (cellPos.Height == -1) cellPos.Height = cellPos.Y;
                    if (cellPos.Width == -1) cellPos.Width = cellPos.X;

                    if (cellPos.X == -1 || cellPos.Y == -1 || cellPos.X > _MAX_COLUMN || cellPos.Y > _MAX_ROW)
                    {
                        SetError(ErrorNo.InvalidPath);
                        return;
                    }

                    switch (boxType)
                    {
                        case BoxType.LeftTopCorner:
                            rtn = xlsxBookInfo.xlsxSheetData.LtcLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine);
                            break;
                        case BoxType.OverBar:
                            rtn = xlsxBookInfo.xlsxSheetData.OverLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine);
                            break;
                        case BoxType.UnderBar:
                            rtn = xlsxBookInfo.xlsxSheetData.UnderLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine);
                            break;
                        case BoxType.LeftBar:
                            rtn = xlsxBookInfo.xlsxSheetData.LeftLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine);
                            break;
                        case BoxType.RightBar:
                            rtn = xlsxBookInfo.xlsxSheetData.RightLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine);
                            break;
                        default:
                            rtn = xlsxBookInfo.xlsxSheetData.BoxLine(cellPos.X, cellPos.Y, cellPos.Width, cellPos.Height, borderDefine);
                            break;
                    }

                    if (!rtn) errNo = ErrorNo.InvalidVarFuncPos;
                }

            } while (!string.IsNullOrEmpty(cellEnd) && errNo == ErrorNo.NoError);

            // Records the final state, with NoError on success as in WriteLine.
            SetError(errNo);

        }

        /// <summary>
        /// The arithmetic shift returns the top byte of the border style, so 0x02000000 gives 2. A
        /// value with the sign bit set gives a negative result.
        /// </summary>
        private int GetLineType(int val)
        {
            return (val >> 24);
        }

        /// <summary>
        /// Keeps the low 24 bits, which hold either an RGB value or a palette index. For example,
        /// 0x70000005 gives 5.
        /// </summary>
        public uint GetColorPal(int val)
        {
            return (uint)(val & 0xffffff);
        }

        /// <summary>
        /// Takes bits 24 to 30. The 0x7F mask keeps the result non-negative even when the sign bit
        /// is set, so 0x05000000 gives 5.
        /// </summary>
        private int GetPattern(int val)
        {
            return ((val >> 24) & 0x7F);
        }

        /// <summary>
        /// A value counts as a palette index only when its top byte is exactly 0x70. Because the
        /// shift is arithmetic, a negative int never matches.
        /// </summary>
        public bool IsIndex(int val)
        {
            return ((val >> 24) == 0x70);
        }

        /// <summary>
        /// The validFlgs bits are checked in priority order: theme (8 or 16), then direct RGB (4),
        /// then indexed (1), then automatic (2). Automatic, and a definition with no flags at all,
        /// both fall back to palette 65 for a foreground and 64 for a background.
        /// </summary>
        private uint GetColor(ExcelCreatorXLSX.ColorDefine colorDefine, bool isFG)
        {
            if ((colorDefine.validFlgs & 8) != 0 ||
                (colorDefine.validFlgs & 16) != 0)
            {
                int color = GetThemeSchemeColorFromThemeNo((int)colorDefine.theme);

                // A positive tint reaches GetSchemeColor in its lumOff position and lightens the
                // theme color. A negative tint reaches it as 100000 minus the scaled magnitude in
                // its lumMod position, and darkens the color by that fraction.
                if (colorDefine.tint != 0)
                {
                    int lumMod = ((colorDefine.tint > 0) ? Tools.Round9((int)(colorDefine.tint * 1000), 10) * 1000 : 0);
                    int lumOff = ((colorDefine.tint < 0) ? Tools.Round9((int)(colorDefine.tint * -1000), 10) * 1000 : 0);
                    if (lumOff == 0)
                        lumOff = 100000 - lumMod;
                    else
                        lumOff = 100000 - lumOff;

                    return GetSchemeColor(Tools.GetColorRGB(color), lumOff, lumMod);
                }

                // When there is no tint, the theme value is read as red in bits 16 to 23, green in
                // 8 to 15 and blue in 0 to 7.
                byte r = (byte)((color >> 16) & 0xff);
                byte g = (byte)((color >> 8) & 0xff);
                byte b = (byte)((color) & 0xff);
                return Tools.RGB(r, g, b);
            }

            if ((colorDefine.validFlgs & 4) != 0)
            {
                byte r = (byte)((colorDefine.rgb >> 16) & 0xff);
                byte g = (byte)((colorDefine.rgb >> 8) & 0xff);
                byte b = (byte)((colorDefine.rgb) & 0xff);
                return Tools.RGB(r, g, b);
            }

            if ((colorDefine.validFlgs & 1) != 0)
            {
                // An indexed value of 0 is read as palette index 64.
                return GetPalette((int)((colorDefine.indexed != 0) ? colorDefine.indexed : 64));
            }

            if ((colorDefine.validFlgs & 2) != 0)
            {
                return GetPalette((isFG) ? 65 : 64);
            }

            return GetPalette((isFG) ? 65 : 64);

        }

        private int GetThemeSchemeColorFromThemeNo(int themeNo)
        {
            if (themeNo < 0)
            {
                return -1;
            }
            // Theme numbers are one lower than scheme color indexes, so theme 0 reads index 1 and
            // theme 12 reads index 13.
            int index = themeNo + 1;
            return GetThemeSchemeColorFromIndex(index);
        }

        private int GetThemeSchemeColorFromIndex(int index)
        {
            // Any index outside the scheme color table returns -1 instead of throwing.
            if (index < 0 || index >= ExcelCreatorXLSX.ST_SchemeColorVal.GetCount())
            {
                return -1;
            }
            // The system indexes take their fixed color from ST_SchemeColorVal. Every other index
            // reads the theme colors loaded with the book.
            if (IsSysColorIndex(index))
            {
                return ExcelCreatorXLSX.ST_SchemeColorVal.GetColorFromIndex(index);
            }
            return this.xlsxBookInfo.xlsxBookData.themeSchemeColorVal[index];
        }

        private bool IsSysColorIndex(int color)
        {
            // Exactly four indexes, 1, 2, 13 and 14, are treated as system colors.
            return color == 1 ||
                color == 2 ||
                color == 13 ||
                color == 14;
        }

        private uint GetSchemeColor(int schemeColor, int lumMod, int lumOff)
        {
            // Same as the four-argument overload with shade 0, so the shade-only case below can
            // never apply through this overload.
            return GetSchemeColor(schemeColor, lumMod, lumOff, 0);
        }

        private uint GetSchemeColor(int schemeColor, int lumMod, int lumOff, int shade)
        {
            // This particular scheme color value gets a fixed RGB result chosen by lumMod/1000
            // (10, 25, 50, 75 or 90 percent). Any other percentage gives the last entry of the
            // table.
            if (schemeColor == 14806254)
            {
                switch (lumMod / 1000)
                {
                    case 10:
                        return Tools.RGB(29, 27, 17);
                    case 25:
                        return Tools.RGB(74, 69, 42);
                    case 50:
                        return Tools.RGB(148, 139, 84);
                    case 75:
                        return Tools.RGB(197, 190, 151);
                    case 90:
                        return Tools.RGB(221, 217, 195);
                    default:
                        return Tools.RGB(238, 236, 225);
                }
            }

            // This specific color value combined with shade 50000 is mapped straight to a fixed
            // grey.
            if (schemeColor == 16777215 && shade == 50000)
                return Tools.RGB(188, 188, 188);

            // When lumMod is 0, the scheme color is returned unchanged, even if lumOff is set.
            if (lumMod != 0)
            {
                /* 1000倍 で引数渡すため1000で割る */
                lumMod = (lumMod != 0 ? lumMod / 1000 : 0);
                lumOff = (lumOff != 0 ? lumOff / 1000 : 0);

                // Red is read from the low byte and blue from bits 16 to 23, the reverse of the
                // byte order GetColor uses for theme values.
                byte r = (byte)(schemeColor & 0xff);
                byte g = (byte)((schemeColor >> 8) & 0xff);
                byte b = (byte)((schemeColor >> 16) & 0xff);
                // A nonzero lumOff moves each channel toward 255 by that percentage, and the
                // lumMod darkening below is then skipped.
                if (lumOff != 0)
                {
                    r = (byte)(Tools.Round9((((0xff - r) * lumOff)), 100.0d) + r);
                    g = (byte)(Tools.Round9((((0xff - g) * lumOff)), 100.0d) + g);
                    b = (byte)(Tools.Round9((((0xff - b) * lumOff)), 100.0d) + b);
                    return Tools.RGB(r, g, b);
                }

                // Each channel is scaled to lumMod percent. For example, with lumMod 75000 (75
                // after division), a red value of 200 becomes 200 - 200*25/100 = 150.
                r = (byte)(r - ((r * (100 - lumMod)) / 100));
                g = (byte)(g - ((g * (100 - lumMod)) / 100));
                b = (byte)(b - ((b * (100 - lumMod)) / 100));
                return Tools.RGB(r, g, b);
            }

            return (uint)schemeColor;
        }

        public uint GetPalette(int index)
        {
            // Index 65 is always white, whatever palette is loaded.
            if (index == 65)
            {
                return Tools.RGB(255, 255, 255);
            }

            // Any index outside 0..63, including 64, returns black.
            if (index < 0 || index >= 64)
            {
                return Tools.RGB(0, 0, 0);
            }

            if (colorPalettes != null)
            {
                int c = colorPalettes[index].ToArgb();
                // ToArgb gives 0xAARRGGBB, and this reorders it to 0x00BBGGRR. For example, pure
                // red, 0xFFFF0000, becomes 0x0000FF.
                return (uint)(((c >> 16) & 0xff) | (c & 0xff00) | ((c << 16) & 0xff0000));
            }

            return Tools.GetDefaultPaletteRGB(index);
        }

        private string GetTemporaryFileName()
        {
            string tmpFileName = "";

            // When a temporary folder is configured, a random name with the extension tmp is
            // generated there. Otherwise, Path.GetTempFileName is used, which also creates an
            // empty file under the system temporary folder.
            if (!string.IsNullOrEmpty(temporaryPath))
            {
                Tools.GetRandomFileName(temporaryPath, "", "tmp", ref tmpFileName);
            }
            else
                tmpFileName = System.IO.Path.GetTempFileName();

            return tmpFileName;
        }

        internal void SetError(ErrorNo err)
        {
            // Negative codes are stored as their absolute value, so -5 is stored as 5.
            errorNo = (ErrorNo)((int)err >= 0 ? (int)err : -(int)err);
        }

        /// <summary>
        /// 排他制御を行います
        /// </summary>
        /// <param name="milliseconds">タイムアウトする時間をミリ秒で指定。または Timeout.Infinite を指定</param>
        /// <returns>エラーではない場合 true。bool 値は、別のプロセスの書き込みが終了するのを待機していない場合は true であり </returns>
        private bool MutexSet(uint milliseconds)
        {
            // A waitTimeout of int.MaxValue or more turns locking off, and this returns true
            // without waiting. The test uses the waitTimeout field, not the milliseconds argument.
            if (waitTimeout >= int.MaxValue) return true;
            try
            {
                if (mutex.SafeWaitHandle.IsInvalid) return false;
                // Milliseconds are converted to TimeSpan ticks of 100 ns each, so 1000 ms becomes
                // 10,000,000 ticks. A timeout returns false.
                return mutex.WaitOne(new TimeSpan(milliseconds * 10000), false);
            }
            catch (NullReferenceException)
            {
                // A mutex that was never created is reported as a failure to lock rather than
                // thrown to the caller.
                return false;
            }
        }

        /// <summary>
        /// 排他制御を解除します
        /// </summary>
        /// <returns>エラーではない場合 true </returns>
        private bool MutexReset()
        {
            // Uses the same bypass as MutexSet, so a lock skipped there is not released here
            // either.
            if (waitTimeout >= int.MaxValue) return true;
            try
            {
                if (mutex.SafeWaitHandle.IsInvalid) return false;
                mutex.ReleaseMutex();
            }
            catch (NullReferenceException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns 0 on success and -1 on failure. A null bookInfo returns -1 without setting an
        /// error code. Any book that is already open is closed without saving, and the object is
        /// reinitialised before the arguments are checked.
        /// </summary>
        private int CreateBook(string fileName, int sheetMax, xlsxVersion fileVersion, ref XlsxBookInfo bookInfo)
        {
            if (bookInfo == null) return -1;

            if (bookInfo.openMode != OpenMode.NotOpen)
            {
                CloseBook(false, bookInfo);
            }

            Initialize(true);

            if (string.IsNullOrEmpty(fileName))
            {
                SetError(ErrorNo.InvalidFileName);
                return -1;
            }

            // File names longer than 516 characters are rejected before the mutex is taken.
            if (fileName.Length > 516)
            {
                SetError(ErrorNo.TooLongPath);
                return -1;
            }

            // A sheet count of zero or less defaults to three sheets.
            if (sheetMax <= 0) sheetMax = 3;

            // The mutex is held only around building and parsing the package. Every failure after
            // this point releases it, sets SystemError and clears bookInfo with TermBookInfo.
            if (!MutexSet(this.waitTimeout))
            {
                SetError(ErrorNo.CannotExclusive);
                return -1;
            }                        

            //内部データ初期化
            bookInfo.xlsxZip = new ExcelCreatorXLSX.XlsxZip();
            bookInfo.xlsxBookData = new ExcelCreatorXLSX.XlsxBookData();

            // The insert mode and keyword are passed on only in Func variable-name mode.
            bookInfo.xlsxBookData.SetVarNameMode(varNameMode);
            if (varNameMode == VarNameMode.Func)
            {
                bookInfo.xlsxBookData.SetInsertMode((int)insertMode);
                bookInfo.xlsxBookData.SetKeyword(keyword);
            }

            bookInfo.xlsxZip.streamMode = streamMode;
            bookInfo.xlsxZip.temporaryPath = this.temporaryPath;

            try
            {
                // xmlの取り込み
                if (bookInfo.xlsxZip.CreateXlsx((int)fileVersion) == false)
                {
                    MutexReset();
                    SetError(ErrorNo.SystemError);
                    TermBookInfo(bookInfo);
                    return -1;
                }

                // A negative version value marks the new book as strict.
                if ((int)fileVersion < 0)
                    bookInfo.xlsxBookData.isStrict = true;

                // Xmlデータ解析
                if (bookInfo.xlsxBookData.GetElementData(bookInfo.xlsxZip) == false)
                {
                    MutexReset();
                    SetError(ErrorNo.SystemError);
                    TermBookInfo(bookInfo);
                    return -1;
                }

                for (int i = 0; i < sheetMax; i++)
                {
                    // New sheets are appended one at a time, with default arguments.
                    bookInfo.xlsxBookData.CreateNewSheet(null, -1, null);
                }
            }
            catch
            {
                MutexReset();
                SetError(ErrorNo.SystemError);
                TermBookInfo(bookInfo);
                return -1;
            }

            MutexReset();

            bookInfo.fileName = fileName;
            bookInfo.openMode = OpenMode.Create;
            // On success, the book is marked as created and the first sheet becomes the current
            // sheet, which the sheet-level methods act on.
            bookInfo.xlsxSheetData = bookInfo.xlsxBookData.SelectSheet(0);

            return 0;
        }

        /// <summary>
        /// Follows the same sequence as CreateBook, but loads an existing package from fileName and
        /// parses it with clearVarNameFlg. After that, it derives the defaults from the loaded
        /// book.
        /// </summary>
        private int ReadBook(string fileName, ref XlsxBookInfo bookInfo)
        {
            if (bookInfo == null) return -1;

            if (bookInfo.openMode != OpenMode.NotOpen)
            {
                CloseBook(false, bookInfo);
            }

            Initialize(true);

            if (string.IsNullOrEmpty(fileName))
            {
                SetError(ErrorNo.InvalidFileName);
                return -1;
            }

            if (fileName.Length > 516)
            {
                SetError(ErrorNo.TooLongPath);
                return -1;
            }

            if (!MutexSet(this.waitTimeout))
            {
                SetError(ErrorNo.CannotExclusive);
                return -1;
            }

            //内部データ初期化
            bookInfo.xlsxZip = new ExcelCreatorXLSX.XlsxZip();
            bookInfo.xlsxBookData = new ExcelCreatorXLSX.XlsxBookData();

            bookInfo.xlsxBookData.SetVarNameMode(varNameMode);
            if (varNameMode == VarNameMode.Func)
            {
                bookInfo.xlsxBookData.SetInsertMode((int)insertMode);
                bookInfo.xlsxBookData.SetKeyword(keyword);
            }

            bookInfo.xlsxZip.streamMode = streamMode;
            bookInfo.xlsxZip.temporaryPath = this.temporaryPath;

            try
            {
                if (bookInfo.xlsxZip.LoadXlsx(fileName, null) == false)
                {
                    MutexReset();
                    SetError(ErrorNo.SystemError);
                    TermBookInfo(bookInfo);
                    return -1;
                }

                // clearVarNameFlg is passed to the parser only here. CreateBook calls the overload
                // that takes only the zip.
                if (bookInfo.xlsxBookData.GetElementData(bookInfo.xlsxZip, clearVarNameFlg) == false)
                {
                    MutexReset();
                    SetError(ErrorNo.SystemError);
                    TermBookInfo(bookInfo);
                    return -1;
                }
            }
            catch
            {
                MutexReset();
                SetError(ErrorNo.SystemError);
                TermBookInfo(bookInfo);
                return -1;
            }

            MutexReset();

            //内部データ設定
            ExcelCreatorXLSX.CT_font ctFont = bookInfo.xlsxBookData.GetFont(0);
            if (ctFont != null)
            {
                ExcelCreatorXLSX.FontKey key = ctFont.fontKey;
                bookInfo.defaultFontPoint = key.attr.sz;
            }

            // Default widths are computed after the font size is read, once the mutex has already
            // been released.
            SetDefaultWidth(bookInfo);

            bookInfo.fileName = fileName;
            bookInfo.openMode = OpenMode.Read;
            // The book is marked as read and sheet 0 is selected, as in CreateBook.
            bookInfo.xlsxSheetData = bookInfo.xlsxBookData.SelectSheet(0);

            return 0;
        }

        #endregion

    }
}
