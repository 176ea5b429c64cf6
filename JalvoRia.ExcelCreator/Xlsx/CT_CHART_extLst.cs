using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_extLst : XlsxBase
    {
        /// <summary>
        /// There is only one field, so when a list holds several c:ext children, each of them is
        /// passed to the helper with this same field.
        /// </summary>
        internal CT_CHART_ext ext;

        public CT_CHART_extLst() { }
        public CT_CHART_extLst(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// This releases the reference to ext without disposing it and always continues to the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    ext = null;
                }
            }
            base.Dispose(disposing);
        }
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int Nn = reader.AttributeCount, i = 0; i < Nn; i++)
                {
                    reader.MoveToAttribute(i);
                    string name = reader.Name;
                    LearnAttribute(reader.Name, reader.Value);
                }
                reader.MoveToElement();
            }
            // An empty list returns with ext still null.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                // The loop ends at the list's own end tag only if the ext helper has consumed its
                // child completely.
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    case "c:ext":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_ext>(ref ext, reader);
                        break;

                    default:
                        AppendDefaultNodeList(reader);
                        break;
                }
            }
            return true;
        }
    }
}
