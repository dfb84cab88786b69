/*
 * Stand-in for zentevo4cf.dll, the library's native companion on the device, which cannot be had
 * here: the input dialog (its text comes from DEVICE_INPUT), opening files and starting programs
 * (to the device log), finding and raising a top-level window on this machine's X display, the
 * error box (answers with its default button), the device's standard icons (placeholder art of
 * coredll's icon table) and the older clipboard calls (on coredll's clipboard). Linked against
 * libcoredll.so, so both share one clipboard and one table of icons.
 */
#include <stdint.h>
#include <sys/stat.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include "device.h"

/* coredll */
int OpenClipboard(void *owner);
int CloseClipboard(void);
int EmptyClipboard(void);
void *SetClipboardData(int format, void *mem);
void *GetClipboardData(int format);
int IsClipboardFormatAvailable(int format);
void *LocalAlloc(unsigned flags, unsigned bytes);

#define CF_UNICODETEXT 13
#define FOLDER_COLOUR 210 /* yellow */

/* A file in the device's \Windows folder (created when missing), opened for writing. */
static FILE *open_windows_file(const char *name)
{
    char path[256];
    mkdir("/Windows", 0755);
    snprintf(path, sizeof path, "/Windows/%s", name);
    return fopen(path, "w");
}

int InputDialog(const char *caption, const char *label, const char *ok, const char *cancel,
                const char *initval, int styles)
{
    const char *input = getenv("DEVICE_INPUT");
    FILE *f;
    device_log("input \"%s\" \"%s\" [%s] [%s] \"%s\" styles=0x%x", caption ? caption : "",
               label ? label : "", ok ? ok : "", cancel ? cancel : "", initval ? initval : "", styles);
    if (!input)
        return 2; /* IDCANCEL */
    if (!(f = open_windows_file("Zentevo4cf.tmp")))
        return 2;
    fputs(input, f);
    fclose(f);
    return 1; /* IDOK */
}

int OpenFileItem(const char *file)
{
    char buf[4096];
    struct stat st;
    if (!file || stat(device_path(file, buf, sizeof buf), &st) != 0)
        return 0;
    device_log("open %s", file);
    return 1;
}

int OpenApplication(const char *app, const char *param)
{
    device_log("start %s %s", app ? app : "", param ? param : "");
    return 1;
}

/* ------------------------------------------------------------------------------------------ */
/* Windows on the X display; handles are indexes into this table, plus one                    */

static Window windows[256];
static int window_count;

static int ignore_x_error(Display *d, XErrorEvent *e)
{
    (void)d;
    (void)e;
    return 0;
}

static int window_has_title(Display *d, Window w, const char *title)
{
    char *name = NULL;
    XTextProperty prop;
    int found = 0;
    if (XFetchName(d, w, &name) && name) {
        found = strcmp(name, title) == 0;
        XFree(name);
    }
    if (!found && XGetTextProperty(d, w, &prop, XInternAtom(d, "_NET_WM_NAME", False)) && prop.value) {
        found = strcmp((const char *)prop.value, title) == 0;
        XFree(prop.value);
    }
    return found;
}

int ZentevoFindWindow(const char *title, int mode)
{
    Display *d;
    Window root, parent, *children = NULL, found = 0;
    unsigned n = 0, i;
    (void)mode;
    if (!title || !(d = XOpenDisplay(NULL)))
        return 0;
    XSetErrorHandler(ignore_x_error);
    if (XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &n))
        for (i = 0; i < n && !found; i++)
            if (window_has_title(d, children[i], title))
                found = children[i];
    if (children)
        XFree(children);
    XCloseDisplay(d);
    if (!found)
        return 0;
    for (i = 0; i < (unsigned)window_count; i++)
        if (windows[i] == found)
            return (int)i + 1;
    if (window_count == 256)
        return 0;
    windows[window_count] = found;
    return ++window_count;
}

int ZentevoSetForegroundWindow(int wnd)
{
    Display *d;
    XWindowAttributes attributes;
    int exists;
    if (wnd < 1 || wnd > window_count || !(d = XOpenDisplay(NULL)))
        return 0;
    XSetErrorHandler(ignore_x_error);
    exists = XGetWindowAttributes(d, windows[wnd - 1], &attributes) != 0;
    if (exists) {
        XRaiseWindow(d, windows[wnd - 1]);
        XSync(d, False);
    }
    XCloseDisplay(d);
    return exists;
}

/* ------------------------------------------------------------------------------------------ */
/* The error box                                                                              */

