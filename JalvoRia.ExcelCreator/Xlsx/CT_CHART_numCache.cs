/*
 * Parses one XML element. c:formatCode is read into formatCode through the value-carrying child
 * helper, and c:ptCount goes by ref into ptCount. Each c:pt child is given to the array helper as
 * CT_CHART_pt. Attributes go to LearnAttribute, and other child elements go to
 * AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_numCache : XlsxBase {
		internal CT_v formatCode;
		internal CT_COMMON_has_val_only ptCount;

		public CT_CHART_numCache (){}
		public CT_CHART_numCache (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			if(!base.disposed) {
				if(disposing){
					this.formatCode = null;
					this.ptCount = null;
				}
			}
			base.Dispose (disposing);
		}
		internal override bool GetElementData (XmlReader reader){
			this.SetOriginalNodeName (reader);
			if (reader.HasAttributes) {
				int count = reader.AttributeCount;
				for(int i = 0; i < count; i ++ ) {
					reader.MoveToAttribute(i);
					string attrName = reader.Name;
					LearnAttribute (reader.Name, reader.Value, null, false);
				}
				reader.MoveToElement();
			}
			if (!reader.IsEmptyElement) {
				while (reader.Read()) {
					if(reader.NodeType == XmlNodeType.EndElement) break;
					else if(reader.NodeType == XmlNodeType.Element) {
						switch(reader.Name) {
						case "c:formatCode":
							// formatCode uses the _WITH_VALUE variant and the CT_v type. ptCount,
							// by contrast, uses the plain child-node helper with
							// CT_COMMON_has_val_only.
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE_WITH_VALUE(ref formatCode, reader);
							break;
						case "c:ptCount":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref ptCount, reader);
							break;
						case "c:pt":
							// No field receives the points: the helper is given only the type and
							// the reader.
							this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_pt>(reader);
							break;
						default:
							AppendDefaultNodeList(reader);
							break;
						}
					}
				}
			}
			return true;
		}
	}
}
