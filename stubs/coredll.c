/*
 * Stand-in for coredll.dll, Windows CE's own API, which cannot be had here: the members that the
 * library calls, working on this machine. The registry lives in memory for the life of the
 * process; memory and disk figures come from this machine; the clipboard, icons and drawing work
 * on real memory; windows are a plain stand-in of the device's window manager (handles are small
 * integers); what the device would show or do (sound, opening a file, starting a program, the
 * input panel) goes to the device log (see device.h).
 */
#include <ctype.h>
#include <errno.h>
#include <stdint.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include "device.h"

#define TRUE 1
#define FALSE 0

static int last_error;

static void set_error(int e)
{
    last_error = e;
    errno = e;
}

int GetLastError(void)
{
    return last_error;
}

/* ------------------------------------------------------------------------------------------ */
/* Registry                                                                                   */

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_BAD_PATHNAME 161
#define ERROR_MORE_DATA 234

struct reg_value {
    char *name;
    int type;
    int size;
    unsigned char *data;
    struct reg_value *next;
};

struct reg_key {
    char *name;
    struct reg_key *children, *next;
    struct reg_value *values;
};

static struct reg_key reg_roots[3]; /* HKEY_CLASSES_ROOT, HKEY_CURRENT_USER, HKEY_LOCAL_MACHINE */

#define MAX_REG_HANDLES 1024
#define REG_HANDLE_BASE 0x100
static struct reg_key *reg_handles[MAX_REG_HANDLES];

static struct reg_key *reg_key_of(uint32_t hkey)
{
    if (hkey >= 0x80000000u && hkey <= 0x80000002u)
        return &reg_roots[hkey - 0x80000000u];
    if (hkey >= REG_HANDLE_BASE && hkey < REG_HANDLE_BASE + MAX_REG_HANDLES)
        return reg_handles[hkey - REG_HANDLE_BASE];
    return NULL;
}

static int reg_new_handle(struct reg_key *key)
{
    int i;
    for (i = 0; i < MAX_REG_HANDLES; i++)
        if (!reg_handles[i]) {
            reg_handles[i] = key;
            return REG_HANDLE_BASE + i;
        }
    return 0;
}

/* Walks the path from key; empty and doubled separators are ignored, names compare without regard
   to case. Missing levels are created when create is set. A subkey path that starts with a
   separator is refused by its callers, as on the device. */
static struct reg_key *reg_walk(struct reg_key *key, const char *path, int create, int *created)
{
    char part[256];
    while (key && path && *path) {
        size_t n = 0;
        struct reg_key *child;
        while (*path == '\\' || *path == '/')
            path++;
        while (*path && *path != '\\' && *path != '/')
            if (n + 1 < sizeof part)
                part[n++] = *path++;
            else
                path++;
        part[n] = 0;
        if (n == 0)
            break;
        for (child = key->children; child; child = child->next)
            if (strcasecmp(child->name, part) == 0)
                break;
        if (!child && create) {
            child = calloc(1, sizeof *child);
            child->name = strdup(part);
            child->next = key->children;
            key->children = child;
            if (created)
                *created = 1;
        }
        key = child;
    }
    return key;
}

static struct reg_value *reg_find_value(struct reg_key *key, const char *name)
{
    struct reg_value *v;
    for (v = key->values; v; v = v->next)
        if (strcasecmp(v->name, name ? name : "") == 0)
            return v;
    return NULL;
}

int RegOpenKeyExW(uint32_t hkey, const char *subkey, int options, int sam, int *result)
{
    struct reg_key *key = reg_walk(reg_key_of(hkey), subkey, 0, NULL);
    (void)options;
    (void)sam;
    if (subkey && *subkey == '\\')
        return ERROR_BAD_PATHNAME;
    if (!key)
        return ERROR_FILE_NOT_FOUND;
    *result = reg_new_handle(key);
    return 0;
}

