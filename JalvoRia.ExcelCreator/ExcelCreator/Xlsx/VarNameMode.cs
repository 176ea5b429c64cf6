namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// 変数名の設定モード
    /// </summary>
    public enum VarNameMode
    {
        /// <summary>既定のモード</summary>
        Create = 0,
        /// <summary>CreateBook でキーワードと挿入モードを使うモード</summary>
        Func,
        /// <summary>OpenBook でキーワードと挿入モードを使うモード</summary>
        UpDn
    }
}
