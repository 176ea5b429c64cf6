using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_dLbl : XlsxBase
    {
        /// <summary>
        /// Each field stays null unless its element appears in the input; the parameterless
        /// constructor reads nothing, so every field starts out null.
        /// </summary>
        internal CT_CHART_spPr spPr;
        internal CT_CHART_txPr txPr;
        internal CT_COMMON_has_val_only delete;
        internal CT_COMMON_has_val_only dLblPos;
        internal CT_v separator;
        internal CT_CHART_numFmt numFmt;
        internal CT_COMMON_has_val_only showLegendKey;
        internal CT_COMMON_has_val_only showVal;
        internal CT_COMMON_has_val_only showCatName;
        internal CT_COMMON_has_val_only showSerName;
        internal CT_COMMON_has_val_only showPercent;
        internal CT_COMMON_has_val_only showBubbleSize;
        internal CT_COMMON_has_val_only showLeaderLines;
        internal CT_CHART_extLst extLst;
        internal CT_COMMON_has_val_only idx;
        internal CT_CHART_layout layout;
        internal CT_CHART_tx tx;

        public CT_CHART_dLbl() { }
        /// <summary>
        /// The parent is set before GetElementData is called, so it is already available while the
        /// child elements are being parsed.
        /// </summary>
        public CT_CHART_dLbl(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// Fields are cleared only when disposed is false and disposing is true. The child objects
        /// are only dereferenced here, not disposed, and base.Dispose is reached on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    spPr = null;
                    txPr = null;
                    delete = null;
                    dLblPos = null;
                    separator = null;
                    numFmt = null;
                    showLegendKey = null;
                    showVal = null;
                    showCatName = null;
                    showSerName = null;
                    showPercent = null;
                    showBubbleSize = null;
                    showLeaderLines = null;
                    extLst = null;
                    idx = null;
                    layout = null;
                    tx = null;
                }
            }
            base.Dispose(disposing);
        }
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                // AttributeCount is read once into Nn before the reader moves. Each attribute is
                // then visited by index, and its name and value are passed on as a pair.
                for (int Nn = reader.AttributeCount, i = 0; i < Nn; i++)
                {
                    reader.MoveToAttribute(i);
                    string name = reader.Name;
                    LearnAttribute(reader.Name, reader.Value);
                }
                // MoveToElement returns the reader from the last attribute to the element node,
                // which the IsEmptyElement check and the Read loop below depend on.
                reader.MoveToElement();
            }
            // A self-closing <c:dLbl/> has no children and no end tag; returning here stops the
            // loop from consuming sibling nodes.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break;
                // Text, whitespace and comment nodes between children are skipped, so only element
                // starts reach the switch.
                if (reader.NodeType != XmlNodeType.Element) continue;

                // reader.Name is the prefixed name, so the matching is literal. An element from
                // the chart namespace written with any prefix other than c falls to the default
                // case.
                switch (reader.Name)
                {
                    case "c:spPr":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_spPr>(ref spPr, reader);
                        break;
                    case "c:txPr":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_txPr>(ref txPr, reader);
                        break;
                    case "c:delete":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref delete, reader);
                        break;
                    case "c:dLblPos":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref dLblPos, reader);
                        break;
                    case "c:separator":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_v>(ref separator, reader);
                        break;
                    case "c:numFmt":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_numFmt>(ref numFmt, reader);
                        break;
                    case "c:showLegendKey":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showLegendKey, reader);
                        break;
                    case "c:showVal":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showVal, reader);
                        break;
                    case "c:showCatName":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showCatName, reader);
                        break;
                    case "c:showSerName":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showSerName, reader);
                        break;
                    case "c:showPercent":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showPercent, reader);
                        break;
                    case "c:showBubbleSize":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showBubbleSize, reader);
                        break;
                    case "c:showLeaderLines":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showLeaderLines, reader);
                        break;
                    case "c:extLst":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_extLst>(ref extLst, reader);
                        break;
                    case "c:idx":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref idx, reader);
                        break;
                    case "c:layout":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_layout>(ref layout, reader);
                        break;
                    case "c:tx":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_tx>(ref tx, reader);
                        break;

                    // Unrecognised element names, including ones from other namespaces, are handed
                    // to AppendDefaultNodeList instead of being skipped by this switch.
                    default:
                        AppendDefaultNodeList(reader);
                        break;
                }
            }
            return true;
        }
    }
}
