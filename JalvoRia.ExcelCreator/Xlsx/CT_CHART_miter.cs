/*
 * Parses one XML element. A lim attribute is stored in the lim field through
 * GET_ELEMNTDATA_MACRO_ATTRIBUTES, and other attributes go to LearnAttribute. Every child element
 * goes to AppendDefaultNodeList, since no child name is matched.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_miter : XlsxBase {
		internal XlsxBaseAttr lim;

		public CT_CHART_miter (){}
		public CT_CHART_miter (XmlReader reader, XlsxBase parent){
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
						case "lim":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref lim, reader);
							break;
						default:
							LearnAttribute (reader.Name, reader.Value, null, false);
							break;
					}
				}
				// The reader has to return from the attributes before the IsEmptyElement test,
				// because that test is false on an attribute node.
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