int RegCreateKeyExW(uint32_t hkey, const char *subkey, int reserved, const char *cls, int options,
                    int sam, int *security, int *result, int *disposition)
{
    int created = 0;
    struct reg_key *root = reg_key_of(hkey), *key;
    (void)reserved; (void)cls; (void)options; (void)sam; (void)security;
    if (!root)
        return ERROR_INVALID_HANDLE;
    if (subkey && *subkey == '\\')
        return ERROR_BAD_PATHNAME;
    key = reg_walk(root, subkey, 1, &created);
    *result = reg_new_handle(key);
    if (disposition)
        *disposition = created ? 1 : 2; /* REG_CREATED_NEW_KEY, REG_OPENED_EXISTING_KEY */
    return 0;
}

int RegQueryValueExW(uint32_t hkey, const char *name, int reserved, int *type, unsigned char *data,
                     int *size)
{
    struct reg_key *key = reg_key_of(hkey);
    struct reg_value *v = key ? reg_find_value(key, name) : NULL;
    (void)reserved;
    if (!key)
        return ERROR_INVALID_HANDLE;
    if (!v)
        return ERROR_FILE_NOT_FOUND;
    if (type)
        *type = v->type;
    if (data) {
        if (*size < v->size) {
            *size = v->size;
            return ERROR_MORE_DATA;
        }
        memcpy(data, v->data, v->size);
    }
    *size = v->size;
    return 0;
}

int RegSetValueExW(uint32_t hkey, const char *name, int reserved, int type, const unsigned char *data,
                   int size)
{
    struct reg_key *key = reg_key_of(hkey);
    struct reg_value *v;
    (void)reserved;
    if (!key)
        return ERROR_INVALID_HANDLE;
    v = reg_find_value(key, name);
    if (!v) {
        v = calloc(1, sizeof *v);
        v->name = strdup(name ? name : "");
        v->next = key->values;
        key->values = v;
    }
    free(v->data);
    v->type = type;
    v->size = size;
    v->data = malloc(size > 0 ? size : 1);
    if (size > 0)
        memcpy(v->data, data, size);
    return 0;
}

int RegCloseKey(uint32_t hkey)
{
    if (hkey >= REG_HANDLE_BASE && hkey < REG_HANDLE_BASE + MAX_REG_HANDLES)
        reg_handles[hkey - REG_HANDLE_BASE] = NULL;
    return 0;
}

/* ------------------------------------------------------------------------------------------ */
/* Platform, folders, files                                                                   */

int SystemParametersInfo(int action, int size, unsigned char *buffer, int mode)
{
    const char *name = getenv("DEVICE_PLATFORM");
    int i, n;
    (void)mode;
    if (action != 257 || !buffer) /* SPI_GETPLATFORMNAME */
        return FALSE;
    if (!name || !*name)
        name = "PocketPC";
    n = (int)strlen(name) + 1;
    for (i = 0; i < n && 2 * i + 1 < size; i++) {
        buffer[2 * i] = (unsigned char)name[i];
        buffer[2 * i + 1] = 0;
    }
    return TRUE;
}

int SHGetSpecialFolderPath(void *owner, char *path, int folder, int create)
{
    const char *p;
    (void)owner;
    (void)create;
    switch (folder) {
    case 0x00: p = "\\Windows\\Desktop"; break;
    case 0x02: p = "\\Windows\\Start Menu\\Programs"; break;
    case 0x05: p = "\\My Documents"; break;
    case 0x06: p = "\\Windows\\Favorites"; break;
    case 0x07: p = "\\Windows\\StartUp"; break;
    case 0x0B: p = "\\Windows\\Start Menu"; break;
    case 0x14: p = "\\Windows\\Fonts"; break;
    case 0x24: p = "\\Windows"; break;
    case 0x26: p = "\\Program Files"; break;
    default: return FALSE;
    }
    strcpy(path, p);
    return TRUE;
}

