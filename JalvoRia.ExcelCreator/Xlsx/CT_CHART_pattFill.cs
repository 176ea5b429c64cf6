/*
 * Parses one XML element. The prst attribute is stored through GET_ELEMNTDATA_MACRO_ATTRIBUTES,
 * and other attributes go to LearnAttribute. The a:fgClr and a:bgClr children are passed by ref
 * with fgClr and bgClr, and any other child goes to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_pattFill : XlsxBase {
		internal XlsxBaseAttr prst;
		internal CT_CHART_fgClr fgClr;
		internal CT_CHART_bgClr bgClr;

		public CT_CHART_pattFill (){}
		public CT_CHART_pattFill (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			if(!base.disposed) {
				// Only the two child fields are cleared here; prst is left as it is.
				if(disposing){
					this.fgClr = null;
					this.bgClr = null;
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
					switch(reader.Name) {
						case "prst":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref prst, reader);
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
						// The field types CT_CHART_fgClr and CT_CHART_bgClr each look for an
						// a:schemeClr child in their own GetElementData.
						switch(reader.Name) {
						case "a:fgClr":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fgClr, reader);
							break;
						case "a:bgClr":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref bgClr, reader);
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
