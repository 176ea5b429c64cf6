/*
 * Open states: NotOpen is -1 and the rest run 1 to 6, so no state uses 0.
 */
namespace JalvoRia.ExcelCreator.Xlsx
{
    internal enum OpenMode : int
    {
        NotOpen = -1,
        Create = 1,
        Read = 2,
        ReadWrite = 3,
        Overlay = 4,
        Write = 5,
        Reuse = 6
    }
}