int GetFileAttributes(const char *filename)
{
    char buf[4096];
    struct stat st;
    const char *base;
    int attr = 0;
    if (!filename || stat(device_path(filename, buf, sizeof buf), &st) != 0)
        return -1; /* INVALID_FILE_ATTRIBUTES */
    base = strrchr(buf, '/');
    base = base ? base + 1 : buf;
    if (S_ISDIR(st.st_mode))
        attr |= 0x10; /* FILE_ATTRIBUTE_DIRECTORY */
    else
        attr |= 0x20; /* FILE_ATTRIBUTE_ARCHIVE */
    if (!(st.st_mode & S_IWUSR))
        attr |= 0x01; /* FILE_ATTRIBUTE_READONLY */
    if (base[0] == '.' && strcmp(base, ".") && strcmp(base, ".."))
        attr |= 0x02; /* FILE_ATTRIBUTE_HIDDEN */
    return attr;
}

/* ------------------------------------------------------------------------------------------ */
/* Memory and storage                                                                         */

typedef struct {
    int32_t dwLength, dwMemoryLoad, dwTotalPhys, dwAvailPhys, dwTotalPageFile, dwAvailPageFile,
        dwTotalVirtual, dwAvailVirtual;
} MEMORYSTATUS;

typedef struct {
    int32_t dwStoreSize, dwFreeSize;
} STORE_INFORMATION;

static long long meminfo(const char *key)
{
    char line[256];
    long long kb = 0;
    size_t n = strlen(key);
    FILE *f = fopen("/proc/meminfo", "r");
    while (f && fgets(line, sizeof line, f))
        if (strncmp(line, key, n) == 0 && line[n] == ':') {
            kb = atoll(line + n + 1);
            break;
        }
    if (f)
        fclose(f);
    return kb * 1024;
}

/* Divides all counts by one factor (a power of two) so that each fits a 32-bit count. */
static void scale_counts(long long *v, int n, int32_t *out)
{
    long long max = 0, factor = 1;
    int i;
    for (i = 0; i < n; i++)
        if (v[i] > max)
            max = v[i];
    while (max / factor > 0x7FFFFFFF)
        factor *= 2;
    for (i = 0; i < n; i++)
        out[i] = (int32_t)(v[i] / factor);
}

void GlobalMemoryStatus(MEMORYSTATUS *ms)
{
    long long v[6];
    int32_t s[6];
    v[0] = meminfo("MemTotal");
    v[1] = meminfo("MemAvailable");
    v[2] = meminfo("SwapTotal");
    v[3] = meminfo("SwapFree");
    v[4] = v[0] + v[2];
    v[5] = v[1] + v[3];
    scale_counts(v, 6, s);
    ms->dwLength = sizeof *ms;
    ms->dwMemoryLoad = v[0] > 0 ? (int32_t)(100 * (v[0] - v[1]) / v[0]) : 0;
    ms->dwTotalPhys = s[0];
    ms->dwAvailPhys = s[1];
    ms->dwTotalPageFile = s[2];
    ms->dwAvailPageFile = s[3];
    ms->dwTotalVirtual = s[4];
    ms->dwAvailVirtual = s[5];
}

int GetStoreInformation(STORE_INFORMATION *si)
{
    struct statvfs fs;
    long long v[2];
    int32_t s[2];
    if (statvfs("/", &fs) != 0)
        return FALSE;
    v[0] = (long long)fs.f_blocks * fs.f_frsize;
    v[1] = (long long)fs.f_bavail * fs.f_frsize;
    scale_counts(v, 2, s);
    si->dwStoreSize = s[0];
    si->dwFreeSize = s[1];
    return TRUE;
}

int GetDiskFreeSpaceEx(const char *dir, long long *freeToCaller, long long *total, long long *totalFree)
{
    char buf[4096];
    struct statvfs fs;
    if (statvfs(device_path(dir, buf, sizeof buf), &fs) != 0)
        return FALSE;
    *freeToCaller = (long long)fs.f_bavail * fs.f_frsize;
    *total = (long long)fs.f_blocks * fs.f_frsize;
    *totalFree = (long long)fs.f_bfree * fs.f_frsize;
    return TRUE;
}

