/*
 * Theme font slot indexes; MaxIndex is 4, one past the last slot, so it can size arrays indexed by
 * these values.
 */
namespace JalvoRia.Xlsx
{
    internal enum XlsxThemeFontType
    {
        latin = 0,
        ea = 1,
        cs = 2,
        Jpan = 3,
        MaxIndex = 4,
    }
}
