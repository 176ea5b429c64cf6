/*
 * Loads an xlsx package into an in-memory book model, edits its sheets, and writes the model back
 * as package parts. GetElementData follows the root relationships to the workbook, reads its
 * relationship file and links each internal relationship to its zip entry. It then builds the
 * styles, theme colours, shared strings, calculation chain, custom properties and one
 * XlsxSheetData per workbook sheet. CreateNewSheet, CopySheet and DeleteSheet keep four things in
 * step: the workbook sheet list, sheetDataList, the workbook relationships and the content-type
 * overrides. SetElementData serialises sheets first and content types last, so overrides added or
 * removed by edits are included.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xlsx;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// ブックのデータ（パーツ、シート、スタイル、共有文字列、リレーション）
    /// </summary>
    internal partial class XlsxBookData : XlsxDisposable
    {
        /// <summary>
        /// Namespace of the relationship files that CopyRelations writes for copied parts.
        /// </summary>
        private const string NsPackageRel = "http://schemas.openxmlformats.org/package/2006/relationships";
        private const string RelTypeBase = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
        /// <summary>
        /// Used instead of RelTypeBase when the workbook uses the strict namespace, so
        /// relationships added to a strict book share its namespace.
        /// </summary>
        private const string RelTypeBaseStrict = "http://purl.oclc.org/ooxml/officeDocument/relationships/";
        private const string ContentTypeWorksheet = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";
        private const string ContentTypeSharedStrings = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";

        // 変数名の既定（新しいブックに引き継ぐ）
        private static string sharedKeyword = "**";
        /// <summary>
        /// These static values are copied into insertMode and keyword when each instance is
        /// constructed, so changing them affects only books created afterwards.
        /// </summary>
        private static int sharedInsertMode = 0;

        /// <summary>
        /// zip の内容
        /// </summary>
        internal XlsxZip baseXlsxZip;

        /// <summary>
        /// [Content_Types].xml
        /// </summary>
        internal XlsxContentTypes contentTypes = new XlsxContentTypes();
        internal XmlsEntry contentTypesEntry;

        /// <summary>
        /// xl/workbook.xml とそのリレーション
        /// </summary>
        internal CT_workbook workbook;
        internal XmlsEntry workbookEntry;
        internal CT_Relationships workbookRelationships;
        internal XmlsEntry workbookRelsEntry;

        /// <summary>
        /// xl/styles.xml
        /// </summary>
        internal CT_styleSheet styleSheet;
        internal XmlsEntry stylesEntry;

        /// <summary>
        /// docProps/custom.xml（無ければ null）
        /// </summary>
        internal XlsxCustom xlsxCustom;
        internal XmlsEntry customEntry;

        /// <summary>
        /// シート（workbook の sheet と同じ並び、ワークシートでないシートは null）
        /// </summary>
        internal List<XlsxSheetData> sheetDataList = new List<XlsxSheetData>();

        /// <summary>
        /// strict 形式かどうか
        /// </summary>
        internal bool isStrict;

        /// <summary>
        /// 行・列の挿入削除で名前の参照範囲も変えるかどうか
        /// </summary>
        internal bool isChangeName = true;

        /// <summary>
        /// テーマの色（ST_SchemeColorVal の番号ごと、0xRRGGBB）
        /// </summary>
        internal int[] themeSchemeColorVal;

        /// <summary>
        /// 画像を削除しないモード
        /// </summary>
        internal bool imageFileNonDeleteMode;

        // 変数名
        internal VarNameMode varNameMode;
        /// <summary>
        /// Starts from the static default at construction and can then be changed per book.
        /// </summary>
        internal int insertMode = sharedInsertMode;
        internal string keyword = sharedKeyword;

        // 共有文字列（読み込んだ順に追加のみ）
        private List<string> sharedStrings = new List<string>();
        /// <summary>
        /// Kept alongside sharedStrings and added to in the same order, so one index refers to the
        /// same entry in both lists.
        /// </summary>
        private List<string> sharedStringsXml = new List<string>();
        /// <summary>
        /// Maps shared-string text to its index using an ordinal comparer, so "Abc" and "abc" get
        /// separate entries.
        /// </summary>
        private Dictionary<string, int> sharedStringTable = new Dictionary<string, int>(StringComparer.Ordinal);
        private XmlsEntry sharedStringsEntry;

        // 計算チェーン
        private class CalcCell
        {
            /// <summary>
            /// sheetId of the owning sheet; DeleteSheet drops every entry whose sheetId matches the
            /// deleted sheet.
            /// </summary>
            internal int sheetId;
            internal int x;
            internal int y;
            internal List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
        }
        /// <summary>
        /// Stays null when the workbook has no calcChain relationship, which is why DeleteSheet
        /// checks it before filtering.
        /// </summary>
        private List<CalcCell> calcChain;
        private XmlsEntry calcChainEntry;

        /// <summary>
        /// Sizes the colour table to at least 18 slots so that every index written by
        /// SetThemeColors (the highest is 16) fits, then fills it with built-in defaults that
        /// LoadThemeColors may later replace.
        /// </summary>
        public XlsxBookData()
        {
            // If the enum reports more values, the extra slots stay 0 unless something else fills
            // them.
            int count = Math.Max(ST_SchemeColorVal.GetCount(), 18);
            this.themeSchemeColorVal = new int[count];
            SetThemeColors(new[] { 0x000000, 0xFFFFFF, 0x44546A, 0xE7E6E6, 0x4472C4, 0xED7D31, 0xA5A5A5, 0xFFC000, 0x5B9BD5, 0x70AD47, 0x0563C1, 0x954F72 });
        }

        /// <summary>
        /// Disposes each non-null sheet, then the workbook, stylesheet and workbook relationships,
        /// and clears the shared-string caches; running it again does nothing because of the
        /// disposed check.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    foreach (var sheetData in this.sheetDataList)
                    {
                        if (sheetData != null)
                        {
                            sheetData.Dispose();
                        }
                    }
                    this.sheetDataList.Clear();

                    if (this.workbook != null)
                    {
                        this.workbook.Dispose();
                        this.workbook = null;
                    }
                    if (this.styleSheet != null)
                    {
                        this.styleSheet.Dispose();
                        this.styleSheet = null;
                    }
                    if (this.workbookRelationships != null)
                    {
                        this.workbookRelationships.Dispose();
                        this.workbookRelationships = null;
                    }
                    this.sharedStrings.Clear();
                    this.sharedStringsXml.Clear();
                    this.sharedStringTable.Clear();
                    // The zip reference is only dropped here, not disposed.
                    this.baseXlsxZip = null;
                }
            }
            base.Dispose(disposing);
        }

        #region 読み込み

        /// <summary>
        /// Same as the two-argument overload with clearVarNameFlg set to true.
        /// </summary>
        internal bool GetElementData(XlsxZip xlsxZip)
        {
            return GetElementData(xlsxZip, true);
        }

        /// <summary>
        /// zip の各パーツを解析する
        /// </summary>
        internal bool GetElementData(XlsxZip xlsxZip, bool clearVarNameFlg)
        {
            // Must be set first because every SearchEntry and AppendEntry call below goes through
            // this zip.
            this.baseXlsxZip = xlsxZip;

            // [Content_Types].xml
            this.contentTypesEntry = SearchEntry(null, "[Content_Types].xml");
            if (this.contentTypesEntry == null)
            {
                return false;
            }
            // Returns false before this point when the package has no [Content_Types].xml entry.
            this.contentTypes.GetElementData(this.contentTypesEntry.xlsxXml.reader);

            // xl/workbook.xml（_rels/.rels の officeDocument）
            string workbookName = "xl/workbook.xml";
            // customName stays null unless the root relationships name a custom-properties part,
            // and that null later skips reading custom properties.
            string customName = null;
            var rootRels = SearchEntry(null, "_rels/.rels");
            if (rootRels != null && rootRels.fileData != null)
            {
                foreach (var rel in ReadRelationships(rootRels.fileData))
                {
                    string type = GetTypeName(rel.Key);
                    // パッケージのルートからの相対パス
                    if (type == "officeDocument")
                    {
                        // A leading '/' is trimmed, so a target of "/xl/workbook.xml" becomes the
                        // entry name "xl/workbook.xml"; without root relationships or an
                        // officeDocument entry the default name above is used.
                        workbookName = rel.Value.TrimStart('/');
                    }
                    else if (type == "custom-properties")
                    {
                        customName = rel.Value.TrimStart('/');
                    }
                }
            }

            // A missing workbook part, or one with no XML reader, makes the whole load fail.
            this.workbookEntry = SearchEntry(null, workbookName);
            if (this.workbookEntry == null || this.workbookEntry.xlsxXml.reader == null)
            {
                return false;
            }

            // Strict-format packages are recognised only by the workbook's root namespace; once
            // isStrict is set, it is copied onto each part's xlsxXml as that part is opened or
            // created.
            string ns = this.workbookEntry.xlsxXml.namespaceURI;
            if (ns != null && ns.StartsWith("http://purl.oclc.org/ooxml/"))
            {
                this.isStrict = true;
            }
            this.workbookEntry.xlsxXml.isStrict = this.isStrict;

            // Back-pointer so the workbook can reach the book's data.
            this.workbook = new CT_workbook(this.workbookEntry.xlsxXml.reader, null);
            this.workbook.xlsxBookData = this;

            // xl/_rels/workbook.xml.rels
            string relsName = new InternalFileName(this.workbookEntry.fullName).GetRelationsipsFileName();
            this.workbookRelsEntry = SearchEntry(null, relsName);
            // Without a relationship file, one is created from the initial template so
            // workbookRelationships is never built from a missing entry.
            if (this.workbookRelsEntry == null)
            {
                this.workbookRelsEntry = AppendEntry(relsName, null, XlsxInitial.Relationships);
            }
            this.workbookRelationships = new CT_Relationships(this.workbookRelsEntry.xlsxXml.reader, null);

            // Folder of the workbook part including the trailing slash, for example
            // "xl/workbook.xml" gives "xl/"; relative targets are resolved against it.
            string folder = this.workbookEntry.fullName.Substring(0, this.workbookEntry.fullName.LastIndexOf('/') + 1);
            int relCount = this.workbookRelationships.GetMainChildCount();
            for (int i = 0; i < relCount; ++i)
            {
                var rel = (CT_Relationship)this.workbookRelationships.mainNodeList[i];
                // External relationships point outside the package, so they keep a null xmlsEntry.
                if (XlsxBaseAttr.IsValid(rel.TargetMode) && rel.TargetMode.value == "External")
                {
                    continue;
                }
                // A target that names no entry also leaves xmlsEntry null, and the lookups below
                // check for that.
                rel.xmlsEntry = SearchEntry(null, ResolveTarget(folder, rel.Target.value));
            }

            // 新しいブックにはスタイルとテーマのリレーションが無いので作る
            EnsureRelationship("styles", folder + "styles.xml", "styles.xml");
            // Each EnsureRelationship call adds a relationship only when the part exists in the
            // zip but nothing refers to it; the styles call works the same way.
            EnsureRelationship("theme", folder + "theme/theme1.xml", "theme/theme1.xml");

            // スタイル（無いブックには既定のスタイルを作る）
            var stylesRel = FindRelationship("styles");
            // The first styles relationship found is used; a relationship whose part is missing or
            // unreadable is treated the same as no relationship at all.
            this.stylesEntry = stylesRel != null ? stylesRel.xmlsEntry : null;
            // The stale relationship is removed and a default stylesheet is created along with its
            // content-type override and a new relationship, so styleSheet is never built from a
            // null reader.
            if (this.stylesEntry == null || this.stylesEntry.xlsxXml.reader == null)
            {
                if (stylesRel != null)
                {
                    this.workbookRelationships.Remove(stylesRel);
                }
                string stylesName = folder + "styles.xml";
                // The version argument passed to the initial styles template depends on isStrict.
                string stylesXml = XlsxInitial.styles(this.isStrict ? (xlsxVersion)(-2007) : xlsxVersion.ver2007);
                this.stylesEntry = AppendEntry(stylesName, null, stylesXml);
                this.stylesEntry.fileData = null;
                this.stylesEntry.fileDataSize = 0;
                this.contentTypes.CreateOverride(XlsxShared.RootPathConvert(stylesName, true),
                    "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml");
                // The relationship target is relative to the workbook folder, while the entry and
                // override use the full name.
                this.workbookRelationships.Add(GetRelationshipType("styles"), "styles.xml").xmlsEntry = this.stylesEntry;
            }
            this.stylesEntry.xlsxXml.isStrict = this.isStrict;
            this.styleSheet = new CT_styleSheet(this.stylesEntry.xlsxXml.reader, null);

            // テーマの色
            var themeRel = FindRelationship("theme");
            // Colours are read from the raw bytes of the theme part; without a theme the defaults
            // set in the constructor stay in place.
            if (themeRel != null && themeRel.xmlsEntry != null && themeRel.xmlsEntry.fileData != null)
            {
                LoadThemeColors(themeRel.xmlsEntry.fileData);
            }

            // 共有文字列
            var sstRel = FindRelationship("sharedStrings");
            // Only the first sharedStrings relationship found is loaded; without one the
            // shared-string lists stay empty and sharedStringsEntry stays null.
            if (sstRel != null && sstRel.xmlsEntry != null)
            {
                this.sharedStringsEntry = sstRel.xmlsEntry;
                LoadSharedStrings(this.sharedStringsEntry.xlsxXml.reader);
            }

            // 計算チェーン
            var calcRel = FindRelationship("calcChain");
            // Without a calcChain relationship, calcChain stays null.
            if (calcRel != null && calcRel.xmlsEntry != null)
            {
                this.calcChainEntry = calcRel.xmlsEntry;
                LoadCalcChain(this.calcChainEntry.xlsxXml.reader);
            }

            // ユーザー設定のプロパティ
            if (customName != null)
            {
                this.customEntry = SearchEntry(null, customName);
                // xlsxCustom stays null when the part is missing or has no reader, and
                // SetElementData then skips writing it.
                if (this.customEntry != null && this.customEntry.xlsxXml.reader != null)
                {
                    this.xlsxCustom = new XlsxCustom(this.customEntry.xlsxXml.reader, null);
                }
            }

            // シート
            if (this.workbook.sheets != null)
            {
                // Sheets are read in workbook order, and the position i passed to each sheet is
                // its index in sheetDataList.
                int count = this.workbook.sheets.GetMainChildCount();
                for (int i = 0; i < count; ++i)
                {
                    var sheet = (CT_sheet)this.workbook.sheets.mainNodeList[i];
                    XlsxSheetData sheetData = null;
                    int index = 0;
                    // The sheet's r:id is looked up in the workbook relationships; a sheet without
                    // a valid id gets no relationship.
                    CT_Relationship rel = XlsxBaseAttr.IsValid(sheet.id) ? this.workbookRelationships.SelectId(sheet.id.value, ref index) : null;

                    // Only parts whose relationship type ends in "worksheet" are parsed; any other
                    // sheet, or one whose part is missing, adds a null entry so the list indexes
                    // keep matching the workbook sheet list.
                    if (rel != null && rel.xmlsEntry != null && GetTypeName(rel.Type.value) == "worksheet")
                    {
                        rel.xmlsEntry.xlsxXml.isStrict = this.isStrict;
                        sheetData = new XlsxSheetData();
                        if (!sheetData.GetElementData(this, sheet, rel.xmlsEntry, i, clearVarNameFlg))
                        {
                            return false;
                        }
                    }
                    // If any worksheet fails to parse, the method returns false at once and the
                    // sheets after it are not added.
                    this.sheetDataList.Add(sheetData);
                }
            }

            // Defined names are loaded only after every sheet has been added to the list.
            this.workbook.LoadDefinedNames();

            return true;
        }

        /// <summary>
        /// リレーションファイルの (Type, Target) を読む
        /// </summary>
        private static List<KeyValuePair<string, string>> ReadRelationships(byte[] data)
        {
            // Returns every Relationship element's Type and Target in document order; missing
            // attributes come back as null, and duplicates are kept.
            var list = new List<KeyValuePair<string, string>>();
            var settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;

            using (var reader = XmlReader.Create(new MemoryStream(data), settings))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Relationship")
                    {
                        // Matches on local name only, so any namespace prefix is accepted.
                        list.Add(new KeyValuePair<string, string>(reader.GetAttribute("Type"), reader.GetAttribute("Target")));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// リレーションの Type の末尾（"worksheet" など）
        /// </summary>
        private static string GetTypeName(string type)
        {
            // Null gives an empty string, which no caller's type name matches.
            if (type == null)
            {
                return "";
            }
            // Keeps the text after the last '/', for example ".../relationships/worksheet" gives
            // "worksheet"; this lets transitional and strict type URIs compare equal.
            return type.Substring(type.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// workbook.xml からの相対パスをパッケージ内の名前にする
        /// </summary>
        private static string ResolveTarget(string folder, string target)
        {
            if (target == null)
            {
                return null;
            }
            // A target that starts with '/' is already relative to the package root, so the
            // workbook folder is not prepended.
            if (target.StartsWith("/"))
            {
                return XlsxShared.RootPathConvert(target, false);
            }
            // Example: folder "xl/" and target "worksheets/sheet1.xml" are joined into
            // "xl/worksheets/sheet1.xml" before conversion.
            return XlsxShared.RootPathConvert(folder + target, false);
        }

        private CT_Relationship FindRelationship(string typeName)
        {
            // Returns the first relationship whose type name matches, or null when there is none.
            int count = this.workbookRelationships.GetMainChildCount();
            for (int i = 0; i < count; ++i)
            {
                var rel = (CT_Relationship)this.workbookRelationships.mainNodeList[i];
                if (GetTypeName(rel.Type.value) == typeName)
                {
                    return rel;
                }
            }
            return null;
        }

        private string GetRelationshipType(string typeName)
        {
            // For example, "styles" in a strict book becomes RelTypeBaseStrict + "styles".
            return (this.isStrict ? RelTypeBaseStrict : RelTypeBase) + typeName;
        }

        /// <summary>
        /// パーツがあるのにリレーションが無い時に作る
        /// </summary>
        private void EnsureRelationship(string typeName, string fullName, string target)
        {
            // An existing relationship of this type is never duplicated, even if it points to
            // another part.
            if (FindRelationship(typeName) != null)
            {
                return;
            }
            // No part means nothing to link, so no dangling relationship is created.
            var entry = SearchEntry(null, fullName);
            if (entry == null)
            {
                return;
            }
            // target is relative to the workbook folder, and fullName is the entry name used to
            // find the part.
            var rel = this.workbookRelationships.Add(GetRelationshipType(typeName), target);
            rel.xmlsEntry = entry;
        }

        /// <summary>
        /// Writes the twelve scheme colours, in the order dk1, lt1, dk2, lt2, accent1-6, hlink,
        /// folHlink, into themeSchemeColorVal; dk1, lt1, dk2 and lt2 each fill two slots, and the
        /// rest fill one.
        /// </summary>
        private void SetThemeColors(int[] colors)
        {
            // dk1, lt1, dk2, lt2, accent1-6, hlink, folHlink
            int[][] map =
            {
                new[] { 2, 13 }, new[] { 1, 14 }, new[] { 4, 15 }, new[] { 3, 16 },
                new[] { 5 }, new[] { 6 }, new[] { 7 }, new[] { 8 }, new[] { 9 }, new[] { 10 }, new[] { 11 }, new[] { 12 },
            };
            // A shorter colors array leaves the remaining slots unchanged.
            for (int i = 0; i < map.Length && i < colors.Length; ++i)
            {
                foreach (int index in map[i])
                {
                    // Indexes beyond the table are skipped instead of throwing.
                    if (index < this.themeSchemeColorVal.Length)
                    {
                        this.themeSchemeColorVal[index] = colors[i];
                    }
                }
            }
        }

        /// <summary>
        /// theme1.xml の clrScheme から色を読む
        /// </summary>
        private void LoadThemeColors(byte[] data)
        {
            // Works as all-or-nothing: colours are collected into a temporary array and applied
            // only when all twelve names were found.
            string[] names = { "dk1", "lt1", "dk2", "lt2", "accent1", "accent2", "accent3", "accent4", "accent5", "accent6", "hlink", "folHlink" };
            var colors = new int[names.Length];
            var found = new bool[names.Length];

            try
            {
                var settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;

                using (var reader = XmlReader.Create(new MemoryStream(data), settings))
                {
                    // current remembers the most recently seen scheme colour name, so the colour
                    // element that follows it is assigned to that name.
                    int current = -1;
                    bool inScheme = false;
                    while (reader.Read())
                    {
                        // Reading stops at the end of the first clrScheme, so later schemes in the
                        // part are ignored.
                        if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "clrScheme")
                        {
                            break;
                        }
                        if (reader.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (reader.LocalName == "clrScheme")
                        {
                            inScheme = true;
                            continue;
                        }
                        if (!inScheme)
                        {
                            continue;
                        }

                        // An element named after one of the twelve scheme colours selects which
                        // colour the next value belongs to.
                        int no = Array.IndexOf(names, reader.LocalName);
                        if (no >= 0)
                        {
                            current = no;
                            continue;
                        }

                        // Only the first value under each name is kept; for example, a second
                        // srgbClr under accent1 does not overwrite the first.
                        if (current >= 0 && !found[current])
                        {
                            string value = null;
                            if (reader.LocalName == "srgbClr")
                            {
                                value = reader.GetAttribute("val");
                            }
                            else if (reader.LocalName == "sysClr")
                            {
                                // A system colour uses its lastClr attribute, and a sysClr without
                                // one leaves the colour unfound.
                                value = reader.GetAttribute("lastClr");
                            }
                            if (value != null)
                            {
                                // Only the low 24 bits of the parsed hex value are kept, so a
                                // value such as "FF112233" becomes 0x112233.
                                colors[current] = (int)(XlsxShared.hexToUint(value) & 0xffffff);
                                found[current] = true;
                            }
                        }
                    }
                }
            }
            catch (XmlException)
            {
                return;
            }

            // If any of the twelve colours is missing, the method returns here and the current
            // table is left unchanged.
            for (int i = 0; i < names.Length; ++i)
            {
                if (!found[i])
                {
                    return;
                }
            }
            SetThemeColors(colors);
        }

        #endregion

        #region 書き出し

        /// <summary>
        /// 各パーツを XML にして zip の内容を更新する
        /// </summary>
        internal bool SetElementData()
        {
            // A failed sheet only makes the result false; the remaining parts are still written.
            bool result = true;

            // シート
            foreach (var sheetData in this.sheetDataList)
            {
                // Sheets are written before the shared strings and calculation chain are saved.
                if (sheetData != null && !sheetData.SetElementData())
                {
                    result = false;
                }
            }

            // 共有文字列
            SaveSharedStrings();

            // 計算チェーン
            SaveCalcChain();

            // ブック（名前が一つも無い definedNames は書けないので除く）
            if (this.workbook.definedNames != null && this.workbook.definedNames.GetMainChildCount() == 0)
            {
                // An empty definedNames element is detached from the workbook and the field
                // cleared before the workbook is written.
                this.workbook.RemoveChildNode(this.workbook.definedNames);
                this.workbook.definedNames = null;
            }
            // Each part is written back into its own entry, using the namespace it was read with.
            this.workbook.SetElementData(this.workbookEntry, this.workbookEntry.xlsxXml, this.workbookEntry.xlsxXml.namespaceURI);

            // スタイル
            this.styleSheet.SetElementData(this.stylesEntry, this.stylesEntry.xlsxXml, this.stylesEntry.xlsxXml.namespaceURI);

            // ユーザー設定のプロパティ
            if (this.xlsxCustom != null)
            {
                this.xlsxCustom.SetElementData(this.customEntry, this.customEntry.xlsxXml, this.customEntry.xlsxXml.namespaceURI);
            }

            // リレーション
            this.workbookRelationships.SetElementData(this.workbookRelsEntry, this.workbookRelsEntry.xlsxXml, this.workbookRelsEntry.xlsxXml.namespaceURI);

            // [Content_Types].xml（最後に、パーツの増減を反映する）
            this.contentTypes.SetElementData(this.contentTypesEntry, this.baseXlsxZip);

            // Content types were written last, after every other part had been written.
            return result;
        }

        #endregion

        #region パーツ

        /// <summary>
        /// パッケージ内のファイルを探す
        /// </summary>
        internal XmlsEntry SearchEntry(string prefix, string name)
        {
            // A null name returns null without touching the zip, so callers can pass the result of
            // ResolveTarget directly.
            if (name == null)
            {
                return null;
            }
            return this.baseXlsxZip.Search(prefix, name);
        }

        /// <summary>
        /// XML のファイルを追加する（同じ名前があれば置き換える）
        /// </summary>
        internal XmlsEntry AppendEntry(string name, string namespaceURI, string data)
        {
            // Any existing entry with the same name is removed first, so the zip never holds two
            // entries with one name.
            var old = this.baseXlsxZip.Search(null, name);
            if (old != null)
            {
                this.baseXlsxZip.Remove(old);
            }
            var entry = this.baseXlsxZip.AppendXmlsEntry(name, namespaceURI, data, true);
            entry.xlsxXml.isStrict = this.isStrict;
            return entry;
        }

        /// <summary>
        /// ファイルを複製する（同じ名前があれば置き換える）
        /// </summary>
        internal XmlsEntry CopyEntry(string name, XmlsEntry source)
        {
            var old = this.baseXlsxZip.Search(null, name);
            // The old entry is not removed when it is the source itself, so copying an entry onto
            // its own name does not delete the data being copied.
            if (old != null && old != source)
            {
                this.baseXlsxZip.Remove(old);
            }
            return this.baseXlsxZip.CopyEntry(name, source);
        }

        /// <summary>
        /// ファイルを削除する（ContentType の指定も除く）
        /// </summary>
        internal bool RemoveEntry(XmlsEntry entry)
        {
            if (entry == null)
            {
                return false;
            }
            // Entry names have no leading '/', while overrides use the "/xl/..." form, so the
            // slash is added here.
            this.contentTypes.RemoveOverride("/" + entry.fullName);
            return this.baseXlsxZip.Remove(entry);
        }

        /// <summary>
        /// リレーションの Type から種類を求め、validEntryFlags にその種類のビットを立てる
        /// </summary>
        internal XlsxRelationType GetRelationType(string type, ref uint validEntryFlags)
        {
            XlsxRelationType relationType;

            switch (GetTypeName(type))
            {
                case "drawing": relationType = XlsxRelationType.Drawing; break;
                case "table": relationType = XlsxRelationType.Table; break;
                case "chart": relationType = XlsxRelationType.Chart; break;
                case "pivotTable": relationType = XlsxRelationType.PivotTable; break;
                case "comments": relationType = XlsxRelationType.Comments; break;
                case "hyperlink": relationType = XlsxRelationType.Hyperlink; break;
                case "ctrlProp": relationType = XlsxRelationType.CtrlProp; break;
                case "vmlDrawing": relationType = XlsxRelationType.VmlDrawing; break;
                case "chartUserShapes": relationType = XlsxRelationType.ChartUserShapes; break;
                case "chartColorStyle": relationType = XlsxRelationType.ChartColorStyle; break;
                case "chartStyle": relationType = XlsxRelationType.ChartStyle; break;
                case "image": relationType = XlsxRelationType.Image; break;
                default: relationType = XlsxRelationType.Unknown; break;
            }

            // Each relationship type found sets the bit at its enum value, so repeated calls build
            // up a set of the kinds seen, with Unknown having its own bit.
            validEntryFlags |= 1u << (int)relationType;
            return relationType;
        }

        internal void SetImageFileNonDeleteMode(bool mode)
        {
            this.imageFileNonDeleteMode = mode;
        }

        #endregion

        #region シート

        internal int GetSheetCount()
        {
            return this.sheetDataList.Count;
        }

        /// <summary>
        /// index 番目のシート（範囲外、ワークシートでない時は null）
        /// </summary>
        internal XlsxSheetData SelectSheet(int index)
        {
            // Also returns null inside the range for sheets that are not worksheets, since those
            // slots hold null.
            if (index < 0 || index >= this.sheetDataList.Count)
            {
                return null;
            }
            return this.sheetDataList[index];
        }

        private CT_sheet GetSheet(int index)
        {
            // Indexes the workbook's sheet elements directly, which matches sheetDataList because
            // both are kept in the same order.
            if (this.workbook.sheets == null || index < 0 || index >= this.workbook.sheets.GetMainChildCount())
            {
                return null;
            }
            return (CT_sheet)this.workbook.sheets.mainNodeList[index];
        }

        private static int ToInt(XlsxBaseAttr attr, int defaultValue)
        {
            int value;
            // Parsed with the invariant culture; a missing or non-numeric attribute gives
            // defaultValue.
            if (XlsxBaseAttr.IsValid(attr) && int.TryParse(attr.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// シート名からインデックスを求める（大文字小文字は区別しない、無ければ -1）
        /// </summary>
        internal int SearchSheetName(string name)
        {
            // Comparison ignores case, so "sheet1" finds "Sheet1"; the first match in sheet order
            // wins.
            int count = this.sheetDataList.Count;
            for (int i = 0; i < count; ++i)
            {
                var sheet = GetSheet(i);
                if (sheet != null && XlsxBaseAttr.IsValid(sheet.name)
                    && string.Compare(sheet.name.value, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// シート名から sheetId を求める（無ければ -1）
        /// </summary>
        internal int GetSheetIdFromName(string name)
        {
            int index = SearchSheetName(name);
            // GetSheet cannot be null here, because SearchSheetName only returns an index whose
            // sheet exists; an unparsable sheetId gives -1.
            return index < 0 ? -1 : ToInt(GetSheet(index).sheetId, -1);
        }

        /// <summary>
        /// sheetId からシート名を求める（無ければ null）
        /// </summary>
        internal string GetSheetNameFromSheetId(int sheetId)
        {
            int index = GetSheetIndexFromSheetId(sheetId);
            return index < 0 ? null : GetSheet(index).name.value;
        }

        /// <summary>
        /// sheetId からインデックスを求める（無ければ -1）
        /// </summary>
        internal int GetSheetIndexFromSheetId(int sheetId)
        {
            int count = this.sheetDataList.Count;
            for (int i = 0; i < count; ++i)
            {
                var sheet = GetSheet(i);
                // The default -2 means a sheet with an unreadable sheetId never matches a search
                // for -1.
                if (sheet != null && ToInt(sheet.sheetId, -2) == sheetId)
                {
                    return i;
                }
            }
            return -1;
        }

        internal int GetActiveSheet()
        {
            return this.workbook.GetActiveTab();
        }

        /// <summary>
        /// アクティブなシートにする（選択状態も付ける）
        /// </summary>
        internal bool SetActiveSheet(int index)
        {
            var sheetData = SelectSheet(index);
            if (sheetData == null)
            {
                return false;
            }
            // The tab is marked as selected as well as active; the selection state of other sheets
            // is not changed.
            this.workbook.SetActiveTab(index);
            sheetData.SetTabSelected(true);
            return true;
        }

        /// <summary>
        /// 新しいシートの名前（"Sheet1" から空いている番号）
        /// </summary>
        private string GetNewSheetName()
        {
            // Numbering starts at the sheet count plus one and goes up until the name is free;
            // with three sheets, "Sheet4" is tried first, then "Sheet5" if "Sheet4" is taken.
            for (int n = this.sheetDataList.Count + 1; ; ++n)
            {
                string name = "Sheet" + n.ToString(CultureInfo.InvariantCulture);
                if (SearchSheetName(name) < 0)
                {
                    return name;
                }
            }
        }

        /// <summary>
        /// 新しいシートを作る
        /// </summary>
        /// <param name="sheetName">シート名（null は "Sheet?"）</param>
        /// <param name="insertPosition">挿入位置（-1 は末尾）</param>
        /// <param name="sourceSheetData">複製元のシート（null は空のシート）</param>
        internal bool CreateNewSheet(string sheetName, int insertPosition, XlsxSheetData sourceSheetData)
        {
            // An empty name is generated, but a given name that matches an existing sheet
            // (ignoring case) makes the call fail before anything is changed.
            if (string.IsNullOrEmpty(sheetName))
            {
                sheetName = GetNewSheetName();
            }
            else if (SearchSheetName(sheetName) >= 0)
            {
                return false;
            }

            string xml;
            if (sourceSheetData != null)
            {
                // The source sheet is serialised first so the copy starts from its current
                // in-memory state, not the bytes originally loaded.
                if (!sourceSheetData.SetElementData() || sourceSheetData.xmlsEntry.fileData == null)
                {
                    return false;
                }
                // Only fileDataSize bytes are decoded, because the buffer can be longer than the
                // data.
                xml = Encoding.UTF8.GetString(sourceSheetData.xmlsEntry.fileData, 0, (int)sourceSheetData.xmlsEntry.fileDataSize);
            }
            else
            {
                string fontName = null;
                double fontPoint = 0;
                GetDefaultFont(ref fontName, ref fontPoint);
                // The empty sheet's default row height comes from the book's default font; the
                // second argument is true only when the book has no sheets yet.
                xml = XlsxInitial.worksheet(XlsxInitial.DefaultRowHeight(fontName, fontPoint), this.sheetDataList.Count == 0);
            }

            // -1, or any position past the end, appends the sheet.
            if (insertPosition < 0 || insertPosition > this.sheetDataList.Count)
            {
                insertPosition = this.sheetDataList.Count;
            }

            // パーツ
            string folder = this.workbookEntry.fullName.Substring(0, this.workbookEntry.fullName.LastIndexOf('/') + 1);
            // GetNextSerial is called again until the name "worksheets/sheetN.xml" is free, so an
            // existing part is never overwritten.
            int serial = this.baseXlsxZip.GetNextSerial(folder + "worksheets/sheet");
            while (SearchEntry(null, folder + "worksheets/sheet" + serial + ".xml") != null)
            {
                serial = this.baseXlsxZip.GetNextSerial(folder + "worksheets/sheet");
            }
            string target = "worksheets/sheet" + serial.ToString(CultureInfo.InvariantCulture) + ".xml";
            string fullName = folder + target;

            var entry = this.baseXlsxZip.AppendXmlsEntry(fullName, null, xml);
            entry.xlsxXml.isStrict = this.isStrict;
            this.contentTypes.CreateOverride(XlsxShared.RootPathConvert(fullName, true), ContentTypeWorksheet);

            // The relationship is added before the sheet element because AddSheet needs the new
            // relationship's Id.
            var rel = this.workbookRelationships.Add(GetRelationshipType("worksheet"), target);
            rel.xmlsEntry = entry;

            // sheetId は使われている最大値の次
            int sheetId = 0;
            if (this.workbook.sheets != null)
            {
                foreach (XlsxBase node in this.workbook.sheets.mainNodeList)
                {
                    // Sheets with unreadable ids count as 0 here.
                    sheetId = Math.Max(sheetId, ToInt(((CT_sheet)node).sheetId, 0));
                }
            }
            // One more than the highest id in use; with ids 1, 2 and 5 the new sheet gets 6, and
            // an id freed by a deleted sheet is not reused.
            ++sheetId;

            // This dereferences workbook.sheets without a null check, unlike the loop above.
            var sheet = this.workbook.sheets.AddSheet(sheetName, sheetId, rel.Id.value, insertPosition);

            // 後ろのシートを指す名前の範囲をずらす
            ShiftLocalSheetId(insertPosition, 1);
            // When the new sheet lands at or before the active tab, the tab index moves up by one
            // so the same sheet stays active; for example, an active 2 with an insert at 1 becomes
            // 3.
            int active = this.workbook.GetActiveTab();
            if (active >= insertPosition && this.sheetDataList.Count > 0)
            {
                this.workbook.SetActiveTab(active + 1);
            }

            // 複製元のリレーション（描画など）を複製する
            var charts = new List<XmlsEntry>();
            // Only a copy that has a relationship file gets its drawings, charts and similar parts
            // duplicated; a new empty sheet gets none.
            if (sourceSheetData != null && sourceSheetData.relsXmlsEntry != null && sourceSheetData.relsXmlsEntry.fileData != null)
            {
                CopyRelations(sourceSheetData.relsXmlsEntry, entry, charts);
            }

            var sheetData = new XlsxSheetData();
            // The sheet data is added to the list before it is parsed so that the list index
            // matches insertPosition while parsing.
            this.sheetDataList.Insert(insertPosition, sheetData);
            // varName is not cleared here, because the copied varName definitions are merged in
            // below.
            if (!sheetData.GetElementData(this, sheet, entry, insertPosition, false))
            {
                return false;
            }

            if (sourceSheetData != null)
            {
                // 複製元の変数名 (テンプレートを開いた時に値を消したセルのもの) も引き継ぐ
                var names = new XlsxVarName();
                sourceSheetData.varName.CopyTo(ref names);
                foreach (XlsxVarNameDef def in names.searchTable) sheetData.varName.SearchVarNameNo(def, true);
                // 複製したグラフの参照を新しいシートに向ける
                int sourceIndex = this.sheetDataList.IndexOf(sourceSheetData);
                // sourceIndex is read after the insert, so it is the source's position after the
                // shift; each copied chart is then pointed from the source sheet to the new one.
                foreach (var chart in charts)
                {
                    new DirectChangeChart().ChangeSheetName(chart, this, sourceIndex, insertPosition);
                }
            }

            // Inserting shifts every later sheet, so each one is given its current list index
            // again.
            ResetOwnSheetIndex();

            return true;
        }

        private void ResetOwnSheetIndex()
        {
            for (int i = 0; i < this.sheetDataList.Count; ++i)
            {
                if (this.sheetDataList[i] != null)
                {
                    this.sheetDataList[i].SetOwnSheetIndex(i);
                }
            }
        }

        /// <summary>
        /// シートの挿入・削除に合わせて名前の localSheetId を変える
        /// （delta が負の時、対象のシートの名前は削除する）
        /// </summary>
        private void ShiftLocalSheetId(int index, int delta)
        {
            if (this.workbook.definedNames == null)
            {
                return;
            }

            var list = this.workbook.definedNames.mainNodeList;
            // The loop runs backwards so that RemoveDefinedName(i) does not skip the name that
            // slides into slot i.
            for (int i = list.Count - 1; i >= 0; --i)
            {
                var name = (CT_definedName)list[i];
                int local = name.internalLocalSheetId;
                // Book-level names (negative localSheetId) and names on sheets before index do not
                // change.
                if (local < 0 || local < index)
                {
                    continue;
                }
                // Example for a delete at 1: a name on sheet 1 is removed and a name on sheet 2
                // becomes 1; for an insert at 1, names on sheets 1 and 2 become 2 and 3.
                if (delta < 0 && local == index)
                {
                    this.workbook.definedNames.RemoveDefinedName(i);
                    continue;
                }
                local += delta;
                name.internalLocalSheetId = local;
                if (name.localSheetId == null)
                {
                    name.localSheetId = new XlsxBaseAttr();
                }
                // The internal value and the XML attribute are both updated, and the name is
                // marked modified so it is written out again.
                name.LearnAttribute("localSheetId", local.ToString(CultureInfo.InvariantCulture), name.localSheetId, true);
                name.SetModify();
            }
        }

        /// <summary>
        /// シートを削除する
        /// </summary>
        internal bool DeleteSheet(int index, int count)
        {
            if (count <= 0)
            {
                count = 1;
            }
            // count must be smaller than the total sheet count, so at least one sheet always
            // remains; a count of 0 or less is treated as 1.
            if (index < 0 || index + count > this.sheetDataList.Count || count >= this.workbook.sheets.GetMainChildCount())
            {
                return false;
            }

            // Each pass deletes at the same index, because removing a sheet moves the next one
            // into that slot; with three sheets, index 1 and count 2 remove the second and then
            // the third.
            for (int n = 0; n < count; ++n)
            {
                var sheet = GetSheet(index);
                var sheetData = this.sheetDataList[index];

                // リレーションとパーツ
                int relIndex = 0;
                // The sheet's relationship is removed, and then its part and that part's
                // relationship file are deleted together with their overrides.
                CT_Relationship rel = XlsxBaseAttr.IsValid(sheet.id) ? this.workbookRelationships.SelectId(sheet.id.value, ref relIndex) : null;
                if (rel != null)
                {
                    XmlsEntry entry = rel.xmlsEntry;
                    this.workbookRelationships.Remove(rel);
                    if (entry != null)
                    {
                        var rels = SearchEntry(null, new InternalFileName(entry.fullName).GetRelationsipsFileName());
                        if (sheetData != null)
                        {
                            // The sheet data is disposed before its entries are removed from the
                            // zip.
                            sheetData.Dispose();
                        }
                        RemoveEntry(rels);
                        RemoveEntry(entry);
                    }
                }
                else if (sheetData != null)
                {
                    sheetData.Dispose();
                }

                // sheetId is read before the sheet element is removed, so it can still be used to
                // clean up the calculation chain and the names.
                int sheetId = ToInt(sheet.sheetId, -1);

                // 計算チェーン
                if (this.calcChain != null)
                {
                    // Cells in the calculation chain that belong to the deleted sheet are dropped,
                    // so the saved chain does not refer to a missing sheet.
                    this.calcChain.RemoveAll(c => c.sheetId == sheetId);
                }

                // このシートを指す名前の範囲は "#REF!" にする
                if (this.workbook.definedNames != null)
                {
                    foreach (XlsxBase node in this.workbook.definedNames.mainNodeList)
                    {
                        var definedName = (CT_definedName)node;
                        var formulaCtrl = new FormulaCtrl();
                        // Each name's formula is parsed, and references to the deleted sheet are
                        // replaced with #REF! references; only names that actually changed are
                        // written back.
                        formulaCtrl.AnalysString(definedName.nodeValue, null, this);
                        formulaCtrl.DeleteSheetReference(sheetId);
                        if (formulaCtrl.isModify)
                        {
                            formulaCtrl.FlashString(ref definedName.nodeValue);
                            definedName.SetModify();
                        }
                    }
                }

                // The sheet element, the list slot and the local names move in that order, so
                // ShiftLocalSheetId sees the new numbering.
                this.workbook.sheets.RemoveSheet(index);
                this.sheetDataList.RemoveAt(index);
                ShiftLocalSheetId(index, -1);
            }

            // Defined names are reloaded once after all deletions, because their ranges and scopes
            // may have changed.
            if (this.workbook.definedNames != null)
            {
                this.workbook.LoadDefinedNames();
            }

            int active = this.workbook.GetActiveTab();
            // A tab after the deleted block moves down by count, a tab inside it moves to the
            // first sheet after the block, and the result is clamped to the last sheet; with three
            // sheets, active 2, index 1 and count 2 give 1 and then 0.
            if (active >= index + count)
            {
                active -= count;
            }
            else if (active >= index)
            {
                active = index;
            }
            if (active >= this.sheetDataList.Count)
            {
                active = this.sheetDataList.Count - 1;
            }
            // A negative value can only come from an empty list, which the guard above prevents;
            // the clamp to 0 is a further safeguard.
            this.workbook.SetActiveTab(active < 0 ? 0 : active);

            // アクティブなシートは選択状態にしておく
            var activeSheet = SelectSheet(active);
            // This runs even when the active sheet was not deleted, and a non-worksheet slot
            // returns null and is skipped.
            if (activeSheet != null && !activeSheet.GetTabSelected())
            {
                activeSheet.SetTabSelected(true);
            }

            ResetOwnSheetIndex();

            return true;
        }

        /// <summary>
        /// シートを複製する
        /// </summary>
        /// <param name="sourceName">複製元のシート名</param>
        /// <param name="sheetName">新しいシート名（null は "元の名前 (2)"）</param>
        /// <param name="insertPosition">挿入位置（-1 は末尾）</param>
        internal bool CopySheet(string sourceName, string sheetName, int insertPosition)
        {
            int source = SearchSheetName(sourceName);
            if (source < 0 || this.sheetDataList[source] == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(sheetName))
            {
                string baseName = GetSheet(source).name.value;
                for (int i = 2; ; ++i)
                {
                    string postfix = " (" + i.ToString(CultureInfo.InvariantCulture) + ")";
                    // The suffix starts at " (2)" and grows until the name is free; a long name is
                    // shortened so the result is at most 31 characters, for example a 30-character
                    // name becomes its first 27 characters plus " (2)".
                    string name = baseName.Length + postfix.Length > 31
                        ? baseName.Substring(0, 31 - postfix.Length) + postfix
                        : baseName + postfix;
                    if (SearchSheetName(name) < 0)
                    {
                        sheetName = name;
                        break;
                    }
                }
            }

            // The name check, part creation and relationship copying all happen in CreateNewSheet.
            return CreateNewSheet(sheetName, insertPosition, this.sheetDataList[source]);
        }

        /// <summary>
        /// 複製したパーツのリレーションを作る（sourceRels は複製元のリレーション、entry は複製先のパーツ）
        /// 描画・グラフ・コメントなど専用のパーツは番号を変えて複製し、画像と外部の参照はそのまま使う
        /// </summary>
        private void CopyRelations(XmlsEntry sourceRels, XmlsEntry entry, List<XmlsEntry> charts)
        {
            // Finds the source part from its relationship file name:
            // "xl/worksheets/_rels/sheet1.xml.rels" becomes "xl/worksheets/sheet1.xml", and the
            // folder is "xl/worksheets/".
            string sourceName = sourceRels.fullName.Replace("_rels/", "");
            sourceName = sourceName.Substring(0, sourceName.Length - ".rels".Length);
            string sourceFolder = sourceName.Substring(0, sourceName.LastIndexOf('/') + 1);

            var builder = new StringBuilder();
            builder.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n");
            builder.Append("<Relationships xmlns=\"" + NsPackageRel + "\">");

            var settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;

            using (var reader = XmlReader.Create(new MemoryStream(sourceRels.fileData, 0, (int)sourceRels.fileDataSize), settings))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "Relationship")
                    {
                        continue;
                    }

                    string id = reader.GetAttribute("Id");
                    string type = reader.GetAttribute("Type");
                    string target = reader.GetAttribute("Target");
                    string targetMode = reader.GetAttribute("TargetMode");
                    string typeName = GetTypeName(type);

                    // Images, hyperlinks and external targets are shared with the source; other
                    // internal parts are copied so that edits to the copy do not change the
                    // original.
                    if (targetMode != "External" && typeName != "image" && typeName != "hyperlink" && target != null)
                    {
                        var child = SearchEntry(null, ResolveTarget(sourceFolder, target));
                        if (child != null && child.fileData != null)
                        {
                            var copied = CopyPart(child, charts);
                            // Only the file name changes and the relative folder is kept, so
                            // "../drawings/drawing1.xml" points to the copied drawing in the same
                            // folder.
                            target = target.Substring(0, target.LastIndexOf('/') + 1) + copied.fileName;
                            if (typeName == "chart")
                            {
                                // Only chart parts are collected, but charts is passed down
                                // through CopyPart, so charts found under a copied drawing are
                                // collected as well.
                                charts.Add(copied);
                            }
                        }
                    }

                    // Ids and types are written unchanged, so r:id references inside the copied
                    // XML still resolve; attribute values are escaped as XML.
                    builder.Append("<Relationship Id=\"").Append(System.Security.SecurityElement.Escape(id))
                        .Append("\" Type=\"").Append(System.Security.SecurityElement.Escape(type))
                        .Append("\" Target=\"").Append(System.Security.SecurityElement.Escape(target)).Append('"');
                    if (targetMode != null)
                    {
                        builder.Append(" TargetMode=\"").Append(System.Security.SecurityElement.Escape(targetMode)).Append('"');
                    }
                    builder.Append("/>");
                }
            }
            builder.Append("</Relationships>");

            // Any existing relationship file for the target part is replaced.
            AppendEntry(new InternalFileName(entry.fullName).GetRelationsipsFileName(), null, builder.ToString());
        }

        /// <summary>
        /// パーツを番号を変えて複製する（そのリレーションの先も複製する）
        /// </summary>
        private XmlsEntry CopyPart(XmlsEntry entry, List<XmlsEntry> charts)
        {
            // The new name is numbered like the source but with the next free serial, and a taken
            // name is retried, so an existing part is never overwritten.
            int serial = this.baseXlsxZip.GetNextSerial(XlsxShared.ChangeTargetFileName(entry.fullName, -1));
            string newName = XlsxShared.ChangeTargetFileName(entry.fullName, serial);
            while (SearchEntry(null, newName) != null)
            {
                serial = this.baseXlsxZip.GetNextSerial(XlsxShared.ChangeTargetFileName(entry.fullName, -1));
                newName = XlsxShared.ChangeTargetFileName(entry.fullName, serial);
            }

            var copied = CopyEntry(newName, entry);
            // The source's content-type override is copied to the new name, so the copy keeps the
            // same declared type.
            string contentType = this.contentTypes.GetOverride("/" + entry.fullName);
            if (contentType != null)
            {
                this.contentTypes.CreateOverride("/" + copied.fullName, contentType);
            }

            // If the source part has its own relationships, they are copied through CopyRelations,
            // which copies the parts they point to in turn.
            var rels = SearchEntry(null, new InternalFileName(entry.fullName).GetRelationsipsFileName());
            if (rels != null && rels.fileData != null)
            {
                CopyRelations(rels, copied, charts);
            }

            return copied;
        }

        /// <summary>
        /// ファイルの内容を最初から読むリーダー
        /// </summary>
        private static XmlReader CreateReader(XmlsEntry entry)
        {
            var settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            var reader = XmlReader.Create(new MemoryStream(entry.fileData, 0, (int)entry.fileDataSize), settings);
            // Skips the XML declaration and whitespace so that the reader starts on the root
            // element; the caller must dispose the reader.
            reader.MoveToContent();
            return reader;
        }

        #endregion
    }
}
