using System.Runtime.InteropServices;

namespace JalvoRia.Ole.CompoundFile
{
    /// <summary>
    /// 複合ファイルの一部としてデータを格納する要素を表す基底クラスです。
    /// </summary>
    public class Element
    {
        /// <summary>複合ファイルを保持します。</summary>
        internal CompoundFile compoundFile;

        /// <summary>ディレクトリエントリを保持します。</summary>
        internal DirectoryEntry directoryEntry;

        /// <summary>
        /// 指定された複合ファイルとディレクトリエントリで、Element クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="compoundFile">複合ファイルです。</param>
        /// <param name="directoryEntry">ディレクトリエントリです。</param>
        internal Element(CompoundFile compoundFile, DirectoryEntry directoryEntry)
        {
            this.compoundFile = compoundFile;
            this.directoryEntry = directoryEntry;
        }

        /// <summary>
        /// この Element のために STATSTG 構造を返却します。
        /// </summary>
        /// <returns>STATSTG を返却します。</returns>
        public STATSTG Stat()
        {
            return compoundFile.Stat(directoryEntry);
        }

        /// <summary>
        /// 再帰的に Storage を複製します。
        /// </summary>
        /// <param name="element">複製したい要素です。</param>
        public void CopyTo(Element element)
        {
            // The copy runs on the destination's compound file, so both elements are expected to
            // share the same instance.
            element.compoundFile.CopyTo(directoryEntry, element.directoryEntry);
        }

        /// <summary>
        /// 変更内容を複合ファイルに保存します。
        /// </summary>
        public void Commit()
        {
            // Commit saves the whole file, not just this element; it only updates this entry's
            // modified time if it is a storage.
            compoundFile.Commit(directoryEntry);
        }
    }
}
