namespace JalvoRia.ExcelCreator
{
    using System.Globalization;

    /// <summary>
    /// CellInfo の内容をセルに書き込みます。
    /// </summary>
    public class CellManager
    {
        private Creator parentComponent;

        public CellManager(Creator parent)
        {
            this.parentComponent = parent;
        }

        /// <summary>
        /// Selects the cell of cellInfo, then writes its value and its format. A value that reads
        /// as a number in the invariant culture is written as a number, any other value as Value
        /// writes it (text, or a formula when it starts with '=').
        /// </summary>
        /// <returns>エラー番号</returns>
        public ErrorNo Run(CellInfo cellInfo)
        {
            var items = cellInfo.items;
            if (items == null || items.Length == 0 || string.IsNullOrEmpty(items[0]))
            {
                parentComponent.SetError(ErrorNo.PROC_ERR);
                return ErrorNo.PROC_ERR;
            }

            var cell = parentComponent.Cell(items[0]);
            parentComponent.SetError(parentComponent.CoreComponent.ErrorNo);
            if (parentComponent.ErrorNo == ErrorNo.NO_ERROR && items.Length > 1 && !string.IsNullOrEmpty(items[1]))
            {
                double number;
                if (double.TryParse(items[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    cell.Double = number;
                }
                else
                {
                    cell.Value = items[1];
                }
            }
            if (parentComponent.ErrorNo == ErrorNo.NO_ERROR && items.Length > 2 && !string.IsNullOrEmpty(items[2]))
            {
                cell.Attr.Format = items[2];
            }
            return parentComponent.ErrorNo;
        }
    }
}
