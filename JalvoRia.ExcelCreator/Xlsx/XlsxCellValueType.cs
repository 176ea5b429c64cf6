/*
 * Kinds of cell value content; Clear is zero, so an unset value reads as Clear.
 */
namespace JalvoRia.Xlsx
{
    internal enum XlsxCellValueType
    {
        Clear,
        XFNO,
        Boolean,
        Error,
        InlineStr,
        Long,
        Int64,
        Double,
        String,
        FormulaV,
        FormulaS,
        InitValue,
        DateString,
    }
}
