/*
 * Reads one XML element from an XmlReader in a single forward pass. Each attribute goes to
 * LearnAttribute, and the cs:lnRef, cs:fillRef, cs:effectRef and cs:fontRef children are routed
 * into the matching fields. Any other child element is passed to AppendDefaultNodeList. The
 * reading constructor attaches the parent first and then parses, and Dispose later drops the child
 * references.
 */
using System.Xml;
namespace JalvoRia.Xlsx
{
	///<summary> ( 数据点格式 ) </summary>
	internal class CT_CHART_dataPoint : XlsxBase
	{
		#region 属性 
		///<summary> ( 线条格式参考 ) </summary>
		internal CT_CHART_lnRef lnRef;
		///<summary> ( 填充格式参考 ) </summary>
		internal CT_CHART_fillRef fillRef;
		///<summary> ( 效果格式参考 ) </summary>
		internal CT_CHART_effectRef effectRef;
		/// <summary>
		/// Set from a cs:fontRef child; it stays null after parsing when no such child is present.
		/// </summary>
		internal CT_CHART_fontRef fontRef;
		#endregion

		#region 構築 
		///<summary> ( 数据点格式 ) </summary>
		public CT_CHART_dataPoint() { }
		///<summary> ( 数据点格式 ) 構築 </summary>
		public CT_CHART_dataPoint(XmlReader reader, XlsxBase parent)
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
				// Moves back from the last attribute to the element node; without this,
				// IsEmptyElement would be read off an attribute and would be false.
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
						default:AppendDefaultNodeList(reader); break;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement)
				{
					// Stops at the first end tag. That tag is this element's own close only if
					// each child handler left the reader past its child's end tag.
					break;
				}
			}
			return true;
		}
		#endregion
	}
}
