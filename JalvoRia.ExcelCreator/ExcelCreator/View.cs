using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using JalvoRia.Drawing;
using JalvoRia.Drawing.Drawing2D;
using JalvoRia.Drawing.Imaging;
using JalvoRia.ExcelCreator;
using JalvoRia.PDF.Font;

using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using SizeF = System.Drawing.SizeF;
using Color = System.Drawing.Color;

namespace JalvoRia.ExcelCreator
{
public class View
{
    /// <summary>
    /// Source of the sheet data. The drawing passes seek into it by each cell record's position and
    /// read an attribute index, a text flag and text runs from there.
    /// </summary>
    private Document document;
    /// <summary>
    /// Index, within the current sheet's pageRect list, of the page to lay out and draw. Every pass
    /// clamps it to the last page when it is too large. SavePage and SaveImagePage step it through
    /// a sheet and put the old value back afterwards.
    /// </summary>
    private int nowPage;
    /// <summary>
    /// Page number last passed to OnPaint or OnPrint. The export methods save it in saveCurrentPage
    /// and write it back when they finish.
    /// </summary>
    private int currentPage;
    /// <summary>
    /// Total page count. MakeItem adds one for each page it keeps, OnPaint and OnPrint overwrite
    /// it, and the export page loops set it to their own total while they run.
    /// </summary>
    private int allPage;
    /// <summary>
    /// Snapshots of nowPage and currentPage taken at the start of an export and written back at its
    /// end, so the view returns to the page it showed before.
    /// </summary>
    private int savePage;
    private int saveCurrentPage;
    /// <summary>
    /// The device's unprintable border in pixels. Width and Height hold the right and bottom
    /// borders rather than a size, which is why MakeItem compares them with the right and bottom
    /// margins.
    /// </summary>
    private Rectangle invalidArea;
    /// <summary>
    /// Set only for the duration of OnPrint. While it is set, CalcRect shifts the layout by the
    /// unprintable border, DrawHeaderFooter uses unzoomed device coordinates, and DrawShape and
    /// DrawCanvasImage draw nothing until layout has run.
    /// </summary>
    private bool isPrinting;
    /// <summary>
    /// When true, the footer clip in DrawHeaderFooter is extended downwards.
    /// </summary>
    private bool isSaveSvg;
    private ErrorNo errorNo;
    /// <summary>
    /// Holds the handle wrapper of the last metafile closed by CloseEnhMetafile, so
    /// DeleteEnhMetafile can dispose it before the next one replaces it.
    /// </summary>
    private Henhmetafile metafile;
    private ImageType imageType;
    /// <summary>
    /// Font name and size whose metrics are currently cached in charWidth, charHeight, fontRatio
    /// and heightRatio. MakeItem measures again only when a sheet's default font differs from this
    /// pair, and SetDpi clears both to force that.
    /// </summary>
    private string defFontName;
    private double defFontPoint;
    /// <summary>
    /// Measured width and height of one digit of the default font in layout pixels. charWidth sizes
    /// every column in MakeItem and is handed to draw as its character width.
    /// </summary>
    private int charWidth;
    private int charHeight;
    /// <summary>
    /// When set, MakeItem does not start a new page because content is too wide or too tall. It
    /// breaks only at manual breaks and at the print area end, then shrinks the cells of each page
    /// band to fit the printable size.
    /// </summary>
    private bool overFit;
    private int showReportFrame;
    /// <summary>
    /// True only after a SavePdf call that ended with ErrorNo.OK. Each SavePdf call clears it
    /// first.
    /// </summary>
    private bool isPdfSaved;

    /// <summary>
    /// Fields start at 100% zoom, 960 dpi, a 32767-pixel view and unit ratios; the setters and
    /// SetDpi adjust them before layout.
    /// </summary>
    public View()
    {
    }

    /// <summary>
    /// Setting the document also hands it to draw together with its Excel file type, so the value
    /// must not be null: its ExcelFileType is read straight away. DrawShape reads shape anchors
    /// differently depending on that file type.
    /// </summary>
    public Document Document
    {
        set
        {
            this.document = value;
            draw.Document = value;
            draw.ExcelFileType = document.ExcelFileType;
        }
    }


    /// <summary>
    /// Visible window size. OnPaint uses its width and height for the repaint rectangle; until set
    /// it is a 32767-pixel square.
    /// </summary>
    public Rectangle ViewBounds
    {
        set { viewBounds = value; }
    }

    /// <summary>
    /// Selects the page within the current sheet's page list. A value past the last page draws the
    /// last page, because every pass clamps nowPage to pageRect.Count - 1.
    /// </summary>
    public int ViewPage
    {
        set { nowPage = value; }
    }

    /// <summary>
    /// Read only by MakeItem, so a change takes effect at the next layout; pages already split keep
    /// their ranges and cell sizes.
    /// </summary>
    public bool OverFit
    {
        set { overFit = value; }
    }

    public int ShowReportFrame
    {
        get { return showReportFrame; }
        set { showReportFrame = value; }
    }

    /// <summary>
    /// PageZoom is DPI-based (96 at 100%). Zoom combines the view zoom with the scale as a
    /// percentage.
    /// </summary>
    public void SetZoom(int viewZoom, int viewScale)
    {
        // Example: viewZoom 200 and viewScale 50 give PageZoom 48.0 and draw.Zoom 100. The zoom
        // field keeps only the view zoom, because cell sizes from MakeItem already include the
        // sheet scale, and the draw passes multiply layout pixels by zoom / 100 alone.
        zoom = viewZoom;
        draw.PageZoom = 96.0 * viewScale / 100.0;
        draw.Zoom = zoom * viewScale / 100;
    }

    /// <summary>
    /// Must be set before MakeItem for its margin clamps to use it, and before OnPrint so the print
    /// clip and the offset in CalcRect match the printer.
    /// </summary>
    public Rectangle InvalidArea
    {
        set { invalidArea = value; }
    }

    /// <summary>
    /// Setting true makes the next CalcRect lay the page out again; CalcRect clears it once layout
    /// has run.
    /// </summary>
    public bool ReCalc
    {
        set { reCalc = value; }
    }

    /// <summary>
    /// Extra shift added to the scroll position in OnPaint to form the window origin.
    /// </summary>
    public Point Offset
    {
        set { drawOffset = value; }
    }

    /// <summary>
    /// Replaces draw's target directly. OnPaint and the export paths also set draw's target
    /// themselves for each page they draw.
    /// </summary>
    public ViewGraphics ViewGraphics
    {
        set { draw.ViewGraphics = value; }
    }

    /// <summary>
    /// Comes from draw, which receives the measured charWidth through SetDefaultFont during
    /// MakeItem; it is 0 after SetDpi until the next MakeItem.
    /// </summary>
    public int CharWidth
    {
        get { return draw.CharWidth; }
    }

    public bool IsPdfSaved
    {
        get { return isPdfSaved; }
    }


    /// <summary>
    /// Changing the DPI clears the cached font metrics, so the next MakeItem measures again.
    /// </summary>
    public void SetDpi(int x, int y)
    {
        // draw gets the new resolution first. The cached metrics below are then invalidated,
        // because GetCharSize and every pixel conversion in MakeItem depend on dpiX and dpiY.
        draw.SetDpi(x, y);
        dpiX = x;
        dpiY = y;
        charWidth = 0;
        defFontName = "";
        defFontPoint = 0;
        charHeight = 0;
    }

    /// <summary>
    /// Forwards a sheet's default font to draw. MakeItem calls this with the measured charWidth as
    /// width, and that value is what the CharWidth property later returns.
    /// </summary>
    public void SetDefaultFont(string fontName,
                               double fontPoint,
                               int fontStyle,
                               int underLine,
                               int width)
    {
        draw.SetDefaultFont(
            fontName,
            fontPoint,
            fontStyle,
            underLine,
            width);
    }

    /// <summary>
    /// Paints the page selected through ViewPage onto a window. cx and cy are the scroll position;
    /// current and all are the page number and total shown by header and footer fields.
    /// </summary>
    public void OnPaint(ViewGraphics g,
                        ViewData viewData,
                        int cx,
                        int cy,
                        int current,
                        int all)
    {
        currentPage = current;
        allPage = all;
        // The window origin is the scroll position plus the draw offset. The previous origin is
        // restored after painting so that other callers see the original state.
        windowOrg.X = drawOffset.X + cx;
        windowOrg.Y = drawOffset.Y + cy;
        // draw's current offset is kept so it can be put back once painting is done.
        Point defWindOrg = draw.Offset;

        draw.Offset = new Point(windowOrg.X, windowOrg.Y);

        // Pixel page units make layout pixels and device pixels the same unit before anything is
        // drawn.
        g.Graphics.PageUnit = GraphicsUnit.Pixel;
        draw.ViewGraphics = g;

        // The repaint rectangle is the view size placed at minus the window origin, so it covers
        // exactly the part of the page visible at this scroll position.
        Rectangle rcPaint = new Rectangle(
            -(drawOffset.X + cx),
            -(drawOffset.Y + cy),
            viewBounds.Width,
            viewBounds.Height);

        // Headers and footers are drawn before the clip below is applied, so the margin clip does
        // not cut them off.
        DrawHeaderFooter(viewData, rcPaint, current, all);

        // The clip covers the printable area widened by 16 units at 100%, scaled by zoom, so that
        // borders on the margin are not clipped. It is built as left/top/right/bottom and then
        // converted to a size.
        Rectangle rc = new Rectangle(
            (int)Tools.Round5(viewData.marginArea.X * zoom, 100) - (int)Tools.Round5(16 * zoom, 100),
            (int)Tools.Round5(viewData.marginArea.Y * zoom, 100) - (int)Tools.Round5(16 * zoom, 100),
            (int)Tools.Round5((viewData.paperWidth - viewData.marginArea.Width) * zoom, 100) + (int)Tools.Round5(16 * zoom, 100),
            (int)Tools.Round5((viewData.paperHeight - viewData.marginArea.Height) * zoom, 100) + (int)Tools.Round5(16 * zoom, 100));
        // Example at zoom 100 with every margin 189 on a 2000-pixel-wide page: left is 189 - 16 =
        // 173 and right is 2000 - 189 + 16 = 1827, so Width becomes 1827 - 173 = 1654.
        rc.Width -= rc.X;
        rc.Height -= rc.Y;
        // The clip replaces any clip already set on the graphics and is removed again right after
        // drawing.
        Region region = new Region(rc);
        g.Graphics.SetClip(region,
            CombineMode.Replace);

        // ShowReportFrame uses bit 1 to hide cell frames on screen and bit 2 to hide them in
        // print: values 2 or 3 suppress fills and grid patterns here, and values 1 or 3 in
        // OnPrint.
        OnDraw(g, viewData, rcPaint, showReportFrame == 2 || showReportFrame == 3 ? false : true);

        // The clip is removed and draw's offset restored so later painting by the caller starts
        // from its own state.
        g.Graphics.ResetClip();

        draw.Offset = defWindOrg;
    }

    /// <summary>
    /// Prints one page through g at device coordinates. current and all are passed to header and
    /// footer page fields.
    /// </summary>
    public void OnPrint(ViewGraphics g,
                        ViewData viewData,
                        int current,
                        int all)
    {
        currentPage = current;
        allPage = all;
        isPrinting = true;

        // When reCalc is set, layout runs here with isPrinting set, so the printer shift in
        // CalcRect applies. It clears reCalc, so the CalcRect at the start of OnDraw does nothing
        // further.
        CalcRect(viewData, true);

        // A 32767-pixel square repaint rectangle makes every intersection test pass, so the whole
        // page is drawn.
        Rectangle rcPaint = new Rectangle(0, 0, 32767, 32767);

        DrawHeaderFooter(viewData, rcPaint, current, all);

        // About one millimetre in device pixels (dpi / 25.4), added to the clip so edge lines on
        // the right and bottom margins are not cut off.
        int maxClipWidthInvald = Tools.Round5(1.0 / (25.4 / dpiX), 1);
        int maxClipHeightInvald = Tools.Round5(1.0 / (25.4 / dpiY), 1);

        // The clip is the printable area in device coordinates: the left and top margins less the
        // unprintable border, then a size of paper minus both margins, widened by the allowance
        // above.
        Region region = new Region(new Rectangle(
            viewData.marginArea.X - invalidArea.X,
            viewData.marginArea.Y - invalidArea.Y,
            viewData.paperWidth - viewData.marginArea.X - viewData.marginArea.Width + maxClipWidthInvald,
            viewData.paperHeight - viewData.marginArea.Y - viewData.marginArea.Height + maxClipHeightInvald));

        g.Graphics.SetClip(region, CombineMode.Replace);

        OnDraw(g, viewData, rcPaint, showReportFrame == 1 || showReportFrame == 3 ? false : true);

        g.Graphics.ResetClip();
        isPrinting = false;
        // The next OnPaint lays the page out again without the printer shift applied during this
        // call.
        reCalc = true;
    }

    /// <summary>
    /// Lays out the page and measures a centering offset without drawing. CalcRect2 runs first so
    /// cellData.end holds positions for MetaDraw's passes, and MetaDraw and its fallback both leave
    /// reCalc set, so the next CalcRect lays the cells out again with the new offset.
    /// </summary>
    public void CalcDraw(ViewData viewData)
    {
        CalcRect2(viewData);
        try
        {
            MetaDraw(viewData);
        }
        catch
        {
            CalculatePageCenter(viewData);
        }
    }

    /// <summary>
    /// Writes all visible, non-empty sheets to one PDF. It returns PDF_ABORT if a page handler
    /// stops, and PDF_STREAM_READY if closing the writer throws. View state (page, zoom, origin) is
    /// restored in both cases. Printing-mode flags are cleared, and reCalc is set so the screen
    /// view lays out again.
    /// </summary>
    public ErrorNo SavePdf(Stream stream, int fileCount)
    {
        // Cleared first so that a failed or aborted export never reports a saved file.
        isPdfSaved = false;
        ErrorNo errorNo = ErrorNo.OK;
        // Page, page number and window origin are saved here and restored after all pages are
        // written, because SavePage changes nowPage, allPage and zoom while it runs.
        savePage = nowPage;
        saveCurrentPage = currentPage;
        saveWindowOrg = windowOrg;
        Hdc hdc = null;
        // Measurement graphics handed to every page's ViewGraphics alongside the PDF graphics; it
        // is disposed at the end together with its device context or bitmap.
        Graphics displayMetafileGraphics = null;
        Bitmap bmp = null;
        // Uses a device context for metafile measurement when one is available, otherwise a
        // 100x100 bitmap. Both are released at the end.
        if (Hdc.IsValid)
        {
            hdc = new Hdc("");
            displayMetafileGraphics = Graphics.FromHdc(hdc.HDC);
        }
        else
        {
            bmp = new Bitmap(100, 100);
            displayMetafileGraphics = Graphics.FromImage(bmp);
        }


        // Collects the pages that SavePage creates; the writer made below streams it out to the
        // caller's stream.
        JalvoRia.PDF.Document pdfDocument = new JalvoRia.PDF.Document();

        pdfDocument.SignatureAccesor.CreateFileWithoutSignature = document.PdfCreateFileWithoutSignature;

        // Signature setup. An external signing handler replaces the certificate data, and an
        // external timestamp handler replaces the timestamp URL settings.
        if (PdfSignature.IsAction(document.PdfSignature, PdfSignatureExternalOperation))
        {
            ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).Capacity = document.PdfSignature.Capacity;
            // With an external signing handler set, signing is routed to
            // Document_PdfSignatureExternalOperation and no certificate data from the document is
            // given to the PDF library.
            if (PdfSignatureExternalOperation != null)
            {
                pdfDocument.SignatureAccesor.SetSignatureExternalOperation(
                                   new PDF.PdfSignatureExternalOperationEventHandler(
                                   Document_PdfSignatureExternalOperation));
            }
            else
            {
                // Without a handler, the certificate data, its password and the Windows
                // certificate setting from the document are given to the library.
                pdfDocument.SignatureAccesor.Signature.SetCertificateData(document.PdfSignature.CertificateData);
                pdfDocument.SignatureAccesor.Signature.SetCertificatePassword(document.PdfSignature.CertificatePassword);
                pdfDocument.SignatureAccesor.Signature.SetWindowsCertificate(document.PdfSignature.WindowsCertificate);
            }
            ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetContactInfo(document.PdfSignature.Contact);
            // Contact, date, reason and location are set for both signing routes.
            pdfDocument.SignatureAccesor.Signature.SetDate(document.PdfSignature.Date);
            ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetReason(document.PdfSignature.Reason);
            ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetLocation(document.PdfSignature.Location);

            // The timestamp route is chosen independently of the signing route: a handler first,
            // otherwise a URL with its user and password, otherwise no timestamp.
            if (PdfSignatureTimeStampExternalOperation != null)
            {
                pdfDocument.SignatureAccesor.SetSignatureTimeStampExternalOperation(
                                              new PDF.PdfSignatureExternalOperationEventHandler(
                                              Document_PdfSignatureTimeStampExternalOperation));
            }
            else if (!string.IsNullOrEmpty(document.PdfSignature.TimeStampUrl))
            {
                ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetTimeStampUrl(document.PdfSignature.TimeStampUrl);
                ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetTimeStampUser(document.PdfSignature.TimeStampUser);
                ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetTimeStampPassword(document.PdfSignature.TimeStampPassword);
            }
        }

        // The writer is bound to the caller's stream before any page exists. SavePage flushes it
        // every 100 pages, and Close below finishes the file.
        JalvoRia.PDF.Writer pdfWriter = new JalvoRia.PDF.Writer(pdfDocument, stream);

        // Either password enables encryption. Version is raised to 1.4 together with the
        // encryption settings.
        if (!string.IsNullOrEmpty(document.PdfOwnerPassword) ||
            !string.IsNullOrEmpty(document.PdfUserPassword))
        {
            // The passwords, encryption type and permissions are all assigned before MakeKey runs.
            pdfDocument.Encrypt = new JalvoRia.PDF.Objects.EncryptObject();
            pdfDocument.Encrypt.OwnerPassword = document.PdfOwnerPassword;
            pdfDocument.Encrypt.UserPassword = document.PdfUserPassword;
            pdfDocument.Encrypt.PDFEncryptionType = document.PdfEncryptionType;
            pdfDocument.Encrypt.PDFPermit = document.PdfPermit;
            pdfDocument.Encrypt.MakeKey();
            pdfDocument.Version = "1.4";
        }

        // Document information fields are copied exactly as the document holds them, null or empty
        // values included.
        pdfDocument.Info.Title = document.PdfTitle;
        pdfDocument.Info.Author = document.PdfAuthor;
        pdfDocument.Info.Subject = document.PdfSubject;
        pdfDocument.Info.Creator = document.PdfApplication;
        pdfDocument.Info.Producer = document.PdfProducer;

