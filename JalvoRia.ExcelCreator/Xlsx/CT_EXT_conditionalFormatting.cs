/*
 * Holds one x14 conditional-format element from worksheet XML: its rule child, its range child and
 * a parsed list of the cell rectangles that the range text names. Parsing stores the two known
 * children, keeps any other child through the default node list, and then fills the rectangle list
 * from the range text. The remove, expand, clip-move and offset methods edit only the rectangle
 * list, then call ModifySqref to write the text back and SetModify to flag the node, so text and
 * list stay in step after each edit. The clip-move and offset methods also rewrite the rule's
 * formulas when its type is expression, which needs the parent to be a CT_worksheet.
 */
using JalvoRia.ExcelCreator;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_EXT_conditionalFormatting : XlsxBase
    {
        /// <summary>
        /// Child holding the range text; its nodeValue is read once at parse time and overwritten
        /// by ModifySqref after every edit.
        /// </summary>
        internal CT_EXT_sqref sqref;
        /// <summary>
        /// Child rule; its type decides whether the move methods rewrite formulas, and Clone resets
        /// its priority.
        /// </summary>
        internal CT_EXT_cfRule cfRule;
        /// <summary>
        /// Working list of target rectangles, read through their sx, sy, ex and ey bounds; it is
        /// the source the range text is rebuilt from.
        /// </summary>
        private List<CellPosition> cfAreas = new List<CellPosition>();
        /// <summary>
        /// Reads the attributes, then the children up to the closing tag, and last builds cfAreas
        /// from the range text; every path that returns gives true.
        /// </summary>
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                int count = reader.AttributeCount;
                for (int i = 0; i < count; i++)
                {
                    reader.MoveToAttribute(i);

                    LearnAttribute(reader.Name, reader.Value);
                }
                // Moves the reader from the last attribute back to the element, so the
                // empty-element check and the child loop start from the element itself.
                reader.MoveToElement();
            }

            if (reader.IsEmptyElement)
            {
                // A self-closing element ends here with no children, leaving sqref unset and
                // cfAreas empty.
                return true;
            }

            while (reader.Read())
            {
                // The first end element met is taken as this element's closing tag, so each child
                // reader is relied on to consume its own end tag.
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "x14:cfRule":
                            GET_ELEMNTDATA_MACRO_CHILD_NODE(ref cfRule, reader);
                            break;
                        case "xm:sqref":
                            GET_ELEMNTDATA_MACRO_CHILD_NODE(ref sqref, reader);
                            break;
                        default:
                            // Unrecognised children are kept rather than dropped.
                            AppendDefaultNodeList(reader);
                            break;
                    }
                }
            }

            // The ranges are split on spaces here, like the base conditionalFormatting element.
            // If no xm:sqref child was read, sqref is null and this line throws.
            string[] cfAdrs = sqref.nodeValue.Split(new char[] { ' ' });
            for (int i = 0; i < cfAdrs.Length; i++)
            {
                // Each space-separated token becomes one rectangle, in the order it appears in the
                // text.
                cfAreas.Add(new CellPosition(cfAdrs[i]));
            }

            return true;
        }

        /// <summary>
        /// 条件付き書式のコピーを作成します。
        /// </summary>
        /// <returns>CT_EXT_conditionalFormattingのコピー</returns>
        internal CT_EXT_conditionalFormatting Clone()
        {
            CT_EXT_conditionalFormatting node = new CT_EXT_conditionalFormatting();
            node.SetParent(parent, "x14:conditionalFormatting");
            // The copies into node.sqref and node.cfRule below need both to be set once this call
            // has run, or they throw.
            node.Copy(this);

            node.sqref.Copy(sqref);

            node.cfRule.Copy(cfRule);
            // The copy's rule priority is set to "1" whatever the source's priority was.
            node.cfRule.priority.value = "1";

            // The copy's rectangles are parsed from its own range text into its own list, so later
            // edits to either node's areas do not reach the other's list.
            string[] cfAdrs = node.sqref.nodeValue.Split(new char[] { ' ' });
            for (int i = 0; i < cfAdrs.Length; i++)
            {
                node.cfAreas.Add(new CellPosition(cfAdrs[i]));
            }

            return node;
        }

        /// <summary>
        /// 指定したセル範囲とアドレス範囲が重複しているかどうかを調べます。
        /// </summary>
        /// <param name="sx">開始列</param>
        /// <param name="sy">開始行</param>
        /// <param name="ex">終了列</param>
        /// <param name="ey">終了行</param>
        /// <returns>重複していればtrue、重複していなければfalse</returns>
        internal bool IsContainsAddress(int sx, int sy, int ex, int ey)
        {
            // Tests the given range cell by cell against each area and returns on the first cell
            // found inside one, so the cost grows with areas times cells. Example: area (1,1,3,3)
            // and range (3,3,6,6): cell (3,3) lies inside, so true. If sx > ex or sy > ey no cell
            // is tested and the result is false.
            foreach (CellPosition cfArea in cfAreas)
            {
                for (int x = sx; x <= ex; x++)
                {
                    for (int y = sy; y <= ey; y++)
                    {
                        if (cfArea.sx <= x && cfArea.sy <= y && cfArea.ex >= x && cfArea.ey >= y)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 指定した座標の範囲で条件付き書式を削除します。
        /// </summary>
        /// <param name="sx">削除範囲の左上角</param>
        /// <param name="sy">削除範囲の左上角</param>
        /// <param name="ex">削除範囲の右下角</param>
        /// <param name="ey">削除範囲の右下角</param>
        /// <returns>リストの数を返す</returns>
        internal int RemoveAddress(int sx, int sy, int ex, int ey)
        {
            // Areas are walked from the end so RemoveAt leaves unvisited indexes unchanged;
            // leftover pieces are collected here and appended only after the loop, so they are
            // never tested again against the deletion range.
            List<CellPosition> removeAfterAreas = new List<CellPosition>();
            // 削除範囲に入っている座標を削除
            for (int i = cfAreas.Count - 1; i >= 0; i--)
            {
                CellPosition cfArea = cfAreas[i];
                // Areas sharing no cell with the deletion range are left as they are.
                if (cfArea.sx <= ex && cfArea.sy <= ey && cfArea.ex >= sx && cfArea.ey >= sy)
                {
                    // 削除対象の条件付き書式範囲が削除範囲内に全て入る
                    if (sx <= cfArea.sx && sy <= cfArea.sy && ex >= cfArea.ex && ey >= cfArea.ey)
                    {
                        cfAreas.RemoveAt(i);
                        continue;
                    }

                    // 削除範囲外となった座標を残す
                    cfAreas.RemoveAt(i);
                    // A partly covered area is rebuilt from its cells outside the deletion range,
                    // scanned row by row; each run of such cells in one row becomes a one-row
                    // rectangle.
                    Rectangle tempRect = new Rectangle();
                    bool isExistTempRect = false;
                    for (int cy = cfArea.sy; cy <= cfArea.ey; cy++)
                    {
                        for (int cx = cfArea.sx; cx <= cfArea.ex; cx++)
                        {
                            if (cx > ex || cy > ey || cx < sx || cy < sy)
                            {
                                if (!isExistTempRect)
                                {
                                    isExistTempRect = true;
                                    // X and Y hold the run's first column and row, while Width and
                                    // Height hold its last column and row rather than sizes; that
                                    // is what CellPosition receives.
                                    tempRect.X = cx;
                                    tempRect.Y = cy;
                                    tempRect.Width = cx;
                                    tempRect.Height = cy;
                                }
                                else
                                {
                                    tempRect.Width = cx;
                                    tempRect.Height = cy;
                                }
                            }
                            else
                            {
                                // A cell inside the deletion range closes the current run, so one
                                // row can give a piece on each side.
                                if (isExistTempRect)
                                {
                                    isExistTempRect = false;
                                    removeAfterAreas.Add(new CellPosition(tempRect));
                                    tempRect = new Rectangle();
                                }
                            }
                        }

                        // The run is also closed at each row end, so no piece spans two rows.
                        // Example: area columns 0-4, rows 0-1, deleted columns 1-2, rows 0-5: each
                        // row gives pieces 0-0 and 3-4, so the area becomes four one-row
                        // rectangles.
                        if (isExistTempRect)
                        {
                            isExistTempRect = false;
                            removeAfterAreas.Add(new CellPosition(tempRect));
                            tempRect = new Rectangle();
                        }
                    }
                }
            }

            // 条件付き書式再登録
            if (removeAfterAreas.Count > 0)
            {
                cfAreas.AddRange(removeAfterAreas);
            }
            // Text and modified flag are updated even when nothing overlapped.
            ModifySqref();
            SetModify();
            // Returns the remaining area count; 0 means no range is left.
            return cfAreas.Count;
        }

        /// <summary>
        /// 条件付き書式の範囲を拡張します。
        /// </summary>
        /// <param name="sx">左上座標の列</param>
        /// <param name="sy">左上座標の行</param>
        /// <param name="ex">右下座標の列</param>
        /// <param name="ey">右下座標の行</param>
        /// <returns>拡張できたならtrue</returns>
        internal bool TryExpandAddress(int sx, int sy, int ex, int ey)
        {
            // Merges the range into any area it meets edge to edge with the same row span (side by
            // side) or the same column span (stacked); overlapping or partly aligned ranges are
            // not merged. Example: area (2,1,4,3) and range (5,1,6,3): the area's ex + 1 equals
            // sx, so it becomes (2,1,6,3).
            bool IsExpand = false;
            for (int i = cfAreas.Count - 1; i >= 0; i--)
            {
                CellPosition cfArea = cfAreas[i];
                // 横に拡張する場合
                if (cfArea.sy == sy && cfArea.ey == ey)
                {
                    // The range ends in the column just left of the area.
                    if (cfArea.sx - 1 == ex)
                    {
                        cfAreas[i] = new CellPosition(sx, sy, cfArea.ex, ey);
                        // Every area is checked, so one range can be merged into more than one
                        // area.
                        IsExpand = true;
                    }
                    else if (cfArea.ex + 1 == sx)
                    {
                        cfAreas[i] = new CellPosition(cfArea.sx, sy, ex, ey);
                        IsExpand = true;
                    }
                }
                // 縦に拡張する場合
                else if (cfArea.sx == sx && cfArea.ex == ex)
                {
                    // The range ends in the row just above the area.
                    if (cfArea.sy - 1 == ey)
                    {
                        cfAreas[i] = new CellPosition(sx, sy, ex, cfArea.ey);
                        IsExpand = true;
                    }
                    else if (cfArea.ey + 1 == sy)
                    {
                        cfAreas[i] = new CellPosition(sx, cfArea.sy, ex, ey);
                        IsExpand = true;
                    }
                }
            }
            ModifySqref();
            SetModify();
            // True if at least one area was merged; the text and modified flag are rewritten
            // either way.
            return IsExpand;
        }

        /// <summary>
        /// 指定した座標でクリップされた場合に条件付き書式の座標を移動します。
        /// </summary>
        /// <param name="clipSx">クリップ範囲の左上角</param>
        /// <param name="clipSy">クリップ範囲の左上角</param>
        /// <param name="clipEx">クリップ範囲の右下角</param>
        /// <param name="clipEy">クリップ範囲の右下角</param>
        /// <param name="offsetX">X座標の移動量</param>
        /// <param name="offsetY">Y座標の移動量</param>
        internal void MoveClipAddress(int clipSx, int clipSy, int clipEx, int clipEy, int offsetX, int offsetY, bool isChangeRefSheet)
        {
            // For an expression rule each formula is loaded, shifted by the full offset and
            // written back; the clip bounds play no part in this. Each mainNodeList entry is cast
            // to CT_formula and the parent to CT_worksheet.
            if (cfRule.type.value == "expression")
            {
                foreach (CT_formula ctrl in cfRule.mainNodeList)
                {
                    ctrl.LoadCtrlString();
                    ctrl.ChangeCtrlAddress(((CT_worksheet)parent).ownSheetIndex, 0, 0, 0, 0, offsetX, offsetY, false, isChangeRefSheet);
                    ctrl.FlashString();
                }
            }

            // 行か列クリップならそれ以外を移動するだけで良い
            if (clipSx == 0 && clipEx == 16383)
            {
                // A clip spanning columns 0 to 16383 is handled as a whole-row clip, so areas keep
                // their columns and move by offsetY only. This test comes first, so a clip that
                // also spans all rows takes this branch and offsetX is not applied to areas.
                for (int i = cfAreas.Count - 1; i >= 0; i--)
                {
                    cfAreas[i] = new CellPosition(cfAreas[i].sx, cfAreas[i].sy + offsetY, cfAreas[i].ex, cfAreas[i].ey + offsetY);
                }
            }
            else if (clipSy == 0 && clipEy == 1048575)
            {
                // A clip spanning rows 0 to 1048575 is handled as a whole-column clip, so areas
                // move by offsetX only.
                for (int i = cfAreas.Count - 1; i >= 0; i--)
                {
                    cfAreas[i] = new CellPosition(cfAreas[i].sx + offsetX, cfAreas[i].sy, cfAreas[i].ex + offsetX, cfAreas[i].ey);
                }
            }
            else
            {
                // For a partial clip, areas outside the clip range are dropped and the rest are
                // trimmed to its bounds, then moved by the offset as in the base element.
                List<CellPosition> cfAreasTemp = new List<CellPosition>();
                foreach (CellPosition cfArea in cfAreas)
                {
                    if (clipSx <= cfArea.ex && clipSy <= cfArea.ey && clipEx >= cfArea.sx && clipEy >= cfArea.sy)
                    {
                        int newsx = clipSx < cfArea.sx ? cfArea.sx : clipSx;
                        int newsy = clipSy < cfArea.sy ? cfArea.sy : clipSy;
                        int newex = clipEx > cfArea.ex ? cfArea.ex : clipEx;
                        int newey = clipEy > cfArea.ey ? cfArea.ey : clipEy;
                        // Example: area (1,1,5,5), clip (3,0,8,2), offset (10,0): the overlap
                        // (3,1,5,2) is stored as (13,1,15,2).
                        cfAreasTemp.Add(new CellPosition(newsx + offsetX, newsy + offsetY, newex + offsetX, newey + offsetY));
                    }
                }
                cfAreas.Clear();
                cfAreas = cfAreasTemp;
            }

            ModifySqref();
            SetModify();
        }

        /// <summary>
        /// 指定した位置から開始される条件付き書式の範囲を移動します。
        /// </summary>
        /// <param name="basex">ベースとなる左上の列</param>
        /// <param name="basey">ベースとなる左上の行</param>
        /// <param name="offsetX">移動量X</param>
        /// <param name="offsetY">移動量Y</param>
        /// <returns>条件付き書式リストの数</returns>
        internal int OffsetAddress(int basex, int basey, int offsetX, int offsetY, bool isChangeRefSheet)
        {
            // Formulas shift as in MoveClipAddress, by the full offset whatever basex and basey
            // are.
            if (cfRule.type.value == "expression")
            {
                foreach (CT_formula ctrl in cfRule.mainNodeList)
                {
                    ctrl.LoadCtrlString();
                    ctrl.ChangeCtrlAddress(((CT_worksheet)parent).ownSheetIndex, 0, 0, 0, 0, offsetX, offsetY, false, isChangeRefSheet);
                    ctrl.FlashString();
                }
            }

            for (int i = cfAreas.Count - 1; i >= 0; i--)
            {
                // Each area goes through a column step and then a row step, each with the same
                // three cases.
                CellPosition cfArea = cfAreas[i];

                #region 列の移動
                // An area left of basex keeps its columns; the row step below still applies.
                if (offsetX != 0 && basex <= cfArea.ex)
                {
                    // cfAreaの左上からのオフセット
                    if (basex < cfArea.sx)
                    {
                        // The base column lies before the area, so the whole area moves: columns
                        // 2-4 with basex 1 and offsetX 2 become 4-6.
                        cfAreas[i] = new CellPosition(cfArea.sx + offsetX, cfArea.sy, cfArea.ex + offsetX, cfArea.ey);
                    }
                    // cfAreaの左上にオフセット
                    else if (cfArea.sx > cfArea.ex + offsetX)
                    {
                        // The base is inside the area and a negative offset would pull its end
                        // before its start: columns 2-4, basex 3, offsetX -3 gives end 1 < 2, so
                        // the area is dropped and its row step is skipped.
                        cfAreas.RemoveAt(i);
                        continue;
                    }
                    // cfAreaの右下のみオフセット
                    else
                    {
                        // The base is inside the area, its first column included, so only the end
                        // moves: columns 2-4 with basex 2 become 2-6 for offsetX 2 and 2-3 for
                        // offsetX -1.
                        cfAreas[i] = new CellPosition(cfArea.sx, cfArea.sy, cfArea.ex + offsetX, cfArea.ey);
                    }
                }
                #endregion
                #region 行の移動
                // cfArea is reloaded so the row step builds on the column result.
                cfArea = cfAreas[i];
                if (offsetY != 0 && basey <= cfArea.ey)
                {
                    // cfAreaの左上からのオフセット
                    if (basey < cfArea.sy)
                    {
                        cfAreas[i] = new CellPosition(cfArea.sx, cfArea.sy + offsetY, cfArea.ex, cfArea.ey + offsetY);
                    }
                    // cfAreaの左上にオフセット
                    else if (cfArea.sy > cfArea.ey + offsetY)
                    {
                        // An area removed in the column step never reaches this point.
                        cfAreas.RemoveAt(i);
                    }
                    // cfAreaの右下のみオフセット
                    else
                    {
                        cfAreas[i] = new CellPosition(cfArea.sx, cfArea.sy, cfArea.ex, cfArea.ey + offsetY);
                    }
                }
                #endregion
            }

            ModifySqref();
            SetModify();
            // Returns the count left after any removals.
            return cfAreas.Count;
        }

        /// <summary>
        /// Writes cfAreas back to sqref, joined by spaces. An empty list gives an empty string.
        /// </summary>
        private void ModifySqref()
        {
            System.Text.StringBuilder cfSqrefBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < cfAreas.Count; i++)
            {
                if (i != cfAreas.Count - 1)
                    cfSqrefBuilder.Append(cfAreas[i].CellString + " ");
                else
                    cfSqrefBuilder.Append(cfAreas[i].CellString);
            }
            // Needs sqref set; the areas appear in list order.
            sqref.nodeValue = cfSqrefBuilder.ToString();
        }
    }
}
