/*
 * Parses an XML element into four optional child references in one pass of an XmlReader.
 * Attributes are passed to LearnAttribute, and children named cs:lnRef, cs:fillRef, cs:effectRef
 * or cs:fontRef fill the fields of the same name through GET_ELEMNTDATA_MACRO_CHILD_NODE.
 * Everything else goes to AppendDefaultNodeList. Parsing runs from the reading constructor once
 * the parent is set.
 */
using System.Xml;
namespace JalvoRia.Xlsx
{
	///<summary> ( 3D 数据点格式 ) </summary>
	internal class CT_CHART_dataPoint3D : XlsxBase
	{
		#region 属性 
		///<summary> ( 线条格式参考 ) </summary>
		internal CT_CHART_lnRef lnRef;
		///<summary> ( 填充格式参考 ) </summary>
		internal CT_CHART_fillRef fillRef;
		///<summary> ( 效果格式参考 ) </summary>
		internal CT_CHART_effectRef effectRef;
		/// <summary>
		/// Remains null unless a cs:fontRef child was read.
		/// </summary>
		internal CT_CHART_fontRef fontRef;
		#endregion

		#region 構築 
		///<summary> ( 3D 数据点格式 ) </summary>
		public CT_CHART_dataPoint3D() { }
		///<summary> ( 3D 数据点格式 ) 構築 </summary>
		public CT_CHART_dataPoint3D(XmlReader reader, XlsxBase parent)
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
				// The attribute count is captured once; for two attributes the loop visits indexes
				// 0 and 1.
				for (int i1 = reader.AttributeCount, i = 0; i < i1; i++)
				{
					reader.MoveToAttribute(i);
					var s = reader.Name;
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}

			// An empty element such as <x/> has no content or end tag, so parsing ends here with
			// success.
			if (reader.IsEmptyElement) return true;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					var s = reader.Name;
					// Matching uses reader.Name, the prefixed name, so only the exact cs: prefix
					// selects a field and other prefixes fall to the default branch.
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
					break;
				}
			}
			return true;
		}
		#endregion
	}
}