        // A null or empty embed-font list leaves the resources' own setting untouched.
        if (document.PdfEmbedFonts != null && document.PdfEmbedFonts.Length > 0)
        {
            pdfDocument.Resources.EmbedFonts = document.PdfEmbedFonts;
        }
        // EUDC file paths are passed through as they are, null included.
        pdfDocument.EUDCFiles = document.PdfEUDCFiles;

        int i;
        int maxPageCount = 0;
        // The total page count is used for page numbering in headers and in progress events. It
        // must skip the same sheets that SavePage skips, or "page N of M" will not match.
        for (i = 0; i < fileCount; ++i)
        {
            ViewData viewData = (ViewData)document.ViewData[i];
            if (viewData.dataCount == 0 && viewData.shapeCount == 0)
            {
                continue;
            }
            if (!viewData.isVisible)
            {
                continue;
            }
            maxPageCount += viewData.pageRectCount;
        }

        // PDF page numbers start at 1. Each SavePage call returns the number after the last page
        // it wrote, so numbering runs on across sheets.
        int page = 1;

        bool stop = false;
        for (i = 0; i < fileCount; ++i)
        {
            page = SavePage((Graphics)displayMetafileGraphics, pdfDocument, i, page, maxPageCount, pdfWriter, ref stop);
            // A stop from a page handler ends the export at once; the pages already created stay
            // in the document and are still written by Close.
            if (stop)
            {
                break;
            }
        }

        // A document with no drawable pages still gets one blank page sized from the first sheet's
        // paper, so the output is a valid PDF.
        if (!stop && pdfDocument.Pages.Count == 0)
        {
            // save blank pdf file
            SaveBlankPage(pdfDocument, pdfWriter);
        }

        // Closing writes out the file. An exception here becomes PDF_STREAM_READY instead of
        // reaching the caller.
        try
        {
            pdfWriter.Close();
        }
        catch
        {
            errorNo = ErrorNo.PDF_STREAM_READY;
        }

        // Checked after Close, so an abort replaces a stream error as the returned code.
        if (stop)
            errorNo = ErrorNo.PDF_ABORT;

        if (errorNo == ErrorNo.OK)
            isPdfSaved = true;

        // saveZoom holds the view zoom that SavePage stored before forcing 100%.
        nowPage = savePage;
        currentPage = saveCurrentPage;
        zoom = saveZoom;
        isPrinting = false;
        reCalc = true;
        windowOrg = saveWindowOrg;
        // The measurement graphics and whichever of the device context or bitmap was created are
        // released, then the PDF document.
        displayMetafileGraphics.Dispose();
        if (hdc != null)
        {
            hdc.Release();
            hdc.Dispose();
        }
        if (bmp != null)
        {
            bmp.Dispose();
            bmp = null;
        }
        pdfDocument.Dispose();

        return errorNo;
    }

    /// <summary>
    /// Exports a single sheet (page) as PDF. Unlike SavePdf, it always uses a device context and
    /// sets no encryption.
    /// </summary>
    public ErrorNo SavePDF2(Stream stream, int fileCount, int page)
    {
        ErrorNo errorNo = ErrorNo.OK;
        // View state is saved and later restored as in SavePdf.
        savePage = nowPage;
        saveCurrentPage = currentPage;
        saveWindowOrg = windowOrg;
        // Device context and measurement graphics for the page renderer; unlike SavePdf there is
        // no bitmap fallback on this path.
        Hdc hdc = new Hdc("");
        Graphics displayMetafileGraphics = Graphics.FromHdc(hdc.HDC);
        JalvoRia.PDF.Document pdfDocument = new JalvoRia.PDF.Document();

        pdfDocument.SignatureAccesor.CreateFileWithoutSignature = document.PdfCreateFileWithoutSignature;

        if (PdfSignature.IsAction(document.PdfSignature, PdfSignatureExternalOperation))
        {
            ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).Capacity = document.PdfSignature.Capacity;
            if (PdfSignatureExternalOperation != null)
            {
                pdfDocument.SignatureAccesor.SetSignatureExternalOperation(
                                   new PDF.PdfSignatureExternalOperationEventHandler(
                                   Document_PdfSignatureExternalOperation));
            }
            else
            {
                pdfDocument.SignatureAccesor.Signature.SetCertificateData(document.PdfSignature.CertificateData);
                pdfDocument.SignatureAccesor.Signature.SetCertificatePassword(document.PdfSignature.CertificatePassword);
                pdfDocument.SignatureAccesor.Signature.SetWindowsCertificate(document.PdfSignature.WindowsCertificate);
            }
            ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetContactInfo(document.PdfSignature.Contact);
            pdfDocument.SignatureAccesor.Signature.SetDate(document.PdfSignature.Date);
            ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetReason(document.PdfSignature.Reason);
            ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetLocation(document.PdfSignature.Location);

            if (PdfSignatureTimeStampExternalOperation != null)
            {
                pdfDocument.SignatureAccesor.SetSignatureTimeStampExternalOperation(
                                              new PDF.PdfSignatureExternalOperationEventHandler(
                                              Document_PdfSignatureTimeStampExternalOperation));
            }
            else if (!string.IsNullOrEmpty(document.PdfSignature.TimeStampUrl))
            {
                ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetTimeStampUrl(document.PdfSignature.TimeStampUrl);
                ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetTimeStampUser(document.PdfSignature.TimeStampUser);
                ((JalvoRia.PDF.Objects.SigDicObject)pdfDocument.SignatureAccesor.Signature).SetTimeStampPassword(document.PdfSignature.TimeStampPassword);
            }
        }

        JalvoRia.PDF.Writer pdfWriter = new JalvoRia.PDF.Writer(pdfDocument, stream);

        pdfDocument.Info.Title = document.PdfTitle;
        pdfDocument.Info.Author = document.PdfAuthor;
        pdfDocument.Info.Subject = document.PdfSubject;
        pdfDocument.Info.Creator = document.PdfApplication;
        pdfDocument.Info.Producer = document.PdfProducer;

        if (document.PdfEmbedFonts != null && document.PdfEmbedFonts.Length > 0)
        {
            pdfDocument.Resources.EmbedFonts = document.PdfEmbedFonts;
        }

        int i;
        int maxPageCount = 0;
        // The loop runs at most once, and it reads the sheet given by page rather than by i.
        for (i = 0; i < fileCount && i < 1; ++i)
        {
            ViewData viewData = (ViewData)document.ViewData[page];
            // On that single pass i is 0, so the sheet's page count is always added to the total.
            if ((i == 0) || !(viewData.dataCount == 0 && viewData.shapeCount == 0) || viewData.isVisible)
            {
                maxPageCount += viewData.pageRectCount;
            }
        }

        // Output page numbering starts at 1, as in SavePdf.
        int pdfPage = 1;

        bool stop = false;
        for (i = 0; i < fileCount && i < 1; ++i)
        {
            // Writes every page of the one sheet given by page.
            pdfPage = SavePage((Graphics)displayMetafileGraphics, pdfDocument, page, pdfPage, maxPageCount, pdfWriter, ref stop);
            if (stop)
            {
                break;
            }
        }
        try
        {
            pdfWriter.Close();
        }
        catch
        {
            errorNo = ErrorNo.PDF_STREAM_READY;
        }
        // As in SavePdf, an abort replaces a close error as the returned code.
        if (stop)
        {
            errorNo = ErrorNo.PDF_ABORT;
        }
        // Page, page number, zoom and origin are restored as in SavePdf, and reCalc is set for the
        // next screen layout.
        nowPage = savePage;
        currentPage = saveCurrentPage;
        zoom = saveZoom;
        isPrinting = false;
        reCalc = true;
        windowOrg = saveWindowOrg;
        displayMetafileGraphics.Dispose();
        hdc.Release();
        pdfDocument.Dispose();

