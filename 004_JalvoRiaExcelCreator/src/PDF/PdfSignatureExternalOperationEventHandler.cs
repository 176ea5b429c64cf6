// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
namespace JalvoRia.PDF
{
    /// <summary>
    /// Handler that signs (or time-stamps) the document data outside the PDF writer.
    /// </summary>
    public delegate void PdfSignatureExternalOperationEventHandler(object sender, PdfSignatureExternalOperationEventArgs e);
}
