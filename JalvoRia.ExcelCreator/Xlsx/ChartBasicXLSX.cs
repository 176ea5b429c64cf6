/*
 * Reads chart formatting markup from an XmlReader into a tree of objects: default text-run
 * properties, outlines and their line ends, gradient fills with their stops and colours, and
 * effect lists. Each class has a parse constructor that sets the parent and then calls
 * GetElementData. That method first reads the attributes it knows into XlsxBaseAttr fields and
 * hands the rest to LearnAttribute. It then walks the child elements until its own end tag,
 * building a typed child object for each element name it recognises and sending any other element
 * to a base-class fallback. The reader is shared and moves forward only, so each handler must stop
 * exactly at the end of its own element for its parent's loop to stay in step.
 */
namespace JalvoRia.Xlsx
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    #region Font

    /// <summary>
    /// Default run properties: ten font attributes plus six typed child slots for outline, effects,
    /// the three typeface kinds and underline fill; it derives from XlsxChartBase, so unknown
    /// children go to GetElementDataBaseChild instead of AppendDefaultNodeList.
    /// </summary>
    class CT_CHART_defRPr : XlsxChartBase
    {
        /// <summary>
        /// Attribute slots. GetElementData assigns one only when an attribute with exactly that
        /// unprefixed name is present, so an absent attribute leaves the field unchanged, which is
        /// null on a freshly built object.
        /// </summary>
        internal XlsxBaseAttr sz;
        internal XlsxBaseAttr b;
        internal XlsxBaseAttr i;
        internal XlsxBaseAttr u;
        internal XlsxBaseAttr strike;
        internal XlsxBaseAttr kern;
        internal XlsxBaseAttr spc;
        internal XlsxBaseAttr baseline;
        internal XlsxBaseAttr cap;
        internal XlsxBaseAttr normalizeH;
        /// <summary>
        /// Child-element slots, filled through GET_ELEMNTDATA_MACRO_CHILD_NODE when the matching
        /// a:-prefixed child is met; Dispose clears these and leaves the attribute slots alone.
        /// </summary>
        internal CT_CHART_ln ln;
        internal CT_CHART_effectLst effectLst;
        internal CT_CHART_latin latin;
        internal CT_CHART_ea ea;
        internal CT_CHART_cs cs;
        internal CT_CHART_BaseOnly uFill;

        /// <summary>
        /// Builds an empty node with every slot null and no parent, without touching any reader.
        /// </summary>
        public CT_CHART_defRPr() { }

        /// <summary>
        /// The parent is set before parsing starts, so it is already in place while attributes and
        /// children are read; the reader must be positioned on the element's start tag.
        /// </summary>
        public CT_CHART_defRPr(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Only the child-object references are dropped, and only when disposing is true and the
        /// object is not already disposed; base.Dispose runs in every case.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    ln = null;
                    effectLst = null;
                    latin = null;
                    ea = null;
                    cs = null;
                    uFill = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads one element whose start tag the reader is on, and returns with the reader on that
        /// element's end tag, or still on the element when it is empty. It always returns true.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            // Attributes are read first because the reader can only reach them while it sits on
            // the start tag, before Read moves past it.
            if (reader.HasAttributes) // Get Attributes 
            {
                // The count is cached in a local named i, which hides the field i for the rest of
                // the loop. For an element with three attributes, i is 3 and ictr runs 0, 1, 2.
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    // reader.Name is the attribute's qualified name, so these unprefixed cases
                    // match only attributes written without a prefix.
                    switch (reader.Name)
                    {
                        case "sz": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref sz, reader); break;
                        case "b": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref b, reader); break;
                        // this.i is needed here because plain i would mean the local Int32 count,
                        // not the XlsxBaseAttr field.
                        case "i": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.i, reader); break;
                        case "u": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref u, reader); break;
                        case "strike": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref strike, reader); break;
                        case "kern": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref kern, reader); break;
                        case "spc": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref spc, reader); break;
                        case "baseline": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref baseline, reader); break;
                        case "cap": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref cap, reader); break;
                        case "normalizeH": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref normalizeH, reader); break;
                        // Any attribute not listed above, for example lang in <a:defRPr sz="1200"
                        // lang="en-US">, is passed on by name and value rather than dropped.
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                // Returns the reader from the last attribute to the element itself. XmlReader
                // reports IsEmptyElement as false on an attribute node, so without this step an
                // empty element such as <a:defRPr b="1"/> would be treated as having content, and
                // the loop below would read into its siblings.
                reader.MoveToElement();
            }
            // A self-closing element has no children and no end tag, so parsing stops here with
            // the reader still on the element.
            if (reader.IsEmptyElement) return true;
            // Each Read moves to the next node. A child handler leaves the reader on that child's
            // last node, so the next Read continues just after the child.
            while (reader.Read())
            {
                // The first end tag seen at this level is taken to be this element's own. This
                // holds only if every child handler consumes its whole subtree, including its own
                // end tag.
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                // Text, whitespace, comments and other non-element nodes between children are
                // skipped.
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                // Children are matched on the qualified name with the literal a: prefix, so the
                // same element written with another prefix falls to the default branch. Children
                // may appear in any order.
                switch (reader.Name)
                {
                    case "a:ln": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_ln>(ref ln, reader); break;
                    case "a:effectLst": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_effectLst>(ref effectLst, reader); break;
                    case "a:latin": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_latin>(ref latin, reader); break;
                    case "a:ea": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_ea>(ref ea, reader); break;
                    case "a:cs": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_cs>(ref cs, reader); break;
                    case "a:uFill": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_BaseOnly>(ref uFill, reader); break;
                    // Unrecognised children go to the chart-base handler, which then has to read
                    // the whole subtree to keep the loop above in step.
                    default: GetElementDataBaseChild(reader); break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Outline properties: width, cap, compound and alignment attributes plus dash, join, miter and
    /// head/tail line-end children; like defRPr it derives from XlsxChartBase.
    /// </summary>
    internal class CT_CHART_ln : XlsxChartBase
    {
        internal XlsxBaseAttr w;
        internal XlsxBaseAttr cap;
        internal XlsxBaseAttr cmpd;
        internal XlsxBaseAttr algn;
        /// <summary>
        /// bevel and round are stored as plain XlsxBase nodes, so only their presence and whatever
        /// the base type records about them are kept.
        /// </summary>
        internal CT_COMMON_has_val_only prstDash;
        internal XlsxBase bevel;
        internal XlsxBase round;
        internal CT_CHART_miter miter;
        internal CT_CHART_LineEnd headEnd;
        internal CT_CHART_LineEnd tailEnd;

        public CT_CHART_ln() { }

        /// <summary>
        /// Same order as the other parse constructors: parent first, then GetElementData on the
        /// current start tag.
        /// </summary>
        public CT_CHART_ln(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Besides this class's own child slots, this also clears solidFill, gradFill and noFill,
        /// which it inherits rather than declares.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    solidFill = null;
                    gradFill = null;
                    noFill = null;
                    prstDash = null;
                    bevel = null;
                    round = null;
                    miter = null;
                    headEnd = null;
                    tailEnd = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Same attribute-then-children walk as CT_CHART_defRPr.GetElementData. A call such as
        /// &lt;a:ln w="12700"&gt;&lt;a:prstDash val="dash"/&gt;&lt;/a:ln&gt; stores w, moves back
        /// to the element, reads prstDash into its slot, then stops at &lt;/a:ln&gt;.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                // The count is cached in a local before the loop, and ictr walks the attributes by
                // index.
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        case "w": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref w, reader); break;
                        case "cap": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref cap, reader); break;
                        case "cmpd": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref cmpd, reader); break;
                        case "algn": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref algn, reader); break;
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                // Puts the reader back on the element so that the empty-element check below sees
                // the element and not its last attribute.
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                // headEnd and tailEnd share the CT_CHART_LineEnd type but get separate slots,
                // chosen by element name.
                switch (reader.Name)
                {
                    case "a:prstDash": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref prstDash, reader); break;
                    case "a:bevel": GET_ELEMNTDATA_MACRO_CHILD_NODE<XlsxBase>(ref bevel, reader); break;
                    case "a:round": GET_ELEMNTDATA_MACRO_CHILD_NODE<XlsxBase>(ref round, reader); break;
                    case "a:miter": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_miter>(ref miter, reader); break;
                    case "a:headEnd": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_LineEnd>(ref headEnd, reader); break;
                    case "a:tailEnd": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_LineEnd>(ref tailEnd, reader); break;
                    // As in defRPr, unrecognised children go to GetElementDataBaseChild, the
                    // XlsxChartBase route.
                    default: GetElementDataBaseChild(reader); break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// One end of a line with type, length and width attributes; it derives from XlsxBase and has
    /// no typed children.
    /// </summary>
    internal class CT_CHART_LineEnd : XlsxBase
    {
        internal XlsxBaseAttr type;
        internal XlsxBaseAttr len;
        internal XlsxBaseAttr w;

        public CT_CHART_LineEnd() { }

        public CT_CHART_LineEnd(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Has no child slots to clear, so only the base disposal does any work.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing) { }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the three attributes, sends others to LearnAttribute, and then passes every child
        /// element to the default handler.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        case "type": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref type, reader); break;
                        case "len": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref len, reader); break;
                        case "w": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref w, reader); break;
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            // Line ends are often written self-closing, so this early return is the usual path.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                // Any child element at all is handed to AppendDefaultNodeList, which has to
                // consume the child's subtree so that the next Read stays at this level.
                AppendDefaultNodeList(reader);
            }
            return true;
        }
    }

    #endregion

    #region Gradient

    /// <summary>
    /// Gradient fill with flip and rotWithShape attributes and three optional children: the stop
    /// list, the path and the tile rectangle.
    /// </summary>
    internal class CT_CHART_gradFill : XlsxBase
    {
        internal XlsxBaseAttr flip;
        internal XlsxBaseAttr rotWithShape;
        internal CT_CHART_gsLst gsLst;
        internal CT_CHART_path path;
        internal CT_CHART_tileRect tileRect;

        public CT_CHART_gradFill() { }

        public CT_CHART_gradFill(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    gsLst = null;
                    path = null;
                    tileRect = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Same walk as the other readers; from here down, unknown children go to
        /// AppendDefaultNodeList, the XlsxBase route.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        case "flip": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref flip, reader); break;
                        case "rotWithShape": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref rotWithShape, reader); break;
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                // Each of the three known children has its own slot; a:lin and any other child
                // falls to the default branch.
                switch (reader.Name)
                {
                    case "a:gsLst": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_gsLst>(ref gsLst, reader); break;
                    case "a:path": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_path>(ref path, reader); break;
                    case "a:tileRect": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_tileRect>(ref tileRect, reader); break;
                    default: AppendDefaultNodeList(reader); break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Gradient stop list with no attributes of its own and a single kind of known child, a:gs.
    /// </summary>
    internal class CT_CHART_gsLst : XlsxBase
    {
        /// <summary>
        /// Dispose clears this slot, but the parser below routes a:gs children through the array
        /// helper and does not assign it.
        /// </summary>
        internal CT_CHART_gs gs;

        public CT_CHART_gsLst() { }

        public CT_CHART_gsLst(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    gs = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the stop list, sending every a:gs child to the array helper and every other child
        /// to the default handler.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        // There are no named cases, so every attribute on this element is passed
                        // to LearnAttribute.
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                switch (reader.Name)
                {
                    // Uses the array helper instead of a single slot, so a list holding several
                    // stops, such as two or three a:gs children, is read one child at a time with
                    // none left unread.
                    case "a:gs": GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_gs>(reader); break;
                    default: AppendDefaultNodeList(reader); break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// One gradient stop: a pos attribute and a scheme colour child.
    /// </summary>
    internal class CT_CHART_gs : XlsxBase
    {
        internal XlsxBaseAttr pos;
        internal CT_CHART_schemeClr schemeClr;

        public CT_CHART_gs() { }

        public CT_CHART_gs(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    schemeClr = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads pos, then the stop's colour child; unknown attributes go to LearnAttribute.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        case "pos": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref pos, reader); break;
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                switch (reader.Name)
                {
                    // Only a scheme colour gets a typed slot here; a stop coloured with a:srgbClr
                    // or any other colour element goes to AppendDefaultNodeList.
                    case "a:schemeClr": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_schemeClr>(ref schemeClr, reader); break;
                    default: AppendDefaultNodeList(reader); break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Theme colour reference: the val attribute names the colour, and up to five child modifiers
    /// each carry a single value.
    /// </summary>
    internal class CT_CHART_schemeClr : XlsxBase
    {
        internal XlsxBaseAttr val;
        /// <summary>
        /// Each modifier uses the shared val-only type and has its own slot, so shade, alpha and
        /// the luminance and saturation modifiers can all be present at once.
        /// </summary>
        internal CT_COMMON_has_val_only shade;
        internal CT_COMMON_has_val_only alpha;
        internal CT_COMMON_has_val_only lumMod;
        internal CT_COMMON_has_val_only lumOff;
        internal CT_COMMON_has_val_only satMod;

        public CT_CHART_schemeClr() { }

        public CT_CHART_schemeClr(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    shade = null;
                    alpha = null;
                    lumMod = null;
                    lumOff = null;
                    satMod = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads val, then any modifier children in whatever order they appear.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        case "val": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref val, reader); break;
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                switch (reader.Name)
                {
                    case "a:shade": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref shade, reader); break;
                    case "a:alpha": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref alpha, reader); break;
                    case "a:lumMod": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref lumMod, reader); break;
                    case "a:lumOff": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref lumOff, reader); break;
                    case "a:satMod": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref satMod, reader); break;
                    // Modifiers not listed above, for example a:tint, are passed to
                    // AppendDefaultNodeList.
                    default: AppendDefaultNodeList(reader); break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Path gradient settings: a path attribute and an optional fill-to rectangle child.
    /// </summary>
    internal class CT_CHART_path : XlsxBase
    {
        /// <summary>
        /// This attribute slot has the same name as the class; it is set only from the path
        /// attribute on the a:path element.
        /// </summary>
        internal XlsxBaseAttr path;
        internal CT_CHART_fillToRect fillToRect;

        public CT_CHART_path() { }

        public CT_CHART_path(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    fillToRect = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the path attribute, then the optional a:fillToRect child.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        case "path": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref path, reader); break;
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                switch (reader.Name)
                {
                    case "a:fillToRect": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_fillToRect>(ref fillToRect, reader); break;
                    default: AppendDefaultNodeList(reader); break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Rectangle given by four edge attributes l, t, r and b. It declares no Dispose override
    /// because it has no child slots.
    /// </summary>
    internal class CT_CHART_fillToRect : XlsxBase
    {
        internal XlsxBaseAttr l;
        internal XlsxBaseAttr t;
        internal XlsxBaseAttr r;
        internal XlsxBaseAttr b;

        public CT_CHART_fillToRect() { }

        public CT_CHART_fillToRect(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Reads the four edge attributes; every child element goes to the default handler.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        case "l": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref l, reader); break;
                        case "t": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref t, reader); break;
                        case "r": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref r, reader); break;
                        case "b": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref b, reader); break;
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            // Usually written self-closing, in which case parsing ends here with the reader on the
            // element.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                AppendDefaultNodeList(reader);
            }
            return true;
        }
    }

    #endregion

    #region Pic Fill

    #region Effect List

    /// <summary>
    /// Effect container with slots for glow, outer shadow, soft edge and reflection; it has no
    /// attributes of its own.
    /// </summary>
    internal class CT_CHART_effectLst : XlsxBase
    {
        internal CT_CHART_glow glow;
        internal CT_CHART_outerShdw outerShdw;
        internal CT_CHART_softEdge softEdge;
        internal CT_CHART_reflection reflection;

        public CT_CHART_effectLst() { }

        public CT_CHART_effectLst(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    glow = null;
                    outerShdw = null;
                    softEdge = null;
                    reflection = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the container's children in any order; every attribute goes to LearnAttribute,
        /// since there are no named cases.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                // Each effect kind fills its own slot. Other effects, such as a:innerShdw, go to
                // the default handler.
                switch (reader.Name)
                {
                    case "a:glow": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_glow>(ref glow, reader); break;
                    case "a:outerShdw": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_outerShdw>(ref outerShdw, reader); break;
                    case "a:softEdge": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_softEdge>(ref softEdge, reader); break;
                    case "a:reflection": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_reflection>(ref reflection, reader); break;
                    default: AppendDefaultNodeList(reader); break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Glow effect: a rad attribute plus a colour given as either an RGB or a scheme colour child.
    /// </summary>
    internal class CT_CHART_glow : XlsxBase
    {
        internal XlsxBaseAttr rad;
        internal CT_CHART_srgbClr srgbClr;
        internal CT_CHART_schemeClr schemeClr;

        public CT_CHART_glow() { }

        public CT_CHART_glow(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    srgbClr = null;
                    schemeClr = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads rad, then the glow's colour child.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        case "rad": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref rad, reader); break;
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                // The two colour kinds have separate slots and are not exclusive here; if both
                // children appear, both are kept.
                switch (reader.Name)
                {
                    case "a:srgbClr": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_srgbClr>(ref srgbClr, reader); break;
                    case "a:schemeClr": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_schemeClr>(ref schemeClr, reader); break;
                    default: AppendDefaultNodeList(reader); break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Outer shadow with seven placement and scaling attributes and three possible colour children.
    /// </summary>
    internal class CT_CHART_outerShdw : XlsxBase
    {
        /// <summary>
        /// Seven attribute slots, from blurRad to rotWithShape, each set only when the attribute of
        /// the same name is present.
        /// </summary>
        internal XlsxBaseAttr blurRad;
        internal XlsxBaseAttr dist;
        internal XlsxBaseAttr dir;
        internal XlsxBaseAttr sx;
        internal XlsxBaseAttr sy;
        internal XlsxBaseAttr algn;
        internal XlsxBaseAttr rotWithShape;
        internal CT_CHART_srgbClr srgbClr;
        internal CT_CHART_schemeClr schemeClr;
        internal CT_CHART_prstClr prstClr;

        public CT_CHART_outerShdw() { }

        public CT_CHART_outerShdw(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        protected override void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    srgbClr = null;
                    schemeClr = null;
                    prstClr = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the seven shadow attributes, then the shadow's colour child.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        case "blurRad": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref blurRad, reader); break;
                        case "dist": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref dist, reader); break;
                        case "dir": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref dir, reader); break;
                        case "sx": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref sx, reader); break;
                        case "sy": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref sy, reader); break;
                        case "algn": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref algn, reader); break;
                        case "rotWithShape": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref rotWithShape, reader); break;
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                // RGB, scheme and preset colours each fill their own slot; any other colour
                // element goes to AppendDefaultNodeList.
                switch (reader.Name)
                {
                    case "a:srgbClr": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_srgbClr>(ref srgbClr, reader); break;
                    case "a:schemeClr": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_schemeClr>(ref schemeClr, reader); break;
                    case "a:prstClr": GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_prstClr>(ref prstClr, reader); break;
                    default: AppendDefaultNodeList(reader); break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reflection effect made up of eight attributes and no typed children, so it has no Dispose
    /// override.
    /// </summary>
    internal class CT_CHART_reflection : XlsxBase
    {
        internal XlsxBaseAttr blurRad;
        internal XlsxBaseAttr stA;
        internal XlsxBaseAttr endPos;
        internal XlsxBaseAttr dist;
        internal XlsxBaseAttr dir;
        internal XlsxBaseAttr sy;
        internal XlsxBaseAttr algn;
        internal XlsxBaseAttr rotWithShape;

        public CT_CHART_reflection() { }

        public CT_CHART_reflection(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent, null);
            GetElementData(reader);
        }

        /// <summary>
        /// Reads the eight reflection attributes; any other attribute goes to LearnAttribute.
        /// </summary>
        internal override Boolean GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) // Get Attributes 
            {
                for (Int32 i = reader.AttributeCount, ictr = 0; ictr < i; ictr++)
                {
                    reader.MoveToAttribute(ictr);
                    switch (reader.Name)
                    {
                        case "blurRad": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref blurRad, reader); break;
                        case "stA": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref stA, reader); break;
                        case "endPos": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref endPos, reader); break;
                        case "dist": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref dist, reader); break;
                        case "dir": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref dir, reader); break;
                        case "sy": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref sy, reader); break;
                        case "algn": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref algn, reader); break;
                        case "rotWithShape": GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref rotWithShape, reader); break;
                        default: LearnAttribute(reader.Name, reader.Value); break;
                    }
                }
                reader.MoveToElement();
            }
            // A reflection is usually self-closing, so parsing normally ends here.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break; // end of this element
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue; // reads all the nodetypes 
                }

                // Any child element is passed to the default handler, which must read it fully for
                // the end-tag check above to find this element's own end tag.
                AppendDefaultNodeList(reader);
            }
            return true;
        }
    }

    #endregion

    #endregion
}
