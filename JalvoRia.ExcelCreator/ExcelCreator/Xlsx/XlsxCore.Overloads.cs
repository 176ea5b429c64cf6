using System;

namespace JalvoRia.ExcelCreator.Xlsx
{
    public partial class XlsxCore : IDisposable
    {
        /// <summary>
        /// Writes a formula with no cached answer, as Func2(function, null) does.
        /// </summary>
        private void Func2(string function)
        {
            Func2(function, null);
        }

        /// <summary>
        /// Applies a style that takes only a string, such as a number format or a font name.
        /// </summary>
        private void SetCellStyles(CellStyles cellStyles, string s)
        {
            SetCellStyles(cellStyles, s, 0d, 0);
        }
    }
}
