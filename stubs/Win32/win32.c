/*
 * Stand-in for the Windows DLLs gdi32.dll, user32.dll, kernel32.dll and winspool.drv, for Mono on
 * Linux (mapped by JalvoRia.ExcelCreator.dll.config). It has exactly the entry points the library
 * imports from them. A device context here is a libgdiplus graphics on a small memory bitmap, as
 * Mono's System.Drawing takes an HDC to be a libgdiplus graphics (Graphics.FromHdc, GetHdc) and a
 * HFONT to be a libgdiplus font (Font.ToHfont). Text is measured through the libgdiplus flat API.
 * No printers: DeviceCapabilities fails, and enhanced metafiles cannot be recorded.
 */
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <strings.h>

typedef int BOOL;
typedef uint16_t WCHAR;
typedef struct { float x, y, w, h; } RectF;
typedef struct { int cx, cy; } SIZE;
typedef struct {
    int tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth,
        tmMaxCharWidth, tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
    WCHAR tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar;
    unsigned char tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
} TEXTMETRICW;

/* libgdiplus flat API, loaded at first use */
static int (*pStartup)(uintptr_t *, const void *, void *);
static int (*pCreateBitmap)(int, int, int, int, void *, void **);
static int (*pImageGraphics)(void *, void **);
static int (*pDeleteGraphics)(void *);
static int (*pDisposeImage)(void *);
static int (*pSetPageUnit)(void *, int);
static int (*pTypographic)(void **);
static int (*pCloneFormat)(void *, void **);
static int (*pGetFormatFlags)(void *, int *);
static int (*pSetFormatFlags)(void *, int);
static int (*pMeasureString)(void *, const WCHAR *, int, void *, const RectF *, void *, RectF *, int *, int *);
static int (*pFontHeightGivenDpi)(void *, float, float *);
static int (*pFontStyle)(void *, int *);
static int (*pFamily)(void *, void **);
static int (*pDeleteFamily)(void *);
static int (*pEmHeight)(void *, int, uint16_t *);
static int (*pCellAscent)(void *, int, uint16_t *);
static int (*pCellDescent)(void *, int, uint16_t *);
static int (*pLineSpacing)(void *, int, uint16_t *);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int loaded;          /* 1 loaded, -1 failed */
static void *measureDc;     /* a DC of our own to measure on: a caller's DC is busy while it is lent out */
static void *measureFormat; /* generic typographic, trailing spaces measured, no wrapping */

/* DCs made here (with their bitmap) and the font selected into any DC */
#define DCS 64
static struct { void *dc, *bitmap, *font; } dcs[DCS];

static int load(void)
{
    void *h;
    if (loaded)
        return loaded > 0;
    loaded = -1;
    if (!(h = dlopen("libgdiplus.so.0", RTLD_NOW)))
        return 0;
#define SYM(p, name) if (!(*(void **)&p = dlsym(h, name))) return 0
    SYM(pStartup, "GdiplusStartup"); SYM(pCreateBitmap, "GdipCreateBitmapFromScan0");
    SYM(pImageGraphics, "GdipGetImageGraphicsContext"); SYM(pDeleteGraphics, "GdipDeleteGraphics");
    SYM(pDisposeImage, "GdipDisposeImage"); SYM(pSetPageUnit, "GdipSetPageUnit");
    SYM(pTypographic, "GdipStringFormatGetGenericTypographic"); SYM(pCloneFormat, "GdipCloneStringFormat");
    SYM(pGetFormatFlags, "GdipGetStringFormatFlags"); SYM(pSetFormatFlags, "GdipSetStringFormatFlags"); SYM(pMeasureString, "GdipMeasureString");
    SYM(pFontHeightGivenDpi, "GdipGetFontHeightGivenDPI"); SYM(pFontStyle, "GdipGetFontStyle");
    SYM(pFamily, "GdipGetFamily"); SYM(pDeleteFamily, "GdipDeleteFontFamily");
    SYM(pEmHeight, "GdipGetEmHeight"); SYM(pCellAscent, "GdipGetCellAscent");
    SYM(pCellDescent, "GdipGetCellDescent"); SYM(pLineSpacing, "GdipGetLineSpacing");
#undef SYM
    loaded = 1;
    return 1;
}

