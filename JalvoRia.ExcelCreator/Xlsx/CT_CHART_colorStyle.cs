/*
 * Parses one XML element. The meth and id attributes are stored through
 * GET_ELEMNTDATA_MACRO_ATTRIBUTES, and other attributes go to LearnAttribute. The a:schemeClr and
 * cs:variation children are passed to the generic GET_ELEMNTDATA_MACRO_CHILD_ARRAY helper, and
 * anything else goes to AppendDefaultNodeList. SetElementData writes the element back through
 * SetDefaultElementData.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_colorStyle : XlsxBase {
		internal XlsxBaseAttr meth;
		internal XlsxBaseAttr id;
		internal CT_COMMON_has_val_only schemeClr;
		internal CT_CHART_variation variation;

		public CT_CHART_colorStyle (){}
		public CT_CHART_colorStyle (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			if(!base.disposed) {
				if(disposing){
					this.schemeClr = null;
					this.variation = null;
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
						case "meth":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref meth, reader);
							break;
						case "id":
							this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref id, reader);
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
						switch(reader.Name) {
						case "a:schemeClr":
							// Unlike the child-node calls in the other classes, no field is passed
							// here: the helper gets only the type argument and the reader.
							this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_COMMON_has_val_only>(reader);
							break;
						case "cs:variation":
							this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_variation>(reader);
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
		/// <summary>
		/// Hands the same entry, xml and namespaceURI arguments to the base SetDefaultElementData
		/// and returns its result unchanged.
		/// </summary>
		internal bool SetElementData (XmlsEntry entry, XlsxXml xml, string namespaceURI){
			return this.SetDefaultElementData (entry, xml, namespaceURI);
		}
	}
}
