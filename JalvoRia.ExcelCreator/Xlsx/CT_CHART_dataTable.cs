/*
 * Parses one XML element into up to six child references using one forward pass of an XmlReader.
 * Besides cs:lnRef, cs:fillRef, cs:effectRef, cs:fontRef and cs:spPr, a cs:defRPr child is also
 * kept. Attributes all go to LearnAttribute, and any other child goes to AppendDefaultNodeList.
 * The reading constructor attaches the parent before parsing, and Dispose clears all six fields.
 */
using System.Xml;
namespace JalvoRia.Xlsx
{
	///<summary> ( データ テーブル ) </summary>
	internal class CT_CHART_dataTable : XlsxBase
	{
		#region 属性 
		///<summary> ( 線条格式参考 ) </summary>
		internal CT_CHART_lnRef lnRef;
		///<summary> ( 填充格式参考 ) </summary>
		internal CT_CHART_fillRef fillRef;
		///<summary> ( 效果格式参考 ) </summary>
		internal CT_CHART_effectRef effectRef;
		/// <summary>
		/// Null after parsing unless a cs:fontRef child was present.
		/// </summary>
		internal CT_CHART_fontRef fontRef;
		///<summary> ( 図形プロパティ ) </summary>
		internal CT_CHART_spPr spPr;
		///<summary> ( 文書の既定のテキスト プロパティ ) </summary>
		internal CT_CHART_defRPr defRPr;
		#endregion

		#region 構築 
		///<summary> ( データ テーブル ) </summary>
		public CT_CHART_dataTable() { }
		///<summary> ( データ テーブル ) 構築 </summary>
		public CT_CHART_dataTable(XmlReader reader, XlsxBase parent)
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
					this.defRPr = null;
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
					// No attribute is matched by name here, so every attribute, whatever its name,
					// is passed to LearnAttribute.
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
						// cs:defRPr is recognised alongside the shape references and stored in its
						// own field.
						case "cs:defRPr":this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref defRPr, reader); break;
						default:AppendDefaultNodeList(reader); break;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement)
				{
					// The loop exits on the first end tag, relying on child handlers to have
					// consumed their own subtrees.
					break;
				}
			}
			return true;
		}
		#endregion
	}
}
