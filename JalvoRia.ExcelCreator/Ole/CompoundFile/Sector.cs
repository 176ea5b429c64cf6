namespace JalvoRia.Ole.CompoundFile
{
    /// <summary>
    /// セクションを抽象化するための抽象クラスです。
    /// </summary>
    internal abstract class Sector : IBinaryConvertible
    {
        /// <summary>セクションサイズを保持します。</summary>
        private int size;

        /// <summary>セクション位置を保持します。</summary>
        // ReSharper disable once InconsistentNaming
        private uint location;

        /// <summary>配列要素の長さを保持します。</summary>
        private int arrayEntryLength;

        /// <summary>
        /// セクションサイズを取得または設定します。
        /// </summary>
        internal int Size
        {
            get
            {
                return size;
            }

            set
            {
                size = value;
            }
        }

        /// <summary>
        /// セクション位置を取得または設定します。
        /// </summary>
        internal uint Location
        {
            get
            {
                return location;
            }

            set
            {
                location = value;
            }
        }

        /// <summary>
        /// 配列要素の長さを取得または設定します。
        /// </summary>
        internal int ArrayEntryLength
        {
            get
            {
                return arrayEntryLength;
            }

            set
            {
                arrayEntryLength = value;
            }
        }

        /// <summary>
        /// 配列要素の数を取得します。
        /// </summary>
        internal int ArrayEntryCount
        {
            // With 512-byte sectors and 4-byte entries this gives 128; the entry length must be
            // set and nonzero before this is read.
            get
            {
                return Size / ArrayEntryLength;
            }
        }

        /// <summary>
        /// 構造体を byte 配列に変換して返却します。
        /// </summary>
        /// <returns>byte 配列に変換された構造体を返却します。</returns>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        public abstract byte[] GetBytes();

        /// <summary>
        /// byte 配列を構造体に変換して現在のインスタンスに設定します。
        /// </summary>
        /// <param name="bytes">変換元の byte 配列です。</param>
        /// <param name="index">変換を始める配列の開始位置から配列の要素までのオフセットです。</param>
        /// <param name="length">変換する長さです。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        public abstract void SetBytes(byte[] bytes, int index, int length);

        /// <summary>
        /// セクションを初期化します。
        /// </summary>
        internal abstract void Initialize();
    }
}
