namespace JalvoRia.Ole.CompoundFile
{
    /// <summary>
    /// 複合ファイルの一部としてデータを格納する Stream を抽象化するための、Element クラスの子クラスです。
    /// </summary>
    public class Stream : Element
    {
        /// <summary>
        /// 指定された複合ファイルとディレクトリエントリで、Stream クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="compoundFile">複合ファイルです。</param>
        /// <param name="directoryEntry">ディレクトリエントリです。</param>
        internal Stream(CompoundFile compoundFile, DirectoryEntry directoryEntry) : base(compoundFile, directoryEntry)
        {
        }

        /// <summary>
        /// 情報の書き込みを行います。
        /// </summary>
        /// <param name="bytes">書き込むバイト配列です。</param>
        /// <param name="length">書き込むバイト数です。</param>
        /// <param name="writeLength">実際に書き込まれたバイト数です。</param>
        // ReSharper disable once InconsistentNaming
        public void Write(byte[] bytes, uint length, out uint writeLength)
        {
            // The write starts at the current position and advances it; crossing the mini-stream
            // cutoff moves the data to regular sectors.
            compoundFile.Write(directoryEntry, bytes, length, out writeLength);
        }

        /// <summary>
        /// 情報の読み込みを行います。
        /// </summary>
        /// <param name="bytes">読み込むバイト配列です。</param>
        /// <param name="length">読み込むバイト数です。</param>
        /// <param name="readLength">実際に読み込まれたバイト数です。</param>
        // ReSharper disable once InconsistentNaming
        public void Read(byte[] bytes, uint length, out uint readLength)
        {
            // Reads stop at the end of the stream; readLength is 0 at or past the end.
            compoundFile.Read(directoryEntry, bytes, length, out readLength);
        }

        /// <summary>
        /// 場所を特定し、次の Read メソッドまたは Write メソッドが起動したとき 
        /// ストリームを読み取るか、またはストリームに書き込みを行う位置にストリーム内 
        /// を移動します。
        /// </summary>
        /// <param name="offset">移動するバイト数です。</param>
        /// <param name="streamSeek">オフセットに追加された origin です。</param>
        public void Seek(long offset, StreamSeek streamSeek)
        {
            ulong newPosition;
            Seek(offset, streamSeek, out newPosition);
        }

        /// <summary>
        /// 場所を特定し、次の Read メソッドまたは Write メソッドが起動したとき 
        /// ストリームを読み取るか、またはストリームに書き込みを行う位置にストリーム内 
        /// を移動します。
        /// </summary>
        /// <param name="offset">移動するバイト数です。</param>
        /// <param name="streamSeek">オフセットに追加された origin です。</param>
        /// <param name="newPosition">新しい場所の絶対値です。</param>
        public void Seek(long offset, StreamSeek streamSeek, out ulong newPosition)
        {
            // A seek that would land before the start throws and leaves the position unchanged;
            // seeking past the end is allowed.
            compoundFile.Seek(directoryEntry, offset, streamSeek, out newPosition);
        }
    }
}
