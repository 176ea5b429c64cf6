/*
 * Gives read and write access to the number format of the cell the Creator has selected, and
 * copies the core's error number into the Creator after every get and every set.
 */
namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// Pos または Cell で選んだセルの書式を設定・取得します。
    /// </summary>
    public class CellAttr
    {
        private Creator parentComponent;

        internal CellAttr(Creator parent)
        {
            this.parentComponent = parent;
        }

        /// <summary>
        /// セルの表示形式 (書式文字列) を取得・設定します。
        /// </summary>
        public string Format
        {
            get
            {
                // Fetches CoreComponent anew on each access rather than caching it, and reads
                // ErrorNo only after the Format call, whose forwarding resets the error first.
                var core = parentComponent.CoreComponent;
                var value = core.Format;
                parentComponent.SetError(core.ErrorNo);
                return value;
            }
            set
            {
                var core = parentComponent.CoreComponent;
                core.Format = value;
                parentComponent.SetError(core.ErrorNo);
            }
        }
    }
}