/* ------------------------------------------------------------------------------------------ */
/* Device ID                                                                                  */

#define IOCTL_HAL_GET_DEVICEID 0x01010054
#define DEVICE_ID_SIZE (20 + 16)

static int hexval(int c)
{
    return isdigit(c) ? c - '0' : tolower(c) - 'a' + 10;
}

/* 16 bytes from 32 hex digits of DEVICE_ID, else of /etc/machine-id. */
static int device_id_bytes(unsigned char *id)
{
    char text[64] = "";
    const char *env = getenv("DEVICE_ID");
    int i, n = 0;
    if (env && *env)
        snprintf(text, sizeof text, "%s", env);
    else {
        FILE *f = fopen("/etc/machine-id", "r");
        if (f) {
            if (!fgets(text, sizeof text, f))
                text[0] = 0;
            fclose(f);
        }
    }
    for (i = 0; text[i] && n < 32; i++)
        if (isxdigit((unsigned char)text[i])) {
            if (n % 2 == 0)
                id[n / 2] = (unsigned char)(hexval(text[i]) << 4);
            else
                id[n / 2] |= (unsigned char)hexval(text[i]);
            n++;
        }
    return n == 32;
}

int KernelIoControl(int code, void *in, int insize, unsigned char *out, int outsize, int *returned)
{
    unsigned char id[16];
    const char *env = getenv("DEVICE_ID");
    int32_t header[5] = {DEVICE_ID_SIZE, 20, 10, 30, 6};
    (void)in;
    (void)insize;
    if (code != IOCTL_HAL_GET_DEVICEID || (env && strcmp(env, "none") == 0) || !device_id_bytes(id)) {
        set_error(50); /* ERROR_NOT_SUPPORTED */
        return FALSE;
    }
    if (outsize < DEVICE_ID_SIZE) {
        if (out && outsize >= 4)
            memcpy(out, header, 4);
        set_error(122); /* ERROR_INSUFFICIENT_BUFFER */
        return FALSE;
    }
    memcpy(out, header, sizeof header);
    memcpy(out + 20, id, 16);
    if (returned)
        *returned = DEVICE_ID_SIZE;
    return TRUE;
}

/* ------------------------------------------------------------------------------------------ */
/* Memory blocks and the clipboard                                                            */

void *LocalAlloc(unsigned flags, unsigned bytes)
{
    return (flags & 0x40) ? calloc(1, bytes ? bytes : 1) : malloc(bytes ? bytes : 1); /* LMEM_ZEROINIT */
}

void *LocalFree(void *mem)
{
    free(mem);
    return NULL;
}

#define CLIPBOARD_FORMATS 32
static int clipboard_open;
static void *clipboard_data[CLIPBOARD_FORMATS];

int OpenClipboard(void *owner)
{
    (void)owner;
    if (clipboard_open)
        return FALSE;
    clipboard_open = 1;
    return TRUE;
}

int CloseClipboard(void)
{
    int was = clipboard_open;
    clipboard_open = 0;
    return was;
}

int EmptyClipboard(void)
{
    int i;
    for (i = 0; i < CLIPBOARD_FORMATS; i++) {
        free(clipboard_data[i]);
        clipboard_data[i] = NULL;
    }
    return TRUE;
}

void *SetClipboardData(int format, void *mem)
{
    if (format < 0 || format >= CLIPBOARD_FORMATS)
        return NULL;
    if (clipboard_data[format] != mem)
        free(clipboard_data[format]);
    clipboard_data[format] = mem;
    return mem;
}

void *GetClipboardData(int format)
{
    return (format >= 0 && format < CLIPBOARD_FORMATS) ? clipboard_data[format] : NULL;
}

int IsClipboardFormatAvailable(int format)
{
    return GetClipboardData(format) != NULL;
}