static const char *error_message(int code)
{
    switch (code) {
    case 0: return "The operation completed successfully.";
    case 2: return "The system cannot find the file specified.";
    case 3: return "The system cannot find the path specified.";
    case 5: return "Access is denied.";
    case 8: return "Not enough storage is available to process this command.";
    case 50: return "The request is not supported.";
    case 87: return "The parameter is incorrect.";
    case (int)0x80004005: return "Unspecified error.";
    case (int)0x8007000E: return "Not enough storage is available to complete this operation.";
    }
    return "Unknown error.";
}

/* type: MB_ buttons | icon | default button; answers with the default button's ID. */
int ZentevoDisplayLastError(int hresult, const char *caption, int type, int errorcode)
{
    static const int answers[6][3] = {
        {1, 1, 1}, /* MB_OK: IDOK */
        {1, 2, 2}, /* MB_OKCANCEL: IDOK, IDCANCEL */
        {3, 4, 5}, /* MB_ABORTRETRYIGNORE: IDABORT, IDRETRY, IDIGNORE */
        {6, 7, 2}, /* MB_YESNOCANCEL: IDYES, IDNO, IDCANCEL */
        {6, 7, 7}, /* MB_YESNO: IDYES, IDNO */
        {4, 2, 2}, /* MB_RETRYCANCEL: IDRETRY, IDCANCEL */
    };
    int buttons = type & 0xF, button = (type >> 8) & 0xF;
    if (buttons > 5)
        buttons = 0;
    if (button > 2)
        button = 0;
    device_log("error \"%s\" %s 0x%08X: %s", caption ? caption : "", errorcode ? "code" : "hresult",
               (unsigned)hresult, error_message(hresult));
    return answers[buttons][button];
}

/* ------------------------------------------------------------------------------------------ */
/* Icons                                                                                      */

static void *icon(int large, int art, int colour)
{
    return (void *)(intptr_t)StubCreateIcon(large ? 32 : 16, art, colour);
}

void *LoadStandardIconFolder(int large) { return icon(large, ART_FOLDER, FOLDER_COLOUR); }
void *LoadStandardIconEmpty(int large) { return icon(large, ART_EMPTY, 0); }
void *LoadStandardIconRAM(int large) { return icon(large, ART_RAM, 30); }
void *LoadStandardIconUnknown(int large) { return icon(large, ART_UNKNOWN, 0); }
void *LoadIndicatorIconShortcut(int large) { return icon(large, ART_MARK_SHORTCUT, 215); }
void *LoadIndicatorIconCCrryyppttoo(int large) { return icon(large, ART_MARK_CRYPTO, 180); }
void *LoadIndicatorIconStorageCard(int large) { return icon(large, ART_MARK_CARD, 5); }

/* ------------------------------------------------------------------------------------------ */
/* The older clipboard calls, on coredll's clipboard                                          */

int ZentevoCopyStringToClipboard(int owner, const char *text)
{
    size_t len = text ? strlen(text) : 0, i, n = 0;
    unsigned char *mem;
    const unsigned char *s = (const unsigned char *)text;
    (void)owner;
    if (!OpenClipboard(NULL))
        return 0;
    mem = LocalAlloc(0x40, (unsigned)(4 * (len + 1))); /* LPTR; UTF-8 into UTF-16, NUL-terminated */
    for (i = 0; i < len;) {
        unsigned long c = s[i];
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= extra ? (0x3F >> extra) : 0x7F;
        for (i++; extra > 0 && i < len; extra--, i++)
            c = (c << 6) | (s[i] & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            mem[n++] = (unsigned char)(0xD800 + (c >> 10));
            mem[n++] = (unsigned char)((0xD800 + (c >> 10)) >> 8);
            c = 0xDC00 + (c & 0x3FF);
        }
        mem[n++] = (unsigned char)c;
        mem[n++] = (unsigned char)(c >> 8);
    }
    EmptyClipboard();
    SetClipboardData(CF_UNICODETEXT, mem);
    CloseClipboard();
    return 1;
}

int ZentevoIsStringOnClipboard(int owner)
{
    (void)owner;
    return IsClipboardFormatAvailable(CF_UNICODETEXT);
}

/* Writes the clipboard's text to \Windows\Zentevo4cf.clp in UTF-8 (empty when there is none). */
int ZentevoGetStringFromClipboard(int owner)
{
    const unsigned char *data;
    static char text[65536];
    FILE *f;
    (void)owner;
    if (!(f = open_windows_file("Zentevo4cf.clp")))
        return 0;
    data = GetClipboardData(CF_UNICODETEXT);
    utf16_to_utf8(data, sizeof text / 4, text, sizeof text);
    fputs(text, f);
    fclose(f);
    return data != NULL;
}
