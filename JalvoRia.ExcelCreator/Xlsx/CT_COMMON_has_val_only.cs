/*
 * Reads an element whose only value is its val attribute. Every other attribute and any child
 * elements are kept as read, so they can be written back unchanged.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// val 属性だけを値として持つ要素 (c:barDir, a:alpha, c:axId など)。
	/// ほかの属性と子要素はそのまま保持する。
	/// </summary>
	internal class CT_COMMON_has_val_only : XlsxBase {
		internal XlsxBaseAttr val;

		public CT_COMMON_has_val_only() {
		}

		public CT_COMMON_has_val_only(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int count = reader.AttributeCount;
				for (int i = 0; i < count; i++) {
					reader.MoveToAttribute(i);
					if (reader.Name == "val") {
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref val, reader);
					} else {
						LearnAttribute(reader.Name, reader.Value);
					}
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			// Reads until the next end tag and keeps each child element as a generic node; an
			// empty element returned earlier because it has no end tag to find.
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
}
