using JalvoRia.ExcelCreator.Xlsx;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// セルの値（読み書きの受け渡し用）
    /// </summary>
    internal class XlsxCellValue
    {
        /// <summary>
        /// 値の種類
        /// </summary>
        internal XlsxCellValueType valueType = XlsxCellValueType.InitValue;

        /// <summary>
        /// セル書式番号（cellXfs のインデックス、-1 は指定なし）
        /// </summary>
        internal int xfno = -1;

        /// <summary>
        /// 文字列、計算式（FormulaS / FormulaV）、日付文字列（DateString）
        /// </summary>
        internal string s;

        /// <summary>
        /// 計算式の文字列の結果
        /// </summary>
        internal string strVal;

        /// <summary>
        /// 数値、計算式の数値の結果、エラー値
        /// </summary>
        internal double dblVal;

        internal int lVal;
        internal long i64Val;
        internal bool bVal;

        /// <summary>
        /// 数値の書き込み方法
        /// </summary>
        internal DoubleCellValueMode doubleCellValueMode;

        /// <summary>
        /// 値の要素（v）を持たないセルかどうか
        /// </summary>
        internal bool isNonValueTag;
    }
}