/* ------------------------------------------------------------------------------------------ */
/* Windows: focus, capture, window longs, messages; cursor; input panel; metrics              */

#define FOCUS_WINDOW 1 /* the window that has focus and capture */
#define LONG_EXSTYLE (-1000) /* where the list view's extended style is kept */
#define LONG_INPUTMODE (-1001) /* where the edit box's input mode is kept */

struct window_long {
    intptr_t hwnd;
    int index, value;
};
static struct window_long window_longs[256];
static int window_long_count;

static int *window_long(intptr_t hwnd, int index)
{
    int i;
    for (i = 0; i < window_long_count; i++)
        if (window_longs[i].hwnd == hwnd && window_longs[i].index == index)
            return &window_longs[i].value;
    if (window_long_count == 256)
        return &window_longs[255].value;
    window_longs[window_long_count].hwnd = hwnd;
    window_longs[window_long_count].index = index;
    return &window_longs[window_long_count++].value;
}

intptr_t GetFocus(void)
{
    return FOCUS_WINDOW;
}

intptr_t GetCapture(void)
{
    return FOCUS_WINDOW;
}

int SetForegroundWindow(intptr_t hwnd)
{
    return hwnd != 0;
}

int GetWindowLongW(intptr_t hwnd, int index)
{
    return *window_long(hwnd, index);
}

int SetWindowLongW(intptr_t hwnd, int index, int value)
{
    int *p = window_long(hwnd, index), old = *p;
    *p = value;
    return old;
}

intptr_t SendMessage(intptr_t hwnd, int msg, int wparam, int lparam)
{
    (void)wparam;
    switch (msg) {
    case 4150: /* LVM_SETEXTENDEDLISTVIEWSTYLE: returns the previous style */
        return SetWindowLongW(hwnd, LONG_EXSTYLE, lparam);
    case 4151: /* LVM_GETEXTENDEDLISTVIEWSTYLE */
        return GetWindowLongW(hwnd, LONG_EXSTYLE);
    case 0x00DE: /* EM_SETINPUTMODE */
        SetWindowLongW(hwnd, LONG_INPUTMODE, lparam);
        return 0;
    case 0x00DD: /* EM_GETINPUTMODE */
        return GetWindowLongW(hwnd, LONG_INPUTMODE);
    }
    return 0;
}

static int cursor_ids[64];
static int cursor_count;
static int current_cursor;

int LoadCursor(int instance, int id)
{
    int i;
    (void)instance;
    for (i = 0; i < cursor_count; i++)
        if (cursor_ids[i] == id)
            return i + 1;
    if (cursor_count == 64)
        return 0;
    cursor_ids[cursor_count] = id;
    return ++cursor_count;
}

int SetCursor(int cursor)
{
    int previous = current_cursor;
    current_cursor = cursor;
    return previous;
}

int SipShowIM(int flags)
{
    device_log("sip %s", (flags & 1) ? "show" : "hide"); /* SIPF_ON */
    return TRUE;
}

int GetSystemMetrics(int index)
{
    return index == 21 ? 13 : 0; /* SM_CXHSCROLL: the scroll arrow's width */
}

/* ------------------------------------------------------------------------------------------ */
/* Icons and drawing                                                                          */

enum { OBJ_FREE, OBJ_ICON, OBJ_BITMAP, OBJ_DC, OBJ_PALETTE, OBJ_PROCESS, OBJ_THREAD };

struct object {
    int kind;
    int width, height, bits;    /* icon: size; bitmap: size and bits per pixel */
    unsigned char *pixels;      /* icon: palette indexes, top-down; bitmap: the DIB's bits */
    unsigned char *mask;        /* icon: 1 where transparent */
    int selected;               /* DC: the selected bitmap */
};

#define MAX_OBJECTS 4096
static struct object objects[MAX_OBJECTS + 1]; /* handle 0 is never used */