        return errorNo;
    }

    /// <summary>
    /// Renders each visible page to a bitmap and hands it to ImagePageSaved. PDF_ABORT is also used
    /// when a handler stops.
    /// </summary>
    public ErrorNo SaveImage(int fileCount)
    {
        ErrorNo errorNo = ErrorNo.OK;
        // View state is saved here because SaveImagePage changes nowPage, allPage and zoom for
        // each sheet.
        savePage = nowPage;
        saveCurrentPage = currentPage;
        saveWindowOrg = windowOrg;

        int i;
        int maxPageCount = 0;
        // Counts the same pages SaveImagePage renders, skipping empty and hidden sheets, so the
        // totals in the page events match.
        for (i = 0; i < fileCount; ++i)
        {
            ViewData viewData = (ViewData)document.ViewData[i];
            if (viewData.dataCount == 0 && viewData.shapeCount == 0)
            {
                continue;
            }
            if (!viewData.isVisible)
            {
                continue;
            }
            maxPageCount += viewData.pageRectCount;
        }

        int page = 1;

        bool stop = false;
        for (i = 0; i < fileCount; ++i)
        {
            // Returns the number after the last page it rendered, so numbering runs on across
            // sheets.
            page = SaveImagePage(i, page, maxPageCount, ref stop);
            if (stop)
            {
                break;
            }
        }

        // A stop requested through ImagePageSaved is reported with the code SavePdf uses for an
        // abort.
        if (stop)
            errorNo = ErrorNo.PDF_ABORT;

        nowPage = savePage;
        currentPage = saveCurrentPage;
        zoom = saveZoom;
        isPrinting = false;
        reCalc = true;
        windowOrg = saveWindowOrg;

        return errorNo;
    }

    /// <summary>
    /// Lays out one sheet at the current DPI: measures the default font, converts paper, margins,
    /// column widths and row heights to pixels, splits the print areas into pages and appends their
    /// inclusive cell ranges to vd.pageRect and, with print titles on, to vd.pagePrintTitle.
    /// Nothing is cleared first, so page indexes continue from vd.pageRectCount. pageArray may be
    /// null; otherwise it gets one entry per kept page. SetDpi and InvalidArea must be set before
    /// the call.
    /// </summary>
    public int MakeItem(ViewData vd, int sheetNo, ref List<PageData> pageArray)
    {
        // SBHeight is a font height at 300 dpi rescaled to the current vertical DPI.
        int SBHeight = ExTools.GetFontHeight(((int)(vd.defFontPoint * 10)));
        // Example: a height of 60 at 300 dpi becomes 60 * 960 / 300 = 192 at 960 dpi.
        SBHeight = SBHeight * dpiY / 300;
        int cxString, i, j;
        double ycW;
        int start_x, start_y;
        // Character metrics are cached per font name and size; they are recomputed only when the
        // sheet's default font differs from the last one.
        if (defFontName != vd.defFontName || defFontPoint != vd.defFontPoint)
        {
            // Stays -1 unless GetDefaultRowHeight measures through the font's own metrics rather
            // than GDI; only then does its ratio replace the one returned by GetCharSize.
            double fontRatioViewFont = -1;
            defaultRowHeight = GetDefaultRowHeight(vd.defFontName, vd.defFontPoint, ref fontRatioViewFont);
            fontRatio = GetCharSize(
                            vd.defFontName,
                            vd.defFontPoint,
                            ref charWidth,
                            ref charHeight);
            if (fontRatioViewFont != -1)
                fontRatio = fontRatioViewFont;
            // Ratio of the measured character height plus a DPI-dependent gap to the default row
            // height converted from points to pixels. Row heights in heightOrg, stored in
            // hundredths of a point, are multiplied by it when the metric ratio is 1.
            heightRatio = ((double)charHeight + fontRatio * ((int)(0.014 * (double)dpiY + 2))) / (defaultRowHeight * (double)dpiY / 72);
            // The cache key is updated only after all the metrics above have been recomputed.
            defFontName = vd.defFontName;
            defFontPoint = vd.defFontPoint;
        }

        // Called on every run, so draw uses this sheet's font even when the metrics came from the
        // cache.
        SetDefaultFont(
            vd.defFontName,
            vd.defFontPoint,
            vd.defFontStyle,
            vd.defFontULine,
            charWidth);

        if (vd.orientation != PaperOrientation.Landscape)
        {
            // paperInfo is in tenths of a millimetre. Multiplying by dpi/254 gives pixels.
            // Example: 2100 * 960 / 254 = 7937 px across an A4 width.
            vd.paperWidth = vd.paperInfo.Width * dpiX / 254;
            vd.paperHeight = vd.paperInfo.Height * dpiY / 254;
        }
        else
        {
            // The axes use the opposite DPI for landscape before the swap below. Width and height
            // end up exchanged, with each converted by the DPI of the axis it lands on.
            vd.paperWidth = vd.paperInfo.Width * dpiY / 254;
            vd.paperHeight = vd.paperInfo.Height * dpiX / 254;
        }

        // Example: A4 landscape at 960 dpi gives 2100 * 960 / 254 = 7937 and 2970 * 960 / 254 =
        // 11225, swapped here to a width of 11225 and a height of 7937.
        if (vd.orientation == PaperOrientation.Landscape)
        {
            int hw = vd.paperWidth;
            vd.paperWidth = vd.paperHeight;
            vd.paperHeight = hw;
        }

        // Header and footer distances are in tenths of a millimetre. Example: 130 at 960 dpi gives
        // 124800 / 254 = 491 pixels.
        vd.headerMargin = (int)(vd.headerOrg * dpiY / 254);
        vd.footerMargin = (int)(vd.footerOrg * dpiY / 254);
        // marginOrg is in millimetres; *10 turns it into tenths of a millimetre for the same
        // dpi/254 conversion. Width and Height hold the right and bottom margins, not a size.
        vd.marginArea = new Rectangle(
            vd.marginOrg.X * 10 * dpiX / 254,
            vd.marginOrg.Y * 10 * dpiY / 254,
            vd.marginOrg.Width * 10 * dpiX / 254,
            vd.marginOrg.Height * 10 * dpiY / 254);

        // No margin, header or footer may be smaller than the device's unprintable border in
        // invalidArea, so content is never placed where the printer cannot reach.
        if (vd.marginArea.X < invalidArea.X)
        {
            // Example: a 5 mm left margin is 5 * 10 * 960 / 254 = 188 pixels at 960 dpi; with a
            // 200-pixel unprintable border it becomes 200.
            vd.marginArea.X = invalidArea.X;
        }
        if (vd.marginArea.Y < invalidArea.Y)
        {
            vd.marginArea.Y = invalidArea.Y;
        }
        if (vd.marginArea.Width < invalidArea.Width)
        {
            vd.marginArea.Width = invalidArea.Width;
        }
        if (vd.marginArea.Height < invalidArea.Height)
        {
            vd.marginArea.Height = invalidArea.Height;
        }
        if (vd.headerMargin < invalidArea.Y)
        {
            vd.headerMargin = invalidArea.Y;
        }
        if (vd.footerMargin < invalidArea.Height)
        {
            vd.footerMargin = invalidArea.Height;
        }

        int widthOrgLength = vd.widthOrg.Length;
        int heightOrgLength = vd.heightOrg.Length;
        // Fresh arrays on every call, so a second MakeItem replaces earlier sizes, including any
        // shrinking done for overFit.
        vd.cellWidth = new int[widthOrgLength];
        vd.cellHeight = new int[heightOrgLength];
        // ycRemainder carries the fractional pixels lost to truncation from row to row across the
        // whole sheet.
        double ycRemainder = 0;
        double ycW2 = 0;
        for (i = 0; i < (int)widthOrgLength; i++)
        {
            // widthOrg is in 1/256 character units; multiplying by the measured character width
            // and dividing by 256 gives pixels before the sheet scale. Example: 2560 * 8 / 256 =
            // 80 px, then 60 px at scale 75.
            vd.cellWidth[i] =
                Tools.Round5((double)(vd.widthOrg[i] * charWidth), 256) * vd.scale / 100;
        }
        for (i = 0; i < (int)heightOrgLength; i++)
        {
            ycW = (double)(vd.heightOrg[i] / 100.0);
            // Two height models: the point-based one uses heightRatio; otherwise SBHeight is
            // scaled by the row height over 409. ycW is the row height in points, since heightOrg
            // holds hundredths.
            int newCellHeight = fontRatio == 1 ? (int)(ycW * heightRatio * dpiY / 72) : (int)(SBHeight * ycW / 409.0);
            // The unscaled height is kept as a double so the carry below can measure exactly what
            // truncation dropped.
            ycW2 = newCellHeight;

            // Example: a 15-point row with heightRatio 1 at 960 dpi is 15 * 960 / 72 = 200 pixels,
            // or 150 at scale 75.
            vd.cellHeight[i] = (int)((newCellHeight) * vd.scale / 100);

            // When scaled, each row is truncated to whole pixels, and the lost fraction is carried
            // into the next rows. Without this, total height drifts. Example: 13.4 px rows at
            // scale 75 give 10.05 each; the carry adds a pixel about every 20 rows instead of
            // losing one per 20.
            if (vd.scale != 100 && vd.cellHeight[i] > 1)
            {
                ycW2 *= ((double)vd.scale / 100);
                ycRemainder += ycW2 - vd.cellHeight[i];
                vd.cellHeight[i] += (int)Math.Truncate(ycRemainder);
                ycRemainder -= Math.Truncate(ycRemainder);
            }
        }

        // Only the first breakV.Count - 1 entries of breakV are searched for manual column breaks,
        // and likewise the first breakH.Count - 1 entries of breakH for rows.
        cxString = vd.breakV.Count - 1;
        int heightOrgCount = vd.breakH.Count - 1;

        // start_x counts every page enumerated and feeds the range filter; start_y counts only the
        // pages kept and is the return value.
        j = 0;
        start_x = 0;
        start_y = 0;

        Rectangle[] printAreas = null;
        // Print areas apply only when PdfApplyPrintArea is on and the sheet defines at least one;
        // otherwise the whole sheet forms a single area.
        if (document.PdfApplyPrintArea &&
            vd.printAreas != null &&
            vd.printAreas.Length > 0)
        {
            printAreas = new Rectangle[vd.printAreas.Length];
            // Works on a copy so the sheet's own print areas stay as they were read.
            vd.printAreas.CopyTo(printAreas, 0);
            // Normalises each print area into half-open column and row ranges: X..Width and
            // Y..Height, with the end excluded. A negative start means the whole axis. A negative
            // end means a single column or row. Otherwise the inclusive last index is made
            // exclusive with ++ and capped at the sheet size.
            for (int pIndex = 0; pIndex < printAreas.Length; pIndex++)
            {
                // Example on a 10-column sheet: X 2 with Width 5 becomes columns 2 up to 6
                // exclusive; X 4 with Width -1 becomes 4 up to 5; X 3 with Width 12 is capped to
                // 10.
                if (printAreas[pIndex].X < 0)
                {
                    printAreas[pIndex].X = 0;
                    printAreas[pIndex].Width = widthOrgLength;
                }
                else
                {
                    if (printAreas[pIndex].Width < 0)
                    {
                        printAreas[pIndex].Width = printAreas[pIndex].X;
                    }

                    if (printAreas[pIndex].Width < widthOrgLength)
                    {
                        printAreas[pIndex].Width++;
                    }
                    else
                    {
                        printAreas[pIndex].Width = widthOrgLength;
                    }
                }

                if (printAreas[pIndex].Y < 0)
                {
                    printAreas[pIndex].Y = 0;
                    printAreas[pIndex].Height = heightOrgLength;
                }
                else
                {
                    if (printAreas[pIndex].Height < 0)
                    {
                        printAreas[pIndex].Height = printAreas[pIndex].Y;
                    }

                    if (printAreas[pIndex].Height < heightOrgLength)
                    {
                        printAreas[pIndex].Height++;
                    }
                    else
                    {
                        printAreas[pIndex].Height = heightOrgLength;
                    }
                }
            }

        }
        else
        {
            printAreas = new Rectangle[] { new Rectangle(0, 0, widthOrgLength, heightOrgLength) };
        }

        // Each print area is split on its own, and its pages are numbered after those of the
        // previous area.
        foreach (Rectangle printArea in printAreas)
        {
            // An empty sheet still yields one area. This produces a page, so an empty sheet is not
            // dropped from the page count.
            if ((printArea.X == 0 && widthOrgLength == 0 && printArea.Y == 0 && heightOrgLength == 0) ||
                 (printArea.X < widthOrgLength && printArea.Y < heightOrgLength))
            {
                List<int> colBreak = new List<int>();
                List<int> rowBreak = new List<int>();
                // Printable width between the left and right margins; the same variable holds the
                // printable height in the row pass.
                int maxClientWidth = vd.paperWidth - vd.marginArea.X - vd.marginArea.Width;
                int colWidth = 0;
                // colBreak holds the first column of each page followed by a final end index, so
                // each pair of consecutive entries bounds one page's columns.
                colBreak.Add(printArea.X);
                int pageTitleWidth = 0;
                // Splits columns into pages. colBreak collects the first column of each page. A
                // column is closed when the running width plus the repeated title columns exceeds
                // the printable width, or at a manual break in breakV, or at the end of the area.
                for (i = printArea.X; i < printArea.Width; i++)
                {
                    // With no printable width the loop stops at once, and the check after the loop
                    // still closes one page.
                    if (maxClientWidth <= 0)
                    {
                        break;
                    }

                    // Title width is worked out only when a new page starts, when colWidth is 0.
                    // It sums the title columns lying before the current column, because only
                    // those are repeated on this page.
                    if (document.ApplyPrintTitle && vd.printTitle.X >= 0)
                    {
                        if (colWidth == 0)
                        {
                            pageTitleWidth = 0;
                            if (vd.printTitle.X < i)
                            {
                                for (int pIndex = vd.printTitle.X; pIndex <= vd.printTitle.Width; pIndex++)
                                {
                                    if (pIndex >= i)
                                        break;
                                    pageTitleWidth += vd.cellWidth[pIndex];
                                }
                            }
                        }
                    }

                    colWidth += vd.cellWidth[i];
                    // Example with a 500-pixel printable width and three 200-pixel columns: column
                    // 2 brings the total to 600, so a break is added at 2 and column 2 is measured
                    // again as the first of the next page; the area end then adds 3, giving
                    // colBreak 0, 2, 3.
                    if (colWidth + pageTitleWidth > maxClientWidth && !overFit)
                    {
                        // If the single column that opens a page is already too wide, it gets a
                        // page of its own. Otherwise the break is placed before it, and i--
                        // re-measures that column as the first of the next page.
                        if (i == colBreak[colBreak.Count - 1])
                        {
                            colBreak.Add(i + 1);
                            colWidth = 0;
                        }
                        else
                        {
                            colBreak.Add(i);
                            // re-calculate width cell size
                            i--;
                            colWidth = 0;
                        }
                    }
                    else
                    {
                        // Looks for a manual break placed right after column i.
                        for (j = 0; j < cxString; j++)
                        {
                            if (vd.breakV[j] == i + 1)
                            {
                                break;
                            }
                        }
                        // A manual break or the last column of the area closes the current page.
                        if (j < cxString || printArea.Width == i + 1)
                        {
                            if (colWidth > 0)
                            {
                                colBreak.Add(i + 1);
                            }
                            else
                            {
                                // A manual break that falls right after a page boundary moves the
                                // existing boundary rather than adding a zero-width page.
                                colBreak[colBreak.Count - 1] = i + 1;
                            }
                            colWidth = 0;
                        }
                    }
                }
                // Guarantees at least one page span even when the loop exits early because the
                // printable width is zero or negative.
                if (colBreak.Count == 1)
                {
                    // i is where the loop stopped, so the single page spans from the area start to
                    // that column.
                    colBreak.Add(i);
                }

                // Same algorithm for rows. colWidth and pageTitleWidth here hold heights, and
                // rowBreak collects row page starts from breakH.
                maxClientWidth = vd.paperHeight - vd.marginArea.Y - vd.marginArea.Height;
                colWidth = 0;
                rowBreak.Add(printArea.Y);
                pageTitleWidth = 0;
                for (i = printArea.Y; i < printArea.Height; i++)
                {
                    if (maxClientWidth <= 0)
                    {
                        break;
                    }

                    if (document.ApplyPrintTitle && vd.printTitle.Y >= 0)
                    {
                        if (colWidth == 0)
                        {
                            pageTitleWidth = 0;
                            if (vd.printTitle.Y < i)
                            {
                                for (int pIndex = vd.printTitle.Y; pIndex <= vd.printTitle.Height; pIndex++)
                                {
                                    if (pIndex >= i)
                                        break;
                                    pageTitleWidth += vd.cellHeight[pIndex];
                                }
                            }
                        }
                    }

                    colWidth += vd.cellHeight[i];
                    if (colWidth + pageTitleWidth > maxClientWidth && !overFit)
                    {
                        if (i == rowBreak[rowBreak.Count - 1])
                        {
                            rowBreak.Add(i + 1);
                            colWidth = 0;
                        }
                        else
                        {
                            rowBreak.Add(i);
                            // re-calculate width cell size
                            i--;
                            colWidth = 0;
                        }
                    }
                    else
                    {
                        for (j = 0; j < heightOrgCount; j++)
                        {
                            if (vd.breakH[j] == i + 1)
                            {
                                break;
                            }
                        }
                        if (j < heightOrgCount || printArea.Height == i + 1)
                        {
                            if (colWidth > 0)
                            {
                                rowBreak.Add(i + 1);
                            }
                            else
                            {
                                rowBreak[rowBreak.Count - 1] = i + 1;
                            }
                            colWidth = 0;
                        }
                    }
                }
                if (rowBreak.Count == 1)
                {
                    rowBreak.Add(i);
                }

                FromTo ranges = new FromTo(vd.area);

                // The pages are enumerated in the PaperOrder: the outer loop runs over the breaks
                // of one axis and the inner loop over the other. start_x numbers every page, so
                // the FromTo range filter can skip pages outside vd.area.
                int rowMax = colBreak.Count;
                int colMax = rowBreak.Count;
                // With TopToBottom the outer loop walks row bands and pages run across each band
                // before moving down; otherwise the outer loop walks column bands and pages run
                // down each band before moving across.
                if (vd.order == PaperOrder.TopToBottom)
                {
                    rowMax = rowBreak.Count;
                    colMax = colBreak.Count;
                }

                // Indexes start at 1 because each page spans from break i - 1 up to break i.
                for (i = 1; i < rowMax; i++)
                {
                    for (j = 1; j < colMax; j++)
                    {
                        start_x++;
                        if (ranges.Check(start_x))
                        {
                            // pageNo is the sheet page index this entry refers to, taken before
                            // pageRectCount is advanced below.
                            if (pageArray != null)
                            {
                                PageData pageData = new PageData();
                                pageData.sheetNo = sheetNo;
                                pageData.pageNo = vd.pageRectCount;
                                pageArray.Add(pageData);
                            }

                            start_y++;

                            // The view's running total grows together with the sheet's own page
                            // count.
                            this.allPage++;

                            // Page rectangles hold inclusive first and last cell indexes (column,
                            // row, last column, last row), not sizes.
                            if (vd.order == PaperOrder.TopToBottom)
                            {
                                // Example: colBreak 0, 2, 3 and rowBreak 0, 40 give the pages (0,
                                // 0, 1, 39) and (2, 0, 2, 39).
                                vd.pageRect.Add(
                                    new Rectangle(
                                        colBreak[j - 1],
                                        rowBreak[i - 1],
                                        colBreak[j] - 1,
                                        rowBreak[i] - 1));
                            }
                            else
                            {

                                vd.pageRect.Add(
                                    new Rectangle(
                                        colBreak[i - 1],
                                        rowBreak[j - 1],
                                        colBreak[i] - 1,
                                        rowBreak[j] - 1));

                            }

                            vd.pageRectCount++;

                            // For each page, the repeated title range is trimmed so it ends before
                            // the page begins, because titles already on the page are not
                            // repeated. If nothing remains on an axis, that axis is set to -1. A
                            // title on one axis only spans the page on the other axis.
                            if (document.ApplyPrintTitle)
                            {
                                if (vd.printTitle.X >= 0 ||
                                    vd.printTitle.Y >= 0)
                                {
                                    // The page just added, with inclusive column and row bounds.
                                    Rectangle pageArea = vd.pageRect[vd.pageRectCount - 1];
                                    // A copy of the sheet's title range, trimmed below without
                                    // changing vd.printTitle.
                                    Rectangle printTitle = new Rectangle(vd.printTitle.X, vd.printTitle.Y, vd.printTitle.Width, vd.printTitle.Height);

                                    if (vd.printTitle.X >= 0)
                                    {
                                        // Example with title columns 0 to 1: on a page starting at
                                        // column 2 nothing is trimmed; at column 1 the range
                                        // becomes 0 to 0; at column 0 nothing is left and the axis
                                        // becomes -1.
                                        for (int pIndex = printTitle.Width; pIndex >= printTitle.X; pIndex--)
                                        {
                                            if (pIndex < pageArea.X)
                                                break;
                                            --printTitle.Width;
                                            if (printTitle.Width < printTitle.X)
                                            {
                                                printTitle.X = -1;
                                                printTitle.Width = -1;
                                                break;
                                            }
                                        }
                                    }

                                    if (vd.printTitle.Y >= 0)
                                    {
                                        for (int pIndex = printTitle.Height; pIndex >= printTitle.Y; pIndex--)
                                        {
                                            if (pIndex < pageArea.Y)
                                                break;
                                            --printTitle.Height;
                                            if (printTitle.Height < printTitle.Y)
                                            {
                                                printTitle.Y = -1;
                                                printTitle.Height = -1;
                                                break;
                                            }
                                        }
                                    }

                                    if (printTitle.X >= 0 && printTitle.Y < 0)
                                    {
                                        printTitle.Y = pageArea.Y;
                                        printTitle.Height = pageArea.Height;
                                    }
                                    if (printTitle.Y >= 0 && printTitle.X < 0)
                                    {
                                        printTitle.X = pageArea.X;
                                        printTitle.Width = pageArea.Width;
                                    }

                                    // One entry per page kept in this call, added right after its
                                    // page rectangle so the two lists line up by page index.
                                    vd.pagePrintTitle.Add(printTitle);
                                }
                            }

                        }
                    }
                }

                // start :: auto scale page
                if (overFit)
                {
                    // The shrinking loops walk column bands and row bands directly, whatever the
                    // page order.
                    rowMax = colBreak.Count;
                    colMax = rowBreak.Count;

                    pageTitleWidth = 0;
                    for (j = 1; j < rowMax; j++)
                    {
                        maxClientWidth = vd.paperWidth - vd.marginArea.X - vd.marginArea.Width;
                        if (maxClientWidth <= 0)
                        {
                            break;
                        }

                        colWidth = 0;


                        // Title columns before this band count against the printable width, as in
                        // the split above.
                        if (document.ApplyPrintTitle && vd.printTitle.X >= 0)
                        {
                            pageTitleWidth = 0;
                            if (vd.printTitle.X < colBreak[j - 1])
                            {
                                for (int pIndex = vd.printTitle.X; pIndex <= vd.printTitle.Width; pIndex++)
                                {
                                    if (pIndex >= colBreak[j - 1])
                                        break;
                                    pageTitleWidth += vd.cellWidth[pIndex];
                                }
                            }
                        }

                        // Total width of this band, from its first column up to the next break.
                        for (i = colBreak[j - 1]; i < colBreak[j]; i++)
                        {
                            colWidth += (int)vd.cellWidth[i];
                        }
                        if (maxClientWidth < colWidth + pageTitleWidth)
                        {
                            // Reserves one pixel per sheet column, so that truncation in the
                            // proportional scaling below cannot push the total past the printable
                            // width.
                            maxClientWidth -= vd.cellWidth.Length;
                            for (i = colBreak[j - 1]; i < colBreak[j]; i++)
                            {
                                // Example: two 300-pixel columns on a 500-pixel width in a
                                // 20-column sheet: the limit drops to 480, and each column becomes
                                // 300 * 480 / 600 = 240.
                                vd.cellWidth[i] = (int)vd.cellWidth[i] * maxClientWidth / (colWidth + pageTitleWidth);
                            }
                        }
                    }
                    pageTitleWidth = 0;
                    for (j = 1; j < colMax; j++)
                    {
                        maxClientWidth = vd.paperHeight - vd.marginArea.Y - vd.marginArea.Height;
                        if (maxClientWidth <= 0)
                        {
                            break;
                        }

                        colWidth = 0;

                        if (document.ApplyPrintTitle && vd.printTitle.Y >= 0)
                        {
                            pageTitleWidth = 0;
                            if (vd.printTitle.Y < rowBreak[j - 1])
                            {
                                for (int pIndex = vd.printTitle.Y; pIndex <= vd.printTitle.Height; pIndex++)
                                {
                                    if (pIndex >= rowBreak[j - 1])
                                        break;
                                    pageTitleWidth += vd.cellHeight[pIndex];
                                }
                            }
                        }

                        for (i = rowBreak[j - 1]; i < rowBreak[j]; i++)
                        {
                            colWidth += (int)vd.cellHeight[i];
                        }
                        // Rows are shrunk in proportion the same way, but without the
                        // one-pixel-per-column reserve.
                        if (maxClientWidth < colWidth + pageTitleWidth)
                        {
                            for (i = rowBreak[j - 1]; i < rowBreak[j]; i++)
                            {
                                vd.cellHeight[i] = (int)vd.cellHeight[i] * maxClientWidth / (colWidth + pageTitleWidth);
                            }
                        }
                    }

                }
                // end :: auto scale page

            }
        }

        // Marks the sheet as laid out once every print area has been split.
        vd.isComplete = true;

        // Returns the number of pages that passed the range filter; allPage was also raised by the
        // same amount.
        return start_y;
    }

    /// <summary>
    /// Measures the default font's digit width and height at the current vertical DPI. The return
    /// value is a height ratio used for row heights. Fonts reported as available type 3 are
    /// measured through GDI with "9" as the reference digit; others use the font's own metrics.
    /// </summary>
    public double GetCharSize(
        string fontName,
        double fontPoint,
        ref int cWidth,
        ref int cHeight)
    {
        // The font is created at the pixel size that matches fontPoint at dpiY.
        JalvoRia.PDF.Font.ViewFont viewFont =
            new ViewFont(fontName,
                    (float)Tools.Round5(dpiY * fontPoint, 72.0),
                    FontStyle.Regular);
        // Pixel size of the font at the vertical DPI. Example: 11 pt at 960 dpi is 960 * 11 / 72,
        // about 147.
        int cellHeight = Tools.Round5(dpiY * fontPoint, 72.0);
        if (viewFont.GetAvailable() == 3)
        {
            Hdc hdc = new Hdc("");
            Graphics g = Graphics.FromHdc(hdc.HDC);
            JalvoRia.Drawing.Font font =
                new JalvoRia.Drawing.Font(fontName,
                        (float)Tools.Round5(dpiY * fontPoint, 72.0),
                        FontStyle.Regular,
                        GraphicsUnit.Pixel,
                        0);
            // Width and height come from GDI's extent of a single digit in that font.
            Size size = MeasureText(g, "9", font);
            cWidth = ((Size)size).Width;
            cHeight = ((Size)size).Height;

            // Ratio of font.Height to font.Size, returned as the metric ratio for this path.
            double ratio = (double)(font.Height) / (double)(font.Size);
            font.Dispose();
            g.Dispose();
            hdc.Dispose();
            return ratio;
        }


        JalvoRia.PDF.Font.ViewFontMetrics viewFontMetrics =
            viewFont.GetFontMetrics();
        // The metrics are scaled to the same pixel size before the height and widths are read.
        viewFontMetrics.SetPixel(cellHeight);

        cHeight = viewFontMetrics.GetHeight();
        // -1 means no extended width is available, so the plain cell width is used instead.
        cWidth = viewFontMetrics.GetExntedCellWidth(dpiY, fontPoint);
        if (cWidth == -1)
        {
            cWidth = viewFontMetrics.GetCellWidth();
        }
        // Integer division: the ratio is 1 whenever the metric height equals the pixel size, which
        // selects the point-based row-height model in MakeItem.
        double FCharSbhPoint = cellHeight / viewFontMetrics.GetHeight();
        // Example: 147 pixels against a metric height of 147 gives 1; against 160 the integer
        // division gives 0.
        return FCharSbhPoint;
    }

    /// <summary>
    /// Static twin of GetCharSize for a caller-supplied DPI.
    /// </summary>
    public static double GetSectionCharSize(
        string fontName, double fontPoint, int dpiY, ref int cWidth, ref int cHeight)
    {
        // Same steps as GetCharSize, except dpiY comes from the argument; MeasureText is static,
        // which lets this method be static too.
        JalvoRia.PDF.Font.ViewFont viewFont =
        new ViewFont(fontName,
                (float)Tools.Round5(dpiY * fontPoint, 72.0),
                FontStyle.Regular);
        int cellHeight = Tools.Round5(dpiY * fontPoint, 72.0);
        if (viewFont.GetAvailable() == 3)
        {
            Hdc hdc = new Hdc("");
            Graphics g = Graphics.FromHdc(hdc.HDC);
            JalvoRia.Drawing.Font font =
                new JalvoRia.Drawing.Font(fontName,
                        (float)Tools.Round5(dpiY * fontPoint, 72.0),
                        FontStyle.Regular,
                        GraphicsUnit.Pixel,
                        0);
            Size size = MeasureText(g, "9", font);
            cWidth = ((Size)size).Width;
            cHeight = ((Size)size).Height;

            double ratio = (double)(font.Height) / (double)(font.Size);
            font.Dispose();
            g.Dispose();
            hdc.Dispose();
            return ratio;
        }


        JalvoRia.PDF.Font.ViewFontMetrics viewFontMetrics =
            viewFont.GetFontMetrics();
        viewFontMetrics.SetPixel(cellHeight);

        cHeight = viewFontMetrics.GetHeight();
        cWidth = viewFontMetrics.GetExntedCellWidth(dpiY, fontPoint);
        if (cWidth == -1)
        {
            cWidth = viewFontMetrics.GetCellWidth();
        }
        double FCharSbhPoint = cellHeight / viewFontMetrics.GetHeight();
        return FCharSbhPoint;
    }

    /// <summary>
    /// Default row height in points from font metrics at 96 dpi: height, external leading and the
    /// descent/internal-leading gap are combined, then multiplied by 0.75 (72/96). The descent is 4
    /// when missing and 3 when it is 1. The line gap is +1 with no leading and -1 with even
    /// leading. For non-GDI fonts, the metric height-to-pixel ratio is also returned.
    /// </summary>
    public static double GetDefaultRowHeight(
                string fontName,
                double fontPoint,
                ref double fontRatioViewFont)
    {
        float fontPointYen = (float)(fontPoint * 4 / 3); // 96 / 72
        // Example: 11 pt becomes 11 * 4 / 3, about 14.67 pixels at 96 dpi.
        JalvoRia.Drawing.Font drawFont = new JalvoRia.Drawing.Font(
            fontName, fontPointYen, 0, GraphicsUnit.Pixel, 0);
        JalvoRia.PDF.Font.ViewFont viewFont = new ViewFont(drawFont);
        JalvoRia.PDF.Font.ViewFontMetrics viewFontMetrics;
        int descent, lineGap;

        if (viewFont.GetAvailable() == 3)
        {
            Hdc hdc = new Hdc("");
            Graphics g = Graphics.FromHdc(hdc.HDC);
            TEXTMETRIC textMetric;

            // Metrics are read through GDI while the device context is alive; the context and font
            // are released before the arithmetic below.
            textMetric = Tools.GetTextMetrics(g, drawFont);

            g.Dispose();
            hdc.Release();
            drawFont.Dispose();

            descent = (int)4;
            if (textMetric.tmDescent > 1)
                descent = textMetric.tmDescent;
            else if (textMetric.tmDescent > 0)
                descent = 3;

            lineGap = 0;
            if (textMetric.tmExternalLeading == 0)
                lineGap = 1;
            else if (textMetric.tmExternalLeading % 2 == 0)
                lineGap = -1;

            // Example: height 15, no external leading, descent 3 and internal leading 2 give (15 +
            // 0 + |3 - 2| + 1) * 0.75 = 12.75 points.
            return (textMetric.tmHeight +
                textMetric.tmExternalLeading +
                Math.Abs(descent -
                textMetric.tmInternalLeading) + lineGap) * 0.75;
        }


        viewFontMetrics = viewFont.GetFontMetrics();
        // Metrics are set by point size here, unlike GetCharSize, which sets a pixel size.
        viewFontMetrics.SetPoint((float)fontPoint);
        // Metric height over pixel size, as a double; MakeItem then uses it as fontRatio in place
        // of GetCharSize's result.
        fontRatioViewFont = viewFontMetrics.GetHeight() * 1.0 /
            viewFontMetrics.GetPixel();
        descent = (int)4;
        if (viewFontMetrics.GetDescent() > 1)
        {
            descent = viewFontMetrics.GetDescent();
        }
        else if (viewFontMetrics.GetDescent() > 0)
        {
            descent = 3;
        }
        lineGap = 0;
        if (viewFontMetrics.GetExternalLeading() == 0)
        {
            lineGap = 1;
        }
        else if (viewFontMetrics.GetExternalLeading() % 2 == 0)
        {
            lineGap = -1;
        }

        return (viewFontMetrics.GetHeight() +
            viewFontMetrics.GetExternalLeading() +
            Math.Abs(descent -
            viewFontMetrics.GetInternalLeading()) + lineGap) * 0.75;

    }

    /// <summary>
    /// Measures text with GDI on the graphics' device context. The font handle is selected for the
    /// call and deleted afterwards, and the context is released before returning.
    /// </summary>
    public static Size MeasureText(Graphics graphics, string text, JalvoRia.Drawing.Font font)
    {
        Size size = Size.Empty;
        IntPtr hdc = graphics.GetHdc();
        // The previously selected object is kept so it can be put back after measuring.
        IntPtr hdcOld = Tools.SelectObject(hdc, font.ToHfont());

        // Gets the dimensions of the text
        GetTextExtentPoint32(hdc, text, text.Length, out size);

        // Putting the old object back returns the font handle created by ToHfont, and that handle
        // is the one deleted.
        Tools.DeleteObject(Tools.SelectObject(hdc, hdcOld));
        graphics.ReleaseHdc(hdc);
        return size;
    }

    /// <summary>
    /// Delegates to draw to build a fill-pattern bitmap from a pattern code and two colours.
    /// </summary>
    public JalvoRia.Drawing.Bitmap GetPattern(
        short pattern,
        int foreColor,
        int backColor)
    {
        return draw.GetPatternBitmap(pattern, foreColor, backColor);
    }
    /// <summary>
    /// Renders every primitive; the passes in this class only work out positions and hand them to
    /// it.
    /// </summary>
    private Draw draw = new Draw();
    /// <summary>
    /// View zoom in percent; every layout pixel is multiplied by zoom / 100 before drawing. Exports
    /// force 100 and keep the view value in saveZoom.
    /// </summary>
    private int zoom = 100;
    private int saveZoom = 100;
    /// <summary>
    /// Extra origin shift from the Offset property, added to the scroll position in OnPaint.
    /// </summary>
    Point drawOffset = new Point(0, 0);
    /// <summary>
    /// Window origin of the last paint, saved and restored around exports.
    /// </summary>
    Point windowOrg = new Point(0, 0);
    Point saveWindowOrg = new Point(0, 0);
    /// <summary>
    /// Starts true so the first draw lays the page out.
    /// </summary>
    private bool reCalc = true;
    private Rectangle viewBounds = new Rectangle(0, 0, 32767, 32767);
    /// <summary>
    /// Layout DPI used for every pixel conversion until SetDpi changes it.
    /// </summary>
    private int dpiX = 960;
    private int dpiY = 960;
    /// <summary>
    /// Factor from row heights in points to layout pixels, computed by MakeItem from the measured
    /// font.
    /// </summary>
    private double heightRatio = 1.0;
    /// <summary>
    /// Default row height in points, replaced by MakeItem with the result of GetDefaultRowHeight.
    /// </summary>
    private double defaultRowHeight = 13.5;
    /// <summary>
    /// Result of GetCharSize, or of GetDefaultRowHeight for metric fonts. A value of exactly 1
    /// selects the point-based row model in MakeItem.
    /// </summary>
    private double fontRatio = 1.0;

    /// <summary>
    /// Lays out if needed, then draws in a fixed order so later passes paint over earlier ones:
    /// cell fills and borders, which are skipped when frames are hidden, then text, shapes and
    /// canvas images.
    /// </summary>
    private void OnDraw(ViewGraphics g, ViewData viewData, Rectangle rcPaint, bool isShowReportFrame)
    {
        CalcRect(viewData, true);

        if (isShowReportFrame)
        {
            DrawBaseColor(viewData, rcPaint);
            DrawPatternLine(viewData, rcPaint);
        }
        DrawText(viewData, rcPaint);
        DrawShape(g, viewData, rcPaint);
        DrawCanvasImage(g, viewData, rcPaint);
    }

    /// <summary>
    /// Recomputes layout only when reCalc is set. With centering on, the offset is measured first
    /// by MetaDraw or its fallback. When printing, the offset is shifted by the device's
    /// unprintable border so page coordinates match the printer origin.
    /// </summary>
    private void CalcRect(ViewData viewData, bool isDraw)
    {
        // Nothing is laid out without a valid document.
        if (document == null || !document.IsValid)
            return;

        if (reCalc)
        {
            if (isDraw)
            {
                // The offset is reset so that centering is measured from the uncentred position.
                viewData.offset.X = viewData.offset.Y = 0;
            }
            if (viewData.center != 0)
            {
                if (isDraw)
                {
                    // Cells need positions before MetaDraw can record them.
                    CalcRect2(viewData);
                    try
                    {
                        MetaDraw(viewData);
                    }
                    catch
                    {
                        if (isDraw)
                        {
                            viewData.offset.X = viewData.offset.Y = 0;
                        }
                        CalculatePageCenter(viewData);
                    }
                }
            }
            if (isPrinting)
            {
                if (isDraw)
                {
                    // Removes the printer's unprintable offset but keeps a small DPI-proportional
                    // allowance, roughly 1/80 inch (13 px at 960 dpi).
                    viewData.offset.X -= invalidArea.X - (dpiX / 10 + 9) / 8;
                    viewData.offset.Y -= invalidArea.Y - (dpiY / 10 + 9) / 8;
                }
            }
            // Final layout with the centering and printer offsets in place.
            CalcRect2(viewData);
            // MetaDraw and CalculatePageCenter leave reCalc set; clearing it here stops later
            // draws from laying out again until something sets it.
            reCalc = false;
        }
    }

    /// <summary>
    /// Finds the centering offset by recording a full draw of the page into an EMF+ metafile at
    /// 100% zoom, then reading the recorded bounds. The zoom, graphics, NoDraw and MetaOut state
    /// are restored afterwards, and reCalc is set so the next draw lays out again with the offset.
    /// </summary>
    private void MetaDraw(ViewData viewData)
    {
        // Cleared so DrawShape, which returns early while printing with reCalc set, records its
        // shapes as well.
        reCalc = false;
        int currentZoom = zoom;
        // Recorded at 100% so the bounds come out in layout pixels, the same units as margins and
        // paper size.
        zoom = 100;
        ViewGraphics oldGraphics = draw.ViewGraphics;
        Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
        IntPtr hdc = graphics.GetHdc();
        MemoryStream stream = new MemoryStream();
        Metafile recordMetafile = new Metafile(stream, hdc, EmfType.EmfPlusOnly);
        // The reference context is needed only to create the metafile and is released at once.
        graphics.ReleaseHdc(hdc);
        graphics.Dispose();
        graphics = Graphics.FromImage(recordMetafile);
        graphics.PageUnit = GraphicsUnit.Pixel;
        ViewGraphics metaGraphics = new ViewGraphics(graphics, GraphicsMode.Graphics);
        // draw now records into the metafile instead of the page graphics.
        draw.ViewGraphics = metaGraphics;
        draw.NoDraw = true;
        draw.MetaOut = true;
        // PageZoom and Zoom use the sheet scale with the 100% view zoom while recording.
        draw.PageZoom = 96.0 * viewData.scale / 100.0;
        draw.Zoom = zoom * viewData.scale / 100;
        Rectangle rcPaint = new Rectangle(0, 0, 32767, 32767);
        Metafile resultMetafile;
        MetafileHeader header;
        try {
        DrawBaseColor(viewData, rcPaint);
        DrawPatternLine(viewData, rcPaint);
        // Text is drawn with isMetaDraw true, which is passed through to TextOut.
        DrawText(viewData, rcPaint, true);
        DrawShape(metaGraphics, viewData, rcPaint);
        // Disposing the graphics and then the metafile ends the recording; the stream is rewound
        // and read back as a new metafile to get its header.
        graphics.Dispose();
        recordMetafile.Dispose();
        stream.Seek(0, SeekOrigin.Begin);
        resultMetafile = new Metafile(stream);
        header = resultMetafile.GetMetafileHeader();
        } catch {
            // Where a metafile cannot be recorded (GDI+ without EMF recording), the caller falls
            // back to CalculatePageCenter, which keeps draw's graphics: it must be the page's own
            // again, not the recording one.
            draw.ViewGraphics = oldGraphics;
            draw.NoDraw = false;
            draw.MetaOut = false;
            // Rethrown so the caller runs CalculatePageCenter.
            throw;
        }
        // Bit 1 of center centers the content horizontally between the margins; bit 2 centers it
        // vertically. Example: 1000 px printable, content from x=100 to 700 with margin 100 gives
        // offset (1000 - 600) / 2 - 0 = 200.
        if ((viewData.center & 1) != 0)
        {
            viewData.offset.X = (viewData.paperWidth - viewData.marginArea.X - viewData.marginArea.Width - (header.Bounds.Right - header.Bounds.X)) / 2 - (header.Bounds.X - viewData.marginArea.X);
        }
        if ((viewData.center & 2) != 0)
        {
            viewData.offset.Y = (viewData.paperHeight - viewData.marginArea.Y - viewData.marginArea.Height - (header.Bounds.Bottom - header.Bounds.Y)) / 2 - (header.Bounds.Y - viewData.marginArea.Y);
        }
        // The page graphics, zoom and draw settings go back to their values from before recording.
        resultMetafile.Dispose();
        zoom = currentZoom;
        draw.NoDraw = false;
        draw.PageZoom = 96.0 * viewData.scale / 100.0;
        draw.Zoom = zoom * viewData.scale / 100;
        draw.ViewGraphics = oldGraphics;
        draw.MetaOut = false;
        reCalc = true;
    }

    /// <summary>
    /// Fallback for centering when recording a metafile throws. It measures the content with a
    /// calculation-only graphics on a small bitmap. Unlike MetaDraw, it centers on the whole paper
    /// and clamps negative offsets to zero.
    /// </summary>
    private void CalculatePageCenter(ViewData viewData)
    {
        reCalc = false;
        int currentZoom = zoom;
        zoom = 100;
        ViewGraphics oldGraphics = draw.ViewGraphics;
        // The small bitmap only backs the graphics object; the content size comes from
        // calcGraphics.Bounds.
        Bitmap bitmap = new Bitmap(10, 10);
        Graphics graphics = Graphics.FromImage(bitmap);
        graphics.PageUnit = GraphicsUnit.Pixel;
        // Calc mode collects the extent of everything drawn in calcGraphics.Bounds.
        ViewGraphics calcGraphics = new ViewGraphics(graphics, GraphicsMode.Calc);
        draw.ViewGraphics = calcGraphics;
        draw.NoDraw = true;
        draw.MetaOut = true;
        draw.PageZoom = 96.0 * viewData.scale / 100.0;
        draw.Zoom = zoom * viewData.scale / 100;
        Rectangle rcPaint = new Rectangle(0, 0, 32767, 32767);
        DrawBaseColor(viewData, rcPaint);
        DrawPatternLine(viewData, rcPaint);
        DrawText(viewData, rcPaint, true);
        DrawShape(calcGraphics, viewData, rcPaint);
        // Example: paper 8000 wide with content 6000 wide starting at 500 gives (8000 - 6000) / 2
        // - 500 = 500; content starting at 2000 gives -1000, clamped to 0 below.
        if ((viewData.center & 1) != 0)
        {
            viewData.offset.X = (viewData.paperWidth - (int)calcGraphics.Bounds.Width) / 2 - (int)calcGraphics.Bounds.X;
        }
        if ((viewData.center & 2) != 0)
        {
            viewData.offset.Y = (viewData.paperHeight - (int)calcGraphics.Bounds.Height) / 2 - (int)calcGraphics.Bounds.Y;
        }
        if (viewData.offset.X < 0)
        {
            viewData.offset.X = 0;
        }
        if (viewData.offset.Y < 0)
        {
            viewData.offset.Y = 0;
        }
        zoom = currentZoom;
        draw.NoDraw = false;
        draw.PageZoom = 96.0 * viewData.scale / 100.0;
        draw.Zoom = zoom * viewData.scale / 100;
        draw.ViewGraphics = oldGraphics;
        graphics.Dispose();
        bitmap.Dispose();
        calcGraphics = null;
        draw.MetaOut = false;
        reCalc = true;
    }

    /// <summary>
    /// A cell is a title cell if it lies in the repeated column titles, the row titles or their
    /// corner.
    /// </summary>
    private bool CheckPrintTitle(Rectangle printTitle, CellData cellData, Rectangle pageArea)
    {
        bool status = CheckColPrintTitle(printTitle, cellData, pageArea);
        if (!status)
        {
            status = CheckRowPrintTitle(printTitle, cellData, pageArea);
        }
        return status;
    }

    /// <summary>
    /// Title ranges are inclusive cell indexes, X to Width for columns and Y to Height for rows.
    /// Example: title columns 0 to 1 and a page covering columns 5 to 9 and rows 40 to 79: a cell
    /// at column 1, row 50 is a column title, while one at column 1, row 10 falls to the corner
    /// test.
    /// </summary>
    private bool CheckColPrintTitle(Rectangle printTitle, CellData cellData, Rectangle pageArea)
    {
        if (printTitle.X < 0)
            return false;

        // Column titles apply only to cells left of the page, in title columns and within the
        // page's rows. Row titles mirror this for rows above the page.
        if (printTitle.X >= 0 &&
            cellData.start.X >= printTitle.X && cellData.start.X <= printTitle.Width &&
            cellData.start.Y >= pageArea.Y && cellData.start.Y <= pageArea.Height &&
            cellData.start.X < pageArea.X)
            return true;

        return CheckCrossPrintTitle(printTitle, cellData, pageArea);
    }

    /// <summary>
    /// Mirror of CheckColPrintTitle for title rows above the page, limited to the page's columns.
    /// </summary>
    private bool CheckRowPrintTitle(Rectangle printTitle, CellData cellData, Rectangle pageArea)
    {
        if (printTitle.Y < 0)
            return false;

        if (printTitle.Y >= 0 &&
            cellData.start.Y >= printTitle.Y && cellData.start.Y <= printTitle.Height &&
            cellData.start.X >= pageArea.X && cellData.start.X <= pageArea.Width &&
            cellData.start.Y < pageArea.Y)
            return true;

        return CheckCrossPrintTitle(printTitle, cellData, pageArea);
    }

    /// <summary>
    /// The corner block is where title columns and title rows meet, trimmed to end before the page.
    /// </summary>
    private bool CheckCrossPrintTitle(Rectangle printTitle, CellData cellData, Rectangle pageArea)
    {
        if (printTitle.X < 0 || printTitle.Y < 0)
            return false;

        if (printTitle.X < pageArea.X && printTitle.Y < pageArea.Y)
        {
            Rectangle cross = printTitle;
            // Example: title columns 0 to 3 on a page starting at column 2 give a corner ending at
            // column 1.
            cross.Width = (printTitle.Width > pageArea.X ? pageArea.X - 1 : printTitle.Width);
            cross.Height = (printTitle.Height > pageArea.Y ? pageArea.Y - 1 : printTitle.Height);
            if (cellData.start.X >= cross.X && cellData.start.X <= cross.Width &&
                cellData.start.Y >= cross.Y && cellData.start.Y <= cross.Height)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Overlap test using left/top/right/bottom ranges. Min and Max allow anchors whose start and
    /// end are reversed.
    /// </summary>
    private bool CheckPrintTitleImage(Rectangle printTitle, Rectangle imageArea)
    {
        if (printTitle.X < 0 || printTitle.Y < 0)
            return false;

        if (Math.Max(imageArea.X, imageArea.Width) >= printTitle.X && Math.Min(imageArea.X, imageArea.Width) <= printTitle.Width &&
            Math.Max(imageArea.Y, imageArea.Height) >= printTitle.Y && Math.Min(imageArea.Y, imageArea.Height) <= printTitle.Height)
            return true;

        return false;
    }

    /// <summary>
    /// Lays out every cell that touches the current page, or that belongs to a repeated print
    /// title, in page pixels. Rectangles here follow a left/top/right/bottom convention: X and Y
    /// hold the top-left corner, and Width and Height hold the right and bottom edges rather than
    /// sizes. Results go to cellData.end for body cells and to cellData.printTitleEnd for title
    /// cells. The filtered list is kept in pageCellData, which every later draw pass walks.
    /// </summary>
    private void CalcRect2(
        ViewData viewData)
    {
        int dataCount = viewData.dataCount;
        // Blocks until page layout has produced at least one page rectangle, polling every
        // millisecond. Calling this before MakeItem has added a page for this sheet never returns.
        while (viewData.pageRect.Count == 0)
        {
            Thread.Sleep(1);
        }
        // A nowPage past the end draws the last page; an empty list cannot reach this line because
        // of the wait above.
        int pageIndex = nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1;
        if (pageIndex < 0)
        {
            pageIndex = 0;
        }
        // Rebuilt on every layout; all draw passes read it until the next layout.
        pageCellData.Clear();
        for (int i = 0; i < dataCount; i++)
        {
            bool isColTitle = false;
            bool isRowTitle = false;
            CellData cellData = viewData.cellData[i];
            Rectangle pageArea = viewData.pageRect[pageIndex];
            // This first test widens the page by one cell on each side. Cells bordering the page
            // stay in pageCellData, so neighbour lookups (overflow text, shared borders) can see
            // them. The test below then drops them from layout unless they are titles.
            if (cellData.start.Width + 1 < pageArea.X || cellData.start.X > pageArea.Width + 1 ||
                cellData.start.Height + 1 < pageArea.Y || cellData.start.Y > pageArea.Height + 1)
            {
                if (document.ApplyPrintTitle)
                {
                    isColTitle = CheckColPrintTitle(viewData.printTitle, cellData, pageArea);
                    isRowTitle = CheckRowPrintTitle(viewData.printTitle, cellData, pageArea);
                }
                if (!isColTitle && !isRowTitle)
                {
                    continue;
                }
            }

            // Cells bordering the page are kept in the list even when they are not laid out below.
            pageCellData.Add(cellData);

            if (cellData.start.Width < pageArea.X || cellData.start.X > pageArea.Width ||
                cellData.start.Height < pageArea.Y || cellData.start.Y > pageArea.Height)
            {
                // Title flags already found by the first test are reused rather than checked
                // again.
                if (!isColTitle && !isRowTitle)
                {
                    if (document.ApplyPrintTitle)
                    {
                        isColTitle = CheckColPrintTitle(viewData.printTitle, cellData, pageArea);
                        isRowTitle = CheckRowPrintTitle(viewData.printTitle, cellData, pageArea);
                    }
                    if (!isColTitle && !isRowTitle)
                    {
                        continue;
                    }
                }
            }

            // Title cells are placed relative to their own title area: the corner block for cells
            // in both, the page's columns for row titles and the page's rows for column titles.
            if (isColTitle || isRowTitle)
            {
                if (viewData.pagePrintTitle.Count > pageIndex)
                {
                    Rectangle titleArea = viewData.pagePrintTitle[pageIndex];
                    if (isRowTitle)
                    {
                        if (isColTitle)
                        {
                            titleArea.Width = viewData.printTitle.Width > pageArea.X ? pageArea.X - 1 : viewData.printTitle.Width;
                            titleArea.Height = viewData.printTitle.Height > pageArea.Y ? pageArea.Y - 1 : viewData.printTitle.Height;
                        }
                        else
                        {
                            titleArea.X = pageArea.X;
                            titleArea.Width = pageArea.Width;
                        }
                    }
                    else
                    {
                        titleArea.Y = pageArea.Y;
                        titleArea.Height = pageArea.Height;
                    }
                    pageArea = titleArea;
                }
            }

            // A cell whose columns or rows are all zero-sized is skipped, and its stored
            // rectangles keep whatever an earlier layout wrote.
            bool isHidden = true;
            int index;
            for (index = cellData.start.X; index <= cellData.start.Width && index < viewData.cellWidth.Length; index++)
            {
                if (viewData.cellWidth[index] != 0)
                {
                    isHidden = false;
                    break;
                }
            }
            if (isHidden)
                continue;

            isHidden = true;
            for (index = cellData.start.Y; index <= cellData.start.Height && index < viewData.cellHeight.Length; index++)
            {
                if (viewData.cellHeight[index] != 0)
                {
                    isHidden = false;
                    break;
                }
            }
            if (isHidden)
                continue;

            // Starts at the printable origin plus any centering offset. The width of title columns
            // that precede the page is then added, so body cells begin to the right of the
            // repeated titles.
            int left = viewData.marginArea.X + viewData.offset.X;
            int top = viewData.marginArea.Y + viewData.offset.Y;
            if (document.ApplyPrintTitle && viewData.printTitle.X >= 0 && !isColTitle)
            {
                for (index = viewData.printTitle.X; index <= viewData.printTitle.Width && index < pageArea.X && index < viewData.cellWidth.Length; index++)
                {
                    left += viewData.cellWidth[index];
                }
            }
            if (document.ApplyPrintTitle && viewData.printTitle.Y >= 0 && !isRowTitle)
            {
                for (index = viewData.printTitle.Y; index <= viewData.printTitle.Height && index < pageArea.Y && index < viewData.cellHeight.Length; index++)
                {
                    top += viewData.cellHeight[index];
                }
            }
            // The cell may start before the page (merged or overflowing). Subtracting the widths
            // of the columns in front of the page gives it a negative local offset. The next loop
            // handles the usual case of a cell inside the page.
            for (index = cellData.start.X; index < pageArea.X && index < viewData.cellWidth.Length; index++)
            {
                left -= viewData.cellWidth[index];
            }
            // Example: margin 200, page starting at column 5, columns 100 wide: a cell at column 7
            // starts at 200 + 2 * 100 = 400, and a merged cell starting at column 3 starts at 200
            // - 2 * 100 = 0.
            for (index = pageArea.X; index < cellData.start.X && index < viewData.cellWidth.Length; index++)
            {
                left += viewData.cellWidth[index];
            }
            for (index = cellData.start.Y; index < pageArea.Y && index < viewData.cellHeight.Length; index++)
            {
                top -= viewData.cellHeight[index];
            }
            for (index = pageArea.Y; index < cellData.start.Y && index < viewData.cellHeight.Length; index++)
            {
                top += viewData.cellHeight[index];
            }

            // Starts as a zero-size box at (left, top); the spans added below turn Width and
            // Height into absolute right and bottom edges.
            Rectangle cellRect = new Rectangle(left, top, left, top);
            for (index = cellData.start.X; index <= cellData.start.Width && index < viewData.cellWidth.Length; index++)
            {
                cellRect.Width += viewData.cellWidth[index];
            }
            for (index = cellData.start.Y; index <= cellData.start.Height && index < viewData.cellHeight.Length; index++)
            {
                cellRect.Height += viewData.cellHeight[index];
            }

            // A title cell keeps its body rectangle in end and gets its title copy in
            // printTitleEnd, so the two positions never overwrite each other.
            if (!isColTitle && !isRowTitle)
            {
                cellData.end = cellRect;
            }
            else
            {
                cellData.printTitleEnd = cellRect;
            }
            // Stores the updated cell back into the sheet's list.
            viewData.cellData[i] = cellData;
        }
    }

    /// <summary>
    /// Draws cell fills for the laid-out page. It relies on CalcRect2 having filled pageCellData
    /// and the end and printTitleEnd rectangles.
    /// </summary>
    private void DrawBaseColor(
        ViewData viewData,
        Rectangle rcPaint)
    {
        if (document == null || !document.IsValid)
            return;

        CellAttrInfo attrInfo = new CellAttrInfo();
        int attrIndex = 0;
        // -1 in Width or Height means no title cell has been seen yet on that axis.
        Rectangle titleBounds = new Rectangle(-1, -1, -1, -1);
        int pageIndex = nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1;
        if (pageIndex < 0)
        {
            pageIndex = 0;
        }

        foreach (CellData cellData in pageCellData)
        {
            bool isColTitle = false;
            bool isRowTitle = false;
            // Repeats CalcRect2's page test to tell body cells from title cells and to drop the
            // neighbours kept only for lookups.
            Rectangle pageArea = viewData.pageRect[pageIndex];
            if (cellData.start.Width < pageArea.X || cellData.start.X > pageArea.Width ||
                cellData.start.Height < pageArea.Y || cellData.start.Y > pageArea.Height)
            {
                if (document.ApplyPrintTitle)
                {
                    isColTitle = CheckColPrintTitle(viewData.printTitle, cellData, pageArea);
                    isRowTitle = CheckRowPrintTitle(viewData.printTitle, cellData, pageArea);
                }
                if (!isColTitle && !isRowTitle)
                {
                    continue;
                }
            }

            bool isHidden = true;
            for (int col = cellData.start.X; col <= cellData.start.Width && col < viewData.cellWidth.Length; col++)
            {
                if (viewData.cellWidth[col] != 0)
                {
                    isHidden = false;
                    break;
                }
            }
            if (isHidden)
                continue;

            isHidden = true;
            for (int row = cellData.start.Y; row <= cellData.start.Height && row < viewData.cellHeight.Length; row++)
            {
                if (viewData.cellHeight[row] != 0)
                {
                    isHidden = false;
                    break;
                }
            }
            if (isHidden)
                continue;

            Rectangle cellRect = cellData.end;
            if (isColTitle || isRowTitle)
            {
                cellRect = cellData.printTitleEnd;
            }
            if (document.ApplyPrintTitle &&
                (viewData.printTitle.X >= 0 || viewData.printTitle.Y >= 0) &&
                viewData.pagePrintTitle.Count > pageIndex)
            {
                Rectangle pagePrintTitle = viewData.pagePrintTitle[pageIndex];
                if (isColTitle && cellData.start.Height <= pagePrintTitle.Height)
                {
                    // titleBounds records the right and bottom edges reached by title cells drawn
                    // so far. Later body cells are pushed past them so they never paint over the
                    // repeated titles. This depends on title cells coming before body cells in
                    // pageCellData.
                    if (titleBounds.Width == -1 || titleBounds.Width < cellRect.Width)
                    {
                        titleBounds.Width = cellRect.Width;
                    }
                }
                if (isRowTitle && cellData.start.Height <= pagePrintTitle.Height)
                {
                    if (titleBounds.Height == -1 || titleBounds.Height < cellRect.Height)
                    {
                        titleBounds.Height = cellRect.Height;
                    }
                }
                if (!isColTitle && !isRowTitle)
                {
                    if (titleBounds.Width != -1 && !CheckColPrintTitle(viewData.printTitle, cellData, pageArea) && cellRect.X < titleBounds.Width)
                    {
                        cellRect.X = titleBounds.Width;
                    }
                    if (titleBounds.Height != -1 && !CheckRowPrintTitle(viewData.printTitle, cellData, pageArea) && cellRect.Y < titleBounds.Height)
                    {
                        cellRect.Y = titleBounds.Height;
                    }
                }
            }

            // Clamps the fill to the right and bottom margins and to the top-left printable
            // origin.
            if (cellRect.Width > viewData.paperWidth - viewData.marginArea.Width)
            {
                cellRect.Width = viewData.paperWidth - viewData.marginArea.Width;
            }
            if (cellRect.Height > viewData.paperHeight - viewData.marginArea.Height)
            {
                cellRect.Height = viewData.paperHeight - viewData.marginArea.Height;
            }
            if (cellRect.X < viewData.marginArea.X + viewData.offset.X)
            {
                cellRect.X = viewData.marginArea.X + viewData.offset.X;
            }
            if (cellRect.Y < viewData.marginArea.Y + viewData.offset.Y)
            {
                cellRect.Y = viewData.marginArea.Y + viewData.offset.Y;
            }

            // Example at zoom 150: a left edge of 200 becomes 300.
            cellRect = new Rectangle(cellRect.X * zoom / 100, cellRect.Y * zoom / 100, cellRect.Width * zoom / 100, cellRect.Height * zoom / 100);
            // Right and bottom edges become a size for the intersection test.
            Rectangle bounds = new Rectangle(cellRect.X, cellRect.Y, cellRect.Width - cellRect.X, cellRect.Height - cellRect.Y);
            if (rcPaint.IntersectsWith(bounds))
            {
                // The first value of a cell record is its attribute index.
                document.Seek(cellData.pos, SeekOrigin.Begin);
                document.Read(ref attrIndex);
                attrInfo = viewData.attrInfo[attrIndex];
                // A fill code of 0 means the cell has no fill.
                if (attrInfo.fls != 0)
                {
                    draw.PatternOut(cellRect, attrInfo.fls, attrInfo.icvFore, attrInfo.icvBack, true);
                }
            }
        }
    }

    /// <summary>
    /// Draws fill patterns and cell borders for the laid-out page, comparing each cell with the
    /// entry before it in pageCellData so a shared vertical border is not drawn twice. Line output
    /// is wrapped in SetLineBlockWrite and ResetLineBlockWrite.
    /// </summary>
    private void DrawPatternLine(
        ViewData viewData,
        Rectangle rcPaint)
    {
        if (document == null || !document.IsValid)
            return;

        CellAttrInfo attrInfo = new CellAttrInfo();
        CellAttrInfo prevAttrInfo = new CellAttrInfo();
        int attrIndex = 0;
        bool hasPrevCell = false;
        Rectangle titleBounds = new Rectangle(-1, -1, -1, -1);
        int pageIndex = nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1;
        if (pageIndex < 0)
        {
            pageIndex = 0;
        }
        int count = pageCellData.Count;
        draw.ViewGraphics.SetLineBlockWrite();
        for (int i = 0; i < count; i++)
        {
            bool isColTitle = false;
            bool isRowTitle = false;
            CellData cellData = pageCellData[i];
            Rectangle pageArea = viewData.pageRect[pageIndex];
            if (cellData.start.Width < pageArea.X || cellData.start.X > pageArea.Width ||
                cellData.start.Height < pageArea.Y || cellData.start.Y > pageArea.Height)
            {
                if (document.ApplyPrintTitle)
                {
                    isColTitle = CheckColPrintTitle(viewData.printTitle, cellData, pageArea);
                    isRowTitle = CheckRowPrintTitle(viewData.printTitle, cellData, pageArea);
                }
                if (!isColTitle && !isRowTitle)
                {
                    // A cell outside the page breaks the chain of horizontally adjacent cells.
                    hasPrevCell = false;
                    continue;
                }
            }

            bool isHidden = true;
            for (int col = cellData.start.X; col <= cellData.start.Width && col < viewData.cellWidth.Length; col++)
            {
                if (viewData.cellWidth[col] != 0)
                {
                    isHidden = false;
                    break;
                }
            }
            if (isHidden)
                continue;

            isHidden = true;
            for (int row = cellData.start.Y; row <= cellData.start.Height && row < viewData.cellHeight.Length; row++)
            {
                if (viewData.cellHeight[row] != 0)
                {
                    isHidden = false;
                    break;
                }
            }
            if (isHidden)
                continue;

            Rectangle cellRect = cellData.end;
            if (isColTitle || isRowTitle)
            {
                cellRect = cellData.printTitleEnd;
            }
            if (document.ApplyPrintTitle &&
                (viewData.printTitle.X >= 0 || viewData.printTitle.Y >= 0) &&
                viewData.pagePrintTitle.Count > pageIndex)
            {
                Rectangle pagePrintTitle = viewData.pagePrintTitle[pageIndex];
                if (isColTitle && cellData.start.Height <= pagePrintTitle.Height)
                {
                    if (titleBounds.Width == -1 || titleBounds.Width < cellRect.Width)
                    {
                        titleBounds.Width = cellRect.Width;
                    }
                }
                if (isRowTitle && cellData.start.Height <= pagePrintTitle.Height)
                {
                    if (titleBounds.Height == -1 || titleBounds.Height < cellRect.Height)
                    {
                        titleBounds.Height = cellRect.Height;
                    }
                }
                if (!isColTitle && !isRowTitle)
                {
                    if (titleBounds.Width != -1 && !CheckColPrintTitle(viewData.printTitle, cellData, pageArea) && cellRect.X < titleBounds.Width)
                    {
                        cellRect.X = titleBounds.Width;
                    }
                    if (titleBounds.Height != -1 && !CheckRowPrintTitle(viewData.printTitle, cellData, pageArea) && cellRect.Y < titleBounds.Height)
                    {
                        cellRect.Y = titleBounds.Height;
                    }
                }
            }

            cellRect = new Rectangle(cellRect.X * zoom / 100, cellRect.Y * zoom / 100, cellRect.Width * zoom / 100, cellRect.Height * zoom / 100);
            document.Seek(cellData.pos, SeekOrigin.Begin);
            document.Read(ref attrIndex);
            attrInfo = viewData.attrInfo[attrIndex];
            // Inflated by 15 px so that thick borders just outside the repaint area are still
            // redrawn.
            Rectangle bounds = new Rectangle(cellRect.X - 15, cellRect.Y - 15, cellRect.Width - cellRect.X + 15, cellRect.Height - cellRect.Y + 15);
            if (!rcPaint.IntersectsWith(bounds))
                continue;

            if (attrInfo.fls != 0)
            {
                draw.PatternOut(cellRect, attrInfo.fls, attrInfo.icvFore, attrInfo.icvBack, false);
            }

            bool joinStart = false;
            bool joinEnd = false;
            // Border style codes sit in the top byte when passed to LineOut. Style code 6 on
            // adjacent sides makes the line ends join at the corner. The joinStart and joinEnd
            // values otherwise carry over from the previous side drawn in this cell.
            int topStyle = attrInfo.dgTop << 24;
            int bottomStyle = attrInfo.dgBottom << 24;
            int leftStyle = attrInfo.dgLeft << 24;
            int rightStyle = attrInfo.dgRight << 24;
            // Example: top and left style 6 with right style 1 give joinStart true and joinEnd
            // false for the top line. A following side whose style is not 6 keeps these values.
            if (attrInfo.dgTop != 0)
            {
                if (topStyle == 0x6000000)
                {
                    joinStart = leftStyle == 0x6000000;
                    joinEnd = rightStyle == 0x6000000;
                }
                draw.LineOut(cellRect.X, cellRect.Y, cellRect.Width, cellRect.Y, attrInfo.dgTop << 24, attrInfo.icvTop, joinStart, joinEnd);
            }
            if (attrInfo.dgBottom != 0)
            {
                if (bottomStyle == 0x6000000)
                {
                    joinStart = leftStyle == 0x6000000;
                    joinEnd = rightStyle == 0x6000000;
                }
                draw.LineOut(cellRect.X, cellRect.Height, cellRect.Width, cellRect.Height, attrInfo.dgBottom << 24, attrInfo.icvBottom, joinStart, joinEnd);
            }
            if (attrInfo.dgLeft != 0)
            {
                bool drawLeft = true;
                // Skips a left border that the previous cell on the same row already drew as its
                // matching right border. This relies on pageCellData being ordered by row, then
                // column, and hasPrevCell being cleared whenever a cell is skipped.
                if (hasPrevCell)
                {
                    CellData prevCell = pageCellData[i - 1];
                    if (cellData.start.Y == prevCell.start.Y &&
                        cellData.start.Height == prevCell.start.Height &&
                        cellData.start.X - 1 == prevCell.start.Width &&
                        viewData.cellWidth[prevCell.start.X] != 0 &&
                        prevAttrInfo.dgRight == attrInfo.dgLeft)
                    {
                        drawLeft = false;
                    }
                }
                if (drawLeft)
                {
                    if (leftStyle == 0x6000000)
                    {
                        joinStart = topStyle == 0x6000000;
                        joinEnd = bottomStyle == 0x6000000;
                    }
                    draw.LineOut(cellRect.X, cellRect.Y, cellRect.X, cellRect.Height, attrInfo.dgLeft << 24, attrInfo.icvLeft, joinStart, joinEnd);
                }
            }
            if (attrInfo.dgRight != 0)
            {
                if (rightStyle == 0x6000000)
                {
                    joinStart = topStyle == 0x6000000;
                    joinEnd = bottomStyle == 0x6000000;
                }
                draw.LineOut(cellRect.Width, cellRect.Y, cellRect.Width, cellRect.Height, attrInfo.dgRight << 24, attrInfo.icvRight, joinStart, joinEnd);
            }
            // 1 draws from top left to bottom right, 2 from bottom left to top right, and 3 draws
            // both.
            switch (attrInfo.grbitDiag)
            {
                case 1:
                    draw.LineOut(cellRect.X, cellRect.Y, cellRect.Width, cellRect.Height, attrInfo.dgDiag << 24, attrInfo.icvDiag);
                    break;
                case 2:
                    draw.LineOut(cellRect.X, cellRect.Height, cellRect.Width, cellRect.Y, attrInfo.dgDiag << 24, attrInfo.icvDiag);
                    break;
                case 3:
                    draw.LineOut(cellRect.X, cellRect.Y, cellRect.Width, cellRect.Height, attrInfo.dgDiag << 24, attrInfo.icvDiag);
                    draw.LineOut(cellRect.X, cellRect.Height, cellRect.Width, cellRect.Y, attrInfo.dgDiag << 24, attrInfo.icvDiag);
                    break;
            }
            // Remembered for the next cell's shared-border check.
            prevAttrInfo = attrInfo;
            hasPrevCell = true;
        }
        draw.ViewGraphics.ResetLineBlockWrite();
    }

    /// <summary>
    /// Draws cell text for the screen and exports, outside metafile recording.
    /// </summary>
    private void DrawText(
        ViewData viewData,
        Rectangle rcPaint)
    {
        DrawText(viewData, rcPaint, false);
    }

    /// <summary>
    /// Draws the text of each laid-out cell. Each record is read from the document as an attribute
    /// index, a text flag and text runs; the clip for overflowing text is narrowed to the nearest
    /// cells on the same row that hold text.
    /// </summary>
    private void DrawText(
        ViewData viewData,
        Rectangle rcPaint,
        bool isMetaDraw)
    {
        if (document == null || !document.IsValid)
            return;

        CellAttrInfo attrInfo = new CellAttrInfo();
        int attrIndex = 0;
        int nextAttrIndex = 0;
        int index = 0;
        Rectangle cellRect, textRect;
        Rectangle clipRect = new Rectangle(0, 0, 0, 0);
        int textFlag = 0;
        int nextTextFlag = 0;
        // Combines view zoom and sheet scale; it sizes the padding in device units below.
        int drawZoom = zoom * viewData.scale / 100;
        // draw.CharWidth is read once per call, at the first cell that reaches the padding step.
        bool isCharWidthRead = false;
        int cellCharWidth = 0;
        Rectangle titleBounds = new Rectangle(-1, -1, -1, -1);
        int pageIndex = nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1;
        if (pageIndex < 0)
        {
            pageIndex = 0;
        }
        int count = pageCellData.Count;
        for (int i = 0; i < count; i++)
        {
            bool isColTitle = false;
            bool isRowTitle = false;
            CellData cellData = pageCellData[i];
            Rectangle pageArea = viewData.pageRect[pageIndex];
            if (cellData.start.Width < pageArea.X || cellData.start.X > pageArea.Width ||
                cellData.start.Height < pageArea.Y || cellData.start.Y > pageArea.Height)
            {
                if (document.ApplyPrintTitle)
                {
                    isColTitle = CheckColPrintTitle(viewData.printTitle, cellData, pageArea);
                    isRowTitle = CheckRowPrintTitle(viewData.printTitle, cellData, pageArea);
                }
                if (!isColTitle && !isRowTitle)
                {
                    continue;
                }
            }

            if (isColTitle || isRowTitle)
            {
                if (viewData.pagePrintTitle.Count > pageIndex)
                {
                    Rectangle titleArea = viewData.pagePrintTitle[pageIndex];
                    if (isRowTitle)
                    {
                        if (isColTitle)
                        {
                            titleArea.Width = viewData.printTitle.Width > pageArea.X ? pageArea.X - 1 : viewData.printTitle.Width;
                            titleArea.Height = viewData.printTitle.Height > pageArea.Y ? pageArea.Y - 1 : viewData.printTitle.Height;
                        }
                        else
                        {
                            titleArea.X = pageArea.X;
                            titleArea.Width = pageArea.Width;
                        }
                    }
                    else
                    {
                        titleArea.Y = pageArea.Y;
                        titleArea.Height = pageArea.Height;
                    }
                    pageArea = titleArea;
                }
            }

            bool isHidden = true;
            for (index = cellData.start.X; index <= cellData.start.Width && index < viewData.cellWidth.Length; index++)
            {
                if (viewData.cellWidth[index] != 0)
                {
                    isHidden = false;
                    break;
                }
            }
            if (isHidden)
                continue;

            isHidden = true;
            for (index = cellData.start.Y; index <= cellData.start.Height && index < viewData.cellHeight.Length; index++)
            {
                if (viewData.cellHeight[index] != 0)
                {
                    isHidden = false;
                    break;
                }
            }
            if (isHidden)
                continue;

            document.Seek(cellData.pos, SeekOrigin.Begin);
            document.Read(ref attrIndex);
            // A text flag of 0 means the cell holds no text.
            document.Read(ref textFlag);
            if (textFlag == 0)
                continue;

            // The run count and runs are read from where the two values above left the stream.
            int textInfoCount = document.GetTextInfoCount();
            TextInfo[] textInfos = new TextInfo[textInfoCount];
            for (int t = 0; t < textInfoCount; t++)
            {
                textInfos[t] = new TextInfo();
            }
            document.ReadTextInfo(textInfos);
            attrInfo = viewData.attrInfo[attrIndex];
            cellRect = cellData.end;
            if (isColTitle || isRowTitle)
            {
                cellRect = cellData.printTitleEnd;
            }

            // Fill alignment (alc 6) extends the cell rightward over the following adjacent empty
            // cells that also use fill alignment, so the text repeats across them.
            if (attrInfo.alc == 6 && textInfos[0].text.Length != 0)
            {
                int col = cellData.start.X + 1;
                index = i + 1;
                while (index < pageCellData.Count)
                {
                    CellData nextCell = pageCellData[index];
                    if (cellData.start.Y != nextCell.start.Y || col != nextCell.start.X)
                    {
                        break;
                    }
                    document.Seek(nextCell.pos, SeekOrigin.Begin);
                    document.Read(ref nextAttrIndex);
                    document.Read(ref nextTextFlag);
                    if (nextTextFlag >= 1 || viewData.attrInfo[nextAttrIndex].alc != 6)
                    {
                        break;
                    }
                    cellRect.Width += viewData.cellWidth[col];
                    index++;
                    col++;
                }
            }

            // The default text clip runs from the left of the printable area to far right, so
            // unbounded text may overflow. The next steps narrow it to the nearest non-empty
            // neighbours on the same row.
            clipRect.X = viewData.marginArea.X + viewData.offset.X;
            clipRect.Width = clipRect.X + 1048576;
            clipRect.Y = cellRect.Y;
            clipRect.Height = cellRect.Height;

            // alcO overrides rotation: 1 maps to 255 (the stacked value), 2 to 90, and 3 to 180.
            // Rotated text is drawn without the repaint-area test.
            switch (attrInfo.alcO)
            {
                case 1:
                    attrInfo.trot = 255;
                    break;
                case 2:
                    attrInfo.trot = 90;
                    break;
                case 3:
                    attrInfo.trot = 180;
                    break;
            }
            // Alignment 8 is handled as 7.
            if (attrInfo.alc == 8)
            {
                attrInfo.alc = 7;
            }

            // Width of the repeated title columns before this page, added to the clip edges
            // computed below.
            int titleWidth = 0;
            if (document.ApplyPrintTitle && viewData.printTitle.X >= 0 && viewData.printTitle.X < pageArea.X)
            {
                for (index = viewData.printTitle.X; index <= viewData.printTitle.Width; index++)
                {
                    if (index >= pageArea.X)
                    {
                        break;
                    }
                    titleWidth += viewData.cellWidth[index];
                }
            }

            // Example: margin 200, page columns 0 to 9 each 100 wide, and the next cell with text
            // at column 6: the clip's right edge becomes 200 + 6 * 100 = 800, the left edge of
            // column 6.
            if (attrInfo.trot == 255 || attrInfo.trot == 0)
            {
                if (i + 1 < pageCellData.Count && cellData.start.Y == pageCellData[i + 1].start.Y)
                {
                    int endCol = pageArea.Width + 1;
                    for (index = i + 1; index < pageCellData.Count; index++)
                    {
                        CellData nextCell = pageCellData[index];
                        if (cellData.start.Y != nextCell.start.Y)
                        {
                            break;
                        }
                        // Reads only the text flag, which follows the 4-byte attribute index at
                        // the cell record start.
                        document.Seek(nextCell.pos + 4L, SeekOrigin.Begin);
                        document.Read(ref nextTextFlag);
                        if (nextTextFlag >= 1)
                        {
                            endCol = nextCell.start.X;
                            break;
                        }
                    }
                    if (endCol <= pageArea.Width)
                    {
                        clipRect.Width = viewData.marginArea.X + viewData.offset.X;
                        clipRect.Width += titleWidth;
                        for (index = pageArea.X; index < endCol; index++)
                        {
                            clipRect.Width += viewData.cellWidth[index];
                        }
                    }
                }
            }

            // Example: with the same widths and the previous text cell ending at column 1, the
            // left edge becomes 200 + 2 * 100 = 400. If no earlier cell on the row holds text, the
            // edge stays at the page's left.
            if (attrInfo.trot == 255 || attrInfo.trot == 0)
            {
                if (i > 0 && cellData.start.Y == pageCellData[i - 1].start.Y)
                {
                    int startCol = pageArea.X - 1;
                    for (index = i - 1; index >= 0; index--)
                    {
                        CellData prevCell = pageCellData[index];
                        if (cellData.start.Y != prevCell.start.Y)
                        {
                            break;
                        }
                        document.Seek(prevCell.pos + 4L, SeekOrigin.Begin);
                        document.Read(ref nextTextFlag);
                        if (nextTextFlag >= 1)
                        {
                            startCol = prevCell.start.Width;
                            break;
                        }
                    }
                    clipRect.X = viewData.marginArea.X + viewData.offset.X;
                    clipRect.X += titleWidth;
                    for (index = pageArea.X; index <= startCol; index++)
                    {
                        clipRect.X += viewData.cellWidth[index];
                    }
                }
            }

            // Merged cells, and cells whose alignment, vertical alignment or wrapping keep text
            // inside, are clipped to their own rectangle instead of overflowing.
            if (pageCellData[i].start.X != pageCellData[i].start.Width ||
                pageCellData[i].start.Y != pageCellData[i].start.Height ||
                attrInfo.alc == 5 || attrInfo.alc == 7 ||
                attrInfo.alc != 6 && (attrInfo.alcV == 3 || attrInfo.alcV == 4 || attrInfo.fWrap != 0))
            {
                clipRect.X = pageCellData[i].end.X;
                clipRect.Width = pageCellData[i].end.Width;
                clipRect.Y = pageCellData[i].end.Y;
                clipRect.Height = pageCellData[i].end.Height;
                if (document.ApplyPrintTitle &&
                    (viewData.printTitle.X >= 0 || viewData.printTitle.Y >= 0))
                {
                    if (isColTitle || isRowTitle)
                    {
                        clipRect.X = pageCellData[i].printTitleEnd.X;
                        clipRect.Width = pageCellData[i].printTitleEnd.Width;
                        clipRect.Y = pageCellData[i].printTitleEnd.Y;
                        clipRect.Height = pageCellData[i].printTitleEnd.Height;
                    }
                    else
                    {
                        if (titleBounds.Width != -1 && !CheckColPrintTitle(viewData.printTitle, cellData, pageArea) && clipRect.X < titleBounds.Width)
                        {
                            clipRect.X = titleBounds.Width;
                        }
                        if (titleBounds.Height != -1 && !CheckRowPrintTitle(viewData.printTitle, cellData, pageArea) && clipRect.Y < titleBounds.Height)
                        {
                            clipRect.Y = titleBounds.Height;
                        }
                    }
                }
            }

            // Text is never drawn past the right margin.
            int maxRight = viewData.paperWidth - viewData.marginArea.Width;
            if (clipRect.Width > maxRight)
            {
                clipRect.Width = maxRight;
            }

            // Title bounds here use the clip's right and bottom edges, since later body text must
            // start past them.
            if (document.ApplyPrintTitle &&
                (viewData.printTitle.X >= 0 || viewData.printTitle.Y >= 0) &&
                viewData.pagePrintTitle.Count > pageIndex)
            {
                Rectangle pagePrintTitle = viewData.pagePrintTitle[pageIndex];
                if (isColTitle && cellData.start.Height <= pagePrintTitle.Height)
                {
                    if (titleBounds.Width == -1 || titleBounds.Width < clipRect.Width)
                    {
                        titleBounds.Width = clipRect.Width;
                    }
                }
                if (isRowTitle && cellData.start.Height <= pagePrintTitle.Height)
                {
                    if (titleBounds.Height == -1 || titleBounds.Height < clipRect.Height)
                    {
                        titleBounds.Height = clipRect.Height;
                    }
                }
            }

            // textRect keeps layout pixels, while cellRect and clipRect become device pixels at
            // the view zoom.
            textRect = cellRect;
            cellRect = new Rectangle(cellRect.X * zoom / 100, cellRect.Y * zoom / 100, cellRect.Width * zoom / 100, cellRect.Height * zoom / 100);
            clipRect = new Rectangle(clipRect.X * zoom / 100, clipRect.Y * zoom / 100, clipRect.Width * zoom / 100, clipRect.Height * zoom / 100);
            // Caps the clip width to 32767 past its left edge to keep coordinates within the range
            // the drawing path accepts.
            if (clipRect.Width > 32767)
            {
                clipRect.Width = clipRect.X + 32767;
            }
            if (!isCharWidthRead)
            {
                cellCharWidth = draw.CharWidth;
                isCharWidthRead = true;
            }
            // Horizontal text padding is a third of a character width and vertical padding is
            // 3/300 inch, applied both in layout units (textRect) and in zoomed device units
            // (cellRect).
            textRect.X += Tools.Round9((double)(cellCharWidth * viewData.scale / 100), 3.0);
            textRect.Width -= Tools.Round9((double)(cellCharWidth * viewData.scale / 100), 3.0);
            textRect.Y += Tools.Round9((double)(3 * dpiY * viewData.scale / 100), 300.0);
            textRect.Height -= Tools.Round9((double)(3 * dpiY * viewData.scale / 100), 300.0);
            cellRect.X += Tools.Round9((double)(cellCharWidth * drawZoom / 100), 3.0);
            cellRect.Width -= Tools.Round9((double)(cellCharWidth * drawZoom / 100), 3.0);
            cellRect.Y += Tools.Round9((double)(3 * dpiY * drawZoom / 100), 300.0);
            cellRect.Height -= Tools.Round9((double)(3 * dpiY * drawZoom / 100), 300.0);

            // Clip edges become a size for the intersection test.
            Rectangle clipBounds = new Rectangle(clipRect.X, clipRect.Y, clipRect.Width - clipRect.X, clipRect.Height - clipRect.Y);
            if (attrInfo.trot != 0 || rcPaint.IntersectsWith(clipBounds))
            {
                draw.TextOut(textInfos, textInfoCount, textRect, cellRect,
                    (int)attrInfo.trot, (int)attrInfo.alcV, (int)attrInfo.fWrap, (int)attrInfo.alc,
                    (int)attrInfo.fShrinkToFit, (int)attrInfo.cIndent, clipRect, 0, false, isMetaDraw);
            }
        }
    }

    /// <summary>
    /// Draws shapes anchored to cells, with their images and text, at positions derived from the
    /// laid-out column widths and row heights.
    /// </summary>
    private void DrawShape(
        ViewGraphics g,
        ViewData viewData,
        Rectangle rcPaint)
    {
        if (document == null || !document.IsValid)
            return;

        // While printing, shapes and images are skipped until layout has run, because positions
        // from an earlier layout would be wrong for the printer.
        if (isPrinting && reCalc)
            return;

        int index;
        Rectangle shapeRect;
        Rectangle shapeArea = new Rectangle(0, 0, 0, 0);
        int left, top;
        bool isColTitle, isRowTitle;
        Rectangle titleArea;
        // draw's graphics is put back at the end, after all shape drawing.
        ViewGraphics oldGraphics = draw.ViewGraphics;
        int pageIndex = nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1;
        if (pageIndex < 0)
        {
            pageIndex = 0;
        }

        for (int i = 0; i < viewData.shapeCount; i++)
        {
            // Stops when the shape list holds fewer entries than shapeCount.
            if (viewData.shapeInfo.Count == i)
            {
                break;
            }
            isColTitle = false;
            isRowTitle = false;
            // Anchor as cell indexes: X and Y are the start column and row, Width and Height the
            // end column and row.
            Rectangle cellArea = viewData.shapeInfo[i].rect;
            Rectangle pageArea = viewData.pageRect[pageIndex];
            titleArea = new Rectangle(-1, -1, -1, -1);
            // Decides whether the shape lies in the repeated row titles, the column titles or
            // their shared corner. If so, it is positioned relative to that title area instead of
            // the page body.
            if (document.ApplyPrintTitle && viewData.pagePrintTitle.Count > pageIndex && viewData.pagePrintTitle[pageIndex] != titleArea)
            {
                if (viewData.printTitle.Y >= 0)
                {
                    titleArea = viewData.pagePrintTitle[pageIndex];
                    titleArea.X = pageArea.X;
                    titleArea.Width = pageArea.Width;
                    isRowTitle = CheckPrintTitleImage(titleArea, cellArea);
                    if (viewData.printTitle.X >= 0 && !isRowTitle)
                    {
                        titleArea = viewData.pagePrintTitle[pageIndex];
                        titleArea.Width = viewData.printTitle.Width > pageArea.X ? pageArea.X - 1 : viewData.printTitle.Width;
                        titleArea.Height = viewData.printTitle.Height > pageArea.Y ? pageArea.Y - 1 : viewData.printTitle.Height;
                        isRowTitle = isColTitle = CheckPrintTitleImage(titleArea, cellArea);
                    }
                }
                if (viewData.printTitle.X >= 0 && !isRowTitle)
                {
                    titleArea = viewData.pagePrintTitle[pageIndex];
                    titleArea.Y = pageArea.Y;
                    titleArea.Height = pageArea.Height;
                    isColTitle = CheckPrintTitleImage(titleArea, cellArea);
                }
            }
            if (isColTitle || isRowTitle)
            {
                pageArea = titleArea;
            }
            else if (Math.Max(cellArea.X, cellArea.Width) < pageArea.X || Math.Min(cellArea.X, cellArea.Width) > pageArea.Width ||
                     Math.Max(cellArea.Y, cellArea.Height) < pageArea.Y || Math.Min(cellArea.Y, cellArea.Height) > pageArea.Height)
            {
                // Shapes lying wholly outside the page, in either anchor direction, are skipped.
                continue;
            }

            // Same placement as CalcRect2: printable origin plus offset, moved by the widths
            // between the page start and the anchor column.
            left = viewData.marginArea.X + viewData.offset.X;
            top = viewData.marginArea.Y + viewData.offset.Y;
            for (index = cellArea.X; index < pageArea.X; index++)
            {
                left -= viewData.cellWidth[index];
            }
            for (index = pageArea.X; index < cellArea.X; index++)
            {
                left += viewData.cellWidth[index];
            }
            for (index = cellArea.Y; index < pageArea.Y; index++)
            {
                top -= viewData.cellHeight[index];
            }
            for (index = pageArea.Y; index < cellArea.Y; index++)
            {
                top += viewData.cellHeight[index];
            }

            // Title columns and rows preceding the page push the shape right and down.
            if (document.ApplyPrintTitle)
            {
                int titleSize = 0;
                if (viewData.printTitle.X >= 0 && viewData.printTitle.X < pageArea.X)
                {
                    for (index = viewData.printTitle.X; index <= viewData.printTitle.Width; index++)
                    {
                        if (index >= pageArea.X)
                        {
                            break;
                        }
                        titleSize += viewData.cellWidth[index];
                    }
                    left += titleSize;
                }
                titleSize = 0;
                if (viewData.printTitle.Y >= 0 && viewData.printTitle.Y < pageArea.Y)
                {
                    for (index = viewData.printTitle.Y; index <= viewData.printTitle.Height; index++)
                    {
                        if (index >= pageArea.Y)
                        {
                            break;
                        }
                        titleSize += viewData.cellHeight[index];
                    }
                    top += titleSize;
                }
            }

            shapeRect = new Rectangle(left, top, left, top);
            // Spans the cells from the start column up to, not including, the end column; the end
            // cell's share comes from the relative offset below. A reversed anchor subtracts
            // instead.
            if (cellArea.X < cellArea.Width)
            {
                for (index = cellArea.X; index < cellArea.Width; index++)
                {
                    shapeRect.Width += viewData.cellWidth[index];
                }
            }
            else
            {
                for (index = cellArea.Width; index < cellArea.X; index++)
                {
                    shapeRect.Width -= viewData.cellWidth[index];
                }
            }
            if (cellArea.Y < cellArea.Height)
            {
                for (index = cellArea.Y; index < cellArea.Height; index++)
                {
                    shapeRect.Height += viewData.cellHeight[index];
                }
            }
            else
            {
                for (index = cellArea.Height; index < cellArea.Y; index++)
                {
                    shapeRect.Height -= viewData.cellHeight[index];
                }
            }

            Rectangle relative = viewData.shapeInfo[i].rectRelative;
            // Xls anchors give offsets within the anchor cell in 1/1024 of its width and 1/256 of
            // its height. Other formats give them in 96-dpi pixels: horizontal offsets rescale by
            // the ratio of half-em widths, and vertical offsets by dpiX/96 and heightRatio.
            if (document.ExcelFileType == ExcelFileType.Xls)
            {
                // Example: a 100-pixel anchor column and a relative X of 512 add 50 pixels.
                shapeRect.X += viewData.cellWidth[cellArea.X] * relative.X / 1024;
                shapeRect.Width += viewData.cellWidth[cellArea.Width] * relative.Width / 1024;
                shapeRect.Y += viewData.cellHeight[cellArea.Y] * relative.Y / 255;
                shapeRect.Height += viewData.cellHeight[cellArea.Height] * relative.Height / 255;
            }
            else
            {
                // Example for 11 pt at 960 dpi: baseCharWidth is 8 and dpiCharWidth is 74, so a
                // relative X of 16 becomes 16 * 74 / 8 = 148 pixels before the sheet scale.
                int baseCharWidth = (int)((int)(viewData.defFontPoint * 96.0 / 72.0 + 0.5) / 2.0 + 0.5);
                int dpiCharWidth = (int)((int)(viewData.defFontPoint * dpiX / 72.0 + 0.5) / 2.0 + 0.5);
                Rectangle offsetRect = new Rectangle(
                    relative.X > 0 ? relative.X * dpiCharWidth / baseCharWidth : 0,
                    relative.Y > 0 ? (int)(relative.Y * dpiX / 96 * heightRatio) : 0,
                    relative.Width > 0 ? relative.Width * dpiCharWidth / baseCharWidth : 0,
                    relative.Height > 0 ? (int)(relative.Height * dpiX / 96 * heightRatio) : 0);
                shapeRect.X += offsetRect.X * viewData.scale / 100;
                shapeRect.Width += offsetRect.Width * viewData.scale / 100;
                shapeRect.Y += offsetRect.Y * viewData.scale / 100;
                shapeRect.Height += offsetRect.Height * viewData.scale / 100;
            }

            // shapeArea keeps layout pixels for the text box below.
            shapeArea = shapeRect;
            shapeRect = new Rectangle(shapeRect.X * zoom / 100, shapeRect.Y * zoom / 100, shapeRect.Width * zoom / 100, shapeRect.Height * zoom / 100);
            ShapeInfo shapeInfo = viewData.shapeInfo[i];
            // Shape type 1 with a zero line width is not drawn at all, including any text it
            // holds.
            if (shapeInfo.shapeType != 1 || shapeInfo.shapeLine.width != 0)
            {
                // An embedded OLE image gets the shape drawn first and the image over it; the +1
                // makes the inclusive right and bottom edges part of the image size.
                if (shapeInfo.shapeObject.oleImage != null)
                {
                    draw.DrawShape(g, shapeRect, shapeInfo, false);
                    Rectangle imageRect = new Rectangle(shapeRect.X, shapeRect.Y, shapeRect.Width - shapeRect.X + 1, shapeRect.Height - shapeRect.Y + 1);
                    if (g.GraphicsMode == GraphicsMode.Graphics)
                    {
                        g.DrawImage(shapeInfo.shapeObject.oleImage, typeof(Metafile), imageRect);
                    }
                    else
                    {
                        // Non-Graphics targets get the embedded metafile rendered to a bitmap of
                        // the target size.
                        g.DrawImage(JalvoRia.ExcelCreator.ViewGraphics.ResizeEmfToBmpBinary(shapeInfo.shapeObject.oleImage, imageRect.Width, imageRect.Height), typeof(Bitmap), imageRect);
                    }
                }
                else if (shapeInfo.image != null)
                {
                    Rectangle imageRect = new Rectangle(shapeRect.X, shapeRect.Y, shapeRect.Width - shapeRect.X + 1, shapeRect.Height - shapeRect.Y + 1);
                    g.DrawImage(shapeInfo.image, shapeInfo.imageType, imageRect);
                }
                else
                {
                    // Plain shapes are drawn by draw alone.
                    draw.DrawShape(g, shapeRect, shapeInfo, false);
                }

                // A text position of -1 means the shape holds no text.
                if ((int)viewData.shapeInfo[i].shapeText.pos != -1)
                {
                    ShapeText shapeText = viewData.shapeInfo[i].shapeText;
                    // Text is clipped to the whole shape, before margins are applied.
                    Rectangle clipRect = new Rectangle(shapeArea.X * zoom / 100, shapeArea.Y * zoom / 100, shapeArea.Width * zoom / 100, shapeArea.Height * zoom / 100);
                    // Text margins are fixed at 5 on the side matching the alignment. They are
                    // converted from tenths of a millimetre to pixels with the sheet scale.
                    switch (shapeText.alcH)
                    {
                        case 0:
                        case 1:
                            shapeText.margin.Width = 5;
                            break;
                        case 3:
                            shapeText.margin.X = 5;
                            break;
                    }
                    switch (shapeText.alcV)
                    {
                        case 0:
                            shapeText.margin.Height = 5;
                            break;
                        case 2:
                            shapeText.margin.Y = 5;
                            break;
                    }
                    // Example: a margin of 5 at scale 100 and 960 dpi is 5 * 960 / 254 = 18
                    // pixels.
                    shapeArea = new Rectangle(
                        shapeArea.X + shapeText.margin.X * viewData.scale / 100 * dpiX / 254,
                        shapeArea.Y + shapeText.margin.Y * viewData.scale / 100 * dpiY / 254,
                        shapeArea.Width - shapeText.margin.Width * viewData.scale / 100 * dpiX / 254,
                        shapeArea.Height - shapeText.margin.Height * viewData.scale / 100 * dpiY / 254);
                    shapeRect = new Rectangle(shapeArea.X * zoom / 100, shapeArea.Y * zoom / 100, shapeArea.Width * zoom / 100, shapeArea.Height * zoom / 100);
                    // Text runs are read from the document at the shape's text position.
                    document.Seek(shapeText.pos, SeekOrigin.Begin);
                    int textInfoCount = document.GetTextInfoCount();
                    TextInfo[] textInfos = new TextInfo[textInfoCount];
                    for (int t = 0; t < textInfoCount; t++)
                    {
                        textInfos[t] = new TextInfo();
                    }
                    document.ReadTextInfo(textInfos);
                    // Shape text is drawn with wrapping on and rotated by alcO97.
                    draw.TextOut(textInfos, textInfoCount, shapeArea, shapeRect, (int)shapeText.alcO97, (int)shapeText.alcV, 1, (int)shapeText.alcH, 0, 0, clipRect, 0, false);
                }
            }
        }

        draw.ViewGraphics = oldGraphics;
    }

    /// <summary>
    /// Draws canvas images and charts after shapes, with the same page and title placement as
    /// DrawShape.
    /// </summary>
    private void DrawCanvasImage(
        ViewGraphics g,
        ViewData viewData,
        Rectangle rcPaint)
    {
        if (document == null || !document.IsValid)
            return;

        if (isPrinting && reCalc)
            return;

        List<CanvasImage> canvasImages = viewData.canvasImages;
        if (canvasImages == null || canvasImages.Count == 0)
            return;

        int index;
        Rectangle imageRect;
        int left, top;
        bool isColTitle, isRowTitle;
        Rectangle titleArea;
        ViewGraphics oldGraphics = draw.ViewGraphics;
        int pageIndex = nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1;
        if (pageIndex < 0)
        {
            pageIndex = 0;
        }

        foreach (CanvasImage canvasImage in canvasImages)
        {
            isColTitle = false;
            isRowTitle = false;
            Rectangle cellArea;
            // Charts take their anchor from chartPosition; other images from their own start and
            // end cells.
            if (canvasImage.isChart)
            {
                cellArea = new Rectangle(canvasImage.chartPosition.sx, canvasImage.chartPosition.sy, canvasImage.chartPosition.ex, canvasImage.chartPosition.ey);
            }
            else
            {
                cellArea = new Rectangle(canvasImage.x, canvasImage.y, canvasImage.ex, canvasImage.ey);
            }
            Rectangle pageArea = viewData.pageRect[pageIndex];
            titleArea = new Rectangle(-1, -1, -1, -1);
            if (document.ApplyPrintTitle && viewData.pagePrintTitle.Count > pageIndex && viewData.pagePrintTitle[pageIndex] != titleArea)
            {
                if (viewData.printTitle.Y >= 0)
                {
                    titleArea = viewData.pagePrintTitle[pageIndex];
                    titleArea.X = pageArea.X;
                    titleArea.Width = pageArea.Width;
                    isRowTitle = CheckPrintTitleImage(titleArea, cellArea);
                    if (viewData.printTitle.X >= 0 && !isRowTitle)
                    {
                        titleArea = viewData.pagePrintTitle[pageIndex];
                        titleArea.Width = viewData.printTitle.Width > pageArea.X ? pageArea.X - 1 : viewData.printTitle.Width;
                        titleArea.Height = viewData.printTitle.Height > pageArea.Y ? pageArea.Y - 1 : viewData.printTitle.Height;
                        isRowTitle = isColTitle = CheckPrintTitleImage(titleArea, cellArea);
                    }
                }
                if (viewData.printTitle.X >= 0 && !isRowTitle)
                {
                    titleArea = viewData.pagePrintTitle[pageIndex];
                    titleArea.Y = pageArea.Y;
                    titleArea.Height = pageArea.Height;
                    isColTitle = CheckPrintTitleImage(titleArea, cellArea);
                }
            }
            if (isColTitle || isRowTitle)
            {
                pageArea = titleArea;
            }
            else if (Math.Max(cellArea.X, cellArea.Width) < pageArea.X || Math.Min(cellArea.X, cellArea.Width) > pageArea.Width ||
                     Math.Max(cellArea.Y, cellArea.Height) < pageArea.Y || Math.Min(cellArea.Y, cellArea.Height) > pageArea.Height)
            {
                continue;
            }

            // Image offsets and sizes are in 96-dpi pixels and are converted to the layout DPI.
            // Charts instead use anchor cells plus cell-relative offsets, as shapes do.
            left = viewData.marginArea.X + viewData.offset.X + (int)(canvasImage.offsetX * dpiX / 96.0);
            top = viewData.marginArea.Y + viewData.offset.Y + (int)(canvasImage.offsetY * dpiY / 96.0);
            for (index = cellArea.X; index < pageArea.X; index++)
            {
                left -= viewData.cellWidth[index];
            }
            for (index = pageArea.X; index < cellArea.X; index++)
            {
                left += viewData.cellWidth[index];
            }
            for (index = cellArea.Y; index < pageArea.Y; index++)
            {
                top -= viewData.cellHeight[index];
            }
            for (index = pageArea.Y; index < cellArea.Y; index++)
            {
                top += viewData.cellHeight[index];
            }

            if (document.ApplyPrintTitle)
            {
                int titleSize = 0;
                if (viewData.printTitle.X >= 0 && viewData.printTitle.X < pageArea.X)
                {
                    for (index = viewData.printTitle.X; index <= viewData.printTitle.Width; index++)
                    {
                        if (index >= pageArea.X)
                        {
                            break;
                        }
                        titleSize += viewData.cellWidth[index];
                    }
                    left += titleSize;
                }
                titleSize = 0;
                if (viewData.printTitle.Y >= 0 && viewData.printTitle.Y < pageArea.Y)
                {
                    for (index = viewData.printTitle.Y; index <= viewData.printTitle.Height; index++)
                    {
                        if (index >= pageArea.Y)
                        {
                            break;
                        }
                        titleSize += viewData.cellHeight[index];
                    }
                    top += titleSize;
                }
            }

            imageRect = new Rectangle(left, top, left, top);
            if (cellArea.X < cellArea.Width)
            {
                for (index = cellArea.X; index < cellArea.Width; index++)
                {
                    imageRect.Width += viewData.cellWidth[index];
                }
            }
            else
            {
                for (index = cellArea.Width; index < cellArea.X; index++)
                {
                    imageRect.Width -= viewData.cellWidth[index];
                }
            }
            if (cellArea.Y < cellArea.Height)
            {
                for (index = cellArea.Y; index < cellArea.Height; index++)
                {
                    imageRect.Height += viewData.cellHeight[index];
                }
            }
            else
            {
                for (index = cellArea.Height; index < cellArea.Y; index++)
                {
                    imageRect.Height -= viewData.cellHeight[index];
                }
            }

            // Chart size runs from the start cell to the end cell plus offsets converted as in
            // DrawShape; the draw rectangle turns right and bottom edges into a size.
            if (canvasImage.isChart)
            {
                Rectangle relative = new Rectangle(canvasImage.chartPosition.sxh, canvasImage.chartPosition.syv, canvasImage.chartPosition.exh, canvasImage.chartPosition.eyv);
                int baseCharWidth = (int)((int)(viewData.defFontPoint * 96.0 / 72.0 + 0.5) / 2.0 + 0.5);
                int dpiCharWidth = (int)((int)(viewData.defFontPoint * dpiX / 72.0 + 0.5) / 2.0 + 0.5);
                Rectangle offsetRect = new Rectangle(
                    relative.X > 0 ? relative.X * dpiCharWidth / baseCharWidth : 0,
                    relative.Y > 0 ? (int)(relative.Y * dpiX / 96 * heightRatio) : 0,
                    relative.Width > 0 ? relative.Width * dpiCharWidth / baseCharWidth : 0,
                    relative.Height > 0 ? (int)(relative.Height * dpiX / 96 * heightRatio) : 0);
                imageRect.X += offsetRect.X * viewData.scale / 100;
                imageRect.Width += offsetRect.Width * viewData.scale / 100;
                imageRect.Y += offsetRect.Y * viewData.scale / 100;
                imageRect.Height += offsetRect.Height * viewData.scale / 100;
                Rectangle drawRect = new Rectangle(imageRect.X * zoom / 100, imageRect.Y * zoom / 100, (imageRect.Width - imageRect.X) * zoom / 100, (imageRect.Height - imageRect.Y) * zoom / 100);
                if (canvasImage.imageBinary != null)
                {
                    g.DrawImage(canvasImage.imageBinary, canvasImage.imageType, drawRect);
                }
            }
            else
            {
                // Other images keep their own size. Example: 200 pixels at 96 dpi become 2000 at
                // 960 dpi.
                imageRect = new Rectangle(left, top, (int)(canvasImage.width * dpiX / 96.0), (int)(canvasImage.height * dpiY / 96.0));
                Rectangle drawRect = new Rectangle(imageRect.X * zoom / 100, imageRect.Y * zoom / 100, imageRect.Width * zoom / 100, imageRect.Height * zoom / 100);
                if (canvasImage.imageBinary != null)
                {
                    g.DrawImage(canvasImage.imageBinary, canvasImage.imageType, drawRect);
                }
            }
        }

        draw.ViewGraphics = oldGraphics;
    }

    /// <summary>
    /// Draws the three sections of the header and of the footer. current and all feed page-number
    /// fields when the strings are formatted.
    /// </summary>
    private void DrawHeaderFooter(
        ViewData viewData,
        Rectangle rcPaint,
        int current,
        int all)
    {
        Rectangle zoomArea, area;
        // Without alignWithMargins, headers and footers use a fixed 18 mm side inset. Rectangles
        // are left/top/right/bottom.
        int left = viewData.alignWithMargins ? viewData.marginArea.X : 180 * dpiX / 254;
        int right = viewData.alignWithMargins ? viewData.marginArea.Width : 180 * dpiY / 254;
        // Header band: from the header distance down to the paper height less the top margin,
        // between the side insets.
        area = new Rectangle(left, viewData.headerMargin, viewData.paperWidth - right, viewData.paperHeight - viewData.marginArea.Y);
        zoomArea = new Rectangle(left * zoom / 100, viewData.headerMargin * zoom / 100, viewData.paperWidth * zoom / 100 - right * zoom / 100, (viewData.paperHeight - viewData.marginArea.Y) * zoom / 100);
        // When printing, the unprintable border is subtracted, and the unzoomed area is used
        // directly as the device area.
        if (isPrinting)
        {
            area.X -= invalidArea.X;
            area.Y -= invalidArea.Y;
            area.Width -= invalidArea.X;
            area.Height -= invalidArea.Y;
            zoomArea = area;
        }

        TextInfo[] textInfos;
        // Header text is drawn only when its band meets the repaint rectangle.
        if (rcPaint.IntersectsWith(zoomArea))
        {
            // Sections 0, 1 and 2 of the header string are drawn left-, center- and right-aligned
            // (alignment 1, 2, 3); footers use bottom alignment.
            textInfos = Format.FormatHeaderFooterString(viewData.headerString, 0, current, all, viewData.sheetName);
            if (textInfos != null)
            {
                draw.TextOut(textInfos, textInfos.Length, area, zoomArea, 0, 0, 0, 1, 0, 0, zoomArea, 0, true);
                Array.Clear(textInfos, 0, textInfos.Length);
            }
            textInfos = Format.FormatHeaderFooterString(viewData.headerString, 1, current, all, viewData.sheetName);
            if (textInfos != null)
            {
                draw.TextOut(textInfos, textInfos.Length, area, zoomArea, 0, 0, 0, 2, 0, 0, zoomArea, 0, true);
                Array.Clear(textInfos, 0, textInfos.Length);
            }
            textInfos = Format.FormatHeaderFooterString(viewData.headerString, 2, current, all, viewData.sheetName);
            if (textInfos != null)
            {
                draw.TextOut(textInfos, textInfos.Length, area, zoomArea, 0, 0, 0, 3, 0, 0, zoomArea, 0, true);
                Array.Clear(textInfos, 0, textInfos.Length);
            }
        }

        // Footer band: from the top margin down to the footer distance above the paper bottom;
        // text is bottom aligned in it.
        area = new Rectangle(left, viewData.marginArea.Y, viewData.paperWidth - right, viewData.paperHeight - viewData.footerMargin);
        zoomArea = new Rectangle(left * zoom / 100, viewData.marginArea.Y * zoom / 100, viewData.paperWidth * zoom / 100 - right * zoom / 100, (viewData.paperHeight - viewData.footerMargin) * zoom / 100);
        if (isPrinting)
        {
            area.X -= invalidArea.X;
            area.Y -= invalidArea.Y;
            area.Width -= invalidArea.X;
            area.Height -= invalidArea.Y;
            zoomArea = area;
        }
        if (rcPaint.IntersectsWith(zoomArea))
        {
            // textArea is taken before the SVG extension, so only the clip grows.
            Rectangle textArea = zoomArea;
            // SVG output extends the footer clip by 1 mm below so descenders are not cut.
            if (isSaveSvg)
            {
                zoomArea.Height += 10 * dpiY / 254;
            }
            textInfos = Format.FormatHeaderFooterString(viewData.footerString, 0, current, all, viewData.sheetName);
            if (textInfos != null)
            {
                draw.TextOut(textInfos, textInfos.Length, area, textArea, 0, 2, 0, 1, 0, 0, zoomArea, 0, true);
                Array.Clear(textInfos, 0, textInfos.Length);
            }
            textInfos = Format.FormatHeaderFooterString(viewData.footerString, 1, current, all, viewData.sheetName);
            if (textInfos != null)
            {
                draw.TextOut(textInfos, textInfos.Length, area, textArea, 0, 2, 0, 2, 0, 0, zoomArea, 0, true);
                Array.Clear(textInfos, 0, textInfos.Length);
            }
            textInfos = Format.FormatHeaderFooterString(viewData.footerString, 2, current, all, viewData.sheetName);
            if (textInfos != null)
            {
                draw.TextOut(textInfos, textInfos.Length, area, textArea, 0, 2, 0, 3, 0, 0, zoomArea, 0, true);
                Array.Clear(textInfos, 0, textInfos.Length);
            }
        }
    }

    [DllImport("User32.dll")]
    private static extern IntPtr GetDC(IntPtr hWnd);
    [DllImport("User32.dll")]
    private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);
    [DllImport("gdi32.dll")]
    private static extern IntPtr CreateEnhMetaFile(
        IntPtr hdc, // handle to DC
        string fileName, // file name
        IntPtr rc, // bounding rectangle
        string description // description
        );
    [DllImport("gdi32.dll")]
    private static extern IntPtr CloseEnhMetaFile(IntPtr hdc);
    [DllImport("gdi32.dll")]
    private static extern bool DeleteEnhMetaFile(IntPtr metafile);
    /// <summary>
    /// CharSet.Unicode marshals the string as UTF-16 and binds the wide-character entry point;
    /// cbString is the length in characters.
    /// </summary>
    [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern bool GetTextExtentPoint32(IntPtr hdc, string lpString, int cbString, out Size lpSize);

    /// <summary>
    /// Creates a reference-less enhanced metafile device context.
    /// </summary>
    private IntPtr CreateEnhMetafile()
    {
        Rectangle rc = new Rectangle(0, 0, 0, 0);
        // A null device, file name and bounds ask GDI for a memory-based metafile whose bounds it
        // works out itself.
        return CreateEnhMetaFile((IntPtr)0, null, (IntPtr)0, null);
    }

    /// <summary>
    /// Replaces any previously held metafile with the one closed from the given context.
    /// </summary>
    private Metafile CloseEnhMetafile(IntPtr hDC)
    {
        // The previously held metafile is disposed before the new handle replaces it.
        DeleteEnhMetafile();
        this.metafile = new Henhmetafile(CloseEnhMetaFile(hDC));
        // The returned Metafile is built on the same handle the field keeps.
        return new Metafile(this.metafile.HENHMETAFILE, false);
    }

    private void DeleteEnhMetafile()
    {
        if (this.metafile != null)
            this.metafile.Dispose();
    }

    /// <summary>
    /// Saves a page.
    /// </summary>
    /// <param name="g">Graphics.</param>
    /// <param name="pdfDocument">JalvoRia.PDF.Document instance.</param>
    /// <param name="page">page.</param>
    /// <param name="pdfWriter">JalvoRia.PDF.Writer instance.</param>
    private int SavePage(Graphics g,
                         JalvoRia.PDF.Document pdfDocument,
                         int page,
                         int now,
                         int max,
                         JalvoRia.PDF.Writer pdfWriter,
                         ref bool stop)
    {
        // Each PDF page is rendered at 100% zoom with the sheet's scale. nowPage and allPage are
        // temporarily repurposed for page iteration, and are restored afterwards along with zoom.
        saveZoom = zoom;
        zoom = 100;

        // page is the sheet index here, not a page number.
        ViewData viewData = (ViewData)(document.ViewData[page]);
        draw.PageZoom = 96.0 * viewData.scale / 100.0;
        draw.Zoom = zoom * viewData.scale / 100;

        // nowPage and allPage are saved and set for this sheet; nowPage starts at its first page.
        int sPage = this.nowPage;
        int sAll = this.allPage;
        nowPage = 0;
        allPage = max;

        int i;
        for (i = 0; i < viewData.pageRectCount; ++i)
        {
            // Empty and hidden sheets add no PDF page but still advance nowPage; the page total in
            // SavePdf skips them the same way.
            if (viewData.dataCount == 0 && viewData.shapeCount == 0)
            {
                nowPage++;
                continue;
            }
            if (!viewData.isVisible)
            {
                nowPage++;
                continue;
            }
            JalvoRia.PDF.Objects.PageObject pdfPage = pdfDocument.Pages.CreatePage();
            if (viewData.orientation == PaperOrientation.Landscape)
            {
                // PDF page size in points: tenths of a millimetre * 72 / 254. Example: 2100 gives
                // about 595 pt.
                pdfPage.PaperSize = new SizeF(viewData.paperInfo.Height * 72f / 254f, viewData.paperInfo.Width * 72f / 254f);
            }
            else
            {
                pdfPage.PaperSize = new SizeF(viewData.paperInfo.Width * 72f / 254f, viewData.paperInfo.Height * 72f / 254f);
            }

            JalvoRia.PDF.Drawing.Graphics pdfGraphics = pdfPage.GetGraphics();

            pdfGraphics.IsReplaceYenSign = document.PdfIsReplaceYenSign;
            pdfGraphics.IsRegacyFontStyle = document.PdfIsRegacyFontStyle;

            pdfGraphics.PageUnit = GraphicsUnit.Pixel;
            // The PDF graphics uses dpiX as its resolution, so layout pixels map to page points.
            pdfGraphics.Dpi = (short)dpiX;
            pdfGraphics.PatternDpi = (short)document.PdfPatternQuality;

            ViewGraphics viewGraphics = new ViewGraphics(g, pdfGraphics, pdfDocument, GraphicsMode.Pdf);
            viewGraphics.ImageType = (PDF.Objects.ImageObject.ImageType)document.PdfImageType;

            // The repaint rectangle is the printable area, so every pass draws only cells that
            // meet it.
            Rectangle rcPaint = new Rectangle(
                viewData.marginArea.X * zoom / 100,
                viewData.marginArea.Y * zoom / 100,
                (viewData.paperWidth - viewData.marginArea.Width) * zoom / 100,
                (viewData.paperHeight - viewData.marginArea.Height) * zoom / 100);

            draw.ViewGraphics = viewGraphics;
            draw.SetDpi((int)dpiX, (int)dpiY);
            // now is the running PDF page number shown in headers and footers.
            DrawHeaderFooter(viewData, rcPaint, now, max);
            OnDraw(viewGraphics, viewData, rcPaint, true);
            // Forces a full relayout for the next page, since nowPage changes.
            reCalc = true;

            pdfGraphics.ResetGraphicsState();
            // The handler may set Stop to abort; the page just drawn remains in the document.
            PDFPageSavedEventArgs ev = new PDFPageSavedEventArgs(now, max);
            OnPDFPageSaved(ev);
            if (ev.Stop)
            {
                stop = true;
                break;
            }

            // Moves to the next page of the sheet and the next output page number.
            nowPage++;
            now++;
            // Flushes the writer every 100 pages to limit buffered output.
            if (now % 100 == 0)
            {
                pdfWriter.Flush();
            }
        }

        nowPage = sPage;
        allPage = sAll;

        zoom = saveZoom;
        draw.PageZoom = 96.0 * viewData.scale / 100.0;
        draw.Zoom = zoom * viewData.scale / 100;
        // The next free page number, for the following sheet.
        return now;
    }

    /// <summary>
    /// Adds one empty page using the sheet's original paper size; nothing is drawn on it.
    /// </summary>
    private void SaveBlankPage(
        JalvoRia.PDF.Document pdfDocument,
        JalvoRia.PDF.Writer pdfWriter)
    {
        // Reads the first sheet, so at least one sheet must exist.
        ViewData viewData = (ViewData)document.ViewData[0];

        JalvoRia.PDF.Objects.PageObject pdfPage = pdfDocument.Pages.CreatePage();
        if (viewData.orientation == PaperOrientation.Landscape)
        {
            // Landscape swaps the original paper width and height, converted from tenths of a
            // millimetre to points.
            pdfPage.PaperSize = new SizeF(viewData.paperHeightOrg * 72f / 254f, viewData.paperWidthOrg * 72f / 254f);
        }
        else
        {
            pdfPage.PaperSize = new SizeF(viewData.paperWidthOrg * 72f / 254f, viewData.paperHeightOrg * 72f / 254f);
        }
    }

    /// <summary>
    /// Renders a page as an image.
    /// </summary>
    /// <param name="page">page.</param>
    private int SaveImagePage(int page, int now, int max, ref bool stop)
    {
        // Same state handling as SavePage: zoom is forced to 100 and nowPage walks the sheet's
        // pages.
        saveZoom = zoom;
        zoom = 100;

        ViewData viewData = (ViewData)(document.ViewData[page]);
        draw.PageZoom = 96.0 * viewData.scale / 100.0;
        draw.Zoom = zoom * viewData.scale / 100;

        int sPage = this.nowPage;
        int sAll = this.allPage;
        nowPage = 0;
        allPage = max;

        int i;
        for (i = 0; i < viewData.pageRectCount; ++i)
        {
            if (viewData.dataCount == 0 && viewData.shapeCount == 0)
            {
                nowPage++;
                continue;
            }
            if (!viewData.isVisible)
            {
                nowPage++;
                continue;
            }

            // The bitmap is the full paper at layout DPI. Example: A4 at 960 dpi is about 7937 x
            // 11225 px.
            Size bmpSize = new Size(viewData.paperWidth * zoom / 100, viewData.paperHeight * zoom / 100);
            Bitmap bmp = new Bitmap(bmpSize.Width, bmpSize.Height, PixelFormat.Format32bppArgb);
            // The bitmap is tagged with the layout DPI so its physical size matches the paper.
            bmp.SetResolution(dpiX, dpiY);

            Graphics graphics = Graphics.FromImage(bmp);
            // Each page starts as a white sheet.
            graphics.Clear(Color.White);
            ViewGraphics viewGraphics = new ViewGraphics(graphics, GraphicsMode.Graphics);

            Rectangle rcPaint = new Rectangle(
                viewData.marginArea.X * zoom / 100,
                viewData.marginArea.Y * zoom / 100,
                (viewData.paperWidth - viewData.marginArea.Width) * zoom / 100,
                (viewData.paperHeight - viewData.marginArea.Height) * zoom / 100);

            draw.ViewGraphics = viewGraphics;
            draw.SetDpi((int)dpiX, (int)dpiY);
            DrawHeaderFooter(viewData, rcPaint, now, max);
            OnDraw(viewGraphics, viewData, rcPaint, true);
            reCalc = true;

            // The handler receives the page number, the total and the bitmap.
            ImagePageSavedEventArgs ev = new ImagePageSavedEventArgs(now, max, bmp);
            OnImagePageSaved(ev);

            // Only the Graphics is disposed here; the bitmap has been passed to the handler.
            graphics.Dispose();

            if (ev.Stop)
            {
                stop = true;
                break;
            }

            nowPage++;
            now++;

            // Yields between pages during the long image export.
            Thread.Sleep(1);
        }

        nowPage = sPage;
        allPage = sAll;

        zoom = saveZoom;
        draw.PageZoom = 96.0 * viewData.scale / 100.0;
        draw.Zoom = zoom * viewData.scale / 100;
        return now;
    }

    /// <summary>
    /// Cells of the current page, in the order CalcRect2 found them in viewData.cellData. The
    /// border and text passes compare neighbouring entries, so they rely on that order.
    /// </summary>
    private List<CellData> pageCellData = new List<CellData>();

    /// <summary>
    /// Optional signing handler. When signing is active and this is set, SavePdf and SavePDF2 route
    /// signing to it instead of giving certificate data to the PDF library.
    /// </summary>
    public PdfSignatureExternalOperationEventHandler PdfSignatureExternalOperation;
    /// <summary>
    /// Forwards the PDF library's signing request to the public handler. Signed data is passed back
    /// only when the handler supplies it, together with the handler's retry choice.
    /// </summary>
    protected void Document_PdfSignatureExternalOperation(object sender, JalvoRia.PDF.PdfSignatureExternalOperationEventArgs e)
    {
        PdfSignatureExternalOperationEventArgs ev =
            new PdfSignatureExternalOperationEventArgs(e.Data, e.Capacity, e.IsTimeStamp, e.RetryCount);
        if (PdfSignatureExternalOperation != null)
        {
            PdfSignatureExternalOperation(this, ev);
            if (ev.SignedData != null)
            {
                e.SetSignedData(ev.SignedData, ev.Retry);
            }
        }
    }

    /// <summary>
    /// Optional timestamp handler; when set it takes priority over a timestamp URL.
    /// </summary>
    public PdfSignatureExternalOperationEventHandler PdfSignatureTimeStampExternalOperation;
    /// <summary>
    /// Same forwarding as Document_PdfSignatureExternalOperation, for timestamp requests.
    /// </summary>
    protected void Document_PdfSignatureTimeStampExternalOperation(object sender, JalvoRia.PDF.PdfSignatureExternalOperationEventArgs e)
    {
        PdfSignatureExternalOperationEventArgs ev =
            new PdfSignatureExternalOperationEventArgs(e.Data, e.Capacity, e.IsTimeStamp, e.RetryCount);
        if (PdfSignatureTimeStampExternalOperation != null)
        {
            PdfSignatureTimeStampExternalOperation(this, ev);
            if (ev.SignedData != null)
            {
                e.SetSignedData(ev.SignedData, ev.Retry);
            }
        }
    }

    public PdfSignatureExternalOperationEventHandler PdfDocTimeStampExternalOperation;
    /// <summary>
    /// Same forwarding for document timestamp requests, through PdfDocTimeStampExternalOperation.
    /// </summary>
    protected void Document_PdfDocTimeStampExternalOperation(object sender, JalvoRia.PDF.PdfSignatureExternalOperationEventArgs e)
    {
        PdfSignatureExternalOperationEventArgs ev =
            new PdfSignatureExternalOperationEventArgs(e.Data, e.Capacity, e.IsTimeStamp, e.RetryCount);
        if (PdfDocTimeStampExternalOperation != null)
        {
            PdfDocTimeStampExternalOperation(this, ev);
            if (ev.SignedData != null)
            {
                e.SetSignedData(ev.SignedData, ev.Retry);
            }
        }
    }
    public delegate void PDFPageSavedEventHandler(object sender, PDFPageSavedEventArgs e);
    /// <summary>
    /// Raised after each PDF page is drawn; setting Stop on the arguments ends the export.
    /// </summary>
    public event PDFPageSavedEventHandler PDFPageSaved;
    protected virtual void OnPDFPageSaved(PDFPageSavedEventArgs e)
    {
        if (PDFPageSaved != null)
        {
            PDFPageSaved(this, e);
        }
    }

    public delegate void ImagePageSavedEventHandler(object sender, ImagePageSavedEventArgs e);
    /// <summary>
    /// Raised with each rendered page bitmap; setting Stop on the arguments ends the export.
    /// </summary>
    public event ImagePageSavedEventHandler ImagePageSaved;
    protected virtual void OnImagePageSaved(ImagePageSavedEventArgs e)
    {
        if (ImagePageSaved != null)
        {
            ImagePageSaved(this, e);
        }
    }
}

}
