/*
 * Reads an XML element into five optional child objects in one pass of an XmlReader. The cs:lnRef,
 * cs:fillRef, cs:effectRef, cs:fontRef and cs:spPr children fill the fields of the same name,
 * other children go to AppendDefaultNodeList, and attributes go to LearnAttribute. The reading
 * constructor sets the parent and parses, and Dispose later nulls the five fields.
 */
using System.Xml;
namespace JalvoRia.Xlsx
{
	///<summary> ( 誤差範囲 ) </summary>
	internal class CT_CHART_errorBar : XlsxBase
	{
		#region 属性 
		///<summary> ( 線条格式参考 ) </summary>
		internal CT_CHART_lnRef lnRef;
		///<summary> ( 填充格式参考 ) </summary>
		internal CT_CHART_fillRef fillRef;
		///<summary> ( 效果格式参考 ) </summary>
		internal CT_CHART_effectRef effectRef;
		/// <summary>
		/// Null unless the parsed element carried a cs:fontRef child.
		/// </summary>
		internal CT_CHART_fontRef fontRef;
		///<summary> ( 図形プロパティ ) </summary>
		internal CT_CHART_spPr spPr;
		#endregion

		#region 構築 
		///<summary> ( 誤差範囲 ) </summary>
		public CT_CHART_errorBar() { }
		///<summary> ( 誤差範囲 ) 構築 </summary>
		public CT_CHART_errorBar(XmlReader reader, XlsxBase parent)
		{
			// Parent first, then parsing, so the object already has its parent when child handlers
			// run.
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
				// Without moving back to the element, IsEmptyElement would be tested on an
				// attribute and an empty element would be read past its end.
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
					// The first end tag ends parsing, leaving the reader there for the caller.
					break;
				}
			}
			return true;
		}
		#endregion
	}
}