static int object_new(int kind)
{
    int h;
    for (h = 1; h <= MAX_OBJECTS; h++)
        if (objects[h].kind == OBJ_FREE) {
            memset(&objects[h], 0, sizeof objects[h]);
            objects[h].kind = kind;
            return h;
        }
    return 0;
}

static struct object *object_of(intptr_t h, int kind)
{
    return (h > 0 && h <= MAX_OBJECTS && objects[h].kind == kind) ? &objects[h] : NULL;
}

static void object_free(struct object *o)
{
    free(o->pixels);
    free(o->mask);
    memset(o, 0, sizeof *o);
}

static void fill(struct object *icon, int x0, int y0, int x1, int y1, int colour)
{
    int x, y;
    for (y = y0; y <= y1; y++)
        for (x = x0; x <= x1; x++) {
            int border = x == x0 || x == x1 || y == y0 || y == y1;
            icon->pixels[y * icon->width + x] = (unsigned char)(border ? 0 : colour);
            icon->mask[y * icon->width + x] = 0;
        }
}

int StubCreateIcon(int size, int art, int colour)
{
    int h = object_new(OBJ_ICON), s = size, m = size * 3 / 8;
    struct object *icon;
    if (!h)
        return 0;
    icon = &objects[h];
    icon->width = icon->height = size;
    icon->pixels = calloc(size * size, 1);
    icon->mask = malloc(size * size);
    memset(icon->mask, 1, size * size);
    switch (art) {
    case ART_PAGE: fill(icon, s / 8, 0, s - 1 - s / 8, s - 1, colour); break;
    case ART_FOLDER:
        fill(icon, 0, s / 8, s / 2, s / 4, colour);
        fill(icon, 0, s / 4, s - 1, s - 1 - s / 8, colour);
        break;
    case ART_MARK_SHORTCUT: fill(icon, 0, s - m, m - 1, s - 1, colour); break;
    case ART_MARK_CRYPTO: fill(icon, s - m, 0, s - 1, m - 1, colour); break;
    case ART_MARK_CARD: fill(icon, s - m, s - m, s - 1, s - 1, colour); break;
    case ART_EMPTY: fill(icon, s / 8, 0, s - 1 - s / 8, s - 1, 215); break;
    case ART_RAM: fill(icon, 0, s / 4, s - 1, s - 1 - s / 4, colour); break;
    default: fill(icon, s / 8, 0, s - 1 - s / 8, s - 1, 216 + 20); break;
    }
    return h;
}

/* A colour of the 6x6x6 cube of the palette, computed from a file's extension. */
static int extension_colour(const char *path)
{
    const char *dot = strrchr(path, '.'), *slash = strrchr(path, '/');
    unsigned hash = 5381;
    if (!dot || (slash && dot < slash))
        dot = "";
    for (; *dot; dot++)
        hash = hash * 33 + (unsigned char)tolower((unsigned char)*dot);
    return 1 + (int)(hash % 214);
}

unsigned SHGetFileInfo(const char *path, unsigned attributes, unsigned char *info, unsigned size,
                       unsigned flags)
{
    char buf[4096];
    struct stat st;
    int32_t icon;
    (void)attributes;
    if (!(flags & 0x100) || !path || stat(device_path(path, buf, sizeof buf), &st) != 0) /* SHGFI_ICON */
        return 0;
    icon = S_ISDIR(st.st_mode) ? StubCreateIcon(flags & 1 ? 16 : 32, ART_FOLDER, 210)
                               : StubCreateIcon(flags & 1 ? 16 : 32, ART_PAGE, extension_colour(buf));
    if (!icon)
        return 0;
    memset(info, 0, size < 8 ? size : 8);
    memcpy(info, &icon, 4);
    return 1;
}

/* Frees the object of that handle and kind; FALSE for any other handle (one freed already). */
static int object_delete(intptr_t h, int kind)
{
    struct object *o = object_of(h, kind);
    if (!o)
        return FALSE;
    object_free(o);
    return TRUE;
}

int DestroyIcon(intptr_t h)
{
    return object_delete(h, OBJ_ICON);
}

