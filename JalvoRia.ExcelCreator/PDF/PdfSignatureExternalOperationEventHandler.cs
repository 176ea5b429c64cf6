namespace JalvoRia.PDF
{
    /// <summary>
    /// Handler that signs (or time-stamps) the document data outside the PDF writer.
    /// </summary>
    public delegate void PdfSignatureExternalOperationEventHandler(object sender, PdfSignatureExternalOperationEventArgs e);
}