static int slot(void *dc)
{
    for (int i = 0; i < DCS; i++)
        if (dcs[i].dc == dc)
            return i;
    return -1;
}

/* A DC: a graphics (pixel units) on a 100 x 100 32bpp ARGB bitmap, as new Bitmap(100, 100) gives. */
static void *newDc(void)
{
    void *bitmap = 0, *g = 0;
    int i = slot(0);
    if (i < 0 || !load())
        return 0;
    if (pCreateBitmap(100, 100, 0, 0x0026200A, 0, &bitmap) == 18) {
        /* GdiplusNotInitialized: System.Drawing has not started libgdiplus yet */
        uintptr_t token;
        struct { uint32_t version; void *callback; BOOL noThread, noCodecs; } input = { 1, 0, 0, 0 };
        pStartup(&token, &input, 0);
        pCreateBitmap(100, 100, 0, 0x0026200A, 0, &bitmap);
    }
    if (!bitmap || pImageGraphics(bitmap, &g) != 0) {
        if (bitmap)
            pDisposeImage(bitmap);
        return 0;
    }
    pSetPageUnit(g, 2);
    dcs[i].dc = g;
    dcs[i].bitmap = bitmap;
    dcs[i].font = 0;
    return g;
}

static BOOL deleteDc(void *dc)
{
    int i = dc ? slot(dc) : -1;
    if (i < 0 || !dcs[i].bitmap)
        return 0;
    pDeleteGraphics(dcs[i].dc);
    pDisposeImage(dcs[i].bitmap);
    memset(&dcs[i], 0, sizeof dcs[i]);
    return 1;
}

/* The font selected into dc, the size of text in it (pixels, as GDI on a 96 dpi display) and the
 * family's vertical metrics scaled to the font's em size in pixels. */
static void *measure(void *dc, const WCHAR *text, int count, SIZE *size, TEXTMETRICW *tm)
{
    int i = dc ? slot(dc) : -1, style = 0;
    void *font = i < 0 ? 0 : dcs[i].font, *family = 0;
    uint16_t em = 0, ascent = 0, descent = 0, spacing = 0;
    float line = 0;
    RectF layout = { 0, 0, 1e6f, 1e6f }, box = { 0, 0, 0, 0 };

    if (!font || !load())
        return 0;
    if (!measureDc) {
        void *format = 0;
        int flags = 0;
        if (!(measureDc = newDc()) || pTypographic(&format) != 0 || pCloneFormat(format, &measureFormat) != 0)
            return 0;
        pGetFormatFlags(measureFormat, &flags);
        pSetFormatFlags(measureFormat, flags | 0x0800 | 0x1000);   /* MeasureTrailingSpaces, NoWrap */
    }
    if (pFontHeightGivenDpi(font, 96, &line) != 0 || pFontStyle(font, &style) != 0 || pFamily(font, &family) != 0)
        return 0;
    pEmHeight(family, style, &em);
    pCellAscent(family, style, &ascent);
    pCellDescent(family, style, &descent);
    pLineSpacing(family, style, &spacing);
    pDeleteFamily(family);
    if (!em || !spacing)
        return 0;
    float px = line * em / spacing;   /* em size in pixels */
    int tmAscent = (int)(ascent * px / em + 0.5f), tmDescent = (int)(descent * px / em + 0.5f);
    if (size) {
        if (count > 0 && pMeasureString(measureDc, text, count, font, &layout, measureFormat, &box, 0, 0) != 0)
            return 0;
        size->cx = (int)(box.w + 0.5f);
        size->cy = tmAscent + tmDescent;
    }
    if (tm) {
        SIZE x, w;
        static const WCHAR lx[] = { 'x' }, uw[] = { 'W' };
        memset(tm, 0, sizeof *tm);
        tm->tmHeight = tmAscent + tmDescent;
        tm->tmAscent = tmAscent;
        tm->tmDescent = tmDescent;
        tm->tmInternalLeading = tm->tmHeight - (int)(px + 0.5f);
        tm->tmExternalLeading = (int)(line + 0.5f) > tm->tmHeight ? (int)(line + 0.5f) - tm->tmHeight : 0;
        if (measure(dc, lx, 1, &x, 0) && measure(dc, uw, 1, &w, 0)) {
            tm->tmAveCharWidth = x.cx;
            tm->tmMaxCharWidth = w.cx;
        }
        tm->tmWeight = (style & 1) ? 700 : 400;
        tm->tmDigitizedAspectX = tm->tmDigitizedAspectY = 96;
        tm->tmFirstChar = 0x20;
        tm->tmLastChar = 0xFFFC;
        tm->tmDefaultChar = 0x1F;
        tm->tmBreakChar = 0x20;
        tm->tmItalic = (style & 2) != 0;
        tm->tmUnderlined = (style & 4) != 0;
        tm->tmStruckOut = (style & 8) != 0;
        tm->tmPitchAndFamily = 0x06;   /* TMPF_VECTOR | TMPF_TRUETYPE */
        tm->tmCharSet = 1;             /* DEFAULT_CHARSET */
    }
    return font;
}