typedef struct {
    uint32_t biSize;
    int32_t biWidth, biHeight;
    uint32_t biPlanesAndBitcount, biCompression, biSizeImage;
    int32_t biXPelsPerMeter, biYPelsPerMeter;
    uint32_t biClrUsed, biClrImportant;
} BITMAPINFOHEADER;

intptr_t GetDC(intptr_t hwnd)
{
    (void)hwnd;
    return object_new(OBJ_DC);
}

intptr_t CreateCompatibleDC(intptr_t hdc)
{
    (void)hdc;
    return object_new(OBJ_DC);
}

intptr_t CreateDIBSection(intptr_t hdc, const BITMAPINFOHEADER *bmi, unsigned usage, void **bits,
                          intptr_t section, unsigned offset)
{
    int h, bpp = (int)(bmi->biPlanesAndBitcount >> 16);
    struct object *bmp;
    (void)hdc; (void)usage; (void)section; (void)offset;
    if ((bpp != 8 && bpp != 1) || bmi->biWidth <= 0 || bmi->biHeight == 0 || !(h = object_new(OBJ_BITMAP)))
        return 0;
    bmp = &objects[h];
    bmp->width = bmi->biWidth;
    bmp->height = bmi->biHeight < 0 ? -bmi->biHeight : bmi->biHeight;
    bmp->bits = bpp;
    bmp->pixels = calloc((size_t)(((bmp->width * bpp + 31) & ~31) >> 3) * bmp->height, 1);
    *bits = bmp->pixels;
    return h;
}

intptr_t SelectObject(intptr_t hdc, intptr_t obj)
{
    struct object *dc = object_of(hdc, OBJ_DC);
    int previous;
    if (!dc)
        return 0;
    previous = dc->selected;
    dc->selected = (int)obj;
    return previous;
}

#define DI_MASK 1
#define DI_IMAGE 2

int DrawIconEx(intptr_t hdc, int left, int top, intptr_t hicon, int cx, int cy, unsigned step,
               int brush, int flags)
{
    struct object *dc = object_of(hdc, OBJ_DC), *icon = object_of(hicon, OBJ_ICON), *bmp;
    int x, y, stride;
    (void)cx; (void)cy; (void)step; (void)brush;
    if (!dc || !icon || !(bmp = object_of(dc->selected, OBJ_BITMAP)))
        return FALSE;
    stride = ((bmp->width * bmp->bits + 31) & ~31) >> 3;
    for (y = 0; y < icon->height; y++)
        for (x = 0; x < icon->width; x++) {
            int bx = left + x, by = top + y, transparent = icon->mask[y * icon->width + x];
            unsigned char *row;
            if (bx < 0 || by < 0 || bx >= bmp->width || by >= bmp->height)
                continue;
            row = bmp->pixels + (size_t)(bmp->height - 1 - by) * stride; /* bottom-up */
            if (bmp->bits == 8) {
                if ((flags & DI_IMAGE) && (!(flags & DI_MASK) || !transparent))
                    row[bx] = icon->pixels[y * icon->width + x];
            } else {
                unsigned char bit = (unsigned char)(0x80 >> (bx % 8));
                if ((flags & (DI_MASK | DI_IMAGE)) == DI_MASK)
                    row[bx / 8] = transparent ? row[bx / 8] | bit : row[bx / 8] & ~bit;
                else if ((flags & DI_MASK) && !transparent)
                    row[bx / 8] &= ~bit;
            }
        }
    return TRUE;
}

intptr_t GetStockObject(int index)
{
    static int palette;
    if (index != 15) /* DEFAULT_PALETTE */
        return 0;
    if (!palette)
        palette = object_new(OBJ_PALETTE);
    return palette;
}

