/*
 * Parses one XML element. The c:headerFooter, c:pageMargins and c:pageSetup children are passed by
 * ref to GET_ELEMNTDATA_MACRO_CHILD_NODE. Attributes go to LearnAttribute, and other child
 * elements go to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_printSettings : XlsxBase {
		/// <summary>
		/// headerFooter and pageSetup are typed as plain XlsxBase. pageMargins uses
		/// CT_CHART_pageMargins, whose GetElementData reads the b, l, r, t, header and footer
		/// attributes.
		/// </summary>
		internal XlsxBase headerFooter;
		internal CT_CHART_pageMargins pageMargins;
		internal XlsxBase pageSetup;

		public CT_CHART_printSettings (){}
		public CT_CHART_printSettings (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			// Clearing happens only while base.disposed is false and disposing is true.
			// base.Dispose runs either way.
			if(!base.disposed) {
				if(disposing){
					this.headerFooter = null;
					this.pageMargins = null;
					this.pageSetup = null;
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
						case "c:headerFooter":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref headerFooter, reader);
							break;
						case "c:pageMargins":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref pageMargins, reader);
							break;
						case "c:pageSetup":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref pageSetup, reader);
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
