/*
 * Turns one XML element read from an XmlReader into an object holding five optional child
 * references. Children named cs:lnRef, cs:fillRef, cs:effectRef, cs:fontRef and cs:spPr are
 * dispatched into the matching fields. Attributes go to LearnAttribute and other children to
 * AppendDefaultNodeList. Constructing with a reader sets the parent before the single parse pass.
 */
using System.Xml;
namespace JalvoRia.Xlsx
{
	///<summary> ( データ ポイントのマーカー ) </summary>
	internal class CT_CHART_dataPointMarker : XlsxBase
	{
		#region 属性 
		///<summary> ( 線条格式参考 ) </summary>
		internal CT_CHART_lnRef lnRef;
		///<summary> ( 填充格式参考 ) </summary>
		internal CT_CHART_fillRef fillRef;
		///<summary> ( 效果格式参考 ) </summary>
		internal CT_CHART_effectRef effectRef;
		/// <summary>
		/// Stays null after parsing if no cs:fontRef child is found.
		/// </summary>
		internal CT_CHART_fontRef fontRef;
		///<summary> ( 図形プロパティ ) </summary>
		internal CT_CHART_spPr spPr;
		#endregion

		#region 構築 
		///<summary> ( データ ポイントのマーカー ) </summary>
		public CT_CHART_dataPointMarker() { }
		///<summary> ( データ ポイントのマーカー ) 構築 </summary>
		public CT_CHART_dataPointMarker(XmlReader reader, XlsxBase parent)
		{
			// The parent is attached before GetElementData, so it is already in place while
			// children are parsed.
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
				// Returning to the element node lets IsEmptyElement and Read work from the element
				// rather than from its last attribute.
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
						case "cs:spPr":this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader); break;
						default:AppendDefaultNodeList(reader); break;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement)
				{
					// Ends the loop on the first end tag met; it is this element's close only
					// because child handlers consume their own end tags.
					break;
				}
			}
			return true;
		}
		#endregion
	}
}
