namespace JalvoRia.Ole.CompoundFile
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// 複合ファイルの一部としてデータを格納する Element を抽象化するための STATSTG 構造を表すクラスです。
    /// </summary>
    public class STATSTG
    {
        /// <summary>オブジェクトのサイズを保持します。</summary>
        // ReSharper disable once InconsistentNaming
        private long cbSize;

        /// <summary>
        /// オブジェクトのサイズを取得または設定します。
        /// </summary>
        public long CbSize
        {
            // Only the size is filled in, taken from the entry's stream size.
            get
            {
                return cbSize;
            }
            
            set
            {
                cbSize = value;
            }
        }
    }
}
