using System.Drawing;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// Operation utility of HTML creation
    /// </summary>
    public class HtmlOption
    {
        /// <summary>
        /// Every option forwards to this component and none is stored here, as in PdfOption.
        /// </summary>
        private Creator parentComponent;

        public HtmlOption(Creator parent)
        {
            this.parentComponent = parent;
        }

        /// <summary>
        /// Document type
        /// </summary>
        public DocType DocType
        {
            set { this.parentComponent.DocType = value; }
        }

        /// <summary>
        /// Folder of the scripts the page refers to
        /// </summary>
        public string ScriptPath
        {
            set { this.parentComponent.ScriptPath = value; }
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            set { this.parentComponent.HtmlTitle = value; }
        }

        /// <summary>
        /// Adds a line to the head of the next HTML output.
        /// </summary>
        public void AddHeader(string header)
        {
            this.parentComponent.AddHeader(header);
        }

        /// <summary>
        /// Edit mode (2 makes the named ranges editable)
        /// </summary>
        public EditMode EditMode
        {
            set { this.parentComponent.EditMode = value; }
        }

        /// <summary>
        /// Table scale in percent
        /// </summary>
        public int TableScale
        {
            set { this.parentComponent.TableScale = value; }
        }

        /// <summary>
        /// Page zoom
        /// </summary>
        public int PageZoom
        {
            set { this.parentComponent.PageZoom = value; }
        }

        /// <summary>
        /// Table margin
        /// </summary>
        public Rectangle TableMargin
        {
            set { this.parentComponent.TableMargin = value; }
        }

        /// <summary>
        /// Date format
        /// </summary>
        public DateFormat DateFormat
        {
            set { this.parentComponent.DateFormat = value; }
        }

        /// <summary>
        /// Names of the ranges to edit
        /// </summary>
        public string[] NamedCells
        {
            set { this.parentComponent.NamedCells = value; }
        }

        /// <summary>
        /// Names of the sheets to output
        /// </summary>
        public string[] RefSheets
        {
            set { this.parentComponent.RefSheets = value; }
        }

        /// <summary>
        /// Size of the table of the last HTML output
        /// </summary>
        public Size TableSize
        {
            get { return this.parentComponent.TableSize; }
        }

        /// <summary>
        /// Whether to renew values of formulas
        /// </summary>
        public bool ReCalcValue
        {
            get { return this.parentComponent.ReCalcValue; }
            set { this.parentComponent.ReCalcValue = value; }
        }

        /// <summary>
        /// Colour of cells whose formula gives an error
        /// </summary>
        public Color ErrorFormulaCellColor
        {
            set { this.parentComponent.ErrorFormulaCellColor = value; }
        }

        /// <summary>
        /// Folder of the images the page refers to
        /// </summary>
        public string ImagePath
        {
            set { this.parentComponent.ImagePath = value; }
        }
    }
}
