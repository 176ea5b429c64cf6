/*
 * Reads one leaderLine style element into the optional children lnRef, fillRef, effectRef, fontRef
 * and spPr, with the same flow as the other style-entry classes. Parsing starts in the reader
 * constructor after the parent is set. Attributes go to LearnAttribute, and known "cs:" children
 * go to their fields. Any other element is passed to AppendDefaultNodeList.
 */
using System.Xml;
using System.Xml.Serialization;

namespace JalvoRia.Xlsx
{
	// leaderLine
	//
	// ディフォルトのスタイルではCT_CStyleを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CHART_leaderLine : XlsxBase
	{
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		internal CT_CHART_spPr ? spPr;
		public CT_CHART_leaderLine()
		{
		}
		public CT_CHART_leaderLine(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);
			// Parsing consumes the reader up to this element's end tag, so the caller continues
			// from there.
			GetElementData(reader);
		}
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					lnRef = null;
					fillRef = null;
					effectRef = null;
					fontRef = null;
					spPr = null;
				}
			}
			base.Dispose(disposing);
		}
		//<element maxOccurs="1" minOccurs="0" name="lnRef" type="CT_StyleMatrixReference"/>
		//<element maxOccurs="1" minOccurs="0" name="fillRef" type="CT_StyleMatrixReference"/>
		//<element maxOccurs="1" minOccurs="0" name="effectRef" type="CT_StyleMatrixReference"/>
		//<element maxOccurs="1" minOccurs="0" name="fontRef" type="CT_FontReference"/>
		internal override bool GetElementData(XmlReader reader)
		{
			SetOriginalNodeName(reader);
			if (reader.HasAttributes)
			{
				for (int i = reader.AttributeCount, ii = 0; ii < i; ii++)
				{
					reader.MoveToAttribute(ii);
					var nodeFullName = reader.Name;
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
			// A self-closing element has no content and no end tag, so returning here stops the
			// loop from reading into following siblings.
			if (reader.IsEmptyElement)
			{
				return true;
			}

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{

						case "cs:lnRef":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref lnRef, reader);
							break;
						case "cs:fillRef":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fillRef, reader);
							break;
						case "cs:effectRef":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref effectRef, reader);
							break;
						case "cs:fontRef":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fontRef, reader);
							break;
						case "cs:spPr":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader);
							break;
						default:
							// reader.Name is the prefixed name, so a known child written with a
							// different prefix for the same namespace also lands here.
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			return true;
		}
	}
}
