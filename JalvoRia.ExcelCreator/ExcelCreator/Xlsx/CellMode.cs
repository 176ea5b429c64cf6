/*
 * Two cell addressing modes, Cell and Pos, with int values 0 and 1.
 */
namespace JalvoRia.ExcelCreator.Xlsx
{
    internal enum CellMode : int
    {
        Cell,
        Pos,
    }

}
