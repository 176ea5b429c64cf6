/*
 * Reads and edits the page-level settings of one worksheet: its name and state, the first sheet
 * view, page setup, margins, print centering, headers and footers, manual page breaks and the
 * printer-settings binary part. Getters only read the parsed worksheet tree. When an element is
 * missing they report a default or leave the caller's ref values as passed in. Setters create the
 * needed element on demand, through CreatePageSetup, CreateHeaderFooter, GetSheetView or an inline
 * CreateChild, and then change attributes through SetAttr and RemoveAttr, which mark the node
 * modified. Renaming is the one operation that reaches beyond this worksheet: it rewrites defined
 * names in the workbook and the formulas and drawings of every sheet in the book. Printer settings
 * link three things: the pageSetup r:id attribute, the sheet's relationships and a binary zip
 * entry.
 */
using System;
using System.Collections.Generic;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// シートの名前・状態・表示、ページ設定、ヘッダー・フッター、改ページ、プリンタ設定
    /// </summary>
    internal partial class XlsxSheetData
    {
        //------------------------------------------
        //                 シート
        //------------------------------------------

        internal string GetSheetName()
        {
            // Returns an empty string rather than null when the name attribute is missing or not
            // valid, so the result can be compared directly, as SetSheetName does.
            return XlsxBaseAttr.IsValid(sheet.name) ? sheet.name.value : "";
        }

        /// <summary>
        /// シート名を変え、ブック内の数式・名前・グラフにある旧名の参照を新名にする
        /// </summary>
        internal bool SetSheetName(string name)
        {
            string oldName = GetSheetName();
            // The comparison is exact and case-sensitive; an identical name returns before
            // anything is touched, so no node is marked modified.
            if (oldName == name)
            {
                return true;
            }
            // The sheet element is renamed first; reference strings are then built from both names
            // so that formulas still naming the old sheet can be found.
            SetAttr(sheet, ref sheet.name, "name", name);

            // Only texts containing the old reference followed by "!" are passed to
            // ChangeSheetNameString, so a formula that holds the old name without "!" after it is
            // not rewritten.
            string oldRef = XlsxShared.GetSheetNameString(oldName);
            string newRef = XlsxShared.GetSheetNameString(name);

            // Defined names belong to the whole workbook, so they are updated once here, outside
            // the per-sheet loop.
            if (xlsxBookData.workbook.definedNames != null)
            {
                foreach (CT_definedName definedName in xlsxBookData.workbook.definedNames.mainNodeList)
                {
                    if (definedName.nodeValue != null && definedName.nodeValue.Contains(oldRef + "!"))
                    {
                        // After the text is replaced, the node runs LoadCtrlString on the new text
                        // and is marked modified so the change is written out.
                        definedName.nodeValue = XlsxChartValue.ChangeSheetNameString(definedName.nodeValue, newRef, oldRef);
                        definedName.LoadCtrlString();
                        definedName.SetModify();
                    }
                }
            }

            // Every sheet in the book is visited, this one included, because formulas and charts
            // on any sheet may refer to the renamed sheet.
            int count = xlsxBookData.GetSheetCount();
            for (int i = 0; i < count; i++)
            {
                XlsxSheetData sheetData = xlsxBookData.SelectSheet(i);
                if (sheetData.xlsxDrawing != null)
                {
                    // Drawing and chart references are handed to the drawing with the same new and
                    // old reference pair.
                    sheetData.xlsxDrawing.ChangeSheetName(newRef, oldRef);
                }
                // Only cells that have a formula element are checked; cell values themselves are
                // left alone.
                foreach (CT_row row in sheetData.worksheet.sheetData.mainNodeList)
                {
                    foreach (CT_c c in row.mainNodeList)
                    {
                        if (c.f != null && c.f.nodeValue != null && c.f.nodeValue.Contains(oldRef + "!"))
                        {
                            c.f.nodeValue = XlsxChartValue.ChangeSheetNameString(c.f.nodeValue, newRef, oldRef);
                            c.f.LoadCtrlString();
                            c.f.SetModify();
                        }
                    }
                }
            }
            // The method has no failure path; both of its returns give true.
            return true;
        }

        /// <summary>
        /// sheet 要素の state ("hidden", "veryHidden")。指定が無ければ null
        /// </summary>
        internal string GetSheetState()
        {
            // Unlike GetSheetName, a missing state gives null, which stands for the default
            // visible state.
            return XlsxBaseAttr.IsValid(sheet.state) ? sheet.state.value : null;
        }

        /// <summary>
        /// ブック内でのシートの位置 (定義名の localSheetId と同じ番号)
        /// </summary>
        internal int GetLocalSheetId()
        {
            // Taken from the index stored by SetOwnSheetIndex, so it is 0-based and changes only
            // when that method runs again.
            return worksheet.ownSheetIndex;
        }

        /// <summary>
        /// A sheet counts as protected only when the sheetProtection element exists and its sheet
        /// attribute is "1" or "true"; the element alone is not enough.
        /// </summary>
        internal bool GetProtectedSheet()
        {
            return worksheet.sheetProtection != null && IsTrue(worksheet.sheetProtection.sheet);
        }

        internal bool GetChangeRefSheetFlg()
        {
            return changeRefSheetFlg;
        }

        internal void SetChangeRefSheetFlg(bool flg)
        {
            changeRefSheetFlg = flg;
        }

        //------------------------------------------
        //                 シートビュー
        //------------------------------------------

        internal bool GetTabSelected()
        {
            // Reads without creating anything: with no sheetViews element, or an empty one, the
            // sheet is reported as not selected, while the setters go through GetSheetView, which
            // creates the view.
            if (worksheet.sheetViews == null || worksheet.sheetViews.GetMainChildCount() == 0)
            {
                return false;
            }
            // Only the first sheetView is consulted, the same view GetSheetView hands to the
            // setters.
            return IsTrue(((CT_sheetView)worksheet.sheetViews.mainNodeList[0]).tabSelected);
        }

        internal bool SetTabSelected(bool selected)
        {
            CT_sheetView view = GetSheetView();
            // tabSelected is off by default, so clearing it removes the attribute instead of
            // writing "0".
            if (selected)
            {
                SetAttr(view, ref view.tabSelected, "tabSelected", "1");
            }
            else
            {
                RemoveAttr(view, ref view.tabSelected, "tabSelected");
            }
            return true;
        }

        /// <summary>
        /// 指定範囲を選択状態にし、その左上をウィンドウの左上にする
        /// </summary>
        internal bool SetActivate(string cellArea)
        {
            CT_sheetView view = GetSheetView();
            // The range string is handed to the view unchanged and its result is returned; the
            // view is marked modified even when that result is false.
            bool result = view.SetActivate(cellArea);
            view.SetModify();
            return result;
        }

        internal bool GetShowZeros()
        {
            if (worksheet.sheetViews == null || worksheet.sheetViews.GetMainChildCount() == 0)
            {
                return true;
            }
            // showZeros defaults to on, so only an explicit "0" or "false" hides zeros; a missing
            // or unrecognised value keeps them shown.
            return !IsFalse(((CT_sheetView)worksheet.sheetViews.mainNodeList[0]).showZeros);
        }

        internal bool SetShowGridLines(bool show)
        {
            CT_sheetView view = GetSheetView();
            // Grid lines are shown by default, so showing them removes the attribute and hiding
            // them writes "0".
            if (show)
            {
                RemoveAttr(view, ref view.showGridLines, "showGridLines");
            }
            else
            {
                SetAttr(view, ref view.showGridLines, "showGridLines", "0");
            }
            return true;
        }

        /// <summary>
        /// 表示倍率 (10～400%)
        /// </summary>
        internal bool SetZoom(int zoom)
        {
            // Checked before GetSheetView, so an out-of-range value such as 5 or 401 returns false
            // without creating a view.
            if (zoom < 10 || zoom > 400)
            {
                return false;
            }
            CT_sheetView view = GetSheetView();
            // Both attributes get the same text, e.g. 150 writes "150" to zoomScale and to
            // zoomScaleNormal.
            SetAttr(view, ref view.zoomScale, "zoomScale", zoom.ToString());
            SetAttr(view, ref view.zoomScaleNormal, "zoomScaleNormal", zoom.ToString());
            return true;
        }

        //------------------------------------------
        //                ページ設定
        //------------------------------------------

        private CT_pageSetup CreatePageSetup()
        {
            // The element is created once and reused; later calls return the same node.
            if (worksheet.pageSetup == null)
            {
                worksheet.pageSetup = worksheet.CreateChild<CT_pageSetup>("pageSetup");
            }
            return worksheet.pageSetup;
        }

        /// <summary>
        /// 用紙サイズ、倍率、向き (1 横, 2 縦)、ページの順序 (0 下へ, 1 右へ)。指定の無い値は -1
        /// </summary>
        internal void GetPageSetup(ref int paperSize, ref int scale, ref int orientation, ref int order)
        {
            CT_pageSetup pageSetup = worksheet.pageSetup;
            // Without a pageSetup element nothing is written, so all four ref values keep whatever
            // the caller passed in.
            if (pageSetup == null)
            {
                return;
            }
            // A missing or non-integer paperSize or scale becomes -1.
            paperSize = ToInt(pageSetup.paperSize, -1);
            scale = ToInt(pageSetup.scale, -1);
            if (XlsxBaseAttr.IsValid(pageSetup.orientation))
            {
                // Any orientation value other than "landscape", including "default", is reported
                // as 2; a missing attribute leaves orientation as passed in.
                orientation = (pageSetup.orientation.value == "landscape") ? 1 : 2;
            }
            if (XlsxBaseAttr.IsValid(pageSetup.pageOrder))
            {
                // "overThenDown" gives 1 and any other value gives 0; a missing attribute leaves
                // order as passed in.
                order = (pageSetup.pageOrder.value == "overThenDown") ? 1 : 0;
            }
        }

        /// <summary>
        /// 用紙サイズ、倍率 (10～400)、向き (1 横, 2 縦, 0 既定)、ページの順序 (0 下へ, 1 右へ) を設定する。負の値 (Creator の -2 も) は変えない
        /// </summary>
        internal bool SetPageSetup(int paperSize, int scale, int orientation, int order)
        {
            // A negative scale skips the check. A non-negative one outside the range returns false
            // before any element is created, so the sheet is unchanged.
            if (scale >= 0 && (scale < 10 || scale > 400))
            {
                return false;
            }
            // From here on the element exists, even if every argument turns out to be negative and
            // nothing is written to it.
            CT_pageSetup pageSetup = CreatePageSetup();
            if (paperSize >= 0)
            {
                SetAttr(pageSetup, ref pageSetup.paperSize, "paperSize", paperSize.ToString());
            }
            if (scale >= 0)
            {
                SetAttr(pageSetup, ref pageSetup.scale, "scale", scale.ToString());
            }
            if (orientation >= 0)
            {
                // Any orientation above 2 also writes "default", the same as 0.
                string value = (orientation == 1) ? "landscape" : (orientation == 2) ? "portrait" : "default";
                SetAttr(pageSetup, ref pageSetup.orientation, "orientation", value);
            }
            if (order != -1)
            {
                SetAttr(pageSetup, ref pageSetup.pageOrder, "pageOrder", (order == 1) ? "overThenDown" : "downThenOver");
            }
            return true;
        }

        /// <summary>
        /// 余白 (インチ)
        /// </summary>
        internal void GetPageMargins(ref double left, ref double right, ref double top, ref double bottom, ref double header, ref double footer)
        {
            CT_pageMargins margins = worksheet.pageMargins;
            if (margins == null)
            {
                // Without a pageMargins element, all six ref values keep what the caller passed
                // in.
                return;
            }
            // Each side is parsed on its own with the invariant culture, so one bad attribute does
            // not stop the others from being read.
            ToDouble(margins.left, ref left);
            ToDouble(margins.right, ref right);
            ToDouble(margins.top, ref top);
            ToDouble(margins.bottom, ref bottom);
            ToDouble(margins.header, ref header);
            ToDouble(margins.footer, ref footer);
        }

        /// <summary>
        /// 余白 (インチ) を設定する。負の値は変えない
        /// </summary>
        internal bool SetPageMargins(double left, double right, double top, double bottom, double header, double footer)
        {
            // Example: SetPageMargins(1.0, -1, -1, -1, -1, -1) on a sheet without margins first
            // writes the six defaults, then overwrites left. The result is left 1, right 0.7, top
            // and bottom 0.75, header and footer 0.3.
            if (worksheet.pageMargins == null)
            {
                worksheet.pageMargins = worksheet.CreateChild<CT_pageMargins>("pageMargins");
                // 新しく作った要素は、必須の属性をすべて既定値 (Excel の標準) で持つ
                CT_pageMargins created = worksheet.pageMargins;
                SetAttr(created, ref created.left, "left", "0.7");
                SetAttr(created, ref created.right, "right", "0.7");
                SetAttr(created, ref created.top, "top", "0.75");
                SetAttr(created, ref created.bottom, "bottom", "0.75");
                SetAttr(created, ref created.header, "header", "0.3");
                SetAttr(created, ref created.footer, "footer", "0.3");
            }
            CT_pageMargins margins = worksheet.pageMargins;
            // Each argument is checked separately. 0 is a valid margin and is written, and ToStr
            // uses the invariant culture, so 0.5 is stored as "0.5" under any current culture.
            if (left >= 0)
            {
                SetAttr(margins, ref margins.left, "left", ToStr(left));
            }
            if (right >= 0)
            {
                SetAttr(margins, ref margins.right, "right", ToStr(right));
            }
            if (top >= 0)
            {
                SetAttr(margins, ref margins.top, "top", ToStr(top));
            }
            if (bottom >= 0)
            {
                SetAttr(margins, ref margins.bottom, "bottom", ToStr(bottom));
            }
            if (header >= 0)
            {
                SetAttr(margins, ref margins.header, "header", ToStr(header));
            }
            if (footer >= 0)
            {
                SetAttr(margins, ref margins.footer, "footer", ToStr(footer));
            }
            return true;
        }

        /// <summary>
        /// 印刷の中央寄せ。1 水平、2 垂直 (両方で 3)、どちらも無ければ 4
        /// </summary>
        internal void GetPrintOptions(ref int center)
        {
            // The flags are ORed together, e.g. both attributes true gives 1 | 2 = 3. A missing
            // printOptions element, like an element with neither flag, ends up as 4, the same
            // value SetPrintOptions takes for "none".
            center = 0;
            if (worksheet.printOptions != null)
            {
                if (IsTrue(worksheet.printOptions.horizontalCentered))
                {
                    center |= 1;
                }
                if (IsTrue(worksheet.printOptions.verticalCentered))
                {
                    center |= 2;
                }
            }
            if (center == 0)
            {
                center = 4;
            }
        }

        /// <summary>
        /// 印刷の中央寄せを設定する。1 水平、2 垂直、3 両方、4 なし
        /// </summary>
        internal bool SetPrintOptions(int center)
        {
            // Validated before the element is created, so 0 or 5 returns false and leaves the
            // sheet untouched.
            if (center < 1 || center > 4)
            {
                return false;
            }
            if (worksheet.printOptions == null)
            {
                worksheet.printOptions = worksheet.CreateChild<CT_printOptions>("printOptions");
            }
            CT_printOptions options = worksheet.printOptions;
            // Both bits are applied on every call: 4 has neither bit set and removes both
            // attributes, 3 sets both, and 1 sets horizontal while removing vertical.
            if ((center & 1) != 0)
            {
                SetAttr(options, ref options.horizontalCentered, "horizontalCentered", "1");
            }
            else
            {
                RemoveAttr(options, ref options.horizontalCentered, "horizontalCentered");
            }
            if ((center & 2) != 0)
            {
                SetAttr(options, ref options.verticalCentered, "verticalCentered", "1");
            }
            else
            {
                RemoveAttr(options, ref options.verticalCentered, "verticalCentered");
            }
            return true;
        }

        //------------------------------------------
        //             ヘッダー・フッター
        //------------------------------------------

        private CT_headerFooter CreateHeaderFooter()
        {
            if (worksheet.headerFooter == null)
            {
                worksheet.headerFooter = worksheet.CreateChild<CT_headerFooter>("headerFooter");
            }
            return worksheet.headerFooter;
        }

        // kind: 0 奇数ページ (通常), 1 偶数ページ, 2 先頭ページ
        private static string GetHeaderFooterText(XlsxBase node)
        {
            // A missing child element gives null, which the getters pass on as "not set".
            return (node == null) ? null : node.nodeValue;
        }

        /// <summary>
        /// ヘッダー文字列 (&amp;L 等の書式込み)。kind は 0 通常、1 偶数ページ、2 先頭ページ。無ければ null
        /// </summary>
        internal string GetHeaderString(int kind)
        {
            CT_headerFooter headerFooter = worksheet.headerFooter;
            if (headerFooter == null)
            {
                return null;
            }
            // Only 1 and 2 select the even and first variants; 0 and any other value, negative
            // ones included, fall through to the odd (normal) header.
            switch (kind)
            {
            case 1:
                return GetHeaderFooterText(headerFooter.evenHeader);
            case 2:
                return GetHeaderFooterText(headerFooter.firstHeader);
            default:
                return GetHeaderFooterText(headerFooter.oddHeader);
            }
        }

        /// <summary>
        /// フッター文字列 (&amp;L 等の書式込み)。kind は 0 通常、1 偶数ページ、2 先頭ページ。無ければ null
        /// </summary>
        internal string GetFooterString(int kind)
        {
            CT_headerFooter headerFooter = worksheet.headerFooter;
            if (headerFooter == null)
            {
                return null;
            }
            // Same kind mapping as GetHeaderString: anything other than 1 or 2 reads the odd
            // footer.
            switch (kind)
            {
            case 1:
                return GetHeaderFooterText(headerFooter.evenFooter);
            case 2:
                return GetHeaderFooterText(headerFooter.firstFooter);
            default:
                return GetHeaderFooterText(headerFooter.oddFooter);
            }
        }

        // ヘッダー・フッターの子要素に文字列を入れる (無ければ作る)
        private static void SetHeaderFooterText(CT_headerFooter headerFooter, ref XlsxBase node, string nodeName, string value)
        {
            // node is passed by ref so a newly created child is stored in the matching
            // headerFooter field, and later calls reuse it instead of adding a second element.
            if (node == null)
            {
                node = headerFooter.CreateChild<XlsxBase>(nodeName);
            }
            node.nodeValue = value;
            node.SetModify();
        }

        /// <summary>
        /// ヘッダーまたはフッターを設定する。hfType 0 は通常、1 (偶数ページ)、2 (先頭ページ) では
        /// differentOddEven、differentFirst も立てる
        /// </summary>
        internal bool SetHeaderFooter(string value, bool footerMode, int hfType)
        {
            CT_headerFooter headerFooter = CreateHeaderFooter();
            switch (hfType)
            {
            // The normal text leaves differentOddEven and differentFirst as they are, so flags set
            // by earlier calls stay on.
            case 0:
                if (footerMode)
                {
                    SetHeaderFooterText(headerFooter, ref headerFooter.oddFooter, "oddFooter", value);
                }
                else
                {
                    SetHeaderFooterText(headerFooter, ref headerFooter.oddHeader, "oddHeader", value);
                }
                break;

            case 1:
                if (footerMode)
                {
                    SetHeaderFooterText(headerFooter, ref headerFooter.evenFooter, "evenFooter", value);
                }
                else
                {
                    SetHeaderFooterText(headerFooter, ref headerFooter.evenHeader, "evenHeader", value);
                }
                // Setting an even-page text turns on differentOddEven so that the text is used.
                // This method only sets the flag; SetHeaderFooterMode is the way to clear it.
                SetAttr(headerFooter, ref headerFooter.differentOddEven, "differentOddEven", "1");
                break;

            case 2:
                if (footerMode)
                {
                    SetHeaderFooterText(headerFooter, ref headerFooter.firstFooter, "firstFooter", value);
                }
                else
                {
                    SetHeaderFooterText(headerFooter, ref headerFooter.firstHeader, "firstHeader", value);
                }
                // Likewise, a first-page text turns on differentFirst.
                SetAttr(headerFooter, ref headerFooter.differentFirst, "differentFirst", "1");
                break;

            default:
                // Any hfType outside 0..2 returns false without writing a text.
                return false;
            }
            return true;
        }

        /// <summary>
        /// mode の 1 は偶数ページ別指定、2 は先頭ページ別指定。立っていない方は外す
        /// </summary>
        internal void SetHeaderFooterMode(int mode)
        {
            CT_headerFooter headerFooter = CreateHeaderFooter();
            // For example, mode 3 sets both flags and 0 removes both; the even and first texts
            // already stored stay in place either way.
            if ((mode & 1) != 0)
            {
                SetAttr(headerFooter, ref headerFooter.differentOddEven, "differentOddEven", "1");
            }
            else
            {
                RemoveAttr(headerFooter, ref headerFooter.differentOddEven, "differentOddEven");
            }
            if ((mode & 2) != 0)
            {
                SetAttr(headerFooter, ref headerFooter.differentFirst, "differentFirst", "1");
            }
            else
            {
                RemoveAttr(headerFooter, ref headerFooter.differentFirst, "differentFirst");
            }
        }

        /// <summary>
        /// ヘッダー・フッターをページ余白に合わせるか (既定 true)
        /// </summary>
        internal bool GetAlignWithMargins()
        {
            // With no headerFooter element the default true is reported; only an explicit "0" or
            // "false" gives false.
            return worksheet.headerFooter == null || !IsFalse(worksheet.headerFooter.alignWithMargins);
        }

        internal void SetAlignWithMargins(bool align)
        {
            CT_headerFooter headerFooter = CreateHeaderFooter();
            // true is the default, so it is stored by removing the attribute, and false by writing
            // "0".
            if (align)
            {
                RemoveAttr(headerFooter, ref headerFooter.alignWithMargins, "alignWithMargins");
            }
            else
            {
                SetAttr(headerFooter, ref headerFooter.alignWithMargins, "alignWithMargins", "0");
            }
        }

        //------------------------------------------
        //                  改ページ
        //------------------------------------------

        internal int GetRowBreaksCount()
        {
            // Counts the brk children in the list rather than reading the count attribute.
            return (worksheet.rowBreaks == null) ? 0 : worksheet.rowBreaks.GetMainChildCount();
        }

        internal int GetColBreaksCount()
        {
            return (worksheet.colBreaks == null) ? 0 : worksheet.colBreaks.GetMainChildCount();
        }

        /// <summary>
        /// index 番目の行の改ページ位置 (この行の上で改ページする)
        /// </summary>
        internal void GetRowBreak(int index, ref int row)
        {
            // Precondition: rowBreaks exists and index is below GetRowBreaksCount(); neither is
            // checked here. A missing or non-integer id reads as 0.
            row = ToInt(((CT_brk)worksheet.rowBreaks.mainNodeList[index]).id, 0);
        }

        /// <summary>
        /// index 番目の列の改ページ位置 (この列の左で改ページする)
        /// </summary>
        internal void GetColBreak(int index, ref int col)
        {
            // Same precondition for colBreaks and index.
            col = ToInt(((CT_brk)worksheet.colBreaks.mainNodeList[index]).id, 0);
        }

        /// <summary>
        /// 行 y の上に改ページを置く。delete なら外す。戻り値 0 が成功
        /// </summary>
        internal int SetRowBreak(int y, bool delete)
        {
            // Only 1..1048575 is accepted; any other y returns 1 and changes nothing.
            if (y <= 0 || y > 1048575)
            {
                return 1;
            }
            if (worksheet.rowBreaks == null)
            {
                // Deleting when there is no rowBreaks element is a successful no-op that does not
                // create the element.
                if (delete)
                {
                    return 0;
                }
                worksheet.rowBreaks = worksheet.CreateChild<CT_rowBreaks>("rowBreaks");
            }
            SetBreak(worksheet.rowBreaks, y, 16383, delete);
            // Both counters are rewritten from the child count after every change, e.g. adding a
            // break to a list of two writes "3" to each. Deleting the last break leaves the
            // element in place with "0".
            SetAttr(worksheet.rowBreaks, ref worksheet.rowBreaks.count, "count", GetRowBreaksCount().ToString());
            SetAttr(worksheet.rowBreaks, ref worksheet.rowBreaks.manualBreakCount, "manualBreakCount", GetRowBreaksCount().ToString());
            return 0;
        }

        /// <summary>
        /// 列 x の左に改ページを置く。delete なら外す。戻り値 0 が成功
        /// </summary>
        internal int SetColBreak(int x, bool delete)
        {
            // Only 1..16383 is accepted; any other x returns 1 and changes nothing.
            if (x <= 0 || x > 16383)
            {
                return 1;
            }
            if (worksheet.colBreaks == null)
            {
                if (delete)
                {
                    return 0;
                }
                worksheet.colBreaks = worksheet.CreateChild<CT_colBreaks>("colBreaks");
            }
            // Same flow as SetRowBreak, with the column limit and the other max value.
            SetBreak(worksheet.colBreaks, x, 1048575, delete);
            SetAttr(worksheet.colBreaks, ref worksheet.colBreaks.count, "count", GetColBreaksCount().ToString());
            SetAttr(worksheet.colBreaks, ref worksheet.colBreaks.manualBreakCount, "manualBreakCount", GetColBreaksCount().ToString());
            return 0;
        }

        // 改ページを id の昇順に入れる (すでにあれば何もしない)。delete なら取り除く
        private void SetBreak(XlsxBase breaks, int id, int max, bool delete)
        {
            // pos starts at the end, so an id larger than every existing one is appended. The scan
            // relies on the list already being in ascending id order and stops at the first larger
            // id.
            int pos = breaks.GetMainChildCount();
            for (int i = 0; i < breaks.GetMainChildCount(); i++)
            {
                int brkId = ToInt(((CT_brk)breaks.mainNodeList[i]).id, 0);
                // A matching id is either removed (delete) or left as it is, so the same id is
                // never inserted twice.
                if (brkId == id)
                {
                    if (delete)
                    {
                        breaks.RemoveChild(i, 1);
                        breaks.SetModify();
                    }
                    return;
                }
                // Example: with ids 5, 10 and 20, inserting 12 stops at index 2 because 20 > 12,
                // so pos = 2 and the list becomes 5, 10, 12, 20.
                if (brkId > id)
                {
                    pos = i;
                    break;
                }
            }
            // An id to delete that was not found ends here with no change.
            if (delete)
            {
                return;
            }

            // A new break gets its parent and element name before its attributes are set. Every
            // break added here is marked manual with man="1" and is inserted at pos to keep the
            // order.
            CT_brk brk = new CT_brk();
            brk.SetParent(breaks, "brk");
            SetAttr(brk, ref brk.id, "id", id.ToString());
            SetAttr(brk, ref brk.max, "max", max.ToString());
            SetAttr(brk, ref brk.man, "man", "1");
            breaks.mainNodeList.Insert(pos, brk);
            breaks.SetModify();
        }

        //------------------------------------------
        //               プリンタ設定
        //------------------------------------------

        // pageSetup の r:id が指すプリンタ設定のリレーション
        private CT_Relationship GetPrinterSettingsRelationship()
        {
            // Returns null when there is no pageSetup, no valid r:id or no relationships part, so
            // callers treat all three cases as "no printer settings".
            if (worksheet.pageSetup == null || !XlsxBaseAttr.IsValid(worksheet.pageSetup.r_id) || sheetRelationships == null)
            {
                return null;
            }
            int index = 0;
            // The index output of SelectId is not used; whatever SelectId returns for the r:id
            // value is the result.
            return sheetRelationships.SelectId(worksheet.pageSetup.r_id.value, ref index);
        }

        /// <summary>
        /// シートのプリンタ設定 (DEVMODE のバイト列) を写す。無ければ false
        /// </summary>
        internal bool GetPrinterSettingsBin(ref XlsxPrinterSettingsBin printerSettingsBin)
        {
            CT_Relationship rel = GetPrinterSettingsRelationship();
            // Also false when the relationship exists but its part was not found during
            // LoadRelationships (xmlsEntry left null) or holds no data.
            if (rel == null || rel.xmlsEntry == null || rel.xmlsEntry.fileData == null)
            {
                return false;
            }
            // A new array of fileDataSize bytes is filled, so the caller's copy does not share
            // storage with the part; fileDataSize sets the length even if fileData is longer.
            printerSettingsBin.size = rel.xmlsEntry.fileDataSize;
            printerSettingsBin.data = new byte[printerSettingsBin.size];
            Array.Copy(rel.xmlsEntry.fileData, printerSettingsBin.data, printerSettingsBin.size);
            return true;
        }

        /// <summary>
        /// シートのプリンタ設定を置き換える。無ければ printerSettingsN.bin のパートを作る
        /// </summary>
        internal void SetPrinterSettingsBin(XlsxPrinterSettingsBin printerSettingsBin)
        {
            // The input is copied first, so later changes to the caller's array do not reach the
            // stored part; data must hold at least size bytes.
            byte[] data = new byte[printerSettingsBin.size];
            Array.Copy(printerSettingsBin.data, data, printerSettingsBin.size);

            CT_Relationship rel = GetPrinterSettingsRelationship();
            // An existing part is overwritten in place, with no change to relationships, content
            // types or r:id.
            if (rel != null && rel.xmlsEntry != null)
            {
                rel.xmlsEntry.fileData = data;
                rel.xmlsEntry.fileDataSize = printerSettingsBin.size;
                return;
            }

            // Otherwise a new part is added. For example, serial 2 from GetNextSerial gives the
            // entry "xl/printerSettings/printerSettings2.bin" and the relationship target
            // "../printerSettings/printerSettings2.bin", relative to the sheet part's folder.
            const string folder = "xl/printerSettings/printerSettings";
            int serial = xlsxBookData.baseXlsxZip.GetNextSerial(folder);
            XmlsEntry entry = xlsxBookData.baseXlsxZip.AppendBinaryEntry(folder + serial + ".bin", data, printerSettingsBin.size);
            // A Default content type for the "bin" extension is registered so the new part is
            // typed in the package.
            xlsxBookData.contentTypes.CreateDefault("bin", "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings");

            // Strict and transitional documents need different relationship type URIs, chosen here
            // by isStrict.
            string type = xlsxBookData.isStrict
                ? "http://purl.oclc.org/ooxml/officeDocument/relationships/printerSettings"
                : "http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings";
            // CreateRelationships adds the sheet's rels part if it does not exist yet; tying the
            // new relationship to the entry lets GetPrinterSettingsBin reach the data without
            // reloading.
            rel = CreateRelationships().Add(type, "../printerSettings/printerSettings" + serial + ".bin");
            rel.xmlsEntry = entry;

            // pageSetup is created if missing and its r:id is pointed at the new relationship's
            // Id, which is what GetPrinterSettingsRelationship follows.
            CT_pageSetup pageSetup = CreatePageSetup();
            SetAttr(pageSetup, ref pageSetup.r_id, "r:id", rel.Id.value);
        }
    }
}
