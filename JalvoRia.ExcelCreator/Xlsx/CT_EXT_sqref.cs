/*
 * Reads the xm:sqref element. Its text becomes nodeValue, the space-separated address list that
 * the conditional formatting parses, and child elements are kept with AppendDefaultNodeList. When
 * several text nodes appear, the last one overwrites the earlier ones.
 */
using JalvoRia.ExcelCreator;
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_EXT_sqref : XlsxBase
    {
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    nodeValue = reader.Value;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    AppendDefaultNodeList(reader);
                }
            }
            return true;
        }
    }
}
