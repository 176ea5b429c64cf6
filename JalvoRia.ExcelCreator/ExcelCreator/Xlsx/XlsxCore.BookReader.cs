namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// The reader calls of Document.SetViewData (PDF and image output) are XlsxCore's own public members.
    /// </summary>
    public partial class XlsxCore : IBookReader
    {
    }
}
