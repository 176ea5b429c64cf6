/*
 * Parses chart elements of a spreadsheet drawing from an XmlReader into a tree of XlsxBase-derived
 * objects, with one class per element kind. Each class's reader constructor first links the new
 * object to its parent and then calls GetElementData. GetElementData reads the start tag's
 * attributes, returns at once for a self-closing tag, and otherwise walks forward to the first end
 * tag, dispatching each child element by its prefixed name. Known children go into typed fields,
 * or to an array helper for repeatable tags. Known attributes become XlsxBaseAttr fields, and
 * anything else goes to LearnAttribute or AppendDefaultNodeList. Dispose drops the child
 * references once, guarded by the disposed flag, and then defers to the base class.
 */
using System.Xml;
using JalvoRia.Xlsx;
#pragma warning disable 1591
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// areaChart (Area Charts)
    /// </summary>
    internal class CT_CHART_areaChart : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// Each field holds the parsed child for one tag and stays null if that tag never appears.
        /// Repeatable children (c:ser and c:axId) are not kept in fields here; they go through the
        /// array helper in GetElementData.
        /// </summary>
        internal CT_COMMON_has_val_only barDir;
        internal CT_COMMON_has_val_only grouping;
        internal CT_COMMON_has_val_only varyColors;
        internal CT_CHART_dLbls dLbls;
        internal CT_COMMON_has_val_only gapWidth;
        internal CT_COMMON_has_val_only overlap;
        #endregion

        /// <summary>
        /// Builds an empty node: every child field is null and no XML is read.
        /// </summary>
        public CT_CHART_areaChart()
        {
        }

        /// <summary>
        /// Builds the node straight from XML, so the reader must be positioned on this element's
        /// start tag when the constructor is called.
        /// </summary>
        public CT_CHART_areaChart(XmlReader reader, XlsxBase parent)
        {
            // The parent link is set before parsing starts, so it is already in place while any
            // child elements are read.
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Follows the standard dispose pattern: child references are cleared only on an explicit
        /// dispose, not when called from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            // The disposed flag makes a second call a no-op for this class's own cleanup.
            if (!this.disposed)
            {
                if (disposing)
                {
                    {
                        barDir = null;
                        grouping = null;
                        varyColors = null;
                        dLbls = null;
                        gapWidth = null;
                        overlap = null;
                    }
                }
            }
            // The base class is always called, even when this object was already disposed, so its
            // own guard decides what it does.
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            // Must run while the reader is still on the start tag, before the attribute loop moves
            // it or Read advances past the element.
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                // The count is captured once and each attribute is reached by index, so every
                // attribute is visited in document order. For three attributes, i runs 0, 1, 2.
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    // No attribute of this element is mapped to a field, so every name and value
                    // pair, namespace declarations included, is handed to LearnAttribute.
                    LearnAttribute(reader.Name, reader.Value);
                }
                // MoveToAttribute leaves the reader on an attribute node. This line returns it to
                // the element, so that IsEmptyElement and the following Read refer to the element
                // itself.
                reader.MoveToElement();
            }
            // A self-closing tag produces no end-tag node. Without this return, the loop would
            // read on into the parent's content and stop at the parent's end tag.
            if (reader.IsEmptyElement) { return true; }

            // Each Read moves to the next node. Text, whitespace and comments fall through both
            // checks and are skipped.
            while (reader.Read())
            {
                // The first end tag seen is taken as this element's own. That holds only because
                // every child handled below is read through to its own end tag before control
                // returns here.
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Matching is on the qualified name exactly as written, prefix included. An
                    // element in the chart namespace under a different prefix would not hit these
                    // cases and would fall to the default branch.
                    switch (reader.Name)
                    {
                        case "c:barDir": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref barDir, reader); break;
                        case "c:grouping": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref grouping, reader); break;
                        case "c:varyColors": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref varyColors, reader); break;
                        // Series can repeat, so each c:ser is sent to the array helper as a
                        // CT_CHART_ser, rather than being stored in a field that a later series
                        // would overwrite.
                        case "c:ser": this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_ser>(reader); break;
                        case "c:dLbls": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dLbls, reader); break;
                        case "c:gapWidth": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref gapWidth, reader); break;
                        case "c:overlap": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref overlap, reader); break;
                        // Axis ids also repeat, typically one per axis, so each is collected
                        // through the array helper instead of a field.
                        case "c:axId": this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_COMMON_has_val_only>(reader); break;
                        // Any other child, such as c:extLst, is passed on unparsed so that it is
                        // still recorded and its subtree is consumed.
                        default: AppendDefaultNodeList(reader); break;
                    }
                }
            } return true;
        }
    }

    /// <summary>
    /// scatterChart (Scatter Charts)
    /// </summary>
    internal class CT_CHART_scatterChart : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// Same child fields as the area chart class. Each is null until its tag is read.
        /// </summary>
        internal CT_COMMON_has_val_only barDir;
        internal CT_COMMON_has_val_only grouping;
        internal CT_COMMON_has_val_only varyColors;
        internal CT_CHART_dLbls dLbls;
        internal CT_COMMON_has_val_only gapWidth;
        internal CT_COMMON_has_val_only overlap;
        #endregion

        public CT_CHART_scatterChart()
        {
        }

        /// <summary>
        /// The reader must sit on the scatter chart's start tag. The parent is linked first and
        /// then the whole element is parsed.
        /// </summary>
        public CT_CHART_scatterChart(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Child references are cleared only on an explicit dispose. The base class is called in
        /// every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (!this.disposed)
            {
                if (disposing)
                {
                    {
                        barDir = null;
                        grouping = null;
                        varyColors = null;
                        dLbls = null;
                        gapWidth = null;
                        overlap = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Same reading sequence as the area chart: recorded node name, attributes, early return
        /// for a self-closing tag, then a child loop that ends at the first end tag.
        /// </summary>
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value);
                }
                reader.MoveToElement();
            }
            // A self-closing tag has no content and no end-tag node to stop the loop, so parsing
            // ends here.
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "c:barDir": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref barDir, reader); break;
                        case "c:grouping": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref grouping, reader); break;
                        case "c:varyColors": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref varyColors, reader); break;
                        // Scatter series are also collected per occurrence through the array
                        // helper. Each becomes a CT_CHART_ser, whose c:yVal handling lets the y
                        // values land in its val field.
                        case "c:ser": this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_ser>(reader); break;
                        case "c:dLbls": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dLbls, reader); break;
                        case "c:gapWidth": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref gapWidth, reader); break;
                        case "c:overlap": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref overlap, reader); break;
                        case "c:axId": this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_COMMON_has_val_only>(reader); break;
                        // Tags without a case here, including scatterStyle, are kept through the
                        // default list rather than dropped.
                        default: AppendDefaultNodeList(reader); break;
                    }
                }
            } return true;
        }
    }

    /// <summary>
    /// radarChart (Radar Charts)
    /// </summary>
    internal class CT_CHART_radarChart : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// Same child fields as the other chart classes. A field that no radar tag fills simply
        /// stays null.
        /// </summary>
        internal CT_COMMON_has_val_only barDir;
        internal CT_COMMON_has_val_only grouping;
        internal CT_COMMON_has_val_only varyColors;
        internal CT_CHART_dLbls dLbls;
        internal CT_COMMON_has_val_only gapWidth;
        internal CT_COMMON_has_val_only overlap;
        #endregion

        public CT_CHART_radarChart()
        {
        }

        /// <summary>
        /// The reader must be on the radar chart's start tag. Parsing consumes the element through
        /// its end tag.
        /// </summary>
        public CT_CHART_radarChart(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Clears the typed child references once on an explicit dispose, then always calls the
        /// base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (!this.disposed)
            {
                if (disposing)
                {
                    {
                        barDir = null;
                        grouping = null;
                        varyColors = null;
                        dLbls = null;
                        gapWidth = null;
                        overlap = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Attributes are learned generically, then child elements are dispatched by prefixed name
        /// until the first end tag.
        /// </summary>
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value);
                }
                reader.MoveToElement();
            }
            // Returns early for a self-closing tag, which has no children and no end-tag node to
            // stop the loop.
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "c:barDir": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref barDir, reader); break;
                        case "c:grouping": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref grouping, reader); break;
                        case "c:varyColors": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref varyColors, reader); break;
                        case "c:ser": this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_ser>(reader); break;
                        case "c:dLbls": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dLbls, reader); break;
                        case "c:gapWidth": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref gapWidth, reader); break;
                        case "c:overlap": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref overlap, reader); break;
                        // Each axis id is appended through the array helper, so two c:axId
                        // children give two entries rather than one overwritten field.
                        case "c:axId": this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_COMMON_has_val_only>(reader); break;
                        default: AppendDefaultNodeList(reader); break;
                    }
                }
            } return true;
        }
    }

    /// <summary>
    /// ser (Series Data)
    /// </summary>
    internal class CT_CHART_ser : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// One field per singular child of a series, each null if absent. Data points repeat, so
        /// they are collected separately through the array helper.
        /// </summary>
        internal CT_COMMON_has_val_only idx;
        internal CT_COMMON_has_val_only order;
        internal CT_CHART_tx tx;
        internal CT_CHART_spPr spPr;
        internal CT_CHART_marker marker;
        internal CT_COMMON_has_val_only invertIfNegative;
        internal CT_CHART_pictureOptions pictureOptions;
        internal CT_CHART_dLbls dLbls;
        internal CT_CHART_trendline trendline;
        internal CT_CHART_errBars errBars;
        internal CT_CHART_cat cat;
        internal CT_CHART_val val;
        internal CT_CHART_extLst extLst;
        #endregion

        public CT_CHART_ser()
        {
        }

        /// <summary>
        /// Called with the reader on a c:ser start tag. When it returns, the reader is on that
        /// series' end tag, which lets the chart's loop continue with the next sibling.
        /// </summary>
        public CT_CHART_ser(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Drops this object's references to all thirteen child fields on an explicit dispose, then
        /// always defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (!this.disposed)
            {
                if (disposing)
                {
                    {
                        idx = null;
                        order = null;
                        tx = null;
                        spPr = null;
                        marker = null;
                        invertIfNegative = null;
                        pictureOptions = null;
                        dLbls = null;
                        trendline = null;
                        errBars = null;
                        cat = null;
                        val = null;
                        extLst = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the attributes first, then walks the series' children until its own end tag.
        /// </summary>
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value);
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        // The field is passed by reference so that the helper can store the parsed
                        // child in it.
                        case "c:idx": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref idx, reader); break;
                        case "c:order": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref order, reader); break;
                        case "c:tx": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref tx, reader); break;
                        case "c:spPr": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader); break;
                        case "c:marker": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref marker, reader); break;
                        case "c:invertIfNegative": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref invertIfNegative, reader); break;
                        case "c:pictureOptions": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref pictureOptions, reader); break;
                        case "c:dLbls": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dLbls, reader); break;
                        // Each c:dPt is appended as a separate CT_CHART_dPt, since a series can
                        // style many individual points.
                        case "c:dPt": this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_dPt>(reader); break;
                        case "c:trendline": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref trendline, reader); break;
                        case "c:errBars": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref errBars, reader); break;
                        // Category data is kept in cat. Scatter x values arrive under a different
                        // tag with no case here, so they go to the default list.
                        case "c:cat": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref cat, reader); break;
                        case "c:val": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref val, reader); break;
                        // c:yVal is read into the same val field as c:val. Value data is therefore
                        // reachable through val whichever of the two tags the series uses.
                        case "c:yVal": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref val, reader); break;
                        case "c:extLst": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref extLst, reader); break;
                        // Unrecognised children, including any not listed above, are passed on so
                        // that they are recorded and their content is consumed.
                        default: AppendDefaultNodeList(reader); break;
                    }
                }
            } return true;
        }
    }

    /// <summary>
    /// dPt (Data Point)
    /// </summary>
    internal class CT_CHART_dPt : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// Per-point overrides, each null unless that tag appears inside the data point.
        /// </summary>
        internal CT_COMMON_has_val_only idx;
        internal CT_COMMON_has_val_only bubble3D;
        internal CT_COMMON_has_val_only explosion;
        internal CT_CHART_marker marker;
        internal CT_COMMON_has_val_only invertIfNegative;
        internal CT_CHART_pictureOptions pictureOptions;
        internal CT_CHART_extLst extLst;
        internal CT_CHART_spPr spPr;
        #endregion

        public CT_CHART_dPt()
        {
        }

        /// <summary>
        /// The reader must be on a c:dPt start tag. The parent series is linked before parsing.
        /// </summary>
        public CT_CHART_dPt(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Clears the eight child references once on an explicit dispose. The base class is called
        /// unconditionally.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (!this.disposed)
            {
                if (disposing)
                {
                    {
                        idx = null;
                        bubble3D = null;
                        explosion = null;
                        marker = null;
                        invertIfNegative = null;
                        pictureOptions = null;
                        extLst = null;
                        spPr = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Same pattern: generic attributes, an early exit for a self-closing tag, and a child loop
        /// that ends at the first end tag.
        /// </summary>
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value);
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        // The point's index child is stored by reference through the helper, like
                        // the other singular children below.
                        case "c:idx": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref idx, reader); break;
                        case "c:bubble3D": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref bubble3D, reader); break;
                        case "c:explosion": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref explosion, reader); break;
                        case "c:marker": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref marker, reader); break;
                        case "c:invertIfNegative": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref invertIfNegative, reader); break;
                        case "c:pictureOptions": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref pictureOptions, reader); break;
                        case "c:extLst": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref extLst, reader); break;
                        case "c:spPr": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader); break;
                        // Any child without a case is kept through the default list, which also
                        // consumes its subtree before the loop continues.
                        default: AppendDefaultNodeList(reader); break;
                    }
                }
            } return true;
        }
    }

    /// <summary>
    /// marker (Marker)
    /// </summary>
    internal class CT_CHART_marker : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// Marker settings, each null unless its tag is present.
        /// </summary>
        internal CT_COMMON_has_val_only size;
        internal CT_COMMON_has_val_only symbol;
        internal CT_CHART_extLst extLst;
        internal CT_CHART_spPr spPr;
        #endregion

        public CT_CHART_marker()
        {
        }

        /// <summary>
        /// The reader must be on a c:marker start tag. Both series and data points build markers.
        /// </summary>
        public CT_CHART_marker(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Drops the four child references on an explicit dispose, then always calls the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (!this.disposed)
            {
                if (disposing)
                {
                    {
                        size = null;
                        symbol = null;
                        extLst = null;
                        spPr = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the attributes and then the child elements until the marker's end tag.
        /// </summary>
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    LearnAttribute(reader.Name, reader.Value);
                }
                reader.MoveToElement();
            }
            // A self-closing marker carries no children, so the fields keep their null defaults.
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        // size and symbol are both simple value-holding children, stored by
                        // reference like the others.
                        case "c:size": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref size, reader); break;
                        case "c:symbol": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref symbol, reader); break;
                        case "c:extLst": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref extLst, reader); break;
                        case "c:spPr": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader); break;
                        // Other children are kept unparsed through the default list.
                        default: AppendDefaultNodeList(reader); break;
                    }
                }
            } return true;
        }
    }

    /// <summary>
    /// blipFill (Picture Fill)
    /// </summary>
    internal class CT_CHART_blipFill : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// dpi and rotWithShape are XML attributes of the start tag, filled in the attribute loop.
        /// blip, srcRect and tile are child elements, filled in the element loop.
        /// </summary>
        internal XlsxBaseAttr dpi;
        internal XlsxBaseAttr rotWithShape;
        internal CT_CHART_blip blip;
        internal XlsxBase srcRect;
        internal CT_CHART_tile tile;
        #endregion

        public CT_CHART_blipFill()
        {
        }

        /// <summary>
        /// The reader must be on the picture fill's start tag. The parent is linked before the
        /// attributes and children are read.
        /// </summary>
        public CT_CHART_blipFill(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Only the three child-element references are cleared here. The attribute fields are left
        /// as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (!this.disposed)
            {
                if (disposing)
                {
                    {
                        blip = null;
                        srcRect = null;
                        tile = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unlike the chart classes, this element maps some of its attributes to fields before
        /// falling back to LearnAttribute.
        /// </summary>
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    // Attribute names are matched without a prefix, so only unprefixed dpi and
                    // rotWithShape reach their fields.
                    switch (attrName)
                    {
                        // The field is passed by reference so that the helper can store the
                        // attribute value in it.
                        case "dpi": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref dpi, reader); break;
                        case "rotWithShape": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref rotWithShape, reader); break;
                        // Any other attribute, such as a namespace declaration, is recorded
                        // generically instead of being discarded.
                        default:
                            LearnAttribute(reader.Name, reader.Value);
                            break;
                    }
                }
                // The reader is returned from the last attribute to the element before
                // IsEmptyElement is tested and Read continues.
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        // Children of a picture fill use the a: prefix, not the c: prefix used by
                        // chart elements, so the case labels differ from the other classes.
                        case "a:blip": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref blip, reader); break;
                        // srcRect is held as a plain XlsxBase, so it has no element-specific
                        // fields here.
                        case "a:srcRect": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref srcRect, reader); break;
                        case "a:tile": this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref tile, reader); break;
                        // Stretch settings and any other unmatched child are kept through the
                        // default list.
                        default: AppendDefaultNodeList(reader); break;
                    }
                }
            } return true;
        }
    }

    /// <summary>
    /// blip (Blip)
    /// </summary>
    internal class CT_CHART_blip : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// embed receives the r:embed attribute in the attribute loop. alphaModFix is the only
        /// child element given a field.
        /// </summary>
        internal XlsxBaseAttr r;
        internal XlsxBaseAttr embed;
        internal CT_CHART_alphaModFix alphaModFix;
        #endregion

        public CT_CHART_blip()
        {
        }

        /// <summary>
        /// The reader must be on an a:blip start tag. The parent is linked, then the attributes and
        /// children are parsed.
        /// </summary>
        public CT_CHART_blip(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Only the alphaModFix child reference is cleared on an explicit dispose. The base class
        /// is always called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (!this.disposed)
            {
                if (disposing)
                {
                    {
                        alphaModFix = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    // The comparison uses the prefixed name r:embed exactly as written, so the
                    // relationship id is captured only under that prefix.
                    if (reader.Name == "r:embed")
                    {
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref embed, reader);
                    }
                    else
                    {
                        // All other attributes, including namespace declarations on the blip, go
                        // to LearnAttribute.
                        LearnAttribute(reader.Name, reader.Value);
                    }
                }
                reader.MoveToElement();
            }
            // A blip with no children is usually self-closing, so parsing ends once its attributes
            // are read.
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Only a:alphaModFix is parsed into a typed field. Every other child goes to
                    // the default branch.
                    if (reader.Name == "a:alphaModFix")
                    {
                        this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref alphaModFix, reader);
                    }
                    else
                    {
                        AppendDefaultNodeList(reader);
                    }
                }
            }
            // Reached once the blip's end tag is read, or when the reader hits end of input.
            return true;
        }
    }

    /// <summary>
    /// alphaModFix (Alpha Modulate Fixed)
    /// </summary>
    internal class CT_CHART_alphaModFix : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// Holds the amt attribute read from the start tag. The element has no typed children.
        /// </summary>
        internal XlsxBaseAttr amt;
        #endregion

        public CT_CHART_alphaModFix()
        {
        }

        /// <summary>
        /// The reader must be on an a:alphaModFix start tag. Parsing stops at its end tag, or at
        /// once if it is self-closing.
        /// </summary>
        public CT_CHART_alphaModFix(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    // Only the exact name amt is mapped. Any other attribute is recorded through
                    // LearnAttribute.
                    if (reader.Name == "amt")
                    {
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref amt, reader);
                    }
                    else
                    {
                        LearnAttribute(reader.Name, reader.Value);
                    }
                }
                reader.MoveToElement();
            }
            // The usual self-closing case: only attributes exist, so the method returns here.
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // With only a default case, every child element is passed on unparsed. The
                    // loop still runs until the first end tag so that this element is fully
                    // consumed.
                    switch (reader.Name)
                    {
                        default: AppendDefaultNodeList(reader); break;
                    }
                }
            } return true;
        }
    }

    /// <summary>
    /// tile (Tile Fill)
    /// </summary>
    internal class CT_CHART_tile : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// Each field captures one attribute of the tile element, matched by its unprefixed name,
        /// and stays null if that attribute is absent.
        /// </summary>
        internal XlsxBaseAttr tx;
        internal XlsxBaseAttr ty;
        internal XlsxBaseAttr sx;
        internal XlsxBaseAttr sy;
        internal XlsxBaseAttr flip;
        internal XlsxBaseAttr algn;
        #endregion

        public CT_CHART_tile()
        {
        }

        /// <summary>
        /// The reader must be on an a:tile start tag. Since the tile's data is all in attributes,
        /// it is normally self-closing.
        /// </summary>
        public CT_CHART_tile(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);

                    string attrName = reader.Name;
                    // Example: for a tile start tag with tx="0", algn="tl" and one other
                    // attribute, the count is 3. Index 0 fills tx, index 1 fills algn, and index 2
                    // goes to LearnAttribute. The tag is then self-closing, so the method returns.
                    switch (attrName)
                    {
                        case "tx": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref tx, reader); break;
                        case "ty": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref ty, reader); break;
                        case "sx": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref sx, reader); break;
                        case "sy": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref sy, reader); break;
                        case "flip": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref flip, reader); break;
                        case "algn": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref algn, reader); break;
                        default:
                            // Any attribute beyond the six known names is recorded generically, so
                            // it is not lost.
                            LearnAttribute(reader.Name, reader.Value);
                            break;
                    }
                }
                reader.MoveToElement();
            }
            // Returns before reading when the tile has no content, which keeps the loop from
            // stopping at the parent's end tag.
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        // The tile has no typed children, so any child element is passed on
                        // through the default list.
                        default: AppendDefaultNodeList(reader); break;
                    }
                }
            } return true;
        }
    }

    /// <summary>
    /// prstClr (Preset Color)
    /// </summary>
    internal class CT_CHART_prstClr : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// val comes from the preset colour's start-tag attribute. alpha is the one child element
        /// given a typed field.
        /// </summary>
        internal XlsxBaseAttr val;
        internal CT_COMMON_has_val_only alpha;
        #endregion

        public CT_CHART_prstClr()
        {
        }

        /// <summary>
        /// The reader must be on the preset colour's start tag. The parent is linked before
        /// parsing.
        /// </summary>
        public CT_CHART_prstClr(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Only the alpha child reference is cleared on an explicit dispose. The base class call
        /// always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (!this.disposed)
            {
                if (disposing)
                {
                    {
                        alpha = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    // Only the unprefixed val attribute is stored in a field. Others go to
                    // LearnAttribute.
                    if (reader.Name == "val")
                    {
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref val, reader);
                    }
                    else
                    {
                        LearnAttribute(reader.Name, reader.Value);
                    }
                }
                reader.MoveToElement();
            }
            // A preset colour with no modifiers is self-closing, so only val and any learned
            // attributes are set.
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Only a:alpha is typed. Other colour modifiers fall to the default list,
                    // which records them and consumes their content.
                    if (reader.Name == "a:alpha")
                    {
                        this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref alpha, reader);
                    }
                    else
                    {
                        AppendDefaultNodeList(reader);
                    }
                }
            } return true;
        }
    }

    /// <summary>
    /// pictureOptions (Picture Options)
    /// </summary>
    internal class CT_CHART_pictureOptions : XlsxBase
    {

        #region child variables.
        /// <summary>
        /// Holds the picture-format child, and stays null when that tag is absent.
        /// </summary>
        internal CT_COMMON_has_val_only pictureFormat;
        #endregion

        public CT_CHART_pictureOptions()
        {
        }

        /// <summary>
        /// The reader must be on a c:pictureOptions start tag. Series and data points both create
        /// this type.
        /// </summary>
        public CT_CHART_pictureOptions(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Clears the pictureFormat reference on an explicit dispose, then always calls the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (!this.disposed)
            {
                if (disposing)
                {
                    {
                        pictureFormat = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int attributeCount = reader.AttributeCount, i = 0; i < attributeCount; i++)
                {
                    reader.MoveToAttribute(i);


                    string attrName = reader.Name;
                    // No attribute here has a field, so all of them are recorded through
                    // LearnAttribute.
                    LearnAttribute(reader.Name, reader.Value);
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) { return true; }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) { break; }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Only c:pictureFormat gets a typed field. Other picture option children go to
                    // the default list, and the loop ends at this element's end tag.
                    if (reader.Name == "c:pictureFormat")
                    {
                        this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref pictureFormat, reader);
                    }
                    else
                    {
                        AppendDefaultNodeList(reader);
                    }
                }
            } return true;
        }
    }
}
#pragma warning restore 1591
