/*
 * Event data for one saved PDF page. It carries the page number and total page count, both fixed
 * at construction. Stop is the only writable value; it starts false, and a handler sets it to ask
 * for PDF creation to end.
 */
using System;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// PDFPageSavedイベントのデータを含んでいます。
    /// </summary>
    public class PDFPageSavedEventArgs : EventArgs
    {
        private readonly int pageNumber;
        private readonly int totalPage;
        private bool stop;

        /// <summary>
        /// インスタンスを生成
        /// </summary>
        /// <param name="pageNumber">処理対象のページ</param>
        /// <param name="totalPage">総ページ数情報</param>
        public PDFPageSavedEventArgs(int pageNumber, int totalPage)
        {
            this.pageNumber = pageNumber;
            // Both values are stored as given, with no range check, so PageNumber may exceed
            // TotalPage if the sender passes it that way.
            this.totalPage = totalPage;
        }

        /// <summary>
        /// 処理しようとするページ。
        /// </summary>
        /// <value>処理対象のページ</value>
        public int PageNumber
        {
            get { return pageNumber; }
        }

        /// <summary>
        /// 総ページ数。
        /// </summary>
        /// <value>総ページ数情報</value>
        public int TotalPage
        {
            get { return totalPage; }
        }

        /// <summary>
        /// PDF作成処理中止を指示する。
        /// </summary>
        public bool Stop
        {
            get { return stop; }
            // Read back by the sender after the handler returns; the sender decides whether to
            // stop.
            set { stop = value; }
        }
    }
}
