/*
 * Reads the workbook element of a SpreadsheetML package into a tree of typed nodes and offers the
 * edits the rest of the program makes to it. Each node type has a constructor that attaches the
 * node to its parent and then calls GetElementData. GetElementData stores known attributes and
 * child elements in typed fields or lists, and hands anything else to LearnAttribute or
 * AppendDefaultNodeList so that it is kept. CT_workbook then changes the first workbookView,
 * calcPr, the sheet list and the defined names, and marks each changed node with SetModify.
 * Defined-name formulas are parsed with the workbook's xlsxBookData, which CT_definedName reaches
 * through its grandparent, so parsing needs the workbook link and book data to be in place first.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// ブック (workbook)。シート一覧・定義された名前・表示設定を型付きで持ち、それ以外はそのまま保持する。
	/// </summary>
	internal class CT_workbook : XlsxBase {
		internal CT_workbookPr workbookPr;
		internal CT_bookViews bookViews;
		internal CT_sheets sheets;
		internal CT_definedNames definedNames;
		internal CT_calcPr calcPr;
		/// <summary>
		/// Passed to FormulaCtrl.AnalysString by CT_definedName.LoadCtrlString for every name whose
		/// definedNames list sits directly under this workbook.
		/// </summary>
		internal XlsxBookData xlsxBookData;   /* ブックのデータ */

		public CT_workbook() {
		}

		/// <summary>
		/// Links to the parent before reading, then consumes the element the reader is positioned
		/// on, including its whole subtree.
		/// </summary>
		public CT_workbook(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Drops the references to the typed children only on the first explicit dispose;
		/// base.Dispose runs in every case.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					workbookPr = null;
					bookViews = null;
					sheets = null;
					definedNames = null;
					calcPr = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Nineteen child names in the sequence the SpreadsheetML schema gives for workbook
		/// children, shared by all instances through ChildOrder.
		/// </summary>
		private static readonly string[] childOrder = {
			"fileVersion", "fileSharing", "workbookPr", "workbookProtection", "bookViews", "sheets", "functionGroups",
			"externalReferences", "definedNames", "calcPr", "oleSize", "customWorkbookViews", "pivotCaches",
			"smartTagPr", "smartTagTypes", "webPublishing", "fileRecoveryPr", "webPublishObjects", "extLst"
		};

		// 子要素の並び順
		internal override string[] ChildOrder {
			get { return childOrder; }
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			// The workbook element keeps no typed attributes, so every attribute goes to
			// LearnAttribute by name and value.
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					LearnAttribute(reader.Name, reader.Value);
				}
				// Returns the reader from the last attribute to the element node, so the
				// IsEmptyElement test below refers to the element itself.
				reader.MoveToElement();
			}
			// A self-closing element has no end tag, so reading on would consume nodes that belong
			// to the parent.
			if (reader.IsEmptyElement) {
				return true;
			}
			// Each child handler is expected to consume its child's whole subtree, so the first
			// EndElement met here closes this element and ends the loop.
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				// Text, whitespace and comment nodes between children are skipped.
				if (reader.NodeType == XmlNodeType.Element) {
					// Only these five children get typed fields; any other child, such as
					// fileVersion or extLst, is kept through AppendDefaultNodeList.
					switch (reader.Name) {
					case "workbookPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.workbookPr, reader);
						break;
					case "bookViews":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.bookViews, reader);
						break;
					case "sheets":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.sheets, reader);
						break;
					case "definedNames":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.definedNames, reader);
						break;
					case "calcPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.calcPr, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// アクティブなシートの番号
		internal int GetActiveTab() {
			// Starts at 0, so the result is 0 when there are no views, when activeTab is missing
			// or not valid, or when its value does not parse. For example, activeTab="2" gives 2,
			// while "x" makes TryParse write 0.
			int tab = 0;
			if (bookViews != null && bookViews.mainNodeList.Count > 0) {
				// Only the first view is consulted, and the cast assumes that entry is a
				// CT_workbookView.
				CT_workbookView view = (CT_workbookView)bookViews.mainNodeList[0];
				if (XlsxBaseAttr.IsValid(view.activeTab)) {
					int.TryParse(view.activeTab.value, out tab);
				}
			}
			return tab;
		}

		// アクティブなシートの設定
		internal void SetActiveTab(int tab) {
			// Builds the missing bookViews and first workbookView on demand, so the call also
			// works on a workbook that has no views yet.
			if (bookViews == null) {
				bookViews = CreateChild<CT_bookViews>("bookViews");
			}
			if (bookViews.mainNodeList.Count == 0) {
				CT_workbookView newView = new CT_workbookView();
				// Giving the node the name "workbookView" and a parent is what lets it take its
				// place as a child of bookViews.
				newView.SetParent(bookViews, "workbookView");
				bookViews.mainNodeList.Add(newView);
			}
			CT_workbookView view = (CT_workbookView)bookViews.mainNodeList[0];
			// A missing activeTab attribute is first registered on the view with a null value, and
			// then gets its value on the next line.
			if (view.activeTab == null) {
				view.activeTab = new XlsxBaseAttr();
				view.LearnAttribute("activeTab", null, view.activeTab, true);
			}
			view.activeTab.value = tab.ToString();
			// 先頭に表示するシートはアクティブなシートより後ろにしない
			if (XlsxBaseAttr.IsValid(view.firstSheet)) {
				int first;
				if (int.TryParse(view.firstSheet.value, out first) && first > tab) {
					view.firstSheet.value = tab.ToString();
				}
			}
			// Only the view is marked; bookViews and the workbook are not marked by this method.
			view.SetModify();
		}

		// 開いたときに再計算させる
		internal void SetFullCalcOnLoad() {
			// Creates calcPr if it is absent, then adds or overwrites fullCalcOnLoad with "1".
			// Other calcPr attributes are left as they are.
			if (calcPr == null) {
				calcPr = CreateChild<CT_calcPr>("calcPr");
			}
			if (calcPr.fullCalcOnLoad == null) {
				calcPr.fullCalcOnLoad = new XlsxBaseAttr();
				calcPr.LearnAttribute("fullCalcOnLoad", null, calcPr.fullCalcOnLoad, true);
			}
			calcPr.fullCalcOnLoad.value = "1";
			calcPr.SetModify();
		}

		// 定義された名前の一覧（なければ作る）
		internal CT_definedNames CreateDefinedNames() {
			// Created only on the first call; later calls return the same instance, so names added
			// through it stay in one list.
			if (definedNames == null) {
				definedNames = CreateChild<CT_definedNames>("definedNames");
			}
			return definedNames;
		}

		// 定義された名前の数式を解析する（ブックとシート一覧が決まってから呼ぶ）
		internal void LoadDefinedNames() {
			// A workbook with no definedNames element has nothing to parse. Otherwise every entry
			// is re-parsed, and the cast assumes every entry in mainNodeList is a CT_definedName.
			if (definedNames == null) {
				return;
			}
			foreach (CT_definedName definedName in definedNames.mainNodeList) {
				definedName.LoadCtrlString();
			}
		}

		// ブックを書き出す（常に書き直す）
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI) {
			// Marking the workbook first makes SetDefaultElementData treat it as changed even when
			// no edit was made; its result is returned as it is.
			SetModify();
			return SetDefaultElementData(entry, xml, namespaceURI);
		}
	}

	/// <summary>
	/// ブックのプロパティ (workbookPr)
	/// </summary>
	internal class CT_workbookPr : XlsxBase {
		/// <summary>
		/// Each field stays null when its attribute is absent and is filled by
		/// GET_ELEMNTDATA_MACRO_ATTRIBUTES when it is present.
		/// </summary>
		internal XlsxBaseAttr date1904;
		internal XlsxBaseAttr showObjects;
		internal XlsxBaseAttr showBorderUnselectedTables;
		internal XlsxBaseAttr filterPrivacy;
		internal XlsxBaseAttr promptedSolutions;
		internal XlsxBaseAttr showInkAnnotation;
		internal XlsxBaseAttr backupFile;
		internal XlsxBaseAttr saveExternalLinkValues;
		internal XlsxBaseAttr updateLinks;
		internal XlsxBaseAttr codeName;
		internal XlsxBaseAttr hidePivotFieldList;
		internal XlsxBaseAttr showPivotChartFilter;
		internal XlsxBaseAttr allowRefreshQuery;
		internal XlsxBaseAttr publishItems;
		internal XlsxBaseAttr checkCompatibility;
		internal XlsxBaseAttr autoCompressPictures;
		internal XlsxBaseAttr refreshAllConnections;
		internal XlsxBaseAttr defaultThemeVersion;

		public CT_workbookPr() {
		}

		public CT_workbookPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					// Known attribute names fill typed fields; unknown ones go to LearnAttribute
					// so they are not lost.
					switch (reader.Name) {
					case "date1904":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.date1904, reader);
						break;
					case "showObjects":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showObjects, reader);
						break;
					case "showBorderUnselectedTables":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showBorderUnselectedTables, reader);
						break;
					case "filterPrivacy":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.filterPrivacy, reader);
						break;
					case "promptedSolutions":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.promptedSolutions, reader);
						break;
					case "showInkAnnotation":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showInkAnnotation, reader);
						break;
					case "backupFile":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.backupFile, reader);
						break;
					case "saveExternalLinkValues":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.saveExternalLinkValues, reader);
						break;
					case "updateLinks":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.updateLinks, reader);
						break;
					case "codeName":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.codeName, reader);
						break;
					case "hidePivotFieldList":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.hidePivotFieldList, reader);
						break;
					case "showPivotChartFilter":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showPivotChartFilter, reader);
						break;
					case "allowRefreshQuery":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.allowRefreshQuery, reader);
						break;
					case "publishItems":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.publishItems, reader);
						break;
					case "checkCompatibility":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.checkCompatibility, reader);
						break;
					case "autoCompressPictures":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.autoCompressPictures, reader);
						break;
					case "refreshAllConnections":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.refreshAllConnections, reader);
						break;
					case "defaultThemeVersion":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.defaultThemeVersion, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			// workbookPr keeps no typed children; every child element is kept through
			// AppendDefaultNodeList.
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// ブックの表示 (bookViews)。mainNodeList に CT_workbookView が入る。
	/// </summary>
	internal class CT_bookViews : XlsxBase {

		public CT_bookViews() {
		}

		public CT_bookViews(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "workbookView":
						// Each workbookView is added to mainNodeList in document order;
						// CT_workbook reads and writes only the entry at index 0.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_workbookView>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// ブックの表示1つ (workbookView)
	/// </summary>
	internal class CT_workbookView : XlsxBase {
		internal XlsxBaseAttr visibility;
		internal XlsxBaseAttr minimized;
		internal XlsxBaseAttr showHorizontalScroll;
		internal XlsxBaseAttr showVerticalScroll;
		internal XlsxBaseAttr showSheetTabs;
		internal XlsxBaseAttr xWindow;
		internal XlsxBaseAttr yWindow;
		internal XlsxBaseAttr windowWidth;
		internal XlsxBaseAttr windowHeight;
		internal XlsxBaseAttr tabRatio;
		/// <summary>
		/// firstSheet and activeTab are read and written as decimal integers by
		/// CT_workbook.GetActiveTab and SetActiveTab.
		/// </summary>
		internal XlsxBaseAttr firstSheet;
		internal XlsxBaseAttr activeTab;
		internal XlsxBaseAttr autoFilterDateGrouping;

		public CT_workbookView() {
		}

		public CT_workbookView(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "visibility":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.visibility, reader);
						break;
					case "minimized":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.minimized, reader);
						break;
					case "showHorizontalScroll":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showHorizontalScroll, reader);
						break;
					case "showVerticalScroll":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showVerticalScroll, reader);
						break;
					case "showSheetTabs":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showSheetTabs, reader);
						break;
					case "xWindow":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.xWindow, reader);
						break;
					case "yWindow":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.yWindow, reader);
						break;
					case "windowWidth":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.windowWidth, reader);
						break;
					case "windowHeight":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.windowHeight, reader);
						break;
					case "tabRatio":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.tabRatio, reader);
						break;
					case "firstSheet":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.firstSheet, reader);
						break;
					case "activeTab":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.activeTab, reader);
						break;
					case "autoFilterDateGrouping":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.autoFilterDateGrouping, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// シートの一覧 (sheets)。mainNodeList に CT_sheet がシートの順に入る。
	/// </summary>
	internal class CT_sheets : XlsxBase {

		public CT_sheets() {
		}

		public CT_sheets(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "sheet":
						// Each sheet element becomes a CT_sheet in mainNodeList, so a sheet's list
						// position is its tab order.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_sheet>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// シートの追加 (insertPos が -1 なら末尾)
		internal CT_sheet AddSheet(string name, int sheetId, string rId, int insertPos) {
			// The new sheet gets exactly three attributes, added in the order name, sheetId, r:id;
			// state is not set. Uniqueness of the name, sheetId or rId is not checked here.
			CT_sheet sheet = new CT_sheet();
			sheet.SetParent(this, "sheet");
			sheet.name = new XlsxBaseAttr("name", name);
			sheet.sheetId = new XlsxBaseAttr("sheetId", sheetId.ToString());
			sheet.id = new XlsxBaseAttr("r:id", rId);
			sheet.attributeList.Add(sheet.name);
			sheet.attributeList.Add(sheet.sheetId);
			sheet.attributeList.Add(sheet.id);
			// Positions outside 0..Count append. For example, with 3 sheets, insertPos -1 or 7
			// appends, insertPos 3 inserts at the end, and insertPos 1 places the sheet second.
			if (insertPos < 0 || insertPos > mainNodeList.Count) {
				mainNodeList.Add(sheet);
			} else {
				mainNodeList.Insert(insertPos, sheet);
			}
			SetModify();
			return sheet;
		}

		// シートの削除
		internal void RemoveSheet(int index) {
			// An index out of range returns without change and without marking the list modified.
			if (index < 0 || index >= mainNodeList.Count) {
				return;
			}
			mainNodeList.RemoveAt(index);
			SetModify();
		}

		// シートの移動
		internal void MoveSheet(int from, int to) {
			// Out-of-range indices and from equal to to do nothing. The index to counts positions
			// in the final list. For example, with A,B,C, MoveSheet(0,2) gives B,C,A and
			// MoveSheet(2,0) gives C,A,B. sheetId, r:id and defined names are not touched here.
			if (from < 0 || from >= mainNodeList.Count || to < 0 || to >= mainNodeList.Count || from == to) {
				return;
			}
			XlsxBase sheet = mainNodeList[from];
			mainNodeList.RemoveAt(from);
			mainNodeList.Insert(to, sheet);
			SetModify();
		}
	}

	/// <summary>
	/// シート1つ (sheet)。id は r:id (シートのパートへのリレーション)。
	/// </summary>
	internal class CT_sheet : XlsxBase {
		internal XlsxBaseAttr name;
		internal XlsxBaseAttr sheetId;
		internal XlsxBaseAttr state;
		/// <summary>
		/// Filled from the attribute whose qualified name is exactly "r:id"; the same attribute
		/// written with another prefix falls through to LearnAttribute.
		/// </summary>
		internal XlsxBaseAttr id;

		public CT_sheet() {
		}

		public CT_sheet(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "name":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.name, reader);
						break;
					case "sheetId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.sheetId, reader);
						break;
					case "state":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.state, reader);
						break;
					case "r:id":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.id, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 定義された名前の一覧 (definedNames)。mainNodeList に CT_definedName が入る。
	/// </summary>
	internal class CT_definedNames : XlsxBase {

		public CT_definedNames() {
		}

		public CT_definedNames(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "definedName":
						// Each definedName element becomes a CT_definedName in mainNodeList, in
						// document order.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_definedName>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// 名前の追加 (localSheetId が -1 ならブック全体)
		internal CT_definedName AddDefinedName(string name, int localSheetId, string formula) {
			// The localSheetId attribute is written only for values of 0 or more.
			// internalLocalSheetId mirrors the argument, so -1 marks a name for the whole
			// workbook.
			CT_definedName definedName = new CT_definedName();
			definedName.SetParent(this, "definedName");
			definedName.name = new XlsxBaseAttr("name", name);
			definedName.attributeList.Add(definedName.name);
			if (localSheetId >= 0) {
				definedName.localSheetId = new XlsxBaseAttr("localSheetId", localSheetId.ToString());
				definedName.attributeList.Add(definedName.localSheetId);
			}
			definedName.internalLocalSheetId = localSheetId;
			// The formula is kept as the element's text value.
			definedName.nodeValue = formula;
			mainNodeList.Add(definedName);
			// LoadCtrlString finds the workbook through parent.parent. This list must therefore
			// already hang under a CT_workbook for the formula to be parsed with its xlsxBookData;
			// otherwise null is passed.
			definedName.LoadCtrlString();
			SetModify();
			return definedName;
		}

		// 名前の削除
		internal void RemoveDefinedName(int index) {
			// An index out of range returns without change and without marking the list modified.
			if (index < 0 || index >= mainNodeList.Count) {
				return;
			}
			mainNodeList.RemoveAt(index);
			SetModify();
		}

		// セル範囲の移動・削除に合わせて参照を変更する
		internal void ChangeAddress(int baseX, int baseY, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount, int sheetIndex) {
			// Every name's parsed formula is shifted for the given sheet index, base cell and
			// counts. Each formulaCtrl must match its nodeValue first, as it does after
			// LoadDefinedNames or AddDefinedName.
			foreach (CT_definedName definedName in mainNodeList) {
				definedName.formulaCtrl.ChangeCtrlAddress(sheetIndex, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, true, false);
				// Only names whose references changed are rewritten. FlashString writes the new
				// text into nodeValue, and parsing again keeps formulaCtrl in step with that text
				// before the name is marked modified.
				if (definedName.formulaCtrl.isModify) {
					definedName.formulaCtrl.FlashString(ref definedName.nodeValue);
					definedName.LoadCtrlString();
					definedName.SetModify();
				}
			}
		}
	}

	/// <summary>
	/// 定義された名前1つ (definedName)。参照する数式は nodeValue。
	/// </summary>
	internal class CT_definedName : XlsxBase {
		internal XlsxBaseAttr name;
		internal XlsxBaseAttr comment;
		internal XlsxBaseAttr customMenu;
		internal XlsxBaseAttr description;
		internal XlsxBaseAttr help;
		internal XlsxBaseAttr statusBar;
		internal XlsxBaseAttr localSheetId;
		internal XlsxBaseAttr hidden;
		internal XlsxBaseAttr function;
		internal XlsxBaseAttr vbProcedure;
		internal XlsxBaseAttr xlm;
		internal XlsxBaseAttr functionGroupId;
		internal XlsxBaseAttr shortcutKey;
		internal XlsxBaseAttr publishToServer;
		internal XlsxBaseAttr workbookParameter;
		/// <summary>
		/// -1 means workbook scope. It is set from the localSheetId attribute when the element is
		/// read, and from the argument in AddDefinedName.
		/// </summary>
		internal int internalLocalSheetId = -1;    /* localSheetId (なければ -1) */
		/// <summary>
		/// Replaced by a new parse on every LoadCtrlString, so until then it holds an empty
		/// FormulaCtrl.
		/// </summary>
		internal FormulaCtrl formulaCtrl = new FormulaCtrl();

		public CT_definedName() {
		}

		public CT_definedName(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "name":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.name, reader);
						break;
					case "comment":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.comment, reader);
						break;
					case "customMenu":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.customMenu, reader);
						break;
					case "description":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.description, reader);
						break;
					case "help":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.help, reader);
						break;
					case "statusBar":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.statusBar, reader);
						break;
					case "localSheetId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.localSheetId, reader);
						break;
					case "hidden":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.hidden, reader);
						break;
					case "function":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.function, reader);
						break;
					case "vbProcedure":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.vbProcedure, reader);
						break;
					case "xlm":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.xlm, reader);
						break;
					case "functionGroupId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.functionGroupId, reader);
						break;
					case "shortcutKey":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.shortcutKey, reader);
						break;
					case "publishToServer":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.publishToServer, reader);
						break;
					case "workbookParameter":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.workbookParameter, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			// For example, localSheetId="2" gives 2, and a missing attribute leaves the initial
			// -1. For "abc", TryParse writes 0 on failure, so the value is reset to -1 explicitly.
			if (XlsxBaseAttr.IsValid(localSheetId) && !int.TryParse(localSheetId.value, out internalLocalSheetId)) {
				internalLocalSheetId = -1;
			}
			// A self-closing name has no formula text, so nodeValue is left unset.
			if (reader.IsEmptyElement) {
				return true;
			}
			// テキストを値として読む（子要素は保持する）
			GetElementValue(reader);
			return true;
		}

		// 数式を解析する
		internal void LoadCtrlString() {
			// A definedName whose grandparent is not a CT_workbook gets null through the as cast,
			// and its formula is parsed without book data.
			CT_workbook workbook = (parent != null) ? parent.parent as CT_workbook : null;
			// A new FormulaCtrl discards the previous parse state, including its isModify flag.
			formulaCtrl = new FormulaCtrl();
			formulaCtrl.AnalysString(nodeValue, null, workbook != null ? workbook.xlsxBookData : null);
		}
	}

	/// <summary>
	/// 計算のプロパティ (calcPr)
	/// </summary>
	internal class CT_calcPr : XlsxBase {
		internal XlsxBaseAttr calcId;
		internal XlsxBaseAttr calcMode;
		/// <summary>
		/// SetFullCalcOnLoad writes "1" here and creates the attribute when it is missing.
		/// </summary>
		internal XlsxBaseAttr fullCalcOnLoad;
		internal XlsxBaseAttr refMode;
		internal XlsxBaseAttr iterate;
		internal XlsxBaseAttr iterateCount;
		internal XlsxBaseAttr iterateDelta;
		internal XlsxBaseAttr fullPrecision;
		internal XlsxBaseAttr calcCompleted;
		internal XlsxBaseAttr calcOnSave;
		internal XlsxBaseAttr concurrentCalc;
		internal XlsxBaseAttr concurrentManualCount;
		internal XlsxBaseAttr forceFullCalc;

		public CT_calcPr() {
		}

		public CT_calcPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "calcId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.calcId, reader);
						break;
					case "calcMode":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.calcMode, reader);
						break;
					case "fullCalcOnLoad":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fullCalcOnLoad, reader);
						break;
					case "refMode":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.refMode, reader);
						break;
					case "iterate":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.iterate, reader);
						break;
					case "iterateCount":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.iterateCount, reader);
						break;
					case "iterateDelta":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.iterateDelta, reader);
						break;
					case "fullPrecision":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fullPrecision, reader);
						break;
					case "calcCompleted":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.calcCompleted, reader);
						break;
					case "calcOnSave":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.calcOnSave, reader);
						break;
					case "concurrentCalc":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.concurrentCalc, reader);
						break;
					case "concurrentManualCount":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.concurrentManualCount, reader);
						break;
					case "forceFullCalc":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.forceFullCalc, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				// calcPr keeps no typed children; every child element is kept through
				// AppendDefaultNodeList.
				if (reader.NodeType == XmlNodeType.Element) {
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}
}
