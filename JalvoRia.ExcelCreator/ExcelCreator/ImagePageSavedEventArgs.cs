/*
 * Event data for one saved page image: the page number, the total page count and that page's
 * Image. All three are fixed at construction. Stop is the only value a handler can change, and it
 * starts false.
 */
using System;
using JalvoRia.Drawing;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// ImagePageSavedイベントのデータを含んでいます。
    /// </summary>
    public class ImagePageSavedEventArgs : EventArgs
    {
        private readonly int pageNumber;
        private readonly int totalPage;
        /// <summary>
        /// Default false; only a handler's write through the Stop setter changes it.
        /// </summary>
        private bool stop;
        private Image image;

        /// <summary>
        /// インスタンスを生成
        /// </summary>
        /// <param name="pageNumber">処理対象のページ</param>
        /// <param name="totalPage">総ページ数情報</param>
        /// <param name="image">イメージデータ</param>
        public ImagePageSavedEventArgs(int pageNumber, int totalPage, Image image)
        {
            this.pageNumber = pageNumber;
            this.totalPage = totalPage;
            // Stores the caller's Image reference itself, so the handler sees the same object the
            // sender passed in.
            this.image = image;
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
        /// 作成処理中止を指示する。
        /// </summary>
        public bool Stop
        {
            get { return stop; }
            // Set to true by a handler to ask for the image creation to stop; the sender reads the
            // flag back after raising the event.
            set { stop = value; }
        }

        /// <summary>
        /// イメージデータ。
        /// </summary>
        /// <value>PageNumberで表されるページのイメージ情報</value>
        public Image Image
        {
            // Gives the image of the page named by PageNumber.
            get { return image; }
        }
    }
}
