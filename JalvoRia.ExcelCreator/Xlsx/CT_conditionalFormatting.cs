/*
 * Holds one conditionalFormatting element of a worksheet: its ranges, read from the
 * space-separated sqref attribute, and its cfRule children. It keeps those ranges as CellPosition
 * rectangles in cfAreas so they can follow rows, columns and cells as they are inserted, deleted,
 * clipped or moved. Each editing method first changes cfAreas and then calls ModifySqref, which
 * writes the list back to sqref and to the matching attribute entry; SetModify then marks the node
 * changed. Before the ranges move, the move methods shift the references in each formula of every
 * rule whose type is expression, using the sheet index of the parent worksheet. Equals compares
 * only the rules, not the ranges.
 */
using JalvoRia.ExcelCreator;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// Conditional formatting in the base format: its sqref attribute holds space-separated ranges,
    /// and mainNodeList holds the CT_cfRule children. cfAreas must be kept in step with sqref by
    /// calling ModifyCfAreas after sqref changes.
    /// </summary>
    internal class CT_conditionalFormatting : XlsxBase, IEquatable<CT_conditionalFormatting>
    {
        /// <summary>
        /// 条件付き書式で使われているセル範囲
        /// </summary>
        internal XlsxBaseAttr sqref;
        /// <summary>
        /// Holds one rectangle per space-separated token of sqref, in token order. ModifyCfAreas
        /// builds it, and ModifySqref turns it back into text, so it is the working copy while
        /// ranges are edited.
        /// </summary>
        private List<CellPosition> cfAreas = new List<CellPosition>();

        /// <summary>
        /// Leaves sqref null. Clone uses this constructor and fills in sqref and the rules before
        /// it calls ModifyCfAreas.
        /// </summary>
        public CT_conditionalFormatting()
        {
        }

        /// <summary>
        /// Parses straight away. The parent must be a CT_worksheet for the address-changing
        /// methods, which cast it.
        /// </summary>
        public CT_conditionalFormatting(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                int count = reader.AttributeCount;
                for (int i = 0; i < count; i++)
                {
                    reader.MoveToAttribute(i);
                    // Only sqref is kept in its own field; every other attribute is passed to
                    // LearnAttribute.
                    if (reader.Name == "sqref")
                    {
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref sqref, reader);
                    }
                    else
                    {
                        LearnAttribute(reader.Name, reader.Value);
                    }
                }
                // Returns the reader from the last attribute to the element itself, so that
                // IsEmptyElement and Read act on the element.
                reader.MoveToElement();
            }
            // A self-closing element returns here, before ModifyCfAreas runs, so its cfAreas stays
            // empty.
            if (reader.IsEmptyElement)
            {
                return true;
            }
            // The loop stops at the first EndElement it meets. Each cfRule child is added to
            // mainNodeList in document order, and any other child element is kept through
            // AppendDefaultNodeList.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "cfRule")
                    {
                        GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_cfRule>(reader);
                    }
                    else
                    {
                        AppendDefaultNodeList(reader);
                    }
                }
            }

            // This must run after the attributes are read, because it splits sqref.value. If the
            // attribute was missing, it throws on null.
            ModifyCfAreas();
            return true;
        }

        /// <summary>
        /// 条件付き書式のコピーを作成します。
        /// </summary>
        /// <returns>CT_conditionalFormattingのコピー</returns>
        internal CT_conditionalFormatting Clone()
        {
            CT_conditionalFormatting node = new CT_conditionalFormatting();
            // The clone gets the source's parent, so formula updates on the clone use the same
            // worksheet's sheet index.
            node.SetParent(parent, "conditionalFormatting");
            node.Copy(this);

            // The sqref attribute is copied by value, so edits to the clone's ranges leave the
            // source unchanged.
            if (XlsxBaseAttr.IsValid(sqref))
            {
                // If Copy left the clone's sqref null, a new attribute object is created before
                // its name and value are set.
                if (node.sqref == null)
                    node.sqref = new XlsxBaseAttr();
                node.sqref.name = sqref.name;
                node.sqref.value = sqref.value;
            }

            for (int n = 0; n < mainNodeList.Count; n++)
            {
                // Each rule is copied into a new CT_cfRule parented to the clone. A derived rule
                // type would lose its extra fields here.
                CT_cfRule mainNode = new CT_cfRule();
                CT_cfRule cfRule = (CT_cfRule)mainNodeList[n];
                mainNode.SetParent(node, "cfRule");
                mainNode.Copy(cfRule);
                node.mainNodeList.Add(mainNode);
            }

            // Rebuilds the areas from the clone's own sqref text, so the two nodes never share a
            // CellPosition list.
            node.ModifyCfAreas();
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
            // Tests every cell of the query rectangle against each area and returns true at the
            // first hit, so the cost grows with the number of cells in the query. Example: an area
            // with sx=1, sy=1, ex=2, ey=2 and a query from 0,0 to 1,1 reaches cell (1,1) and
            // returns true. An empty list, or a query with sx greater than ex, returns false.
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
            // Collects the pieces left over from partly removed areas; they are added to cfAreas
            // only after the backward scan ends.
            List<CellPosition> removeAfterAreas = new List<CellPosition>();
            // 削除範囲に入っている座標を削除
            for (int i = cfAreas.Count - 1; i >= 0; i--)
            {
                CellPosition cfArea = cfAreas[i];
                // The area and the removal range intersect when each one starts no later than the
                // other ends. Areas that do not intersect are kept unchanged.
                if (cfArea.sx <= ex && cfArea.sy <= ey && cfArea.ex >= sx && cfArea.ey >= sy)
                {
                    // 削除対象の条件付き書式範囲が削除範囲内に全て入る
                    if (sx <= cfArea.sx && sy <= cfArea.sy && ex >= cfArea.ex && ey >= cfArea.ey)
                    {
                        // An area that lies wholly inside the removal range is dropped and leaves
                        // no pieces.
                        cfAreas.RemoveAt(i);
                        continue;
                    }

                    // 削除範囲外となった座標を残す
                    cfAreas.RemoveAt(i);
                    // Width and Height hold the end column and end row, not sizes.
                    Rectangle tempRect = new Rectangle();
                    bool isExistTempRect = false;
                    // Walks the area row by row, left to right, and turns each unbroken run of
                    // surviving cells within a row into one single-row area. Example: columns 0–2
                    // by rows 0–2 with cell (1,1) removed gives four pieces: row 0 columns 0–2,
                    // cell (0,1), cell (2,1), and row 2 columns 0–2.
                    for (int cy = cfArea.sy; cy <= cfArea.ey; cy++)
                    {
                        for (int cx = cfArea.sx; cx <= cfArea.ex; cx++)
                        {
                            // A cell survives when it lies outside the removal range on any side.
                            if (cx > ex || cy > ey || cx < sx || cy < sy)
                            {
                                if (!isExistTempRect)
                                {
                                    isExistTempRect = true;
                                    tempRect.X = cx;
                                    tempRect.Y = cy;
                                    // A new run starts with its end equal to its start, so a run
                                    // of one cell is still a valid area.
                                    tempRect.Width = cx;
                                    tempRect.Height = cy;
                                }
                                else
                                {
                                    // Height is written again with the same cy because a run never
                                    // leaves its row; only the end column grows.
                                    tempRect.Width = cx;
                                    tempRect.Height = cy;
                                }
                            }
                            else
                            {
                                // A removed cell closes the current run, and the next surviving
                                // cell starts a new one.
                                if (isExistTempRect)
                                {
                                    isExistTempRect = false;
                                    removeAfterAreas.Add(new CellPosition(tempRect));
                                    tempRect = new Rectangle();
                                }
                            }
                        }

                        // Closes a run that reaches the area's right edge, so it does not continue
                        // into the next row.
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
            // sqref is rewritten even when no area overlapped. If every area is removed, sqref
            // becomes an empty string and the method returns 0.
            ModifySqref();
            SetModify();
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
            bool IsExpand = false;
            // Every area that touches the range is widened, not only the first one, so areas on
            // both sides of the range can each take it in.
            for (int i = cfAreas.Count - 1; i >= 0; i--)
            {
                CellPosition cfArea = cfAreas[i];
                // 横に拡張する場合
                if (cfArea.sy == sy && cfArea.ey == ey)
                {
                    // Horizontal growth needs the same top and bottom rows and a range that
                    // borders the area's left or right edge with no gap. Example: an area at
                    // columns 3–5, rows 2–4 and a range at columns 1–2, rows 2–4 give cfArea.sx -
                    // 1 = 2, which equals ex, so the area becomes columns 1–5.
                    if (cfArea.sx - 1 == ex)
                    {
                        cfAreas[i] = new CellPosition(sx, sy, cfArea.ex, ey);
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
                    // Vertical growth needs the same left and right columns and a range that lies
                    // directly above or below the area.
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
            // When no area touches the range, sqref and the modified flag are left alone and the
            // method returns false.
            if (IsExpand)
            {
                ModifySqref();
                SetModify();
            }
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
            // The formulas of expression rules are shifted by the full offset, whatever the clip
            // rectangle is. The four zero bounds and the false flag are passed to
            // ChangeCtrlAddress as they stand.
            foreach (var item in mainNodeList)
            {
                CT_cfRule cfRule = (CT_cfRule)item;
                if (cfRule.type.value == "expression")
                {
                    foreach (CT_formula ctrl in cfRule.mainNodeList)
                    {
                        ctrl.LoadCtrlString();
                        ctrl.ChangeCtrlAddress(((CT_worksheet)parent).ownSheetIndex, 0, 0, 0, 0, offsetX, offsetY, false, isChangeRefSheet);
                        ctrl.FlashString();
                    }
                }
            }

            // 行か列クリップならそれ以外を移動するだけで良い
            if (clipSx == 0 && clipEx == 16383)
            {
                // A clip that covers columns 0 through 16383, the full width, is treated as a row
                // clip: every area moves only vertically by offsetY, whichever rows it covers.
                for (int i = cfAreas.Count - 1; i >= 0; i--)
                {
                    cfAreas[i] = new CellPosition(cfAreas[i].sx, cfAreas[i].sy + offsetY, cfAreas[i].ex, cfAreas[i].ey + offsetY);
                }
            }
            else if (clipSy == 0 && clipEy == 1048575)
            {
                // A clip that covers rows 0 through 1048575, the full height, is treated as a
                // column clip: every area moves only horizontally by offsetX.
                for (int i = cfAreas.Count - 1; i >= 0; i--)
                {
                    cfAreas[i] = new CellPosition(cfAreas[i].sx + offsetX, cfAreas[i].sy, cfAreas[i].ex + offsetX, cfAreas[i].ey);
                }
            }
            else
            {
                // A partial clip keeps only the part of each area that lies inside the clip, then
                // offsets it; areas outside the clip are dropped. Example: an area at columns 2–6,
                // rows 0–3 with a clip at columns 4–9, rows 1–9 and offset (10,0) becomes columns
                // 14–16, rows 1–3.
                List<CellPosition> cfAreasTemp = new List<CellPosition>();
                foreach (CellPosition cfArea in cfAreas)
                {
                    if (clipSx <= cfArea.ex && clipSy <= cfArea.ey && clipEx >= cfArea.sx && clipEy >= cfArea.sy)
                    {
                        int newsx = clipSx < cfArea.sx ? cfArea.sx : clipSx;
                        int newsy = clipSy < cfArea.sy ? cfArea.sy : clipSy;
                        int newex = clipEx > cfArea.ex ? cfArea.ex : clipEx;
                        int newey = clipEy > cfArea.ey ? cfArea.ey : clipEy;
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
        /// 列の位置が変わった場合に条件付き書式のセル範囲を変更します。
        /// </summary>
        /// <returns>アドレスの数を返す</returns>
        internal int ChangeAddress(int offsetX, int offsetY, bool isChangeRefSheet)
        {
            foreach (var item in mainNodeList)
            {
                CT_cfRule cfRule = (CT_cfRule)item;
                if (cfRule.type.value == "expression")
                {
                    foreach (CT_formula ctrl in cfRule.mainNodeList)
                    {
                        ctrl.LoadCtrlString();
                        ctrl.ChangeCtrlAddress(((CT_worksheet)parent).ownSheetIndex, 0, 0, 0, 0, offsetX, offsetY, false, isChangeRefSheet);
                        ctrl.FlashString();
                    }
                }
            }

            // When both offsets are zero, the formulas have still gone through ChangeCtrlAddress,
            // but the ranges, sqref and the modified flag stay unchanged.
            if (offsetX == 0 && offsetY == 0)
                return cfAreas.Count;

            for (int i = cfAreas.Count - 1; i >= 0; i--)
            {
                CellPosition cfArea = cfAreas[i];
                // Every area moves by the same offset, and no lower or upper bound is applied
                // here.
                cfAreas[i] = new CellPosition(cfArea.sx + offsetX, cfArea.sy + offsetY, cfArea.ex + offsetX, cfArea.ey + offsetY);
            }

            ModifySqref();
            SetModify();
            return cfAreas.Count;
        }

        /// <summary>
        /// 指定した位置から開始される条件付き書式の範囲を移動します。
        /// </summary>
        /// <param name="basex">ベースとなる左上の列</param>
        /// <param name="basey">ベースとなる左上の行</param>
        /// <param name="offsetX">移動量X</param>
        /// <param name="offsetY">移動量Y</param>
        /// <returns>条件付き書式リストの数</returns>
        internal int ChangeAddress(int basex, int basey, int offsetX, int offsetY, bool isChangeRefSheet)
        {
            foreach (var item in mainNodeList)
            {
                CT_cfRule cfRule = (CT_cfRule)item;
                if (cfRule.type.value == "expression")
                {
                    foreach (CT_formula ctrl in cfRule.mainNodeList)
                    {
                        ctrl.LoadCtrlString();
                        ctrl.ChangeCtrlAddress(((CT_worksheet)parent).ownSheetIndex, 0, 0, 0, 0, offsetX, offsetY, false, isChangeRefSheet);
                        ctrl.FlashString();
                    }
                }
            }

            // The scan runs backward so that RemoveAt does not shift areas that have not been
            // visited yet.
            for (int i = cfAreas.Count - 1; i >= 0; i--)
            {
                CellPosition cfArea = cfAreas[i];

                #region 列の移動
                // An area left of basex keeps its columns; the row step below still applies.
                if (offsetX != 0 && basex <= cfArea.ex)
                {
                    // cfAreaの左上からのオフセット
                    if (basex < cfArea.sx)
                    {
                        // An area that starts right of basex moves as a whole. Example: basex=3
                        // and offsetX=2 turn columns 5–7 into 7–9.
                        cfAreas[i] = new CellPosition(cfArea.sx + offsetX, cfArea.sy, cfArea.ex + offsetX, cfArea.ey);
                    }
                    // cfAreaの左上にオフセット
                    else if (cfArea.sx > cfArea.ex + offsetX)
                    {
                        // A removed area takes no part in the row step.
                        cfAreas.RemoveAt(i);
                        continue;
                    }
                    // cfAreaの右下のみオフセット
                    else
                    {
                        // An area that spans basex keeps its start and only its end moves, so a
                        // positive offset widens it and a negative one narrows it. Example:
                        // basex=4 and offsetX=-2 turn columns 3–8 into 3–6. An area at columns 4–4
                        // is removed by the branch above because 4 > 4 - 2.
                        cfAreas[i] = new CellPosition(cfArea.sx, cfArea.sy, cfArea.ex + offsetX, cfArea.ey);
                    }
                    // Only the branches that keep the area reach this reload, so the row step
                    // works on the updated rectangle. When offsetX is zero or the area lies left
                    // of basex, the original rectangle is used.
                    cfArea = cfAreas[i];
                }
                #endregion
                #region 行の移動
                if (offsetY != 0 && basey <= cfArea.ey)
                {
                    // cfAreaの左上からのオフセットまたは1行しかないcfAreaの左上からのオフセット
                    if (basey < cfArea.sy || (basey == cfArea.sy && cfArea.sy == cfArea.ey))
                    {
                        // A one-row area that starts at basey moves as a whole instead of having
                        // only its end shifted; the column step has no such case. Example: basey=5
                        // and offsetY=3 turn rows 5–5 into 8–8, while rows 5–7 become 5–10.
                        cfAreas[i] = new CellPosition(cfArea.sx, cfArea.sy + offsetY, cfArea.ex, cfArea.ey + offsetY);
                    }
                    // cfAreaの左上にオフセット
                    else if (cfArea.sy > cfArea.ey + offsetY)
                    {
                        // The area is dropped when a negative offset would move its end above its
                        // start.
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
            return cfAreas.Count;
        }

        /// <summary>
        /// cfAreas情報を更新します。
        /// </summary>
        internal void ModifyCfAreas()
        {
            cfAreas.Clear();
            // The text is split on single spaces, and each token is passed to CellPosition,
            // including an empty token that a doubled space would produce.
            string[] cfAdrs = sqref.value.Split(new char[] { ' ' });
            for (int i = 0; i < cfAdrs.Length; i++)
            {
                cfAreas.Add(new CellPosition(cfAdrs[i]));
            }
        }

        private void ModifySqref()
        {
            System.Text.StringBuilder cfSqrefBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < cfAreas.Count; i++)
            {
                // Areas are joined with one space between them and none at the end, which is the
                // form ModifyCfAreas splits.
                if (i != cfAreas.Count - 1)
                    cfSqrefBuilder.Append(cfAreas[i].CellString + " ");
                else
                    cfSqrefBuilder.Append(cfAreas[i].CellString);
            }
            // The attribute list holds its own sqref entry, which is what gets written out, so
            // both must be updated.
            sqref.value = cfSqrefBuilder.ToString();
            foreach (var item in attributeList)
            {
                if (item.name == "sqref")
                {
                    item.value = cfSqrefBuilder.ToString();
                }
            }
        }

        /// <summary>
        /// Rules are compared in order by priority, type and dxfId. Formulas are matched by text in
        /// any order. Ranges are not compared, so formattings on different cells can be equal, and
        /// duplicate formulas can make unequal lists look equal.
        /// </summary>
        public bool Equals(CT_conditionalFormatting other)
        {
            if (other == null)
                return false;

            if (this.mainNodeList.Count != other.mainNodeList.Count)
            {
                return false;
            }

            for (int i = 0; i < this.mainNodeList.Count; i++)
            {
                // Rules are paired by index, so the same rules in a different order compare as
                // unequal.
                CT_cfRule cfRule1 = (CT_cfRule)this.mainNodeList[i];
                CT_cfRule cfRule2 = (CT_cfRule)other.mainNodeList[i];
                if (cfRule1.priority.value != cfRule2.priority.value)
                {
                    return false;
                }
                if (cfRule1.type.value != cfRule2.type.value)
                {
                    return false;
                }
                if (cfRule1.dxfId.value != cfRule2.dxfId.value)
                {
                    return false;
                }
                if (cfRule1.mainNodeList.Count != cfRule2.mainNodeList.Count)
                {
                    return false;
                }
                for (int j = 0; j < cfRule1.mainNodeList.Count; j++)
                {
                    XlsxBase mainNode1 = cfRule1.mainNodeList[j];
                    bool contain = false;
                    foreach (var mainNode2 in cfRule2.mainNodeList)
                    {
                        if (mainNode1.nodeValue == mainNode2.nodeValue)
                        {
                            contain = true;
                            break;
                        }
                    }
                    if (!contain)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
