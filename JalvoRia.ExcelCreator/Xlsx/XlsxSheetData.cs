/*
 * Holds one worksheet of a workbook and links its sheet element, its parsed worksheet part, its
 * relationships part and its first drawing. GetElementData must run first. It stores the book,
 * sheet and entry, builds the worksheet tree, sets the sheet index and loads relationships and the
 * drawing. Only after that does it collect template variable names, because text-box names come
 * from the drawing. SetElementData writes the drawing, the relationships and the worksheet back to
 * their entries. The private helpers for attributes, flags, numbers and the first sheet view serve
 * the other methods of the class, including the page-setup code.
 */
using System;
using System.Collections.Generic;
using JalvoRia.ExcelCreator;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// ワークシート一枚分の情報。workbook.xml の sheet 要素、シートのパート (worksheet)、
    /// そのリレーションと描画、テンプレートの変数名 (**名前) を持ち、セル・行・列・結合・
    /// ページ設定などの操作を worksheet に対して行う
    /// </summary>
    internal partial class XlsxSheetData : XlsxDisposable
    {
        /// <summary>
        /// Owning book: used to find and add zip entries and to read book-wide settings such as
        /// isStrict and the keyword test.
        /// </summary>
        internal XlsxBookData xlsxBookData;
        internal CT_sheet sheet;
        /// <summary>
        /// The sheet's own part; SetElementData writes worksheet back into it.
        /// </summary>
        internal XmlsEntry xmlsEntry;
        internal CT_worksheet worksheet;
        /// <summary>
        /// sheetRelationships and relsXmlsEntry stay null for a sheet without a rels part until
        /// CreateRelationships adds one.
        /// </summary>
        internal CT_Relationships sheetRelationships;
        internal XmlsEntry relsXmlsEntry;
        internal XlsxDrawing xlsxDrawing;
        /// <summary>
        /// Filled by LoadVarName from cells and text boxes, and disposed together with the sheet.
        /// </summary>
        internal XlsxVarName varName = new XlsxVarName();

        /// <summary>
        /// 結合するとき、範囲が既存の結合と重なっていたら既存の結合を外す
        /// </summary>
        internal bool MergeCellAreaCheckMode;

        private bool changeRefSheetFlg;

        public XlsxSheetData()
        {
        }

        /// <summary>
        /// Child objects are disposed only when disposing is true; the references are cleared in
        /// both cases, and the disposed flag turns later calls into no-ops.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (worksheet != null)
                    {
                        worksheet.Dispose();
                    }
                    if (xlsxDrawing != null)
                    {
                        xlsxDrawing.Dispose();
                    }
                    varName.Dispose();
                }
                worksheet = null;
                xlsxDrawing = null;
                sheetRelationships = null;
                disposed = true;
            }
        }

        //------------------------------------------
        //                読み込み・書き出し
        //------------------------------------------

        /// <summary>
        /// シートのパートを読み込み、リレーションと描画を読み、変数名を集める。
        /// clearVarNameFlg のときは変数名のセルの値を消す (書式は残す)
        /// </summary>
        internal bool GetElementData(XlsxBookData bookData, CT_sheet sheet, XmlsEntry entry, int ownSheetIndex, bool clearVarNameFlg)
        {
            this.xlsxBookData = bookData;
            this.sheet = sheet;
            this.xmlsEntry = entry;

            // The worksheet is built with this object passed in, so the book, sheet and entry
            // fields are assigned first; the book and sheet links are then also set on it.
            worksheet = new CT_worksheet(entry, this);
            worksheet.xlsxBookData = bookData;
            worksheet.xlsxSheetData = this;
            SetOwnSheetIndex(ownSheetIndex);

            // Relationships and the drawing must be loaded before LoadVarName, because text-box
            // names are read from xlsxDrawing.
            LoadRelationships();
            LoadVarName(clearVarNameFlg);
            return true;
        }

        /// <summary>
        /// ブック内でのシートの位置 (0 始まり) を設定する
        /// </summary>
        internal void SetOwnSheetIndex(int index)
        {
            // The index and the book and sheet links are copied to sheetData as well; a worksheet
            // without sheetData only gets the index.
            worksheet.ownSheetIndex = index;
            if (worksheet.sheetData != null)
            {
                worksheet.sheetData.ownSheetIndex = index;
                worksheet.sheetData.xlsxBookData = xlsxBookData;
                worksheet.sheetData.xlsxSheetData = this;
            }
        }

        /// <summary>
        /// シート、リレーション、描画をそれぞれのパートへ書き出す
        /// </summary>
        internal bool SetElementData()
        {
            // The drawing and relationships are written only if they were loaded or created; the
            // worksheet itself is always written, last.
            if (xlsxDrawing != null && xlsxDrawing.xmlsEntry != null)
            {
                xlsxDrawing.SetElementData(xlsxDrawing.xmlsEntry, xlsxDrawing.xmlsEntry.xlsxXml, xlsxDrawing.xmlsEntry.xlsxXml.namespaceURI);
            }
            if (sheetRelationships != null && relsXmlsEntry != null)
            {
                sheetRelationships.SetElementData(relsXmlsEntry, relsXmlsEntry.xlsxXml, relsXmlsEntry.xlsxXml.namespaceURI);
            }
            worksheet.SetElementData(xmlsEntry, xmlsEntry.xlsxXml, xmlsEntry.xlsxXml.namespaceURI);
            return true;
        }

        // _rels/sheetN.xml.rels を読み、描画があれば読み込む
        private void LoadRelationships()
        {
            // The rels file name is derived from the sheet part's full name; with no such entry
            // the method returns and sheetRelationships stays null.
            InternalFileName ifn = new InternalFileName(xmlsEntry.fullName);
            relsXmlsEntry = xlsxBookData.SearchEntry(null, ifn.GetRelationsipsFileName());
            if (relsXmlsEntry == null)
            {
                return;
            }

            sheetRelationships = new CT_Relationships(relsXmlsEntry.xlsxXml.reader, null);
            uint flags = 0;
            for (int count = sheetRelationships.GetMainChildCount(), i = 0; i < count; i++)
            {
                CT_Relationship rel = (CT_Relationship)sheetRelationships.mainNodeList[i];
                if (!XlsxBaseAttr.IsValid(rel.Target))
                {
                    continue;
                }
                // A relationship without a valid Target, or whose part is not found, keeps a null
                // xmlsEntry and is skipped.
                rel.xmlsEntry = xlsxBookData.SearchEntry(null, XlsxShared.RootPathConvert(rel.Target.value, false));
                if (rel.xmlsEntry == null)
                {
                    continue;
                }
                // The xlsxDrawing == null test means only the first drawing relationship is
                // loaded; later drawings are not read.
                if (xlsxBookData.GetRelationType(rel.Type.value, ref flags) == XlsxRelationType.Drawing && xlsxDrawing == null)
                {
                    xlsxDrawing = new XlsxDrawing(rel.xmlsEntry.xlsxXml.reader);
                    xlsxDrawing.xlsxBookData = xlsxBookData;
                    xlsxDrawing.xmlsEntry = rel.xmlsEntry;
                    xlsxDrawing.LoadRelationships();
                    xlsxDrawing.LoadDrawTableAll();
                }
            }
        }

        // セルとテキストボックスの変数名 (**名前) を集める
        private void LoadVarName(bool clearVarNameFlg)
        {
            CT_sheetData sheetData = worksheet.sheetData;
            if (sheetData != null)
            {
                // start(0, 0) begins the walk and next returns each cell with its position and
                // row; a false result ends the loop.
                bool ret = sheetData.start(0, 0);
                while (ret)
                {
                    int x = 0, y = 0;
                    CT_row row = null;
                    CT_c c = null;
                    ret = sheetData.next(ref x, ref y, ref row, ref c);
                    if (!ret)
                    {
                        break;
                    }

                    XlsxCellValue value = new XlsxCellValue();
                    c.GetCellValue(ref value);
                    // Only string cells that IsKeyword accepts become variable names; every other
                    // cell is passed over.
                    if (value.valueType != XlsxCellValueType.String || !xlsxBookData.IsKeyword(value.s))
                    {
                        continue;
                    }

                    XlsxVarNameDef def = new XlsxVarNameDef();
                    // Names are stored upper-cased, so two spellings that differ only in case map
                    // to the same entry; a style number of -1 is stored as 0.
                    def.name = value.s.ToUpper();
                    def.sx = x;
                    def.sy = y;
                    def.xf = (value.xfno == -1) ? 0 : value.xfno;
                    varName.SearchVarNameNo(def, true);

                    if (clearVarNameFlg)
                    {
                        XlsxCellValue clear = new XlsxCellValue();
                        clear.valueType = XlsxCellValueType.InitValue;
                        // Written through the row at column x, replacing the name cell's value
                        // with an InitValue.
                        row.WriteValue(x, clear);
                    }
                }
            }

            if (xlsxDrawing == null)
            {
                return;
            }
            for (int i = 0; i < xlsxDrawing.drawValueList.Count; i++)
            {
                XlsxDrawValue drawValue = xlsxDrawing.drawValueList[i];
                // Only text boxes whose txBody_DontTouch is set are scanned, and that object is
                // stored on each definition found in them.
                if (!drawValue.isTextBox || drawValue.txBody_DontTouch == null)
                {
                    continue;
                }
                foreach (XlsxDrawTxBody_p p in drawValue.txBody.ps)
                {
                    foreach (XlsxDrawTxBody_r r in p.rs)
                    {
                        if (xlsxBookData.IsKeyword(r.t))
                        {
                            XlsxVarNameDef def = new XlsxVarNameDef();
                            def.name = r.t.ToUpper();
                            // A text-box name takes the drawing's from anchor as its position.
                            // txtBoxId is the 1-based position in drawValueList, e.g. the first
                            // drawing value gives 1.
                            def.sx = drawValue.from.col;
                            def.sy = drawValue.from.row;
                            def.txtBoxId = i + 1;
                            def.txBody = drawValue.txBody_DontTouch;
                            varName.SearchVarNameNo(def, true);
                        }
                    }
                }
            }
        }

        // シートのリレーションを返す。無ければ作る
        private CT_Relationships CreateRelationships()
        {
            if (sheetRelationships == null)
            {
                InternalFileName ifn = new InternalFileName(xmlsEntry.fullName);
                // A new rels part is added from the XlsxInitial.Relationships template and marked
                // modified.
                relsXmlsEntry = xlsxBookData.AppendEntry(ifn.GetRelationsipsFileName(), null, XlsxInitial.Relationships);
                sheetRelationships = new CT_Relationships(relsXmlsEntry.xlsxXml.reader, null);
                sheetRelationships.SetModify();
            }
            return sheetRelationships;
        }

        //------------------------------------------
        //                属性の操作
        //------------------------------------------

        // 属性値を設定する (無ければ追加する)
        private static void SetAttr(XlsxBase node, ref XlsxBaseAttr attr, string name, string value)
        {
            // An existing attribute object is reused, so the field passed by ref keeps pointing at
            // the same object; a new one is created only when the field is null.
            if (attr == null)
            {
                attr = new XlsxBaseAttr();
            }
            attr.value = value;
            // LearnAttribute registers the name and value on the node, and the node is then marked
            // modified.
            node.LearnAttribute(name, null, attr, true, -1);
            node.SetModify();
        }

        // 属性を取り除く
        private static void RemoveAttr(XlsxBase node, ref XlsxBaseAttr attr, string name)
        {
            // An absent attribute is a no-op, so the node is not marked modified.
            if (attr != null)
            {
                node.RemoveAttribute(name);
                attr = null;
                node.SetModify();
            }
        }

        // "1" または "true" なら true
        private static bool IsTrue(XlsxBaseAttr attr)
        {
            // "1" must match exactly, while "true" matches in any case. IsTrue and IsFalse are
            // both false for a missing attribute, so default-on flags are read as !IsFalse and
            // default-off flags as IsTrue.
            return XlsxBaseAttr.IsValid(attr) && (attr.value == "1" || string.Compare(attr.value, "true", true) == 0);
        }

        // "0" または "false" なら true
        private static bool IsFalse(XlsxBaseAttr attr)
        {
            return XlsxBaseAttr.IsValid(attr) && (attr.value == "0" || string.Compare(attr.value, "false", true) == 0);
        }

        private static int ToInt(XlsxBaseAttr attr, int defaultValue)
        {
            int value;
            // Example: "12" gives 12, while "abc" or a missing attribute gives defaultValue.
            if (XlsxBaseAttr.IsValid(attr) && int.TryParse(attr.value, out value))
            {
                return value;
            }
            return defaultValue;
        }

        private static string ToStr(double value)
        {
            // The invariant culture keeps "." as the decimal separator, e.g. 0.75 becomes "0.75".
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private static bool ToDouble(XlsxBaseAttr attr, ref double value)
        {
            // A missing attribute short-circuits and leaves value unchanged, while a present but
            // unparsable one makes TryParse write 0 into value and return false.
            return XlsxBaseAttr.IsValid(attr) && double.TryParse(attr.value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        // 子要素を集める (型のあるノードと、ほかのノードが包んでいるクラスの両方を見る)
        private static void CollectNodes<T>(XlsxBase node, List<T> list, bool deep) where T : XlsxBase
        {
            if (node == null)
            {
                return;
            }
            // Both mainNodeList and childNodeList are searched, in that order.
            foreach (XlsxBase child in node.mainNodeList)
            {
                CollectNode(child, list, deep);
            }
            foreach (XlsxBase child in node.childNodeList)
            {
                CollectNode(child, list, deep);
            }
        }

        private static void CollectNode<T>(XlsxBase child, List<T> list, bool deep) where T : XlsxBase
        {
            // A child that wraps a customClass is judged by that class instead of by itself.
            XlsxBase item = (child.customClass != null) ? child.customClass : child;
            T found = item as T;
            if (found != null)
            {
                // Duplicates are skipped with a linear Contains. With deep set, the walk descends
                // only into children that do not match, so nodes nested inside a match are not
                // collected.
                if (!list.Contains(found))
                {
                    list.Add(found);
                }
            }
            else if (deep)
            {
                CollectNodes(item, list, deep);
            }
        }

        // 最初のシートビュー。無ければ作る
        private CT_sheetView GetSheetView()
        {
            // sheetViews and a first sheetView are created when missing, the view with
            // workbookViewId "0". Only the first view is returned, so every setter edits that same
            // view.
            if (worksheet.sheetViews == null)
            {
                worksheet.sheetViews = worksheet.CreateChild<CT_sheetViews>("sheetViews");
            }
            if (worksheet.sheetViews.GetMainChildCount() == 0)
            {
                CT_sheetView view = new CT_sheetView();
                view.SetParent(worksheet.sheetViews, "sheetView");
                worksheet.sheetViews.mainNodeList.Add(view);
                SetAttr(view, ref view.workbookViewId, "workbookViewId", "0");
            }
            return (CT_sheetView)worksheet.sheetViews.mainNodeList[0];
        }
    }
}
