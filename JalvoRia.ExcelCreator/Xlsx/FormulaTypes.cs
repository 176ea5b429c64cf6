/*
 * Formula token kinds; Invalid is the zero default.
 */
namespace JalvoRia.Xlsx
{
    internal enum FormulaTypes
    {
        Invalid,
        EOF,
        DoubleQuote,
        SingleQuote,
        Operator,
        ETC,
        Space,
        Table,
    }
}
