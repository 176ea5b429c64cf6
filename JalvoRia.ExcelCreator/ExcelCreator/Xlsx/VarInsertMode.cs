namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// 変数セルに値を書き込んだ際の再計算の動作（XlsxBookData.SetInsertMode に数値で渡す）
    /// </summary>
    public enum VarInsertMode
    {
        /// <summary>再計算しない</summary>
        None = 0,
        /// <summary>再計算する</summary>
        ReCalc = 1
    }
}
