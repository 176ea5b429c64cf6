/*
 * Ten chart-style entry classes, each reading one element from an XmlReader into optional child
 * fields, with the same constructor, Dispose and GetElementData pattern. Five of them (legend,
 * seriesAxis, title, trendlineLabel, valueAxis) take lnRef, fillRef, effectRef, fontRef and
 * defRPr. Three (seriesLine, trendline, upBar) take spPr instead of defRPr. The two plot-area
 * classes take only the four references but also keep a mods attribute in its own field. In every
 * class, unmatched attributes go to LearnAttribute and unmatched child elements go to
 * AppendDefaultNodeList.
 */
using System.Xml;
using System.Xml.Serialization;

namespace JalvoRia.Xlsx
{
	// legend
	//
	// ディフォルトのスタイルではCT_CStyleを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CStyle_legend : XlsxBase
	{
		/// <summary>
		/// Each child slot starts null and stays null when its element is absent, so a self-closing
		/// legend leaves all five null.
		/// </summary>
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		internal CT_CHART_defRPr ? defRPr;
		public CT_CStyle_legend()
		{
		}
		/// <summary>
		/// The reader must be on the legend start tag, since the node name and attributes are read
		/// from the current node.
		/// </summary>
		public CT_CStyle_legend(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);
			GetElementData(reader);
		}
		/// <summary>
		/// The clearing runs only once and only on the managed path (disposing true). The
		/// references are dropped without calling Dispose on the children here, and the base call
		/// runs on every path.
		/// </summary>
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
					defRPr = null;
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
				// The attribute count is captured once at loop start and attributes are visited by
				// index. Every attribute goes to LearnAttribute because this class has no
				// attribute field.
				for (int i = reader.AttributeCount, ii = 0; ii < i; ii++)
				{
					reader.MoveToAttribute(ii);
					var nodeFullName = reader.Name;
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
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
						// In this class defRPr fills the fifth slot, where the line-style classes
						// use spPr.
						case "cs:defRPr":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref defRPr, reader);
							break;
						default:
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			return true;
		}
	}
	//  CT_CStyle_plotArea
	//
	// ディフォルトのスタイルではCT_CStyle_plotAreaを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CStyle_plotArea : XlsxBase
	{
		/// <summary>
		/// Holds the mods attribute, the only attribute this class stores in a field of its own.
		/// </summary>
		internal XlsxBaseAttr mods;
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		public CT_CStyle_plotArea()
		{
		}
		public CT_CStyle_plotArea(XmlReader reader, XlsxBase parent)
		{
			// Sets the parent before GetElementData, so the parent is already in place while
			// children are parsed.
			SetParent(parent);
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
					// The mods attribute is captured and skipped with continue, so LearnAttribute
					// never sees it. Example: with attributes mods and one other, mods goes to the
					// field and only the other reaches LearnAttribute.
					if (reader.Name == "mods")
					{
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref mods, reader);
						continue;
					}
					var nodeFullName = reader.Name;
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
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
						// This class has no spPr or defRPr field, so a cs:spPr or cs:defRPr child
						// is kept through this branch.
						default:
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			return true;
		}
	}
	//  CT_CHART_plotArea3D
	//
	// ディフォルトのスタイルではCT_CHART_plotArea3Dを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CHART_plotArea3D : XlsxBase
	{
		/// <summary>
		/// Receives the mods attribute through GET_ELEMNTDATA_MACRO_ATTRIBUTES while the attributes
		/// are read.
		/// </summary>
		internal XlsxBaseAttr mods;
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		public CT_CHART_plotArea3D()
		{
		}
		/// <summary>
		/// After this constructor the reader is on this element's end tag, or on the start tag when
		/// the element is self-closing.
		/// </summary>
		public CT_CHART_plotArea3D(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);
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
					// The name test is exact and case-sensitive, so a prefixed form such as x:mods
					// goes to LearnAttribute instead.
					if (reader.Name == "mods")
					{
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref mods, reader);
						continue;
					}
					var nodeFullName = reader.Name;
					LearnAttribute(reader.Name, reader.Value);
				}
				// Returning to the element is required before IsEmptyElement and Read, which would
				// otherwise start from the last attribute node.
				reader.MoveToElement();
			}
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
						// Only the four reference children are recognised here, so any other child
						// goes to AppendDefaultNodeList.
						default:
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			return true;
		}
	}
	//  CT_CHART_seriesAxis
	//
	// ディフォルトのスタイルではCT_Styleを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CHART_seriesAxis : XlsxBase
	{
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		internal CT_CHART_defRPr ? defRPr;
		public CT_CHART_seriesAxis()
		{
		}
		/// <summary>
		/// The parameterless constructor leaves every field null and sets no parent. This one
		/// parses immediately.
		/// </summary>
		public CT_CHART_seriesAxis(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);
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
					defRPr = null;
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
					// MoveToAttribute(ii) positions the reader on the attribute, so reader.Name
					// and reader.Value below belong to that attribute.
					reader.MoveToAttribute(ii);
					var nodeFullName = reader.Name;
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement)
			{
				return true;
			}

			// Text, whitespace and comment nodes between children match neither branch and are
			// skipped by the next Read.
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
						// This axis class stores defRPr in the fifth slot, like legend and title.
						case "cs:defRPr":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref defRPr, reader);
							break;
						default:
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			return true;
		}
	}
	// seriesLine
	//
	// ディフォルトのスタイルではCT_CStyleを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CHART_seriesLine : XlsxBase
	{
		/// <summary>
		/// The five fields hold the parsed lnRef, fillRef, effectRef, fontRef and spPr children,
		/// and each stays null when its child is absent.
		/// </summary>
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		internal CT_CHART_spPr ? spPr;
		public CT_CHART_seriesLine()
		{
		}
		public CT_CHART_seriesLine(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);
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
			// An empty seriesLine element ends parsing with the reader still on its start tag.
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
						// When effectRef is present it is handed to
						// GET_ELEMNTDATA_MACRO_CHILD_NODE with its field by reference, so the
						// helper can assign the field.
						case "cs:effectRef":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref effectRef, reader);
							break;
						case "cs:fontRef":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fontRef, reader);
							break;
						// spPr occupies the fifth slot for this line-style entry.
						case "cs:spPr":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader);
							break;
						default:
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			return true;
		}
	}
	// title
	//
	// ディフォルトのスタイルではCT_CStyleを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CStyle_title : XlsxBase
	{
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		internal CT_CHART_defRPr ? defRPr;
		public CT_CStyle_title()
		{
		}
		public CT_CStyle_title(XmlReader reader, XlsxBase parent)
		{
			// SetParent runs first so that parsing can already rely on the parent being set.
			SetParent(parent);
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
					defRPr = null;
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
			// SetOriginalNodeName must run while the reader is still on the start tag, before any
			// MoveToAttribute call.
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
			// Returning on a self-closing title keeps the reader on its start tag, so the caller's
			// next Read moves past it.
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
						// defRPr is matched only with the exact "cs:" prefix.
						case "cs:defRPr":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref defRPr, reader);
							break;
						default:
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			return true;
		}
	}
	// trendline
	//
	// ディフォルトのスタイルではCT_CStyleを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CStyle_trendline : XlsxBase
	{
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		internal CT_CHART_spPr ? spPr;
		public CT_CStyle_trendline()
		{
		}
		public CT_CStyle_trendline(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);
			GetElementData(reader);
		}
		/// <summary>
		/// The disposed guard makes a second Dispose call skip the clearing, but it still reaches
		/// base.Dispose.
		/// </summary>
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
			if (reader.IsEmptyElement)
			{
				return true;
			}

			while (reader.Read())
			{
				// The first end tag reached here closes the trendline element itself, as long as
				// each child was consumed through its own end tag.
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
						// Unlike trendlineLabel, this trendline entry keeps spPr rather than
						// defRPr.
						case "cs:spPr":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader);
							break;
						default:
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			return true;
		}
	}
	// trendlineLabel
	//
	// ディフォルトのスタイルではCT_CStyleを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CHART_trendlineLabel : XlsxBase
	{
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		internal CT_CHART_defRPr ? defRPr;
		public CT_CHART_trendlineLabel()
		{
		}
		/// <summary>
		/// Parsing leaves the reader on this element's end tag, and the caller's next Read moves on
		/// from there.
		/// </summary>
		public CT_CHART_trendlineLabel(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);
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
					defRPr = null;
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
			if (reader.IsEmptyElement)
			{
				return true;
			}

			// Each Read moves past the previous node, including the child end tag where a handler
			// stopped.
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
						// defRPr is the fifth slot for this label entry. An spPr child here would
						// go to AppendDefaultNodeList.
						case "cs:defRPr":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref defRPr, reader);
							break;
						default:
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			return true;
		}
	}
	// upBar
	//
	// ディフォルトのスタイルではCT_CStyleを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CHART_upBar : XlsxBase
	{
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		internal CT_CHART_spPr ? spPr;
		public CT_CHART_upBar()
		{
		}
		/// <summary>
		/// Constructing with a reader both links the parent and consumes the element.
		/// </summary>
		public CT_CHART_upBar(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);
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
			// For a self-closing upBar, all child fields stay null.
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
						// upBar takes spPr in the fifth slot, like seriesLine and trendline.
						case "cs:spPr":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader);
							break;
						default:
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			return true;
		}
	}
	//  CT_CHART_valueAxis
	//
	// ディフォルトのスタイルではCT_Styleを利用し、
	// 個別にプロパティーが設定されている場合はCT_Style全体を利用する
	// どちらも同レベルではある、CT_Styleはmodsが付きデフォルトから変更を加えた方を示している
	//
	// 1.1.7.3.5876 CT_style
	// 1.1.7.17.167 CT_StyleEntry
	internal class CT_CHART_valueAxis : XlsxBase
	{
		internal CT_CHART_lnRef ? lnRef;
		internal CT_CHART_fillRef ? fillRef;
		internal CT_CHART_effectRef ? effectRef;
		internal CT_CHART_fontRef ? fontRef;
		internal CT_CHART_defRPr ? defRPr;
		public CT_CHART_valueAxis()
		{
		}
		/// <summary>
		/// Expects the reader on the start tag of the valueAxis element.
		/// </summary>
		public CT_CHART_valueAxis(XmlReader reader, XlsxBase parent)
		{
			SetParent(parent);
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
					defRPr = null;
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
					// Every attribute reaches LearnAttribute with its reader name and value, since
					// this class stores no attribute itself.
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement)
			{
				return true;
			}

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					// Ends the loop at this element's own end tag, where the reader is left for
					// the caller.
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
						// defRPr fills the fifth slot for this axis entry, as in seriesAxis.
						case "cs:defRPr":
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref defRPr, reader);
							break;
						default:
							AppendDefaultNodeList(reader);
							break;
					}
				}
			}
			// Both return paths give true, so the result does not show which children were found.
			return true;
		}
	}
}
