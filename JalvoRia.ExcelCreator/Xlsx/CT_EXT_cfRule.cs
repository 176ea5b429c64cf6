/*
 * Reads one x14:cfRule element into a CT_cfRule subclass. The type, priority, stopIfTrue and
 * operator attributes go to inherited fields through the attribute macro, and any other attribute
 * is kept with LearnAttribute. After the attributes, an x14:dxf child fills dxf, each xm:f child
 * goes to the array macro as CT_xm_f, and unknown children are kept by AppendDefaultNodeList.
 */
using JalvoRia.ExcelCreator;
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_EXT_cfRule : CT_cfRule
    {
        internal CT_dxf dxf;
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                int count = reader.AttributeCount;
                for (int i = 0; i < count; i++)
                {
                    reader.MoveToAttribute(i);
                    switch (reader.Name)
                    {
                        case "type":
                            GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref type, reader);
                            break;
                        case "priority":
                            GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref priority, reader);
                            break;
                        case "stopIfTrue":
                            GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref stopIfTrue, reader);
                            break;
                        case "operator":
                            GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref _operator, reader);
                            break;
                        default:
                            LearnAttribute(reader.Name, reader.Value);
                            break;
                    }
                }
                // The reader must return to the element, because IsEmptyElement and Read would not
                // refer to the element while it is positioned on an attribute.
                reader.MoveToElement();
            }

            if (reader.IsEmptyElement)
            {
                return true;
            }

            while (reader.Read())
            {
                // The first EndElement seen ends the loop, so each child macro must leave the
                // reader past its child's own end tag; otherwise the loop would stop early.
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "x14:dxf":
                            GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dxf, reader);
                            break;
                        case "xm:f":
                            GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_xm_f>(reader);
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
}
