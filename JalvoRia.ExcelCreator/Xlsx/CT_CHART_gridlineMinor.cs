/*
 * Turns one XML element into an object with five optional child references in a single XmlReader
 * pass. Children named cs:lnRef, cs:fillRef, cs:effectRef, cs:fontRef or cs:spPr are stored
 * through GET_ELEMNTDATA_MACRO_CHILD_NODE, others go to AppendDefaultNodeList, and attributes go
 * to LearnAttribute. Construction with a reader sets the parent before parsing, and Dispose clears
 * the five fields.
 */
using System.Xml;
namespace JalvoRia.Xlsx
{
	///<summary> ( 小目盛線 ) </summary>
	internal class CT_CHART_gridlineMinor : XlsxBase
	{
		#region 属性 
		///<summary> ( 線条格式参考 ) </summary>
		internal CT_CHART_lnRef lnRef;
		///<summary> ( 填充格式参考 ) </summary>
		internal CT_CHART_fillRef fillRef;
		///<summary> ( 效果格式参考 ) </summary>
		internal CT_CHART_effectRef effectRef;
		/// <summary>
		/// Stays null when the element had no cs:fontRef child.
		/// </summary>
		internal CT_CHART_fontRef fontRef;
		///<summary> ( 図形プロパティ ) </summary>
		internal CT_CHART_spPr spPr;
		#endregion

		#region 構築 
		///<summary> ( 小目盛線 ) </summary>
		public CT_CHART_gridlineMinor() { }
		///<summary> ( 小目盛線 ) 構築 </summary>
		public CT_CHART_gridlineMinor(XmlReader reader, XlsxBase parent)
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
				// The attribute count is taken once, so with two attributes the loop visits
				// indexes 0 and 1 before returning to the element.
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
						case "cs:spPr":this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader); break;
						default:AppendDefaultNodeList(reader); break;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement)
				{
					// Parsing ends at the first end tag, which is this element's own because child
					// handlers consume their own subtrees.
					break;
				}
			}
			// Returns true on every path through the method.
			return true;
		}
		#endregion
	}
}
