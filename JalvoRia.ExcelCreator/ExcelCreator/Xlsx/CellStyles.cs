/*
 * Lists the cell style properties one by one: number format, font, border lines, box, pattern
 * colors, alignment, wrap, shrink, merge, break and locked. They are numbered from zero.
 */
namespace JalvoRia.ExcelCreator.Xlsx
{
    internal enum CellStyles : int
    {
        Format,
        FontName,
        FontPoint,
        FontColor,
        FontStyle,
        FontULine,
        LineRight,
        LineLeft,
        LineTop,
        LineBottom,
        LineRightUp,
        LineLeftUp,
        Box,
        Pattern,
        ForeColor,
        BackColor,
        HorizontalAlignment,
        VerticalAlignment,
        Orientation,
        WrapText,
        ShrinkToFit,
        MergeCells,
        Break,
        Locked,
    }

}
