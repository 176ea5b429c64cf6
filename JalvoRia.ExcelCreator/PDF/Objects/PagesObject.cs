using System.Collections.Generic;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Page tree of a document (object 2), listing the pages in the order they were made.
    /// </summary>
    internal class PagesObject
    {
        private readonly Document document;
        private readonly List<PageObject> pages = new List<PageObject>();

        internal PagesObject(Document document)
        {
            this.document = document;
        }

        internal int Count
        {
            get { return pages.Count; }
        }

        internal List<PageObject> List
        {
            get { return pages; }
        }

        /// <summary>
        /// Adds a page at the end; it is A4 until PaperSize is set.
        /// </summary>
        internal PageObject CreatePage()
        {
            PageObject page = new PageObject(document, document.NewNumber());
            pages.Add(page);
            return page;
        }

        internal void Release()
        {
            foreach (PageObject page in pages)
            {
                page.Release();
            }
        }
    }
}
