/*
 * Reads one effectRef element from an XmlReader. The unprefixed idx attribute goes into its own
 * slot through GET_ELEMNTDATA_MACRO_ATTRIBUTES, and all other attributes go to LearnAttribute. No
 * child has a typed slot, so every child element is passed to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_effectRef : XlsxBase
    {
        internal XlsxBaseAttr idx;
    
        public CT_CHART_effectRef()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_effectRef(XmlReader reader, XlsxBase parent = null)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <param name="reader"></param>
        /// <returns></returns>
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                var count = reader.AttributeCount;
                for (var i = 0; i < count; i++)
                {
                    reader.MoveToAttribute(i);
                    var name = reader.Name;
                    // This is an exact, case-sensitive match; a prefixed x:idx is learned like any
                    // other attribute.
                    if (name == "idx")
                    {    GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref idx, reader);        }
						else
						{
							LearnAttribute(reader.Name, reader.Value);
						}
                }
                reader.MoveToElement();
            }

            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.Name;
                    // Every child element, whatever its name, takes this path.
                    AppendDefaultNodeList(reader);
                }
                else continue;
            }
            // True on every path, including a self-closing element.
            return (true);
        }	// GetElementData
    }
}
