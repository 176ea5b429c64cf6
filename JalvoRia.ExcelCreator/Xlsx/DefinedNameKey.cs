namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 名前の定義（definedName）の検索キー
    /// </summary>
    internal class DefinedNameKey
    {
        /// <summary>
        /// 名前（大文字小文字は区別しない）
        /// </summary>
        internal string name;

        /// <summary>
        /// シートのインデックス（-1 はブック全体）
        /// </summary>
        internal int localSheetId = -1;

        /// <summary>
        /// 見つからない時に作成するかどうか
        /// </summary>
        internal bool createMode;

        /// <summary>
        /// 作成する時の参照範囲（作成済みなら置き換える）
        /// </summary>
        internal string areas;
    }
}
