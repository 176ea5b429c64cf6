/*
 * Parses one XML element's attributes. formatCode and sourceLinked are stored through
 * GET_ELEMNTDATA_MACRO_ATTRIBUTES in the fields of the same name. Any other attribute goes to
 * LearnAttribute, and every child element goes to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_numFmt : XlsxBase {
		internal XlsxBaseAttr formatCode;
		internal XlsxBaseAttr sourceLinked;

		public CT_CHART_numFmt (){}
		public CT_CHART_numFmt (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		internal override bool GetElementData (XmlReader reader){
			this.SetOriginalNodeName (reader);
			if (reader.HasAttributes) {
				int count = reader.AttributeCount;
				for(int i = 0; i < count; i ++ ) {
					reader.MoveToAttribute(i);
					// Attribute names are compared using the qualified name, so a prefixed
					// formatCode would not reach its case.
					switch(reader.Name) {
						case "formatCode":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref formatCode, reader);
							break;
						case "sourceLinked":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref sourceLinked, reader);
							break;
						default:
							LearnAttribute (reader.Name, reader.Value, null, false);
							break;
					}
				}
				reader.MoveToElement();
			}
			if (!reader.IsEmptyElement) {
				while (reader.Read()) {
					if(reader.NodeType == XmlNodeType.EndElement) break;
					else if(reader.NodeType == XmlNodeType.Element) {
						AppendDefaultNodeList(reader);
					}
				}
			}
			return true;
		}
	}
}
