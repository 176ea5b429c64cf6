/*
 * Parses one XML element. The c:max, c:min, c:logBase and c:orientation children are each passed
 * by ref to GET_ELEMNTDATA_MACRO_CHILD_NODE with the field of the same name. Attributes go to
 * LearnAttribute, and other child elements go to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_scaling : XlsxBase {
		internal CT_COMMON_has_val_only max;
		internal CT_COMMON_has_val_only min;
		internal CT_COMMON_has_val_only logBase;
		internal CT_COMMON_has_val_only orientation;

		public CT_CHART_scaling (){}
		public CT_CHART_scaling (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			if(!base.disposed) {
				if(disposing){
					this.max = null;
					this.min = null;
					this.logBase = null;
					this.orientation = null;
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
			// For <c:scaling/> the loop is skipped and no child call runs. For a body holding only
			// <c:orientation>, only that one case runs.
			if (!reader.IsEmptyElement) {
				while (reader.Read()) {
					if(reader.NodeType == XmlNodeType.EndElement) break;
					else if(reader.NodeType == XmlNodeType.Element) {
						// Child order does not matter here, since each name is tested by the
						// switch as it arrives.
						switch(reader.Name) {
						case "c:max":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref max, reader);
							break;
						case "c:min":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref min, reader);
							break;
						case "c:logBase":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref logBase, reader);
							break;
						case "c:orientation":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref orientation, reader);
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
