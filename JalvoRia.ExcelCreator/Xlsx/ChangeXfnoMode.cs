/*
 * Selects which part of a cell format, such as border or font, changes.
 */
namespace JalvoRia.Xlsx
{
    internal enum ChangeXfnoMode
    {
        ChangeBorder,
        ChangeFont,
        ChangeFill,
        ChangeNumFmt,
        ChangeCellStyle,
        ChangeAlignment,
        ChangeProtection,
    }
}
