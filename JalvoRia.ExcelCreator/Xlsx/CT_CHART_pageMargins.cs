/*
 * Parses one XML element's attributes. b, l, r, t, header and footer are each stored through
 * GET_ELEMNTDATA_MACRO_ATTRIBUTES in the field of the same name. Other attributes go to
 * LearnAttribute, and all child elements are passed to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_pageMargins : XlsxBase {
		internal XlsxBaseAttr b;
		internal XlsxBaseAttr l;
		internal XlsxBaseAttr r;
		internal XlsxBaseAttr t;
		internal XlsxBaseAttr header;
		internal XlsxBaseAttr footer;

		public CT_CHART_pageMargins (){}
		public CT_CHART_pageMargins (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		internal override bool GetElementData (XmlReader reader){
			this.SetOriginalNodeName (reader);
			if (reader.HasAttributes) {
				int count = reader.AttributeCount;
				for(int i = 0; i < count; i ++ ) {
					reader.MoveToAttribute(i);
					// An attribute not listed here still reaches LearnAttribute. When one of the
					// six listed attributes is missing, no call here touches its field.
					switch(reader.Name) {
						case "b":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref b, reader);
							break;
						case "l":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref l, reader);
							break;
						case "r":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref r, reader);
							break;
						case "t":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref t, reader);
							break;
						case "header":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref header, reader);
							break;
						case "footer":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref footer, reader);
							break;
						default:
							LearnAttribute (reader.Name, reader.Value, null, false);
							break;
					}
				}
				reader.MoveToElement();
			}
			// All six values come from attributes alone. Any child element is handed to
			// AppendDefaultNodeList.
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
