/*
 * Shared helpers of the device stand-ins (coredll.c, zentevo4cf.c, cidll.c, sms.c, phone.c):
 * the device log, device paths and UTF-16 text. Not a device DLL itself.
 */
#ifndef DEVICE_H
#define DEVICE_H

#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define DEVICE_FN static __attribute__((unused))

/* What the device would show or do: one line to the file DEVICE_LOG names, else stderr. */
DEVICE_FN void device_log(const char *fmt, ...)
{
    const char *name = getenv("DEVICE_LOG");
    FILE *f = (name && *name) ? fopen(name, "a") : NULL;
    va_list ap;
    va_start(ap, fmt);
    vfprintf(f ? f : stderr, fmt, ap);
    va_end(ap);
    fputc('\n', f ? f : stderr);
    if (f)
        fclose(f);
}

/* A device path ("\Windows\x.tmp") as this machine's path ("/Windows/x.tmp"), into buf. */
DEVICE_FN const char *device_path(const char *path, char *buf, size_t size)
{
    size_t i;
    for (i = 0; path && path[i] && i + 1 < size; i++)
        buf[i] = path[i] == '\\' ? '/' : path[i];
    buf[i] = 0;
    if (i == 0 && size > 1) {
        buf[0] = '/';
        buf[1] = 0;
    }
    return buf;
}

/* UTF-16LE text of at most units code units (stops at a NUL) as UTF-8, into buf. */
DEVICE_FN const char *utf16_to_utf8(const unsigned char *s, size_t units, char *buf, size_t size)
{
    size_t i, n = 0;
    for (i = 0; s && i < units; i++) {
        unsigned long c = s[2 * i] | (s[2 * i + 1] << 8);
        if (c == 0)
            break;
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < units) {
            unsigned long lo = s[2 * i + 2] | (s[2 * i + 3] << 8);
            c = 0x10000 + ((c - 0xD800) << 10) + (lo - 0xDC00);
            i++;
        }
        if (n + 5 >= size)
            break;
        if (c < 0x80)
            buf[n++] = (char)c;
        else if (c < 0x800) {
            buf[n++] = (char)(0xC0 | (c >> 6));
            buf[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            buf[n++] = (char)(0xE0 | (c >> 12));
            buf[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            buf[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            buf[n++] = (char)(0xF0 | (c >> 18));
            buf[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            buf[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            buf[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    buf[n] = 0;
    return buf;
}

/* Placeholder art of the device's icons, drawn by coredll's StubCreateIcon. */
enum icon_art {
    ART_PAGE,          /* a file: a page in the given colour */
    ART_FOLDER,        /* a folder */
    ART_MARK_SHORTCUT, /* indicator: a mark in the lower left corner, transparent elsewhere */
    ART_MARK_CRYPTO,   /* indicator: a mark in the upper right corner */
    ART_MARK_CARD,     /* indicator: a mark in the lower right corner */
    ART_EMPTY,         /* an empty (white) page */
    ART_RAM,           /* a memory chip */
    ART_UNKNOWN        /* a grey page */
};

/* coredll: a new icon handle of size x size pixels with the given art (colour: a palette index). */
int StubCreateIcon(int size, int art, int colour);

#endif
