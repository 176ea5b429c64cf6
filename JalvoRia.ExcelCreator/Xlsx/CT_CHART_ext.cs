using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_ext : XlsxBase
    {
        internal XlsxBaseAttr uri;
        internal CT_CHART_layout layout;
        internal CT_COMMON_has_val_only showLeaderLines;
        internal CT_CHART_spPr_Only leaderLines;
        internal CT_COMMON_has_val_only uniqueId;
        internal CT_CHART_datalabelsRange datalabelsRange;

        public CT_CHART_ext() { }
        /// <summary>
        /// SetParent is called before parsing, so the parent link already exists while the children
        /// are read.
        /// </summary>
        public CT_CHART_ext(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// Clearing only drops the references to the parsed children, and base.Dispose still runs
        /// on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    layout = null;
                    showLeaderLines = null;
                    leaderLines = null;
                    uniqueId = null;
                    datalabelsRange = null;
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
                    // Attributes are looked up by their qualified name: only the exact name uri
                    // goes to the uri field, and every other attribute is passed on as a name and
                    // value pair.
                    switch (reader.Name)
                    {
                        case "uri":
                            GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref uri, reader);
                            break;

                        default:
                            LearnAttribute(reader.Name, reader.Value);
                            break;
                    }
                }
                reader.MoveToElement();
            }
            // A self-closing extension has nothing after its attributes, so uri is the only thing
            // read from it.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    // Children are matched with their prefix, so a c:layout inside an extension is
                    // not read into layout; it goes to the default case.
                    case "c15:layout":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_layout>(ref layout, reader);
                        break;
                    case "c15:showLeaderLines":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showLeaderLines, reader);
                        break;
                    case "c15:leaderLines":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_spPr_Only>(ref leaderLines, reader);
                        break;
                    // This is the only child that uses the c16 prefix; the other named children
                    // all use c15.
                    case "c16:uniqueId":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref uniqueId, reader);
                        break;
                    case "c15:datalabelsRange":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_datalabelsRange>(ref datalabelsRange, reader);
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
