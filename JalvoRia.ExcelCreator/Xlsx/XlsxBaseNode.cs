/*
 * Models one XML element as a generic node that keeps its name, text, attributes and children, so
 * an Open XML part can be read, edited and written back with unknown content preserved.
 * GetElementData records attributes in order and routes each child element through
 * AppendDefaultNodeList. Typed repeated children go to mainNodeList, and other children go to
 * childNodeList; each childNodeList entry's mainNodePos records where it fell among the main
 * nodes. Edits call SetModify, which marks the node and its ancestors. Writing rebuilds document
 * order in GetOrderedChildren, optionally reorders by ChildOrder, and resolves prefixes from xmlns
 * attributes up the parent chain and then from a fixed table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using JalvoRia.ExcelCreator;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// XML要素1つ分の基本クラス。
	/// 読み込んだ属性と子要素はすべて保持し、書き出し時に元の順序で戻す。
	/// 型を持つ子要素は派生クラスのフィールドからも参照される。
	/// </summary>
	internal class XlsxBase : XlsxDisposable {
		internal string nodeName;   /* 要素名（プレフィックス付き） */
		internal string nodeValue;  /* 要素のテキスト (null はなし) */
		internal XlsxBase parent;   /* 親ノード */
		internal XlsxBase customClass; /* childNodeList の要素が型付きノードを表すとき、その型付きノード */
		/// <summary>
		/// Set through SetModify. SetDefaultElementData skips re-serializing when this is false and
		/// original bytes exist.
		/// </summary>
		internal bool isModify;     /* 変更されたかどうか（親にも伝わる） */

		/// <summary>
		/// 属性（出力順）
		/// </summary>
		internal List<XlsxBaseAttr> attributeList = new List<XlsxBaseAttr>();

		/// <summary>
		/// 繰り返し現れる型付きの子要素 (GET_ELEMNTDATA_MACRO_CHILD_ARRAY)
		/// </summary>
		internal List<XlsxBase> mainNodeList = new List<XlsxBase>();

		/// <summary>
		/// それ以外の子要素（文書順）。未知の要素は XlsxBase、型付きの単独要素は customClass を持つ XlsxBase
		/// </summary>
		internal List<XlsxBase> childNodeList = new List<XlsxBase>();

		/// <summary>
		/// childNodeList の要素が読まれた時点の mainNodeList の数（書き出し時に mainNodeList と文書順で混ぜる）
		/// </summary>
		internal int mainNodePos;

		/// <summary>
		/// 読み込みで mainNodeList に入った数。これ以降に読まれた子要素は mainNodeList の後に書く
		/// </summary>
		internal int readMainCount;

		/// <summary>
		/// Reserved URIs that XmlWriter needs when writing xmlns declarations and xml-prefixed
		/// attributes.
		/// </summary>
		private const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";
		private const string XmlNamespace = "http://www.w3.org/XML/1998/namespace";

		/// <summary>
		/// 宣言が見つからないプレフィックスの名前空間
		/// </summary>
		private static readonly Dictionary<string, string> knownNamespaces = new Dictionary<string, string>() {
			{ "r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships" },
			{ "a", "http://schemas.openxmlformats.org/drawingml/2006/main" },
			{ "c", "http://schemas.openxmlformats.org/drawingml/2006/chart" },
			{ "xdr", "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing" },
			{ "mc", "http://schemas.openxmlformats.org/markup-compatibility/2006" },
			{ "x14", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main" },
			{ "x14ac", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac" },
			{ "xm", "http://schemas.microsoft.com/office/excel/2006/main" },
			{ "c14", "http://schemas.microsoft.com/office/drawing/2007/8/2/chart" },
			{ "a14", "http://schemas.microsoft.com/office/drawing/2010/main" },
			{ "x", "http://schemas.openxmlformats.org/spreadsheetml/2006/main" },
		};

		/// <summary>
		/// Copy で参照を付け替えるフィールド（型ごと）
		/// </summary>
		private static readonly Dictionary<Type, FieldInfo[]> linkFieldTable = new Dictionary<Type, FieldInfo[]>();

		public XlsxBase() {
		}

		/// <summary>
		/// Reading happens inside the constructor, so an override of GetElementData runs before a
		/// derived constructor body.
		/// </summary>
		public XlsxBase(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Only drops references to children. The child nodes themselves are not disposed here.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					customClass = null;
					mainNodeList.Clear();
					childNodeList.Clear();
				}
			}
			base.Dispose(disposing);
		}

		//------------------------------------------
		//                   XML読み込み
		//------------------------------------------

		// 親ノードのセット。nodeName が指定されたら要素名も決める（メモリ上で作るとき）
		internal void SetParent(XlsxBase parent) {
			SetParent(parent, null);
		}

		/// <summary>
		/// A null nodeName keeps the current name, which is what the reader path relies on because
		/// GetElementData sets the name itself.
		/// </summary>
		internal void SetParent(XlsxBase parent, string nodeName) {
			this.parent = parent;
			if (nodeName != null) {
				this.nodeName = nodeName;
			}
		}

		// 自ノードの名前を保持（reader が読み始める前なら最初の要素に進める）
		internal void SetOriginalNodeName(XmlReader reader) {
			// On a fresh reader NodeType is None. MoveToContent skips the declaration and
			// comments, so Name becomes the root element's qualified name.
			if (reader.NodeType == XmlNodeType.None) {
				reader.MoveToContent();
			}
			this.nodeName = reader.Name;
		}

		/// <summary>
		/// 型を持たない要素の読み込み。属性・子要素・テキストをそのまま保持する。
		/// 終了時、reader は自身の終了タグ（空要素なら自身）にある。
		/// </summary>
		internal virtual bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);

			// Attributes are stored by index in document order under their qualified names, so
			// xmlns declarations are kept as ordinary attributes and later drive ResolveNamespace.
			if (reader.HasAttributes) {
				int count = reader.AttributeCount;
				for (int i = 0; i < count; i++) {
					reader.MoveToAttribute(i);
					LearnAttribute(reader.Name, reader.Value);
				}
				// Moves the reader from the last attribute back to the element, so IsEmptyElement
				// reads the element itself.
				reader.MoveToElement();
			}

			if (reader.IsEmptyElement) {
				return true;
			}

			StringBuilder text = null;
			bool hasElement = false;
			bool hasText = false;
			// AppendDefaultNodeList consumes each child element up to its own end tag, so the next
			// EndElement seen here belongs to this element.
			while (reader.Read()) {
				XmlNodeType nodeType = reader.NodeType;
				if (nodeType == XmlNodeType.EndElement) {
					break;
				}
				switch (nodeType) {
				case XmlNodeType.Element:
					hasElement = true;
					AppendDefaultNodeList(reader);
					break;
				case XmlNodeType.Text:
				case XmlNodeType.CDATA:
					hasText = true;
					// Text falls into the whitespace branch to share the appending. Whitespace is
					// collected too, so mixed content keeps its spacing.
					goto case XmlNodeType.Whitespace;
				case XmlNodeType.SignificantWhitespace:
				case XmlNodeType.Whitespace:
					if (text == null) {
						text = new StringBuilder();
					}
					text.Append(reader.Value);
					break;
				}
			}

			// 子要素の間の改行・空白は値としない
			if (text != null && (hasText || !hasElement)) {
				// Example: in <a> <b/> </a> the spaces are collected, but there is an element and
				// no text, so nodeValue stays null. In <t> </t> there is no element, so the spaces
				// become the value.
				nodeValue = text.ToString();
			}
			return true;
		}

		/// <summary>
		/// テキストだけを持つ要素の値を読む（子要素は保持する）
		/// </summary>
		internal void GetElementValue(XmlReader reader) {
			// Unlike GetElementData, this reads no name or attributes and keeps whitespace even
			// between child elements. The reader must already be on this element's start tag.
			if (reader.IsEmptyElement) {
				return;
			}
			StringBuilder text = null;
			while (reader.Read()) {
				XmlNodeType nodeType = reader.NodeType;
				if (nodeType == XmlNodeType.EndElement) {
					break;
				}
				switch (nodeType) {
				case XmlNodeType.Element:
					AppendDefaultNodeList(reader);
					break;
				case XmlNodeType.Text:
				case XmlNodeType.CDATA:
				case XmlNodeType.SignificantWhitespace:
				case XmlNodeType.Whitespace:
					if (text == null) {
						text = new StringBuilder();
					}
					text.Append(reader.Value);
					break;
				}
			}
			if (text != null) {
				nodeValue = text.ToString();
			}
		}

		/// <summary>
		/// 属性の登録。attr が null なら新しく作る。
		/// replace が真なら同じ名前（または同じオブジェクト）の属性と入れ替え、なければ追加する。
		/// pos が 0 以上ならその位置に挿入する。
		/// </summary>
		internal void LearnAttribute(string name, string value) {
			// This form always appends a new attribute, even when the name already exists.
			attributeList.Add(new XlsxBaseAttr(name, value));
		}

		internal void LearnAttribute(string name, string value, XlsxBaseAttr attr) {
			LearnAttribute(name, value, attr, false, -1);
		}

		internal void LearnAttribute(string name, string value, XlsxBaseAttr attr, bool replace) {
			LearnAttribute(name, value, attr, replace, -1);
		}

		/// <summary>
		/// When attr is given, a null name or value leaves that part unchanged, so a value cannot
		/// be cleared through this method.
		/// </summary>
		internal void LearnAttribute(string name, string value, XlsxBaseAttr attr, bool replace, int pos) {
			if (attr == null) {
				attr = new XlsxBaseAttr(name, value);
			} else {
				if (name != null) {
					attr.name = name;
				}
				if (value != null) {
					attr.value = value;
				}
			}

			// Replacement matches the same object or the same name, stops at the first hit and
			// keeps that position. With no match it falls through to the insert below.
			if (replace) {
				for (int i = 0; i < attributeList.Count; i++) {
					XlsxBaseAttr item = attributeList[i];
					if (item == attr || item.name == attr.name) {
						attributeList[i] = attr;
						return;
					}
				}
			}

			// A negative pos, or one past the count, appends. For example, pos 0 puts the
			// attribute first, which is how WriteRoot places xmlns.
			if (pos < 0 || pos > attributeList.Count) {
				attributeList.Add(attr);
			} else {
				attributeList.Insert(pos, attr);
			}
		}

		// 属性の削除
		internal void RemoveAttribute(string name) {
			// Walks backward so RemoveAt does not shift unvisited items, and every attribute with
			// that name is removed.
			for (int i = attributeList.Count - 1; i >= 0; i--) {
				if (attributeList[i].name == name) {
					attributeList.RemoveAt(i);
				}
			}
		}

		// 属性の取得（なければ null）
		internal XlsxBaseAttr GetAttribute(string name) {
			for (int i = 0; i < attributeList.Count; i++) {
				if (attributeList[i].name == name) {
					return attributeList[i];
				}
			}
			return null;
		}

		// 属性の読み込み (reader は属性の上)
		internal void GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref XlsxBaseAttr attr, XmlReader reader) {
			// Always creates and appends a new attribute and hands it back through attr, so the
			// derived field and attributeList share one object.
			attr = new XlsxBaseAttr(reader.Name, reader.Value);
			attributeList.Add(attr);
		}

		// 単独の型付き子要素の読み込み
		internal void GET_ELEMNTDATA_MACRO_CHILD_NODE<T>(ref T node, XmlReader reader) where T : XlsxBase, new() {
			node = new T();
			node.SetParent(this, null);
			node.GetElementData(reader);
			// The wrapper records the current mainNodeList count as mainNodePos, which fixes where
			// the typed node is written among the repeated nodes.
			AppendDefaultNodeList(null, node, -1, false);
		}

		// 値を持つ単独の型付き子要素の読み込み
		internal void GET_ELEMNTDATA_MACRO_CHILD_NODE_WITH_VALUE<T>(ref T node, XmlReader reader) where T : XlsxBase, new() {
			GET_ELEMNTDATA_MACRO_CHILD_NODE<T>(ref node, reader);
		}

		// 繰り返す型付き子要素の読み込み (mainNodeList に入る)
		internal void GET_ELEMNTDATA_MACRO_CHILD_ARRAY<T>(XmlReader reader) where T : XlsxBase, new() {
			T node = new T();
			node.SetParent(this, null);
			node.GetElementData(reader);
			mainNodeList.Add(node);
			// Updated after each add, so after reading it equals the number of nodes read. Nodes
			// added later by code are treated by GetOrderedChildren as coming after all of them.
			readMainCount = mainNodeList.Count;
		}

		// 繰り返す型付き子要素の読み込み (childNodeList に直接入る)
		internal void GET_ELEMNTDATA_MACRO_CHILD_ARRAY_CHILD_LIST<T>(XmlReader reader) where T : XlsxBase, new() {
			T node = new T();
			node.SetParent(this, null);
			node.GetElementData(reader);
			// Storing the current count lets writing place this node between the repeated nodes
			// read before and after it.
			node.mainNodePos = mainNodeList.Count;
			childNodeList.Add(node);
		}

		/// <summary>
		/// 子要素を childNodeList に加える。
		/// reader があればその要素を読む（customClass があればそれに読み込む）。
		/// reader が null なら customClass を表す要素を加える。
		/// pos は挿入位置 (-1 は末尾)、replace が真なら同じ名前の要素と入れ替える。
		/// </summary>
		internal void AppendDefaultNodeList(XmlReader reader) {
			AppendDefaultNodeList(reader, null, -1, false);
		}

		internal void AppendDefaultNodeList(XmlReader reader, XlsxBase custom) {
			AppendDefaultNodeList(reader, custom, -1, false);
		}

		internal void AppendDefaultNodeList(XmlReader reader, XlsxBase custom, int pos, bool replace) {
			// A new wrapper is always created. For typed content it only carries the name and the
			// customClass pointer.
			XlsxBase node = new XlsxBase();
			node.parent = this;

			if (reader != null) {
				// The typed node gets this node as its parent only if it has none, then reads the
				// element itself.
				if (custom != null) {
					if (custom.parent == null) {
						custom.parent = this;
					}
					custom.GetElementData(reader);
				} else {
					node.GetElementData(reader);
				}
			}

			if (custom != null) {
				node.customClass = custom;
				node.nodeName = custom.nodeName;
			}

			// Replacement by element name keeps the old entry's mainNodePos, so the new node is
			// written where the old one was.
			if (replace) {
				for (int i = 0; i < childNodeList.Count; i++) {
					XlsxBase item = childNodeList[i];
					if (item.nodeName == node.nodeName) {
						node.mainNodePos = item.mainNodePos;
						childNodeList[i] = node;
						return;
					}
				}
			}

			// Appending records the current mainNodeList count. Inserting copies the mainNodePos
			// of the entry it pushes down: for example, pos 2 where childNodeList[2].mainNodePos
			// is 5 gives the new node 5.
			if (pos < 0 || pos >= childNodeList.Count) {
				node.mainNodePos = mainNodeList.Count;
				childNodeList.Add(node);
			} else {
				node.mainNodePos = childNodeList[pos].mainNodePos;
				childNodeList.Insert(pos, node);
			}
		}

		//------------------------------------------
		//                   子要素の操作
		//------------------------------------------

		// このノードを含むシート（なければ null）
		internal CT_worksheet GetOwnerWorksheet() {
			for (XlsxBase node = this; node != null; node = node.parent) {
				CT_worksheet worksheet = node as CT_worksheet;
				if (worksheet != null) {
					return worksheet;
				}
			}
			return null;
		}

		internal int GetMainChildCount() {
			return mainNodeList.Count;
		}

		// pos 以降で名前が namePrefix で始まる最初の mainNodeList の要素（pos はその位置になる）
		internal XlsxBase GetMainNode(string namePrefix, ref int pos) {
			// A negative start is treated as 0. On return pos is the found index or
			// mainNodeList.Count, so a caller can pass pos + 1 to continue the search.
			if (pos < 0) {
				pos = 0;
			}
			for (; pos < mainNodeList.Count; pos++) {
				XlsxBase node = mainNodeList[pos];
				// The prefix match is ordinal on the full qualified name, so "c" matches both "c"
				// and "col".
				if (node.nodeName != null && node.nodeName.StartsWith(namePrefix, StringComparison.Ordinal)) {
					return node;
				}
			}
			return null;
		}

		// 最初の mainNodeList の要素
		internal XlsxBase GetFirstChild() {
			if (mainNodeList.Count == 0) {
				return null;
			}
			return mainNodeList[0];
		}

		// mainNodeList から削除
		internal bool RemoveChild(int index, int count) {
			// Rejects bad starts and non-positive counts. A count running past the end is clipped:
			// index 3 and count 10 on 5 items removes 2.
			if (index < 0 || count <= 0 || index >= mainNodeList.Count) {
				return false;
			}
			if (index + count > mainNodeList.Count) {
				count = mainNodeList.Count - index;
			}
			for (int i = index; i < index + count; i++) {
				mainNodeList[i].Dispose();
			}
			mainNodeList.RemoveRange(index, count);
			SetModify();
			return true;
		}

		// 子要素 (childNodeList / mainNodeList) の削除
		internal void RemoveChildNode(XlsxBase node) {
			if (node == null) {
				return;
			}
			// childNodeList is searched first, matching either the wrapper or its typed node, and
			// mainNodeList only after that. The removed node is not disposed.
			for (int i = 0; i < childNodeList.Count; i++) {
				if (childNodeList[i] == node || childNodeList[i].customClass == node) {
					childNodeList.RemoveAt(i);
					SetModify();
					return;
				}
			}
			if (mainNodeList.Remove(node)) {
				SetModify();
			}
		}

		/// <summary>
		/// 子要素の並び順（プレフィックスを除いた要素名）。null なら並べ替えない
		/// </summary>
		internal virtual string[] ChildOrder {
			get { return null; }
		}

		/// <summary>
		/// 型付きの子要素を作り、ChildOrder の位置に加える
		/// </summary>
		internal T CreateChild<T>(string nodeName) where T : XlsxBase, new() {
			T node = new T();
			node.SetParent(this, nodeName);
			InsertChildNode(node);
			SetModify();
			return node;
		}

		// 型付きの子要素を ChildOrder の位置に加える
		internal void InsertChildNode(XlsxBase node) {
			// Inserts before the first existing child whose ChildOrder rank is higher. If the new
			// name is not in the order, or no higher-ranked child exists, pos stays -1 and the
			// node is appended.
			string[] order = ChildOrder;
			int pos = -1;
			if (order != null) {
				int rank = GetOrderRank(order, node.nodeName);
				if (rank >= 0) {
					for (int i = 0; i < childNodeList.Count; i++) {
						if (GetOrderRank(order, childNodeList[i].nodeName) > rank) {
							pos = i;
							break;
						}
					}
				}
			}
			AppendDefaultNodeList(null, node, pos, false);
		}

		private static int GetOrderRank(string[] order, string name) {
			if (name == null) {
				return -1;
			}
			// Ranks ignore the prefix, so "x:sheetData" and "sheetData" rank the same. A name
			// absent from the order gives -1.
			int colon = name.IndexOf(':');
			string localName = colon < 0 ? name : name.Substring(colon + 1);
			return Array.IndexOf(order, localName);
		}

		// 比較（派生クラスで定義する）
		internal virtual int ChildCompare(XlsxBase item1, XlsxBase item2) {
			// With this base version every pair compares equal, so FindOnly returns the first
			// probed item and SortedAddChild appends at the end.
			return 0;
		}

		/// <summary>
		/// ChildCompare の順に並んだリストの検索。list が null なら mainNodeList。
		/// FindOnly: 一致した位置。FindOfStartPos: key 以上の最初の位置。FindOfNext: key より大きい最初の位置。
		/// 見つからなければ -1。
		/// </summary>
		internal int BinarySearch(XlsxBase key, SearchMode mode, List<XlsxBase> list) {
			if (list == null) {
				list = mainNodeList;
			}
			int lo = 0;
			int hi = list.Count - 1;
			int found = -1;
			while (lo <= hi) {
				int mid = lo + ((hi - lo) >> 1);
				// cmp compares the list item with key. Example with values -1, 0, 0, 1: FindOnly
				// returns index 1 (the first 0 probed), FindOfStartPos narrows left on each 0 and
				// returns 1, and FindOfNext moves right past the zeros and returns 3.
				int cmp = ChildCompare(list[mid], key);
				if (cmp == 0 && mode == SearchMode.FindOnly) {
					return mid;
				}
				if (cmp > 0 || (cmp == 0 && mode == SearchMode.FindOfStartPos)) {
					found = mid;
					hi = mid - 1;
				} else {
					lo = mid + 1;
				}
			}
			if (mode == SearchMode.FindOnly) {
				return -1;
			}
			return found;
		}

		// ChildCompare の順の位置に加える。加えた位置を返す
		internal int SortedAddChild(XlsxBase item, List<XlsxBase> list) {
			if (list == null) {
				list = mainNodeList;
			}
			// Inserting at the first greater position keeps equal items in insertion order. A
			// result of -1 means no greater item, so the item is appended.
			int pos = BinarySearch(item, SearchMode.FindOfNext, list);
			if (pos < 0) {
				pos = list.Count;
			}
			list.Insert(pos, item);
			return pos;
		}

		//------------------------------------------
		//                   複写
		//------------------------------------------

		/// <summary>
		/// 要素名・値・属性・childNodeList を複写する（mainNodeList は呼び出し側で複写する）。
		/// 型付きのフィールドは複写した子要素・属性に付け替える。
		/// </summary>
		internal void Copy(XlsxBase source) {
			// Keeps this node's parent and mainNodeList and replaces only its own content. map
			// links each source attribute and child to its copy for RelinkFields.
			if (source == null) {
				return;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();

			nodeName = source.nodeName;
			nodeValue = source.nodeValue;

			attributeList.Clear();
			foreach (XlsxBaseAttr attr in source.attributeList) {
				XlsxBaseAttr copy = new XlsxBaseAttr(attr.name, attr.value);
				attributeList.Add(copy);
				map[attr] = copy;
			}

			childNodeList.Clear();
			foreach (XlsxBase child in source.childNodeList) {
				XlsxBase copy = CopyNode(child, this, map);
				// mainNodePos is kept so the copies interleave with mainNodeList as in the source,
				// once the caller has copied that list.
				copy.mainNodePos = child.mainNodePos;
				childNodeList.Add(copy);
			}
			readMainCount = source.readMainCount;

			RelinkFields(source, map);
			SetModify();
		}

		// 子要素を mainNodeList も含めて複写する
		private static XlsxBase CopyNode(XlsxBase source, XlsxBase newParent, Dictionary<object, object> map) {
			// Creates the same runtime type, so each node type needs a public parameterless
			// constructor.
			XlsxBase node = (XlsxBase)Activator.CreateInstance(source.GetType());
			node.parent = newParent;
			node.Copy(source);
			foreach (XlsxBase main in source.mainNodeList) {
				node.mainNodeList.Add(CopyNode(main, node, map));
			}
			// The typed node behind a wrapper is copied too, with the new parent rather than the
			// wrapper as its parent.
			if (source.customClass != null) {
				node.customClass = CopyNode(source.customClass, newParent, map);
			}
			// The source is mapped after its subtree is copied, so the enclosing node's
			// RelinkFields can find it.
			map[source] = node;
			return node;
		}

		// 型付きフィールドを複写先の要素・属性に付け替える
		private void RelinkFields(XlsxBase source, Dictionary<object, object> map) {
			Type type = GetType();
			// Plain nodes have no typed fields, and fields are only relinked between instances of
			// the same type.
			if (type == typeof(XlsxBase) || source.GetType() != type) {
				return;
			}
			foreach (FieldInfo field in GetLinkFields(type)) {
				object value = field.GetValue(source);
				if (value == null) {
					continue;
				}
				object copy;
				// A field pointing at a copied attribute or child gets that copy. An attribute not
				// found in map gets a fresh detached copy. An unmapped node field is left as it
				// is.
				if (map.TryGetValue(value, out copy)) {
					field.SetValue(this, copy);
				} else if (value is XlsxBaseAttr) {
					XlsxBaseAttr attr = (XlsxBaseAttr)value;
					field.SetValue(this, new XlsxBaseAttr(attr.name, attr.value));
				}
			}
		}

		private static FieldInfo[] GetLinkFields(Type type) {
			// The lock guards the shared cache. Each type's fields are gathered once, walking base
			// types down to but not including XlsxBase, so parent and customClass are never
			// relinked.
			lock (linkFieldTable) {
				FieldInfo[] fields;
				if (!linkFieldTable.TryGetValue(type, out fields)) {
					List<FieldInfo> list = new List<FieldInfo>();
					for (Type t = type; t != null && t != typeof(XlsxBase); t = t.BaseType) {
						foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
							if (field.FieldType == typeof(XlsxBaseAttr) || typeof(XlsxBase).IsAssignableFrom(field.FieldType)) {
								list.Add(field);
							}
						}
					}
					fields = list.ToArray();
					linkFieldTable.Add(type, fields);
				}
				return fields;
			}
		}

		//------------------------------------------
		//                   XML書き出し
		//------------------------------------------

		// 変更されたことを親までたどって記録する
		internal void SetModify() {
			// Marking every ancestor means a change deep inside a part makes its root rewrite on
			// the next save.
			for (XlsxBase node = this; node != null; node = node.parent) {
				node.isModify = true;
			}
		}

		/// <summary>
		/// パートのルートとして書き出す。変更がなく元データがある場合は元のデータを残す。
		/// </summary>
		internal bool SetDefaultElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI) {
			// Returns false and leaves the entry untouched when nothing changed and original bytes
			// exist.
			if (!isModify && entry.fileData != null) {
				return false;
			}

			byte[] data = WriteToBytes(xml, namespaceURI);

			// Any earlier temporary file is released before the new output is stored.
			if (xml.temporaryFile != null) {
				xml.temporaryFile.Dispose();
				xml.temporaryFile = null;
			}

			// In StreamFiles mode the bytes go to a temporary file and the in-memory copy is
			// dropped. If creating the file fails, the bytes are kept in entry.fileData instead.
			if (entry.streamMode == StreamMode.StreamFiles) {
				TemporaryFile temporaryFile = new TemporaryFile(entry.temporaryPath);
				if (temporaryFile.Create(data, data.Length)) {
					xml.temporaryFile = temporaryFile;
					entry.fileData = null;
					entry.fileDataSize = 0;
					return true;
				}
				temporaryFile.Dispose();
			}

			entry.fileData = data;
			entry.fileDataSize = (uint)data.Length;
			return true;
		}

		/// <summary>
		/// パートのルートとしてメモリ (entry.fileData) に書き出す
		/// </summary>
		internal bool SetDefaultElementDataOnMemory(XmlsEntry entry, XlsxXml xml, string namespaceURI) {
			// Unlike SetDefaultElementData, this always serializes and keeps the result in memory,
			// whatever isModify or the stream mode is.
			byte[] data = WriteToBytes(xml, namespaceURI);
			if (xml.temporaryFile != null) {
				xml.temporaryFile.Dispose();
				xml.temporaryFile = null;
			}
			entry.fileData = data;
			entry.fileDataSize = (uint)data.Length;
			return true;
		}

		// XML文書として書き出す
		private byte[] WriteToBytes(XlsxXml xml, string namespaceURI) {
			XmlWriterSettings settings = new XmlWriterSettings();
			// UTF-8 without a byte order mark and without indentation, so whitespace is written
			// exactly as stored.
			settings.Encoding = new UTF8Encoding(false);
			settings.Indent = false;

			using (MemoryStream stream = new MemoryStream()) {
				using (XmlWriter writer = XmlWriter.Create(stream, settings)) {
					// The writer is published on xml only while writing, and the finally block
					// clears it even when writing throws.
					xml.writer = writer;
					try {
						writer.WriteStartDocument(true);
						WriteRoot(writer, namespaceURI);
						writer.WriteEndDocument();
					} finally {
						xml.writer = null;
					}
				}
				// ToArray runs after the writer is disposed, which flushes its remaining output
				// into the stream.
				return stream.ToArray();
			}
		}

		/// <summary>
		/// ルート要素の書き出し（既定の名前空間が属性にない場合は namespaceURI を使う）
		/// </summary>
		internal void WriteRoot(XmlWriter writer, string namespaceURI) {
			string prefix;
			string localName;
			SplitName(nodeName, out prefix, out localName);
			// An unprefixed root with no xmlns attribute of its own gets one inserted first. This
			// changes attributeList, so later writes keep it.
			if (prefix.Length == 0 && LookupOwnNamespace(prefix) == null && !string.IsNullOrEmpty(namespaceURI)) {
				LearnAttribute("xmlns", namespaceURI, null, false, 0);
			}
			WriteElement(writer);
		}

		/// <summary>
		/// 自身を書き出す。派生クラスで書き出す前の準備が要るときは上書きする。
		/// </summary>
		internal virtual void WriteElement(XmlWriter writer) {
			// Children are written before the text, so an element holding both gets its text after
			// its child elements.
			WriteStartElementData(writer);
			WriteChildElementData(writer);
			if (nodeValue != null) {
				writer.WriteString(ToXmlString(nodeValue));
			}
			writer.WriteEndElement();
		}

		// 開始タグと属性
		internal void WriteStartElementData(XmlWriter writer) {
			string prefix;
			string localName;
			SplitName(nodeName, out prefix, out localName);
			// The element's namespace comes from xmlns attributes on this node and its ancestors,
			// then the fixed table, and otherwise is empty.
			writer.WriteStartElement(prefix, localName, ResolveNamespace(writer, prefix));

			for (int i = 0; i < attributeList.Count; i++) {
				XlsxBaseAttr attr = attributeList[i];
				// Null values and empty names are skipped, which hides an attribute without
				// removing it.
				if (attr.value == null || string.IsNullOrEmpty(attr.name)) {
					continue;
				}
				string attrPrefix;
				string attrLocalName;
				SplitName(attr.name, out attrPrefix, out attrLocalName);
				string value = ToXmlString(attr.value);
				if (attrPrefix.Length == 0) {
					// Declarations use the reserved xmlns namespace so XmlWriter treats them as
					// namespace declarations rather than plain attributes.
					if (attrLocalName == "xmlns") {
						writer.WriteAttributeString("xmlns", XmlnsNamespace, value);
					} else {
						writer.WriteAttributeString(attrLocalName, value);
					}
				} else if (attrPrefix == "xmlns") {
					writer.WriteAttributeString("xmlns", attrLocalName, XmlnsNamespace, value);
				} else if (attrPrefix == "xml") {
					writer.WriteAttributeString("xml", attrLocalName, XmlNamespace, value);
				} else {
					writer.WriteAttributeString(attrPrefix, attrLocalName, ResolveNamespace(writer, attrPrefix), value);
				}
			}
		}

		// 子要素を文書順に書き出す (mainNodeList と childNodeList を読み込み時の順に混ぜる)
		internal void WriteChildElementData(XmlWriter writer) {
			List<XlsxBase> nodes = GetOrderedChildren();
			for (int i = 0; i < nodes.Count; i++) {
				nodes[i].WriteElement(writer);
			}
		}

		// 書き出し順の子要素
		internal List<XlsxBase> GetOrderedChildren() {
			// Each childNodeList entry is preceded by the main nodes read before it. Example: with
			// A, B, C read (readMainCount 3) and child X at mainNodePos 1, the order is A, X, B,
			// C. A child at or past readMainCount was added after reading, so all main nodes go
			// before it.
			int mainCount = mainNodeList.Count;
			List<XlsxBase> nodes = new List<XlsxBase>(mainCount + childNodeList.Count);
			int m = 0;
			for (int i = 0; i < childNodeList.Count; i++) {
				XlsxBase child = childNodeList[i];
				int limit = child.mainNodePos;
				if (readMainCount > 0 && limit >= readMainCount) {
					limit = mainCount;
				}
				for (; m < limit && m < mainCount; m++) {
					nodes.Add(mainNodeList[m]);
				}
				// Wrappers are replaced by their typed node, so the typed object's own
				// WriteElement runs.
				nodes.Add(child.customClass != null ? child.customClass : child);
			}
			for (; m < mainCount; m++) {
				nodes.Add(mainNodeList[m]);
			}

			// 並び順が決まっている要素は、その順に並べ替える（未知の要素は前の要素に続ける）
			string[] order = ChildOrder;
			if (order != null && nodes.Count > 1) {
				int[] ranks = new int[nodes.Count];
				int last = -1;
				// An unranked name inherits the rank of the node before it, so an unknown element
				// stays after its preceding known element. Leading unknown elements get -1 and
				// stay first.
				for (int i = 0; i < nodes.Count; i++) {
					int rank = GetOrderRank(order, nodes[i].nodeName);
					if (rank < 0) {
						rank = last;
					}
					ranks[i] = rank;
					last = rank;
				}
				// 安定な挿入ソート
				for (int i = 1; i < nodes.Count; i++) {
					XlsxBase node = nodes[i];
					int rank = ranks[i];
					int j = i - 1;
					// Only strictly greater ranks shift, which keeps equal ranks in their merged
					// order.
					while (j >= 0 && ranks[j] > rank) {
						nodes[j + 1] = nodes[j];
						ranks[j + 1] = ranks[j];
						j--;
					}
					nodes[j + 1] = node;
					ranks[j + 1] = rank;
				}
			}
			return nodes;
		}

		// 名前空間の決定（自身と親の宣言、既知のプレフィックスの順）
		private string ResolveNamespace(XmlWriter writer, string prefix) {
			for (XlsxBase node = this; node != null; node = node.parent) {
				string ns = node.LookupOwnNamespace(prefix);
				if (ns != null) {
					return ns;
				}
			}
			// Falls back to the fixed prefix table. An unknown prefix yields an empty namespace
			// URI.
			string known;
			if (knownNamespaces.TryGetValue(prefix, out known)) {
				return known;
			}
			return "";
		}

		private string LookupOwnNamespace(string prefix) {
			// The default namespace is stored as the attribute "xmlns" and a prefix p as
			// "xmlns:p". Null-valued declarations are ignored.
			string key = prefix.Length == 0 ? "xmlns" : "xmlns:" + prefix;
			for (int i = 0; i < attributeList.Count; i++) {
				if (attributeList[i].name == key && attributeList[i].value != null) {
					return attributeList[i].value;
				}
			}
			return null;
		}

		private static void SplitName(string name, out string prefix, out string localName) {
			// Splits at the first colon, and a name with no colon has an empty prefix. name must
			// not be null.
			int colon = name.IndexOf(':');
			if (colon < 0) {
				prefix = "";
				localName = name;
			} else {
				prefix = name.Substring(0, colon);
				localName = name.Substring(colon + 1);
			}
		}

		/// <summary>
		/// XMLに書けない文字を _xHHHH_ の形にする
		/// </summary>
		internal static string ToXmlString(string value) {
			StringBuilder sb = null;
			for (int i = 0; i < value.Length; i++) {
				char ch = value[i];
				// Allowed characters are tab, line feed, carriage return, U+0020 to U+D7FF and
				// U+E000 to U+FFFD. Surrogates, U+FFFE and U+FFFF fall outside and are handled
				// next.
				bool valid = ch == '\t' || ch == '\n' || ch == '\r' || (ch >= 0x20 && ch <= 0xD7FF) || (ch >= 0xE000 && ch <= 0xFFFD);
				// A correctly paired surrogate is kept as it is. A lone surrogate is escaped.
				if (!valid && char.IsHighSurrogate(ch) && i + 1 < value.Length && char.IsLowSurrogate(value[i + 1])) {
					if (sb != null) {
						sb.Append(ch).Append(value[i + 1]);
					}
					i++;
					continue;
				}
				if (!valid) {
					if (sb == null) {
						// The builder is created at the first invalid character with the valid
						// prefix copied in, so a string needing no escape is returned unchanged
						// without allocation.
						sb = new StringBuilder(value, 0, i, value.Length + 16);
					}
					// Example: U+0001 becomes _x0001_, and a lone U+D800 becomes _xD800_.
					sb.Append("_x").Append(((int)ch).ToString("X4")).Append('_');
				} else if (sb != null) {
					sb.Append(ch);
				}
			}
			return sb == null ? value : sb.ToString();
		}
	}
}
