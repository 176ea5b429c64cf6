/*
 * Parses the custom properties root element and keeps its children so they can be written back.
 * Attributes go through LearnAttribute, each property element becomes a CT_property via
 * GET_ELEMNTDATA_MACRO_CHILD_ARRAY, and any other element is kept through AppendDefaultNodeList.
 * GetCount and GetProperty expose the properties by index, and SetElementData hands writing to
 * SetDefaultElementData.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// ユーザー設定のプロパティ（docProps/custom.xml の Properties）
    /// </summary>
    internal class XlsxCustom : XlsxBase
    {
        public XlsxCustom() { }

        public XlsxCustom(XmlReader reader, XlsxBase parent)
        {
            this.SetParent(parent);
            this.GetElementData(reader);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            this.SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                int cnt = reader.AttributeCount;
                for (int i = 0; i < cnt; ++i)
                {
                    reader.MoveToAttribute(i);
                    this.LearnAttribute(reader.Name, reader.Value);
                }
                // This returns the reader from the last attribute to the element, so
                // IsEmptyElement and Read start from the element itself.
                reader.MoveToElement();
            }

            // A self-closing element has no children and no end tag, so reading further would move
            // past this element.
            if (reader.IsEmptyElement)
            {
                return true;
            }

            while (reader.Read())
            {
                // The first EndElement met at this level is taken as this element's own, so each
                // child handler must consume its child's whole subtree.
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.LocalName == "property")
                    {
                        this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_property>(reader);
                    }
                    else
                    {
                        this.AppendDefaultNodeList(reader);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// プロパティの数
        /// </summary>
        internal int GetCount()
        {
            return this.GetMainChildCount();
        }

        /// <summary>
        /// index 番目のプロパティ
        /// </summary>
        internal CT_property GetProperty(int index)
        {
            // An out-of-range index, including any index on an empty list, gives null instead of
            // throwing.
            if (index < 0 || index >= this.mainNodeList.Count)
            {
                return null;
            }
            return (CT_property)this.mainNodeList[index];
        }

        internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
        {
            return this.SetDefaultElementData(entry, xml, namespaceURI);
        }
    }
}
