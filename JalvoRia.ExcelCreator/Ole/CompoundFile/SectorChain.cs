namespace JalvoRia.Ole.CompoundFile
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// セクションチェインを抽象化するための構造体を表すクラスです。
    /// </summary>
    /// <typeparam name="T">セクションの型です。</typeparam>
    internal class SectorChain<T> : Collection<T> where T : Sector
    {
        /// <summary>
        /// コレクションの末尾にオブジェクトの範囲を追加します。
        /// </summary>
        /// <param name="collection">コレクションの末尾に挿入する要素の範囲です。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal void AddRange(IEnumerable<T> collection)
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }

        /// <summary>
        /// セクションサイズを取得します。
        /// </summary>
        internal int SectorSize
        {
            // Reading this on an empty chain throws, because it uses the first sector as
            // representative of all.
            get
            {
                return this[0].Size;
            }
        }

        /// <summary>
        /// 配列要素の長さを取得します。
        /// </summary>
        internal int ArrayEntryLength
        {
            get
            {
                return this[0].ArrayEntryLength;
            }
        }

        /// <summary>
        /// 配列要素の数を取得します。
        /// </summary>
        // ReSharper disable once InconsistentNaming
        internal int ArrayEntryCount
        {
            get
            {
                return this[0].ArrayEntryCount;
            }
        }
    }
}
