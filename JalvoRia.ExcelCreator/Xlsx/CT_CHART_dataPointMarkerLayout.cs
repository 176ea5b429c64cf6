/*
 * Reads an XML element whose symbol and size attributes are kept in their own fields, while every
 * other attribute goes to LearnAttribute. No child element is recognised, so each one is handed to
 * AppendDefaultNodeList.
 */
using System.Xml;
namespace JalvoRia.Xlsx
{
	///<summary> ( データ ポイントのマーカーのレイアウト ) </summary>
	internal class CT_CHART_dataPointMarkerLayout : XlsxBase
	{
		#region 属性 
		///<summary> ( symbol ) </summary>
		internal XlsxBaseAttr symbol;
		///<summary> ( size ) </summary>
		internal XlsxBaseAttr size;
		#endregion

		#region 構築 
		///<summary> ( データ ポイントのマーカーのレイアウト ) </summary>
		public CT_CHART_dataPointMarkerLayout() { }
		///<summary> ( データ ポイントのマーカーのレイアウト ) 構築 </summary>
		public CT_CHART_dataPointMarkerLayout(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);

			GetElementData(reader);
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
					// Attribute names compare exactly and case-sensitively, so a prefixed or
					// differently cased symbol or size falls to LearnAttribute.
					switch (s)
					{
						case "symbol":GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref symbol, reader); break;
						case "size":GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref size, reader); break;
						default:LearnAttribute(reader.Name, reader.Value); break;
					}
				}
				reader.MoveToElement();
			}

			// A self-closing element has no end tag to wait for, so parsing stops here with
			// success.
			if (reader.IsEmptyElement) return true;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					var s = reader.Name;
					AppendDefaultNodeList(reader);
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
