namespace JalvoRia.Ole.CompoundFile
{
    /// <summary>
    /// 複合ファイルの一部としてデータを格納する Storage を抽象化するための、Storage クラスです。
    /// </summary>
    public class Storage : Element
    {
        /// <summary>
        /// 指定された複合ファイルとディレクトリエントリで、Storage クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="compoundFile">複合ファイルです。</param>
        /// <param name="directoryEntry">ディレクトリエントリです。</param>
        internal Storage(CompoundFile compoundFile, DirectoryEntry directoryEntry) : base(compoundFile, directoryEntry)
        {
        }

        /// <summary>
        /// 指定の親ディレクトリから削除したい要素を指定して要素を削除します。
        /// </summary>
        /// <param name="name">削除したい要素です。</param>
        // ReSharper disable once InconsistentNaming
        public void DestroyElement(string name)
        {
            // Removing an element also removes its whole subtree and frees its stream sectors in
            // memory; nothing is written until Commit.
            compoundFile.DestroyElement(directoryEntry, name);
        }

        /// <summary>
        /// 指定した名前のストリームオブジェクトを開きます。
        /// </summary>
        /// <param name="name">開きたいストリームの名前です。</param>
        /// <returns>存在する場合はストリームを返却します。</returns>
        public Stream OpenStream(string name)
        {
            return new Stream(compoundFile, compoundFile.OpenStream(directoryEntry, name));
        }

        /// <summary>
        /// 指定した名前でストリームオブジェクトを作成します。
        /// </summary>
        /// <param name="name">作成したいストリームの名前です。</param>
        /// <returns>作成したストリームを返却します。</returns>
        public Stream CreateStream(string name)
        {
            compoundFile.CreateStream(directoryEntry, name);
            // An existing stream with the same name is replaced, and the returned stream starts
            // empty.
            return OpenStream(name);
        }
    }
}