/* The default palette: the 6x6x6 colour cube (216 entries), then 40 greys. */
unsigned GetPaletteEntries(intptr_t hpal, unsigned start, unsigned count, unsigned char *entries)
{
    unsigned i;
    if (!object_of(hpal, OBJ_PALETTE))
        return 0;
    for (i = 0; i < count && start + i < 256; i++) {
        unsigned c = start + i;
        unsigned char *e = entries + 4 * i;
        if (c < 216) {
            e[0] = (unsigned char)(c / 36 * 51);
            e[1] = (unsigned char)(c / 6 % 6 * 51);
            e[2] = (unsigned char)(c % 6 * 51);
        } else
            e[0] = e[1] = e[2] = (unsigned char)((c - 216) * 255 / 39);
        e[3] = 0;
    }
    return i;
}

int DeleteObject(intptr_t h)
{
    return object_delete(h, OBJ_BITMAP);
}

int DeleteDC(intptr_t h)
{
    return object_delete(h, OBJ_DC);
}

int ReleaseDC(intptr_t hwnd, intptr_t h)
{
    (void)hwnd;
    return DeleteDC(h);
}

/* ------------------------------------------------------------------------------------------ */
/* Sound, shell, processes                                                                    */

#define SND_MEMORY 0x0004

int PlaySound(const void *sound, void *module, int flags)
{
    const unsigned char *b = sound;
    unsigned char head[12] = {0};
    char buf[4096];
    (void)module;
    if (!sound) {
        set_error(2);
        return FALSE;
    }
    if (flags & SND_MEMORY)
        memcpy(head, b, sizeof head);
    else {
        FILE *f = fopen(device_path(sound, buf, sizeof buf), "rb");
        if (!f) {
            set_error(2);
            return FALSE;
        }
        if (fread(head, 1, sizeof head, f) != sizeof head)
            memset(head, 0, sizeof head);
        fclose(f);
    }
    if (memcmp(head, "RIFF", 4) != 0 || memcmp(head + 8, "WAVE", 4) != 0) {
        set_error(11); /* ERROR_BAD_FORMAT */
        return FALSE;
    }
    if (flags & SND_MEMORY)
        device_log("play %u bytes flags=0x%x", (unsigned)(8 + (head[4] | head[5] << 8 | head[6] << 16 | (unsigned)head[7] << 24)), flags);
    else
        device_log("play %s flags=0x%x", (const char *)sound, flags);
    return TRUE;
}

typedef struct {
    int size, mask;
    void *wnd;
    const char *verb, *file, *parameters, *directory;
    int show;
    intptr_t instApp;
    void *idlist;
    const char *classname;
    void *keyClass;
    int hotKey;
    void *icon, *process;
} SHELLEXECUTEINFO;

int ShellExecuteEx(SHELLEXECUTEINFO *info)
{
    char buf[4096];
    struct stat st;
    if (!info->file || stat(device_path(info->file, buf, sizeof buf), &st) != 0) {
        set_error(ERROR_FILE_NOT_FOUND);
        info->instApp = ERROR_FILE_NOT_FOUND;
        return FALSE;
    }
    device_log("open %s %s %s", info->verb && *info->verb ? info->verb : "open", info->file,
               info->parameters ? info->parameters : "");
    info->instApp = 33;
    return TRUE;
}

typedef struct {
    intptr_t hProcess, hThread;
    int32_t dwProcessID, dwThreadID;
} PROCESS_INFORMATION;

int CreateProcess(const char *image, const char *cmdline, void *psaProcess, void *psaThread, int inherit,
                  int create, void *environment, void *curdir, void *startinfo, PROCESS_INFORMATION *pi)
{
    static int32_t last_id = 0x1000;
    (void)psaProcess; (void)psaThread; (void)inherit; (void)create; (void)environment;
    (void)curdir; (void)startinfo;
    device_log("start %s %s", image ? image : "", cmdline ? cmdline : "");
    if (pi) {
        pi->hProcess = object_new(OBJ_PROCESS);
        pi->hThread = object_new(OBJ_THREAD);
        pi->dwProcessID = ++last_id;
        pi->dwThreadID = ++last_id;
    }
    return TRUE;
}
