/*
 * Fills up to five child references from one XML element in a single XmlReader pass. Matching
 * cs:lnRef, cs:fillRef, cs:effectRef, cs:fontRef and cs:spPr children are stored through
 * GET_ELEMNTDATA_MACRO_CHILD_NODE. All attributes go to LearnAttribute and unmatched children to
 * AppendDefaultNodeList. The reading constructor sets the parent before parsing, and Dispose
 * releases the five references.
 */
using System.Xml;
namespace JalvoRia.Xlsx
{
	///<summary> ( 面とサーフェスのワイヤーフレーム図のデータ ポイントの書式設定の概要。 ) </summary>
	internal class CT_CHART_dataPointWireframe : XlsxBase
	{
		#region 属性 
		///<summary> ( 線条格式参考 ) </summary>
		internal CT_CHART_lnRef lnRef;
		///<summary> ( 填充格式参考 ) </summary>
		internal CT_CHART_fillRef fillRef;
		///<summary> ( 效果格式参考 ) </summary>
		internal CT_CHART_effectRef effectRef;
		/// <summary>
		/// Left null when the parsed element had no cs:fontRef child.
		/// </summary>
		internal CT_CHART_fontRef fontRef;
		///<summary> ( 図形プロパティ ) </summary>
		internal CT_CHART_spPr spPr;
		#endregion

		#region 構築 
		///<summary> ( 面とサーフェスのワイヤーフレーム図のデータ ポイントの書式設定の概要。 ) </summary>
		public CT_CHART_dataPointWireframe() { }
		///<summary> ( 面とサーフェスのワイヤーフレーム図のデータ ポイントの書式設定の概要。 ) 構築 </summary>
		public CT_CHART_dataPointWireframe(XmlReader reader, XlsxBase parent)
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
				// Clearing happens only when disposing is true and the object is not yet disposed;
				// otherwise the fields are kept.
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
			// Only Element and EndElement nodes are acted on; text, whitespace and comments
			// between children are read past and ignored.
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
					break;
				}
			}
			// The result is true on every path, including the empty-element exit.
			return true;
		}
		#endregion
	}
}