/* gdi32 */
void *CreateDC(const char *driver, const char *device, const char *output, void *initData)
{
    void *dc = 0;
    pthread_mutex_lock(&lock);
    if (driver && !strcasecmp(driver, "DISPLAY"))   /* no printers here */
        dc = newDc();
    pthread_mutex_unlock(&lock);
    return dc;
}

void *CreateCompatibleDC(void *dc)
{
    pthread_mutex_lock(&lock);
    void *result = newDc();
    pthread_mutex_unlock(&lock);
    return result;
}

BOOL DeleteDC(void *dc)
{
    pthread_mutex_lock(&lock);
    BOOL result = deleteDc(dc);
    pthread_mutex_unlock(&lock);
    return result;
}

/* Keeps the font per DC (any DC, also one lent by Graphics.GetHdc); returns the one before. */
void *SelectObject(void *dc, void *object)
{
    void *old = 0;
    pthread_mutex_lock(&lock);
    int i = dc ? slot(dc) : -1;
    if (i < 0 && object && (i = slot(0)) >= 0)
        dcs[i].dc = dc;
    if (i >= 0) {
        old = dcs[i].font;
        dcs[i].font = object;
        if (!object && !dcs[i].bitmap)
            dcs[i].dc = 0;
    }
    pthread_mutex_unlock(&lock);
    return old;
}

/* The HFONTs are Mono's own fonts, freed by Font.Dispose: nothing to delete here. */
BOOL DeleteObject(void *object)
{
    return object != 0;
}

BOOL GetTextExtentPoint32(void *dc, const WCHAR *text, int count, SIZE *size)
{
    pthread_mutex_lock(&lock);
    BOOL result = measure(dc, text, count, size, 0) != 0;
    pthread_mutex_unlock(&lock);
    return result;
}

BOOL GetTextExtentPoint32W(void *dc, const WCHAR *text, int count, SIZE *size)
{
    return GetTextExtentPoint32(dc, text, count, size);
}

BOOL GetTextMetricsW(void *dc, TEXTMETRICW *tm)
{
    pthread_mutex_lock(&lock);
    BOOL result = measure(dc, 0, 0, 0, tm) != 0;
    pthread_mutex_unlock(&lock);
    return result;
}

/* Drawing through a DC is not stood in for: the library draws with System.Drawing and its PDF code. */
BOOL TextOut(void *dc, int x, int y, const char *text, int count)
{
    return 0;
}

int SetBkMode(void *dc, int mode)
{
    return 2;   /* OPAQUE, the default before */
}

/* No enhanced metafiles: creating one fails, as a recording DC is not stood in for. */
void *CreateEnhMetaFile(void *dc, const char *fileName, void *rect, const char *description)
{
    return 0;
}

void *CloseEnhMetaFile(void *dc)
{
    return 0;
}

BOOL DeleteEnhMetaFile(void *metafile)
{
    return 0;
}

/* user32: the screen's DC */
void *GetDC(void *window)
{
    return CreateDC("DISPLAY", 0, 0, 0);
}

int ReleaseDC(void *window, void *dc)
{
    return DeleteDC(dc);
}

/* kernel32: a global memory handle is its own pointer */
void *GlobalLock(void *memory)
{
    return memory;
}

BOOL GlobalUnlock(void *memory)
{
    return 0;   /* not locked any more */
}

void *GlobalFree(void *memory)
{
    return 0;   /* freed */
}

/* winspool.drv: no printers */
int DeviceCapabilities(const char *device, const char *port, int capability, void *output, void *devMode)
{
    return -1;
}
