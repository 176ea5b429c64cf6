/*
 * Parses chart XML from a forward-only XmlReader into a tree of node objects, one class per
 * element. It keeps whatever it does not model so the tree can be written back. The node classes
 * here each have a constructor that sets the parent and then calls GetElementData. That method
 * records the element name and sends attributes either to XlsxBaseAttr fields or to
 * LearnAttribute. It then reads children until the first end tag, giving known ones to
 * GET_ELEMNTDATA_MACRO_CHILD_NODE with their field by reference and the rest to
 * AppendDefaultNodeList. All nodes share the one reader, so each child parse must leave it where
 * the parent loop expects.
 */
using System.Security.Cryptography;
using JalvoRia.ExcelCreator;
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// Holds the parsed chart style part together with the entries it was read from and will be
    /// written to. The style tree is built without a parent node.
    /// </summary>
    class XlsxChartStyle : XlsxDisposable
    {
        /// <summary>
        /// Null until GetElementData runs, and null again after an explicit Dispose. SetElementData
        /// checks it and writes nothing while it is null.
        /// </summary>
        internal CT_CHART_chartStyle chartStyle = null;


        internal XlsxBookData xlsxBookData = null;


        internal XmlsEntry xmlsEntry = null;
        internal XmlsEntry relsXmlsEntry = null;
        internal uint validEntryFlags = 0;

        /// <summary>
        /// Leaves chartStyle null, so nothing is written until GetElementData is called with a
        /// positioned reader.
        /// </summary>
        public XlsxChartStyle() { }
        /// <summary>
        /// Parses at once, so the reader must be positioned on the chart style root element.
        /// </summary>
        public XlsxChartStyle(XmlReader reader)
        {
            // The true returned by GetElementData is ignored here, and that method has no path
            // that returns false.
            GetElementData(reader);
        }

        /// <summary>
        /// The style tree is dropped only on an explicit dispose. A finalizer call just marks the
        /// object disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The flag makes any later call do nothing once the object has been marked disposed.
            if (!disposed)
            {
                if (disposing)
                {
                    chartStyle = null;
                }
                // Set on both paths, so the guard above stops a repeat pass whichever way the
                // first call came in.
                disposed = true;
            }
        }

        /// <summary>
        /// Always replaces any earlier style tree with a new one read from the reader's current
        /// element.
        /// </summary>
        internal bool GetElementData(XmlReader reader)
        {
            // Any earlier tree is replaced by reference only. It is not disposed here, so anything
            // else holding it still sees the old tree.
            chartStyle = new CT_CHART_chartStyle(reader, null);
            // No branch returns false, so a caller cannot learn from this result whether the parse
            // read what it expected.
            return true;
        }

        /// <summary>
        /// Writes only when a style tree has been parsed. With no tree nothing is written.
        /// </summary>
        internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
        {
            if (chartStyle != null)
            {
                // The entry, the xml writer and the namespace URI are handed straight through to
                // the style tree, which does the writing.
                chartStyle.SetElementData(entry, xml, namespaceURI);
            }
            // True is returned on both paths, so a missing tree and a completed write look the
            // same to the caller.
            return true;
        }
    }

    /// <summary>
    /// Common base for chart nodes whose children can be fills. At most one field per fill kind is
    /// kept for the node.
    /// </summary>
    class XlsxChartBase : XlsxBase
    {
        /// <summary>
        /// Each fill kind has its own field, so one node can hold several fill kinds at once if the
        /// file has them. A repeated element of the same kind is handed the same field again.
        /// </summary>
        internal CT_CHART_blipFill blipFill;
        internal CT_CHART_solidFill solidFill;
        internal CT_CHART_pattFill pattFill;
        internal CT_CHART_gradFill gradFill;
        /// <summary>
        /// Typed as the plain base class, so a:noFill is held without a dedicated node class.
        /// </summary>
        internal XlsxBase noFill;

        /// <summary>
        /// Builds an empty node with no parent. Nothing is read.
        /// </summary>
        public XlsxChartBase() { }
        /// <summary>
        /// The parent is set before parsing so child nodes made during the parse can reach it.
        /// </summary>
        public XlsxChartBase(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            // XlsxChartBase does not override GetElementData, so this call runs the XlsxBase
            // version unless the instance belongs to a subclass that overrides it.
            GetElementData(reader);
        }

        /// <summary>
        /// Fill fields are released only on an explicit dispose. The base dispose runs in every
        /// case so its state is released too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Setting the fields to null only drops the references. The child nodes themselves
                // are not disposed here.
                if (disposing)
                {
                    blipFill = null;
                    solidFill = null;
                    pattFill = null;
                    gradFill = null;
                    noFill = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the one node the reader is on and always returns true. The caller's loop does
        /// the reading. Fill element names are matched with the "a:" prefix as written, so a file
        /// that binds DrawingML to another prefix sends them to the kept unknown nodes.
        /// </summary>
        internal bool GetElementDataBaseChild(XmlReader reader)
        {
            // An end tag is passed over here. The caller sees it and closes its own element.
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                return true;
            }
            else if (reader.NodeType == XmlNodeType.Element)
            {
                var elementName = reader.Name;
                switch (reader.Name)
                {
                    // Each field is passed by reference so the helper can assign the node it
                    // produces for that element to this object's field.
                    case "a:blipFill": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref blipFill, reader); break;
                    case "a:solidFill": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref solidFill, reader); break;
                    case "a:pattFill": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref pattFill, reader); break;
                    case "a:gradFill": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref gradFill, reader); break;
                    case "a:noFill": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref noFill, reader); break;

                    // Any child that is not a fill is kept in the default node list so it can be
                    // written back.
                    default:
                        AppendDefaultNodeList(reader, null); break;
                }

            }
            // Text, whitespace, comments and other node types match neither branch above and are
            // dropped without being stored.
            return true;
        }



    }

    /// <summary>
    /// Used for elements that carry only fills and unknown content. All their attributes are kept.
    /// </summary>
    class CT_CHART_BaseOnly : XlsxChartBase
    {
        /// <summary>
        /// Builds an empty node with no parent. Nothing is read until GetElementData is called.
        /// </summary>
        public CT_CHART_BaseOnly() { }
        /// <summary>
        /// The implicit call to the parameterless XlsxChartBase constructor does nothing, so the
        /// element is parsed exactly once, by the override below.
        /// </summary>
        public CT_CHART_BaseOnly(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// There are no fields of its own to release. The base chain clears the fill fields on an
        /// explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Records the element name first so it can be written back under the same name.
        /// </summary>
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            // Every attribute on this element goes to LearnAttribute so it can be written back
            // unchanged; none is read into a field here.
            if (reader.HasAttributes)
            {
                // AttributeCount is read once before the loop. Moving between attributes does not
                // change it, so every index from 0 to n minus one is valid.
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    var attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value, null);
                }
                // Return to the element node before the child loop. While the reader sits on an
                // attribute, IsEmptyElement is false and Read moves from that attribute, not from
                // the element.
                reader.MoveToElement();
            }

            // An empty element such as <c:spPr/> has no end tag. Reading on would walk into the
            // following siblings and take them as children.
            if (!reader.IsEmptyElement)
            {
                // Each Read moves to the next node inside the element. There is no depth counter,
                // so the loop relies on the break below and on the child handlers' positioning.
                while (reader.Read())
                {
                    // The loop stops at the first end tag it meets, so each child handler must
                    // leave the reader on that child's own end tag, or on the child itself if it
                    // is empty. Otherwise a nested end tag would end this element early.
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        // Children are handed to the shared fill handler. Anything it does not
                        // know ends up in the default node list.
                        GetElementDataBaseChild(reader);

                    }
                }
            }

            // True on every path, including an empty element whose children were never read.
            return true;
        }


    }

    //
    // c:spPr only.
    //
    class CT_CHART_spPr_Only : XlsxBase
    {
        /// <summary>
        /// Holds the c:spPr child when present. It stays null if the element has none.
        /// </summary>
        internal CT_CHART_spPr spPr;

        public CT_CHART_spPr_Only() { }
        /// <summary>
        /// The parent is set before the parse so the c:spPr node created inside can reach it.
        /// </summary>
        public CT_CHART_spPr_Only(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// Only the spPr reference is dropped, and only on an explicit dispose. The base dispose
        /// runs in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    spPr = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            // The name is recorded so this wrapper is written back under whatever element name it
            // was read from.
            SetOriginalNodeName(reader);

            // There are no attributes to keep, so the reader stays on the element and
            // IsEmptyElement is accurate.
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // A second c:spPr child would be handed the same field again.
                            case "c:spPr": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader); break;
                            default:
                                AppendDefaultNodeList(reader, null);
                                break;
                        }

                    }
                }
            }
            return true;
        }



    }


    //
    // c:chartSpace.
    //
    class CT_CHART_chartSpace : XlsxBase
    {
        /// <summary>
        /// GetElementData below sends every attribute, xmlns declarations included, to
        /// LearnAttribute and does not assign c, a or r.
        /// </summary>
        internal XlsxBaseAttr c;   // http://schemas.openxmlformats.org/drawingml/2006/chart
        internal XlsxBaseAttr a;   // http://schemas.openxmlformats.org/drawingml/2006/main
        internal XlsxBaseAttr r;   // http://schemas.openxmlformats.org/officeDocument/2006/relationships

        /// <summary>
        /// These three children share the CT_COMMON_has_val_only node type. So do several fields of
        /// c:chart and the style fields of mc:Choice and mc:Fallback.
        /// </summary>
        internal CT_COMMON_has_val_only date1904;
        internal CT_COMMON_has_val_only lang;
        internal CT_COMMON_has_val_only roundedCorners;
        /// <summary>
        /// Holds the mc:AlternateContent child. Its Choice and Fallback branches are parsed by
        /// CT_CHART_alternateContent.
        /// </summary>
        internal CT_CHART_alternateContent alternateContent;
        /// <summary>
        /// The c:chart child, whose title, plot area and legend are parsed in turn by
        /// CT_CHART_chart.
        /// </summary>
        internal CT_CHART_chart chart;
        internal CT_CHART_spPr spPr;
        internal CT_CHART_txPr txPr;
        internal CT_CHART_printSettings printSettings;


        public CT_CHART_chartSpace() { }
        /// <summary>
        /// Sets the parent first, then parses the element the reader is on as the chart space root.
        /// </summary>
        public CT_CHART_chartSpace(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// Clears the child node fields on an explicit dispose. The c, a and r attribute fields are
        /// left as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    date1904 = null;
                    lang = null;
                    roundedCorners = null;
                    alternateContent  = null;
                    chart = null;
                    spPr = null;
                    txPr = null;
                    printSettings = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            // Recorded before the attribute loop moves the reader away from the element node.
            SetOriginalNodeName(reader);

            // Every attribute is learned and none is read into a field. MoveToElement afterwards
            // puts the reader back on the element before the emptiness check.
            if (reader.HasAttributes)
            {
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    var attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value, null);
                }
                reader.MoveToElement();
            }

            // A self-closing c:chartSpace has no children. The method then returns with the reader
            // still on it.
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // Each named child goes to its own field. Any child without a case
                            // here falls through to the default node list.
                            case "c:date1904": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref date1904, reader); break;
                            case "c:lang": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref lang, reader); break;
                            case "c:roundedCorners": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref roundedCorners, reader); break;
                            // The mc:AlternateContent prefix is matched as written, as is each
                            // "c:" name. A differently prefixed element falls to the default list.
                            case "mc:AlternateContent": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref alternateContent, reader); break;
                            // c:chart carries the chart body and is parsed by CT_CHART_chart,
                            // which reads from this same shared reader before control returns to
                            // this loop.
                            case "c:chart": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref chart, reader); break;
                            case "c:spPr": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader); break;
                            case "c:txPr": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref txPr, reader); break;
                            case "c:printSettings": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref printSettings, reader); break;


                            default:
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            // No branch returns false.
            return true;
        }

        /// <summary>
        /// Writing is delegated completely to the default writer of the base class.
        /// </summary>
        internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
        {
            // The result is whatever the base writer returns. This differs from the parse, which
            // always returns true.
            return SetDefaultElementData(entry, xml, namespaceURI);
        }
    }


    //
    // mc:AlternateContent.
    //
    class CT_CHART_alternateContent : XlsxBase
    {
        /// <summary>
        /// One field per branch. If the file has several mc:Choice elements, each one is handed the
        /// same choice field.
        /// </summary>
        internal CT_CHART_choice choice;
        internal CT_CHART_fallback fallback;

        public CT_CHART_alternateContent() { }
        public CT_CHART_alternateContent(XmlReader reader, XlsxBase parent)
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
                    choice = null;
                    fallback = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            // Recorded first so the wrapper is written back under the name it was read with.
            SetOriginalNodeName(reader);

            // All attributes on this element are learned rather than read into fields.
            if (reader.HasAttributes)
            {
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    var attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value, null);
                }
                reader.MoveToElement();
            }

            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // Matching is by qualified name, so the mc prefix must appear as
                            // written for a branch to reach its field.
                            case "mc:Choice": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref choice, reader); break;
                            case "mc:Fallback": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fallback, reader); break;

                            default:
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            return true;
        }

    }


    //
    // mc:AlternateContent / mc:Choice.
    //
    class CT_CHART_choice : XlsxBase
    {
        /// <summary>
        /// Filled only from an attribute named exactly requires. Every other attribute is learned.
        /// </summary>
        internal XlsxBaseAttr requires;
        /// <summary>
        /// Filled from a c14:style child. The Fallback branch keeps its style from c:style instead.
        /// </summary>
        internal CT_COMMON_has_val_only style;

        public CT_CHART_choice() { }
        public CT_CHART_choice(XmlReader reader, XlsxBase parent)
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
                    // Only the style reference is dropped. The requires field keeps its reference.
                    style = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    // The attribute is matched by its exact name "requires", with no prefix.
                    if (reader.Name == "requires") GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref requires, reader);
                    else
                        LearnAttribute(reader.Name, reader.Value, null);
                }
                // Puts the reader back on the element after the attribute loop, so IsEmptyElement
                // and the next Read start from the element.
                reader.MoveToElement();
            }

            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // The c14 prefix is matched as written. A c:style child here goes to
                            // the default node list.
                            case "c14:style": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref style, reader); break;
                            default:
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            return true;
        }

    }


    //
    // mc:AlternateContent / mc:Fallback.
    //
    class CT_CHART_fallback : XlsxBase
    {
        /// <summary>
        /// Filled from a c:style child, while mc:Choice stores its style from c14:style.
        /// </summary>
        internal CT_COMMON_has_val_only style;

        public CT_CHART_fallback() { }
        public CT_CHART_fallback(XmlReader reader, XlsxBase parent)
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
                    style = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            // Attributes are not visited here, so the reader never leaves the element and
            // IsEmptyElement can be checked directly.
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // A c14:style child is not matched here and is kept in the default
                            // node list.
                            case "c:style": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref style, reader); break;
                            default:
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            return true;
        }

    }


    //
    // c:chart.
    //
    class CT_CHART_chart : XlsxBase
    {
        /// <summary>
        /// Filled only from an attribute whose qualified name is exactly r:id.
        /// </summary>
        internal XlsxBaseAttr r_id;   // http://schemas.openxmlformats.org/officeDocument/2006/relationships
        /// <summary>
        /// Each child field stays null when its element is absent from the file.
        /// </summary>
        internal CT_CHART_title title;
        internal CT_COMMON_has_val_only autoTitleDeleted;
        internal CT_CHART_plotArea plotArea;
        internal CT_CHART_legend legend;
        internal CT_COMMON_has_val_only plotVisOnly;
        internal CT_COMMON_has_val_only dispBlanksAs;
        internal CT_COMMON_has_val_only showDLblsOverMax;

        public CT_CHART_chart() { }
        public CT_CHART_chart(XmlReader reader, XlsxBase parent)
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
                    // Only the child node fields are cleared. The r_id attribute field keeps its
                    // reference.
                    title = null;
                    autoTitleDeleted = null;
                    plotArea = null;
                    legend = null;
                    plotVisOnly = null;
                    dispBlanksAs = null;
                    showDLblsOverMax = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    // Compares the qualified name, so the prefix must be "r".
                    if (reader.Name == "r:id") GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref r_id, reader);
                    else
                        LearnAttribute(reader.Name, reader.Value, null);
                }
                reader.MoveToElement();
            }

            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // c:title is parsed by CT_CHART_title, whose text, layout and
                            // formatting children are read in turn from the same reader.
                            case "c:title": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref title, reader); break;
                            case "c:autoTitleDeleted": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref autoTitleDeleted, reader); break;
                            // c:plotArea and c:legend are each parsed by their own node class into
                            // these fields.
                            case "c:plotArea": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref plotArea, reader); break;
                            case "c:legend": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref legend, reader); break;
                            case "c:plotVisOnly": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref plotVisOnly, reader); break;
                            case "c:dispBlanksAs": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dispBlanksAs, reader); break;
                            case "c:showDLblsOverMax": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref showDLblsOverMax, reader); break;

                            default:
                                // Any child without a case here, whatever its prefix, is kept in
                                // the default node list.
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            return true;
        }

    }


    //
    // c:title.
    //
    class CT_CHART_title : XlsxBase
    {
        /// <summary>
        /// c:tx is parsed through CT_CHART_tx into rich text or a string reference. The other
        /// fields each hold one child.
        /// </summary>
        internal CT_CHART_tx tx;
        internal CT_CHART_layout layout;
        internal CT_COMMON_has_val_only overlay;
        internal CT_CHART_spPr spPr;
        internal CT_CHART_txPr txPr;

        public CT_CHART_title() { }
        public CT_CHART_title(XmlReader reader, XlsxBase parent)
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
                    tx = null;
                    layout = null;
                    overlay = null;
                    spPr = null;
                    txPr = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            // Recorded first so the title is written back under the name it was read with.
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    var attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value, null);
                }
                reader.MoveToElement();
            }

            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // Every case needs the c prefix. An a-prefixed child here falls to the
                            // default node list.
                            case "c:tx": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref tx, reader); break;
                            case "c:layout": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref layout, reader); break;
                            case "c:overlay": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref overlay, reader); break;
                            case "c:spPr": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader); break;
                            case "c:txPr": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref txPr, reader); break;

                            default:
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            return true;
        }

    }



    //
    // c:tx.
    //
    class CT_CHART_tx : XlsxBase
    {
        /// <summary>
        /// c:rich and c:strRef have separate fields. Each is filled only if its element appears and
        /// stays null otherwise.
        /// </summary>
        internal CT_CHART_rich rich;
        internal CT_CHART_strRef strRef;

        public CT_CHART_tx() { }
        public CT_CHART_tx(XmlReader reader, XlsxBase parent)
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
                    rich = null;
                    strRef = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    var attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value, null);
                }
                reader.MoveToElement();
            }

            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // Rich text is parsed by CT_CHART_rich into body properties, a list
                            // style and a paragraph.
                            case "c:rich": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref rich, reader); break;
                            case "c:strRef": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref strRef, reader); break;

                            default:
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            return true;
        }

    }


    //
    // c:rich.
    //
    class CT_CHART_rich : XlsxBase
    {
        /// <summary>
        /// Only one paragraph field exists, so a second a:p is handed the same field again.
        /// </summary>
        internal CT_CHART_bodyPr bodyPr;
        internal XlsxBase lstStyle;
        internal CT_CHART_p p;

        public CT_CHART_rich() { }
        public CT_CHART_rich(XmlReader reader, XlsxBase parent)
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
                    bodyPr = null;
                    lstStyle = null;
                    p = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    var attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value, null);
                }
                reader.MoveToElement();
            }

            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // The a prefix is matched as written. Rich text elements under another
                            // prefix fall to the default node list.
                            case "a:bodyPr": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref bodyPr, reader); break;
                            // a:lstStyle is kept as a plain base node because its contents are not
                            // modelled.
                            case "a:lstStyle": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref lstStyle, reader); break;
                            case "a:p": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref p, reader); break;


                            default:
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            return true;
        }

    }


    //
    // a:bodyPr.
    //
    class CT_CHART_bodyPr : XlsxBase
    {
        /// <summary>
        /// Each attribute field is filled only from the unprefixed attribute of the same name. Any
        /// other attribute is learned.
        /// </summary>
        internal XlsxBaseAttr rot;
        internal XlsxBaseAttr spcFirstLastPara;
        internal XlsxBaseAttr vertOverflow;
        internal XlsxBaseAttr horzOverflow;
        internal XlsxBaseAttr vert;
        internal XlsxBaseAttr wrap;
        internal XlsxBaseAttr lIns;
        internal XlsxBaseAttr tIns;
        internal XlsxBaseAttr rIns;
        internal XlsxBaseAttr bIns;
        internal XlsxBaseAttr anchor;
        internal XlsxBaseAttr anchorCtr;
        /// <summary>
        /// spAutoFit and noAutofit are typed as the plain base class, with no dedicated node type.
        /// </summary>
        internal XlsxBase spAutoFit;
        internal XlsxBase noAutofit;

        public CT_CHART_bodyPr() { }
        public CT_CHART_bodyPr(XmlReader reader, XlsxBase parent)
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
                    // Only the two child nodes are dropped. The twelve attribute fields keep their
                    // references.
                    spAutoFit = null;
                    noAutofit = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    // Attribute names are compared without a prefix, matching DrawingML's
                    // unprefixed attributes on a:bodyPr.
                    switch (reader.Name)
                    {
                        case "rot": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref rot, reader); break;
                        case "spcFirstLastPara": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref spcFirstLastPara, reader); break;
                        case "vertOverflow": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref vertOverflow, reader); break;
                        case "horzOverflow": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref horzOverflow, reader); break;
                        case "vert": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref vert, reader); break;
                        case "wrap": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref wrap, reader); break;
                        case "lIns": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref lIns, reader); break;
                        case "tIns": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref tIns, reader); break;
                        case "rIns": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref rIns, reader); break;
                        case "bIns": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref bIns, reader); break;
                        case "anchor": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref anchor, reader); break;
                        case "anchorCtr": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref anchorCtr, reader); break;
                        default:
                            LearnAttribute(reader.Name, reader.Value, null); break;
                    }
                }
                // Returns to the element so the emptiness check below reflects the element and not
                // the last attribute visited.
                reader.MoveToElement();
            }

            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // The two autofit modes have separate fields. Whichever one the file
                            // holds is the one filled.
                            case "a:spAutoFit": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spAutoFit, reader); break;
                            case "a:noAutofit": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref noAutofit, reader); break;
                            default:
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            return true;
        }

    }


    //
    // a:p.
    //
    class CT_CHART_p : XlsxBase
    {
        /// <summary>
        /// Only the paragraph properties and the end-of-paragraph run properties get fields. Runs
        /// and field elements are collected through the list helper.
        /// </summary>
        internal CT_CHART_pPr pPr;
        internal CT_CHART_endParaRPr endParaRPr;

        public CT_CHART_p() { }
        public CT_CHART_p(XmlReader reader, XlsxBase parent)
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
                    pPr = null;
                    endParaRPr = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    var attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value, null);
                }
                reader.MoveToElement();
            }

            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // a:pPr is held in one field, so a repeat is handed the same field
                            // again.
                            case "a:pPr": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref pPr, reader); break;
                            // a:r and a:fld can occur any number of times, so each occurrence is
                            // added through the list helper.
                            case "a:r": GET_ELEMNTDATA_MACRO_CHILD_ARRAY_CHILD_LIST<CT_CHART_r>(reader); break;
                            case "a:fld": GET_ELEMNTDATA_MACRO_CHILD_ARRAY_CHILD_LIST<CT_CHART_fld>(reader); break;
                            // a:endParaRPr goes to its own field, separate from the run list.
                            case "a:endParaRPr": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref endParaRPr, reader); break;


                            default:
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            return true;
        }

    }


    //
    // a:pPr.
    //
    class CT_CHART_pPr : XlsxBase
    {
        /// <summary>
        /// Set only from an unprefixed attribute named rtl.
        /// </summary>
        internal XlsxBaseAttr rtl;
        /// <summary>
        /// Holds the a:defRPr child of the paragraph properties.
        /// </summary>
        internal CT_CHART_defRPr defRPr;

        public CT_CHART_pPr() { }
        public CT_CHART_pPr(XmlReader reader, XlsxBase parent)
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
                    // Only defRPr is dropped. The rtl attribute field keeps its reference.
                    defRPr = null;
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                int n = reader.AttributeCount;
                for (int i = 0; i < n; i++)
                {
                    reader.MoveToAttribute(i);
                    // Only the unprefixed name "rtl" is taken into the field. All other attributes
                    // are kept.
                    if(reader.Name == "rtl") GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref rtl, reader);
                    else
                        LearnAttribute(reader.Name, reader.Value, null);
                }
                reader.MoveToElement();
            }

            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        var elementName = reader.Name;
                        switch (reader.Name)
                        {
                            // a:defRPr goes to its field. Every other child of a:pPr is kept in
                            // the default node list.
                            case "a:defRPr": GET_ELEMNTDATA_MACRO_CHILD_NODE(ref defRPr, reader); break;
                            default:
                                AppendDefaultNodeList(reader, null); break;
                        }

                    }
                }
            }

            // True on every path, like the other parses in this tree.
            return true;
        }

    }

}
