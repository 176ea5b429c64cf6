namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// CSV の 1 行を配列にした、1 つのセルの設定情報
    /// </summary>
    /// <remarks>
    /// items[0] is the cell (A1 form or a defined name), items[1] the value and items[2] the number
    /// format. Missing or empty items after the cell leave that part of the cell as it is.
    /// </remarks>
    public class CellInfo
    {
        internal string[] items;

        /// <summary>
        /// CSV の 1 行を分けた配列から設定情報を作ります。
        /// </summary>
        /// <param name="items">セル、値、書式の順の配列</param>
        public CellInfo(string[] items)
        {
            this.items = items;
        }
    }
}
