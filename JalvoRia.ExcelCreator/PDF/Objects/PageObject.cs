using System.Drawing;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// One page: its paper size in points and the graphics that draw on it. The page is written
    /// (and its drawing released) once the graphics has finished.
    /// </summary>
    internal class PageObject
    {
        private readonly Document document;
        private SizeF paperSize = new SizeF(595.28f, 841.89f);
        private Drawing.Graphics graphics;

        /// <summary> Object number of the page dictionary. </summary>
        internal readonly int Number;

        internal PageObject(Document document, int number)
        {
            this.document = document;
            Number = number;
        }

        internal SizeF PaperSize
        {
            get { return paperSize; }
            set { paperSize = value; }
        }

        internal Drawing.Graphics GetGraphics()
        {
            if (graphics == null)
            {
                graphics = new Drawing.Graphics(document, this);
            }
            return graphics;
        }

        /// <summary>
        /// True once the drawing is done (ResetGraphicsState), or when nothing was drawn.
        /// </summary>
        internal bool Finished
        {
            get { return graphics == null || graphics.Finished; }
        }

        /// <summary>
        /// Writes the content stream and the page dictionary; the first page of a signed
        /// document carries the signature field.
        /// </summary>
        internal void Write(Writer writer, Document document, bool first)
        {
            int content = document.NewNumber();
            writer.WriteStream(content, "", graphics == null ? new byte[0] : graphics.GetContent(), true);
            string resources = graphics == null ? "<< /ProcSet [ /PDF ] >>" : graphics.ResourceDictionary();
            string annotations = "";
            if (first && document.SignatureAccesor.IsActive)
            {
                annotations = " /Annots [ " + document.SignatureAccesor.WidgetNumber(document) + " 0 R ]";
            }
            writer.WriteObject(Number, "<< /Type /Page /Parent 2 0 R /MediaBox [ 0 0 " + Writer.Num(paperSize.Width) + " " +
                Writer.Num(paperSize.Height) + " ] /Resources " + resources + " /Contents " + content + " 0 R" + annotations + " >>");
            Release();
        }

        internal void Release()
        {
            if (graphics != null)
            {
                graphics.Release();
            }
        }
    }
}
