/*
 * Reads an XML element into up to five child objects with one forward pass of an XmlReader.
 * Attributes go to LearnAttribute, and cs:lnRef, cs:fillRef, cs:effectRef, cs:fontRef and cs:spPr
 * children each land in the field of the same name. Unrecognised children are handed to
 * AppendDefaultNodeList. The reading constructor sets the parent and then parses, and Dispose
 * clears the five references.
 */
using System.Xml;
namespace JalvoRia.Xlsx
{
	///<summary> ( 折れ線グラフのデータ ポイントの書式設定 ) </summary>
	internal class CT_CHART_dataPointLine : XlsxBase
	{
		#region 属性 
		///<summary> ( 線条格式参考 ) </summary>
		internal CT_CHART_lnRef lnRef;
		///<summary> ( 填充格式参考 ) </summary>
		internal CT_CHART_fillRef fillRef;
		///<summary> ( 效果格式参考 ) </summary>
		internal CT_CHART_effectRef effectRef;
		/// <summary>
		/// Null unless a cs:fontRef child appeared in the parsed element.
		/// </summary>
		internal CT_CHART_fontRef fontRef;
		///<summary> ( 图形属性 ) </summary>
		internal CT_CHART_spPr spPr;
		#endregion

		#region 構築 
		///<summary> ( 折れ線グラフのデータ ポイントの書式設定 ) </summary>
		public CT_CHART_dataPointLine() { }
		///<summary> ( 折れ線グラフのデータ ポイントの書式設定 ) 構築 </summary>
		public CT_CHART_dataPointLine(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);

			GetElementData(reader);
		}
		#endregion

		#region 破棄 
		///<summary> 破棄 </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				// References are cleared only on an explicit dispose that has not already
				// happened; base.Dispose still runs on every call.
				if (disposing)
				{
					this.lnRef = null;
					this.fillRef = null;
					this.effectRef = null;
					this.fontRef = null;
					this.spPr = null;
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region 関数 ElementData
		///<summary> データの読込 </summary>
		internal override bool GetElementData(XmlReader reader)
		{
			SetOriginalNodeName(reader);

			if (reader.HasAttributes)
			{
				for (int i1 = reader.AttributeCount, i = 0; i < i1; i++)
				{
					reader.MoveToAttribute(i);
					var s = reader.Name;
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}

			if (reader.IsEmptyElement) return true;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					var s = reader.Name;
					switch (s)
					{
						case "cs:lnRef":this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref lnRef, reader); break;
						case "cs:fillRef":this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fillRef, reader); break;
						case "cs:effectRef":this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref effectRef, reader); break;
						case "cs:fontRef":this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fontRef, reader); break;
						// A repeated cs:spPr child calls the helper again on the same field.
						case "cs:spPr":this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader); break;
						default:AppendDefaultNodeList(reader); break;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement)
				{
					break;
				}
			}
			// Every path through this method returns true.
			return true;
		}
		#endregion
	}
}
