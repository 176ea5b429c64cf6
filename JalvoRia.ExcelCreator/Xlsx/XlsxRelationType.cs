/*
 * Kinds of relationship target; Unknown is zero, and Image comes last, after the chart entries.
 */
namespace JalvoRia.Xlsx
{
    internal enum XlsxRelationType
    {
        Unknown,
        Drawing,
        Table,
        Chart,
        PivotTable,
        Comments,
        Hyperlink,
        CtrlProp,
        VmlDrawing,
        ChartUserShapes,
        ChartColorStyle,
        ChartStyle,

        Image,
    }
}
