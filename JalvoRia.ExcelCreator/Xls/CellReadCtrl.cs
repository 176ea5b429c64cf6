using JalvoRia.ExcelCreator;

namespace JalvoRia.Xls
{
    /// <summary>
    /// セル読込みの制御クラス。
    /// 結合セルの読込みと、
    /// MULRKレコードの読込みで使用します。
    /// </summary>
    internal class CellReadCtrl
    {
        /// <summary>
        /// ＭＵＬＴＲＫレコードの読込みカウンタ。
        /// </summary>
        internal int multiRKCount;
        /// <summary>
        /// 結合セルの左上の列番号
        /// </summary>
        internal int sx;
        /// <summary>
        /// 結合セルの左上の行番号
        /// </summary>
        internal int sy;
        /// <summary>
        /// 結合セルの右下の列番号
        /// </summary>
        internal int ex;

        internal int rkCount;

        /// <summary>
        /// Holds up to 256 RK entries per read; Init replaces the array, so entries from an earlier
        /// read are dropped.
        /// </summary>
        internal RKREC[] rkRec;

        public CellReadCtrl()
        {
            Init();
        }

        /// <summary>
        /// Resets the counters and merged-cell corners so one instance can be reused between
        /// records.
        /// </summary>
        internal void Init()
        {
            multiRKCount = 0;
            sx = sy = ex = 0;
            rkCount = 0;
            rkRec = new RKREC[256];
        }
    }
}
