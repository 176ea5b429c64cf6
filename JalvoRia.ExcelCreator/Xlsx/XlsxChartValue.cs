/*
 * Holds one parsed chart part as a CT_CHART_chartSpace tree and ties it to its relationship part
 * and to any linked color-style and style parts. The caller sets xmlsEntry and xlsxBookData, then
 * calls LoadRelationships. That method locates the relationship entry through xlsxBookData and
 * creates the XlsxChartColorStyle and XlsxChartStyle objects from the linked entries.
 * SetElementData later writes the chart, the relationships and those style parts back through
 * their own entries. ChangeAddress and ChangeSheetName walk the title and plotArea subtrees
 * recursively and rewrite the text of "c:f" and "c15:sqref" nodes. Only nodes whose text actually
 * changes are marked modified.
 */
namespace JalvoRia.Xlsx
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Xml;
	using System.Text.RegularExpressions;
	using JalvoRia.Drawing;
	using JalvoRia.Charting;
	using JalvoRia.Charting.Properties;

	//'==============================================================================
	// チャート定義を保持するクラス
	//'==============================================================================

	/// <summary>
	/// チャート定義を保持するクラス
	/// </summary>
	internal class XlsxChartValue : XlsxDisposable
	{
		// リソース開放処理
		#region リソース開放処理

		/// <summary>
		/// アンマネージリソースの開放とマネージリソースの開放
		/// </summary>
		/// <param name="disposing">マネージリソースを開放する場合はtrue</param>
		protected override void Dispose(bool disposing)
		{
			// Guards against repeated disposal; a second call does nothing.
			if (!this.disposed)
			{
				if (disposing)
				{
					// Dropping the two references releases the parsed chart tree and relationship
					// tree for collection.
					this.chartSpace = null;
					this.chartRelationships = null;
				}

				this.disposed = true;
			}
		}

		#endregion

		// メンバ変数
		#region メンバ変数

		internal CT_CHART_chartSpace chartSpace;							// グラフ定義
		/// <summary>
		/// Required before LoadRelationships, which searches entries and resolves relationship
		/// types through it, and before address changes, which pass it to FormulaCtrl for parsing.
		/// </summary>
		internal XlsxBookData xlsxBookData;									// ブックのデータ (ブック単位で保持しているデータ)
		internal CT_Relationships chartRelationships;						// チャートのリレーションシップ
		internal List<JalvoRia.Drawing.Image> imageList = new List<JalvoRia.Drawing.Image>();		// チャート上にあるイメージ(背景に使ってる)
		/// <summary>
		/// Filled by LoadRelationships from the first ChartColorStyle relationship; later
		/// relationships of the same type are ignored.
		/// </summary>
		internal XlsxChartColorStyle xlsxChartColorStyle;
		/// <summary>
		/// Filled by LoadRelationships from the first ChartStyle relationship, in the same way as
		/// the color style.
		/// </summary>
		internal XlsxChartStyle xlsxChartStyle;

		internal XmlsEntry xmlsEntry;										// チャートのエントリ
		internal XmlsEntry relsXmlsEntry;									// リレーション定義のエントリ

		/// <summary>
		/// Passed by ref to GetRelationType for every relationship, so it collects entry-type flags
		/// across all relationships of this chart.
		/// </summary>
		internal uint validEntryFlags;										// リレーション定義で取得したエントリの型
		internal int id;													// 同一ブック内の図形を区別するID
		internal int drawValueIndex = -1;									// 描画位置の情報

		#endregion

		// コンストラクタ
		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public XlsxChartValue()
			: base()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="reader">チャート情報を保持しているXmlReader</param>
		public XlsxChartValue(XmlReader reader)
			: base()
		{
			// The chart XML is parsed immediately, so the reader must already be positioned on the
			// chart part.
			this.GetElementData(reader);
		}

		#endregion

		// パブリックメソッド
		#region パブリックメソッド

		/// <summary>
		/// チャート情報を読み取る
		/// </summary>
		/// <param name="reader">チャート情報を保持しているReader</param>
		/// <returns>true:正常終了、false:異常終了</returns>
		internal bool GetElementData(XmlReader reader)
		{
			// Replaces any previously parsed tree; the method always reports success regardless of
			// what the reader contained.
			this.chartSpace = new CT_CHART_chartSpace(reader, null);

			return true;
		}

		/// <summary>
		/// チャートの情報を保存する
		/// </summary>
		/// <param name="entry">チャートのエントリ</param>
		/// <param name="xml">チャートファイルのXmlReaderを保持しているXlsxXml</param>
		/// <param name="namespaceURI">チャートの名前空間</param>
		/// <returns>true:正常終了、false:異常終了</returns>
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
		{
			//-------------------------------------------
			// チャートの情報を保存する
			//-------------------------------------------
			if (this.chartSpace != null)
			{
				// Written first; a null chartSpace skips only this step, and the other parts are
				// still written.
				this.chartSpace.SetElementData(entry, xml, namespaceURI);
			}

			//-------------------------------------------
			// リレーション情報を保存する
			//-------------------------------------------
			if ((this.relsXmlsEntry != null) && (this.chartRelationships != null))
			{
				// Runs only when LoadRelationships found and parsed a relationship part; the
				// entry's own xlsxXml and namespace are used rather than the chart's.
				this.chartRelationships.SetElementData(this.relsXmlsEntry, this.relsXmlsEntry.xlsxXml, this.relsXmlsEntry.xlsxXml.namespaceURI);
			}

			if (this.xlsxChartColorStyle != null)
			{
				// Each style part is written through the entry recorded for it in
				// LoadRelationships, which must therefore have run before this point.
				this.xlsxChartColorStyle.SetElementData(this.xlsxChartColorStyle.xmlsEntry, this.xlsxChartColorStyle.xmlsEntry.xlsxXml, this.xlsxChartColorStyle.xmlsEntry.xlsxXml.namespaceURI);
			}

			if (this.xlsxChartStyle != null)
			{
				this.xlsxChartStyle.SetElementData(this.xlsxChartStyle.xmlsEntry, this.xlsxChartStyle.xmlsEntry.xlsxXml, this.xlsxChartStyle.xmlsEntry.xlsxXml.namespaceURI);
			}

			// Returns true once the parts held by this chart have been written.
			return true;
		}

		/// <summary>
		/// 現在のチャートに対するリレーション情報を読み取る
		/// </summary>
		/// <returns>true:正常終了、false:異常終了</returns>
		internal bool LoadRelationships()
		{
			// Cleared first, so a failed lookup leaves it null and SetElementData then skips
			// writing relationships.
			this.relsXmlsEntry = null;

			XlsxBookData xlsxBookData = this.xlsxBookData;

			// The relationship path is derived from the chart's full entry name, so xmlsEntry must
			// be set before this call.
			InternalFileName inf = new InternalFileName(this.xmlsEntry.fullName);

			string RelationsipsFileName = inf.GetRelationsipsFileName();

			// リレーション定義のエントリの検索
			XmlsEntry entry = xlsxBookData.SearchEntry(null, RelationsipsFileName);

			// リレーション定義のエントリは無い場合は読み取る必要がないので戻る
			if (entry == null)
			{
				// False here only means the chart has no relationship part; the style fields stay
				// null.
				return false;
			}

			// 検索されたエントリを設定する
			this.relsXmlsEntry = entry;

			// 2013ファイルで"r"記号のXMLに遭遇した場合の回避策
			if (this.relsXmlsEntry.xlsxXml.reader.NodeType == XmlNodeType.EndElement
				&& this.relsXmlsEntry.fileData != null)
			{
				// The reader is rebuilt when it already stands on an end element and the raw bytes
				// are still held: a fresh XmlReader over fileData that skips comments and
				// processing instructions replaces it.
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.IgnoreComments = true;
				settings.IgnoreProcessingInstructions = true;

				this.relsXmlsEntry.xlsxXml.reader = System.Xml.XmlReader.Create(new MemoryStream(this.relsXmlsEntry.fileData), settings);

				// After Attach, the namespace is taken from the new reader so later writes use the
				// namespace of the re-read part.
				this.relsXmlsEntry.xlsxXml.Attach();
				this.relsXmlsEntry.xlsxXml.namespaceURI = this.relsXmlsEntry.xlsxXml.reader.NamespaceURI;
			}

			// リレーション定義のエントリよりデータを取り出す
			this.chartRelationships = new CT_Relationships(this.relsXmlsEntry.xlsxXml.reader, null);

			// リレーション定義内の子XMLを個々に分解する
			int relationShipCount = this.chartRelationships.GetMainChildCount();
			// Each relationship gets its target entry attached and its type classified, whether or
			// not that target is later loaded.
			for (int i = 0; i < relationShipCount; i++)
			{
				CT_Relationship relationship = (CT_Relationship)this.chartRelationships.mainNodeList[i];
				string fileName = relationship.Target.value;

				// A bare file name is treated as a sibling in the charts folder; for example,
				// "colors1.xml" becomes "../charts/colors1.xml" before RootPathConvert, while
				// targets that already contain "/" are passed through unchanged.
				if (fileName.Contains("/") == false)
				{
					fileName = "../charts/" + fileName;
				}

				// 対象ファイルのEntryを検索
				relationship.xmlsEntry = xlsxBookData.SearchEntry(null, XlsxShared.RootPathConvert(fileName, false));

				// リレーション定義よりファイルの型を取得
				XlsxRelationType xlsxRelationType = xlsxBookData.GetRelationType(relationship.Type.value, ref this.validEntryFlags);

				// Relationships whose target entry was not found are skipped here, although their
				// type has already been added to validEntryFlags.
				if (relationship.xmlsEntry != null)
				{
					// The reader is reset only when the target entry actually has a reader.
					if (relationship.xmlsEntry.xlsxXml.reader != null)
					{
						// 2013ファイルで"r"記号のXMLに遭遇した場合の回避策
						if (relationship.xmlsEntry.xlsxXml.reader.NodeType == XmlNodeType.EndElement
							&& relationship.xmlsEntry.fileData != null)
						{
							XmlReaderSettings settings = new XmlReaderSettings();
							settings.IgnoreComments = true;
							settings.IgnoreProcessingInstructions = true;

							relationship.xmlsEntry.xlsxXml.reader = System.Xml.XmlReader.Create(new MemoryStream(relationship.xmlsEntry.fileData), settings);

							relationship.xmlsEntry.xlsxXml.Attach();
							relationship.xmlsEntry.xlsxXml.namespaceURI = relationship.xmlsEntry.xlsxXml.reader.NamespaceURI;
						}
					}


					switch (xlsxRelationType)
					{
						case XlsxRelationType.ChartColorStyle:

							// Only the first color-style relationship is loaded; the style object
							// receives the book data and the entry so that SetElementData can
							// write it back.
							if (this.xlsxChartColorStyle == null)
							{
								this.xlsxChartColorStyle = new XlsxChartColorStyle(relationship.xmlsEntry.xlsxXml.reader);

								this.xlsxChartColorStyle.xlsxBookData = this.xlsxBookData;
								this.xlsxChartColorStyle.xmlsEntry = relationship.xmlsEntry;
								// The strict flag is copied from the book so the part is written
								// back in the same mode as the workbook.
								this.xlsxChartColorStyle.xmlsEntry.xlsxXml.isStrict = this.xlsxBookData.isStrict;
							}
							break;

						case XlsxRelationType.ChartStyle:

							// Only the first ChartStyle relationship is loaded, following the same
							// pattern as the color style.
							if (this.xlsxChartStyle == null)
							{
								this.xlsxChartStyle = new XlsxChartStyle(relationship.xmlsEntry.xlsxXml.reader);

								this.xlsxChartStyle.xlsxBookData = this.xlsxBookData;
								this.xlsxChartStyle.xmlsEntry = relationship.xmlsEntry;
								this.xlsxChartStyle.xmlsEntry.xlsxXml.isStrict = this.xlsxBookData.isStrict;
							}
							break;
					}
				}
			}

			// Success is reported even when no style parts were linked.
			return true;
		}

		/// <summary>
		/// ロードしたチャートの情報を解析する
		/// </summary>
		/// <returns>true:正常終了、false:異常終了</returns>
		internal bool LoadChartTable()
		{
			// False means either nothing has been parsed or the chart space has no main child
			// elements.
			if (this.chartSpace == null || this.chartSpace.GetMainChildCount() <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// アドレスに定数を加算・減算する処理
		/// </summary>
		/// <param name="sheetId">移動先のシートID</param>
		/// <param name="baseX">セル参照の基準となるセルの横位置</param>
		/// <param name="baseY">セル参照の基準となるセルの縦位置</param>
		/// <param name="deleteXCount">baseXの値よりどの位横に移動したか</param>
		/// <param name="deleteYCount">baseYの値よりどの位縦に移動したか</param>
		/// <param name="moveXCount">横方向に移動する数</param>
		/// <param name="moveYCount">縦方向に移動する数</param>
		/// <param name="absoluteChange">絶対参照も対象にするか</param>
		internal void ChangeAddress(Int32 sheetId, Int32 baseX, Int32 baseY, Int32 deleteXCount, Int32 deleteYCount, Int32 moveXCount, Int32 moveYCount, bool absoluteChange)
		{
			// セル参照の変更
			this.ChangeRefString(sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, "", "", ChangeRefMode.Address);
		}

		/// <summary>
		/// シート名を変更する
		/// </summary>
		/// <param name="newSheetName">移動先のシート名</param>
		/// <param name="oldSheetName">移動元のシート名</param>
		internal void ChangeSheetName(string newSheetName, string oldSheetName)
		{
			// セル参照の変更
			this.ChangeRefString(0, 0, 0, 0, 0, 0, 0, false, newSheetName, oldSheetName, ChangeRefMode.SheetName);
		}

		/// <summary>
		/// 各パスのアドレスを変更する
		/// </summary>
		/// <param name="sheetId">移動先のシートID</param>
		/// <param name="baseX">セル参照の基準となるセルの横位置</param>
		/// <param name="baseY">セル参照の基準となるセルの縦位置</param>
		/// <param name="deleteXCount">baseXの値よりどの位横に移動したか</param>
		/// <param name="deleteYCount">baseYの値よりどの位縦に移動したか</param>
		/// <param name="moveXCount">横方向に移動する数</param>
		/// <param name="moveYCount">縦方向に移動する数</param>
		/// <param name="absoluteChange">絶対参照も対象にするか</param>
		/// <param name="newSheetName">移動先のシート名、空白はここを参照しない</param>
		/// <param name="oldSheetName">移動元のシート名、空白はここを参照しない</param>
		/// <param name="changeMode">アドレス変更：0、シート名変更：1</param>
		internal void ChangeRefString(Int32 sheetId, Int32 baseX, Int32 baseY, Int32 deleteXCount, Int32 deleteYCount, Int32 moveXCount, Int32 moveYCount, bool absoluteChange, string newSheetName, string oldSheetName, ChangeRefMode changeMode)
		{
			// Without a parsed chart element there is nothing to rewrite, so the call has no
			// effect.
			if ((this.chartSpace == null) || (this.chartSpace.chart == null))
			{
				return;
			}

			// In the title subtree, schema-ordered children are visited before the other children,
			// each through the recursive AttachRefString.
			if (chartSpace.chart.title != null)

			{
				if (this.chartSpace.chart.title.mainNodeList.Count > 0)
				{
					// 規定の要素において約束された順序で要素を列挙
					foreach (XlsxBase node in this.chartSpace.chart.title.mainNodeList)
					{
						this.AttachRefString(node, sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, newSheetName, oldSheetName, changeMode);
					}
				}

				if (this.chartSpace.chart.title.childNodeList.Count > 0)
				{
					// 規定外の要素を列挙
					foreach (XlsxBase childNode in this.chartSpace.chart.title.childNodeList)
					{
						this.AttachRefString(childNode, sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, newSheetName, oldSheetName, changeMode);
					}
				}
			}

			// The plot area, which holds the series and their formulas, is walked the same way;
			// only the title and plotArea subtrees are visited.
			if (this.chartSpace.chart.plotArea != null)
			{
				if (this.chartSpace.chart.plotArea.mainNodeList.Count > 0)
				{
					// 規定の要素において約束された順序で要素を列挙
					foreach (XlsxBase node in this.chartSpace.chart.plotArea.mainNodeList)
					{
						this.AttachRefString(node, sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, newSheetName, oldSheetName, changeMode);
					}
				}

				if (this.chartSpace.chart.plotArea.childNodeList.Count > 0)
				{
					// 規定外の要素を列挙
					foreach (XlsxBase childNode in this.chartSpace.chart.plotArea.childNodeList)
					{
						this.AttachRefString(childNode, sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, newSheetName, oldSheetName, changeMode);
					}
				}
			}
		}

		// プライベートメソッド
		#region プライベートメソッド

		/// <summary>
		/// 項目を解析し、要素ごとの処理を実行する (処理の共通メソッド)
		/// </summary>
		/// <param name="node">操作を行う項目</param>
		/// <param name="sheetId">移動先のシートID</param>
		/// <param name="baseX">セル参照の基準となるセルの横位置</param>
		/// <param name="baseY">セル参照の基準となるセルの縦位置</param>
		/// <param name="deleteXCount">baseXの値よりどの位横に移動したか</param>
		/// <param name="deleteYCount">baseYの値よりどの位縦に移動したか</param>
		/// <param name="moveXCount">横方向に移動する数</param>
		/// <param name="moveYCount">縦方向に移動する数</param>
		/// <param name="absoluteChange">絶対参照も対象にするか</param>
		/// <param name="newSheetName">移動先のシート名、空白はここを参照しない</param>
		/// <param name="oldSheetName">移動元のシート名、空白はここを参照しない</param>
		/// <param name="changeMode">アドレス変更：0、シート名変更：1</param>
		/// <returns>true:正常終了、false:異常終了</returns>
		internal bool AttachRefString(XlsxBase node, Int32 sheetId, Int32 baseX, Int32 baseY, Int32 deleteXCount, Int32 deleteYCount, Int32 moveXCount, Int32 moveYCount, bool absoluteChange, string newSheetName, string oldSheetName, ChangeRefMode changeMode)
		{
			// 現在の情報を取り出して変数に格納
			this.GetNodeElementData(node, sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, newSheetName, oldSheetName, changeMode);

			// 子要素に処理を任せる
			if (node.customClass != null)
			{
				// After the node itself is handled, recursion descends into its custom class when
				// it has one, instead of into the node's own lists.
				node = node.customClass;
			}

			// The walk is depth-first and pre-order: each node is rewritten before its main
			// children, and the main children before the other children.
			foreach (XlsxBase childNode in node.mainNodeList)
			{
				// 下の子要素から再帰的にこのメソッドをコールしてもらう
				this.AttachRefString(childNode, sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, newSheetName, oldSheetName, changeMode);
			}

			foreach (XlsxBase childNode in node.childNodeList)
			{
				// 下の子要素から再帰的にこのメソッドをコールしてもらう
				this.AttachRefString(childNode, sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, newSheetName, oldSheetName, changeMode);
			}

			// Always true; the results of GetNodeElementData and of the recursive calls are not
			// examined.
			return true;
		}

		/// <summary>
		/// 現在の情報を取り出して変数に格納
		/// </summary>
		/// <param name="element">処理対象の項目</param>
		/// <param name="sheetId">移動先のシートID</param>
		/// <param name="baseX">セル参照の基準となるセルの横位置</param>
		/// <param name="baseY">セル参照の基準となるセルの縦位置</param>
		/// <param name="deleteXCount">baseXからどの位アドレスが移動したか</param>
		/// <param name="deleteYCount">baseYからどの位アドレスが移動したか</param>
		/// <param name="moveXCount">横に移動する数</param>
		/// <param name="moveYCount">縦に移動する数</param>
		/// <param name="absoluteChange">絶対参照も変更するか</param>
		/// <param name="newSheetName">移動先のシート名、空白はここを参照しない</param>
		/// <param name="oldSheetName">移動元のシート名、空白はここを参照しない</param>
		/// <param name="changeMode">アドレス変更：0、シート名変更：1</param>
		/// <returns>true:正常終了、false:異常終了</returns>
		protected bool GetNodeElementData(XlsxBase element, Int32 sheetId, Int32 baseX, Int32 baseY, Int32 deleteXCount, Int32 deleteYCount, Int32 moveXCount, Int32 moveYCount, bool absoluteChange, string newSheetName, string oldSheetName, ChangeRefMode changeMode)
		{
			//--------------------------------------------------
			// 処理対象の要素名であるか調べます
			//--------------------------------------------------
			string elementName = element.nodeName;

			// 子要素にてアドレス記号が使われている項目のみ処理
			string[] nodeNames = { "c:f", "c15:sqref" };							// アドレスが入るタグ
			// Only "c:f" and "c15:sqref" nodes are rewritten; a node whose name is null also
			// passes this filter, while every other named node is skipped at this point.
			if (elementName != null && (Array.IndexOf(nodeNames, elementName) < 0))
			{
				return false;
			}

			// 子要素がカスタムエレメントの場合はクラスの中身の情報を解析する
			if (element.customClass != null)
			{
				// The reference text is read from the custom class when present, so the value is
				// stored there too.
				element = element.customClass;
			}

			// Null or empty text is left untouched.
			string s = element.nodeValue;

			if (string.IsNullOrEmpty(s) == false)
			{
				// 処理モード別に処理をかえる
				switch (changeMode)
				{
					case ChangeRefMode.Address:
						// アドレスの変更
						s = this.ChangeAddressString(s, sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, false);
						// Address mode passes false for isChangeRefSheet, so sheet references
						// inside the formula are not retargeted here.
						break;
					case ChangeRefMode.SheetName:
						// シート名の変更
						s = ChangeSheetNameString(s, newSheetName, oldSheetName);
						break;
				}

				// 変更内容が異なる場合は変更を行う
				if (element.nodeValue != s)
				{
					// Only a real change is stored and flagged by SetModify, so unchanged nodes
					// are not marked modified.
					element.nodeValue = s;
					element.SetModify();
				}
			}

			return true;
		}

		/// <summary>
		/// 文字列に定数を加算・減算する処理
		/// </summary>
		/// <param name="addressString">処理対象の文字列</param>
		/// <param name="targetSheetId">移動先のシートID</param>
		/// <param name="baseX">セル参照の基準となるセルの横位置</param>
		/// <param name="baseY">セル参照の基準となるセルの縦位置</param>
		/// <param name="deleteXCount">baseXからどの位アドレスが移動したか</param>
		/// <param name="deleteYCount">baseYからどの位アドレスが移動したか</param>
		/// <param name="moveXCount">横方向に移動する数</param>
		/// <param name="moveYCount">縦方向に移動する数</param>
		/// <param name="isAbsoluteChange">絶対参照も対象にするか</param>
		/// <param name="isChangeRefSheet">参照シートも変更するか</param>
		/// <returns>変更を行った文字列</returns>
		internal string ChangeAddressString(string addressString, Int32 targetSheetId, Int32 baseX, Int32 baseY, Int32 deleteXCount, Int32 deleteYCount, Int32 moveXCount, Int32 moveYCount, bool isAbsoluteChange, bool isChangeRefSheet)
		{
			// The text is parsed by FormulaCtrl with the book data, shifted by the given counts,
			// and serialized again only when the parser reports a change.
			string result = "";

			FormulaCtrl formulaCtrl = new FormulaCtrl();
			formulaCtrl.AnalysString(addressString, null, this.xlsxBookData);
			// テキストよりアドレスを変更する
			formulaCtrl.ChangeCtrlAddress(
					targetSheetId
					, baseX
					, baseY
					, deleteXCount
					, deleteYCount
					, moveXCount
					, moveYCount
					, isAbsoluteChange
					, isChangeRefSheet);

			// An unchanged formula returns the original string, so the caller's comparison sees
			// equality and sets no modify flag.
			if (formulaCtrl.isModify == false)
			{
				// 変更されていな場合はそのまま返す
				return addressString;
			}

			// The rebuilt formula text is written into result by reference.
			formulaCtrl.FlashString(ref result);

			return result;
		}

		/// <summary>
		/// 文字列にシート名を変更する処理
		/// </summary>
		/// <param name="addressString">処理対象の文字列</param>
		/// <param name="newSheetName">移動先のシート名</param>
		/// <param name="oldSheetName">移動元のシート名</param>
		/// <returns>変更を行った文字列</returns>
		internal static string ChangeSheetNameString(string addressString, string newSheetName, string oldSheetName)
		{
			// Whole-name replacement of the names as formulas write them (quoted where needed): for
			// example, renaming "Sheet1" to "Data" turns "Sheet1!$A$1" and "'Sheet1'!$A$1" into
			// "Data!$A$1", without matching inside a longer name ending in "Sheet1".
			return Regex.Replace(addressString, "(?<![\\w.'\\]])('?)" + Regex.Escape(oldSheetName) + "\\1!", m => newSheetName + "!");
		}

		#endregion
		#endregion

		#region 定義

		/// <summary>
		/// The numeric values 0 and 1 match the "address change: 0, sheet name change: 1" parameter
		/// descriptions used by the ChangeRefString methods.
		/// </summary>
		internal enum ChangeRefMode
		{
			Address = 0,
			SheetName
		}
		#endregion
	}
}
