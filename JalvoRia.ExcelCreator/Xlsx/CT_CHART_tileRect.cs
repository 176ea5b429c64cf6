/*
 * Parses one XML element's attributes. l and t are stored through GET_ELEMNTDATA_MACRO_ATTRIBUTES
 * in the fields of the same name. Any other attribute goes to LearnAttribute, and every child
 * element goes to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_tileRect : XlsxBase {
		internal XlsxBaseAttr l;
		internal XlsxBaseAttr t;

		public CT_CHART_tileRect (){}
		public CT_CHART_tileRect (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		internal override bool GetElementData (XmlReader reader){
			this.SetOriginalNodeName (reader);
			if (reader.HasAttributes) {
				int count = reader.AttributeCount;
				for(int i = 0; i < count; i ++ ) {
					reader.MoveToAttribute(i);
					switch(reader.Name) {
						case "l":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref l, reader);
							break;
						case "t":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref t, reader);
							break;
						default:
							LearnAttribute (reader.Name, reader.Value, null, false);
							break;
					}
				}
				reader.MoveToElement();
			}
			// A self-closing element skips the loop, so AppendDefaultNodeList is never called for
			// it.
			if (!reader.IsEmptyElement) {
				while (reader.Read()) {
					if(reader.NodeType == XmlNodeType.EndElement) break;
					else if(reader.NodeType == XmlNodeType.Element) {
						AppendDefaultNodeList(reader);
					}
				}
			}
			// Returns true whatever attributes or children were met.
			return true;
		}
	}
}
