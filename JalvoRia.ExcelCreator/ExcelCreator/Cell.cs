namespace JalvoRia.ExcelCreator
{
    using Xlsx;

    /// <summary>
    /// Pos または Cell で選んだセルに値や書式を設定・取得します。
    /// </summary>
    /// <remarks>
    /// The selection is kept by the core component, so every member acts on the cell chosen by the
    /// last Pos or Cell call of the component.
    /// </remarks>
    public class Cell
    {
        private Creator parentComponent;
        private CellAttr attr;

        internal Cell(Creator parent)
        {
            this.parentComponent = parent;
            this.attr = new CellAttr(parent);
        }

        private CoreComponent Core => parentComponent.CoreComponent;

        /// <summary>
        /// セルの値を文字列で取得・設定します。
        /// </summary>
        public string Str
        {
            get
            {
                var value = Core.Str;
                parentComponent.SetError(Core.ErrorNo);
                return value;
            }
            set
            {
                Core.Str = value;
                parentComponent.SetError(Core.ErrorNo);
            }
        }

        /// <summary>
        /// セルの値を取得・設定します。数値、日付、文字列は値の型に応じて書き込まれます。
        /// </summary>
        public object Value
        {
            get
            {
                var value = Core.Value;
                parentComponent.SetError(Core.ErrorNo);
                return value;
            }
            set
            {
                Core.Value = value;
                parentComponent.SetError(Core.ErrorNo);
            }
        }

        /// <summary>
        /// セルの値を整数で取得・設定します。
        /// </summary>
        public int Long
        {
            get
            {
                var value = Core.Long;
                parentComponent.SetError(Core.ErrorNo);
                return value;
            }
            set
            {
                Core.Long = value;
                parentComponent.SetError(Core.ErrorNo);
            }
        }

        /// <summary>
        /// セルの値を実数で取得・設定します。
        /// </summary>
        public double Double
        {
            get
            {
                var value = Core.Double;
                parentComponent.SetError(Core.ErrorNo);
                return value;
            }
            set
            {
                Core.Double = value;
                parentComponent.SetError(Core.ErrorNo);
            }
        }

        /// <summary>
        /// セルのデータの種類 (DataType の値) を取得します。
        /// </summary>
        public int DataType
        {
            get
            {
                var value = Core.DataType;
                parentComponent.SetError(Core.ErrorNo);
                return value;
            }
        }

        /// <summary>
        /// セルの数式を取得します。数式でないセルは空文字列です。
        /// </summary>
        public string FormulaString
        {
            get
            {
                var value = Core.Formula;
                parentComponent.SetError(Core.ErrorNo);
                return value;
            }
        }

        /// <summary>
        /// セルの書式を参照します。
        /// </summary>
        public CellAttr Attr => attr;

        /// <summary>
        /// セルに数式とその計算結果を設定します。
        /// </summary>
        /// <param name="formula">数式</param>
        /// <param name="answer">計算結果 (文字列、整数、実数)</param>
        public void Func(string formula, object answer)
        {
            Core.Func2(formula, answer);
            parentComponent.SetError(Core.ErrorNo);
        }

        /// <summary>
        /// セルの値や書式を消去します。
        /// </summary>
        /// <param name="cellClearMode">消去する内容</param>
        public void Clear(CellClearMode cellClearMode)
        {
            Core.Clear(cellClearMode);
            parentComponent.SetError(Core.ErrorNo);
        }
    }
}
