/*
 * Stand-in for cidll.dll, the integration DLL of the file encryption product that the library
 * supports (class CCrryyppttoo), which cannot be had here. A small working replacement: it
 * encrypts a file in place behind a header that starts with "CRFH" and holds a check value of the
 * password and the original length; the content is transformed by a keystream derived from the
 * password and a per-file salt. What the device would show goes to the device log.
 *
 * Results: 0 on success, or one of these codes.
 */
#define CI_ERR_MISSING_FILE 1      /* the file does not exist */
#define CI_ERR_ALREADY_ENCRYPTED 2 /* encrypting an encrypted file */
#define CI_ERR_NOT_ENCRYPTED 3     /* decrypting a plain file */
#define CI_ERR_WRONG_PASSWORD 4    /* the password's check value does not match */
#define CI_ERR_IO 5                /* the file could not be read or written */

#define CI_VERSION 100             /* 1.00 */
#define CCM_KEEPFILETIME 1

#include <fcntl.h>
#include <stdint.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include "device.h"

/* Header: magic "CRFH", version, original length, salt, check value, reserved; 96 bytes, so every
   encrypted file is longer than 80 bytes. */
#define HEADER_SIZE 96
#define OFF_LENGTH 8
#define OFF_SALT 16
#define OFF_CHECK 32

static uint64_t mix(uint64_t x)
{
    x += 0x9E3779B97F4A7C15ull;
    x = (x ^ (x >> 30)) * 0xBF58476D1CE4E5B9ull;
    x = (x ^ (x >> 27)) * 0x94D049BB133111EBull;
    return x ^ (x >> 31);
}

/* A 64-bit value from the password, the salt and a purpose tag, stretched by many rounds. */
static uint64_t derive(const char *password, uint64_t salt, uint64_t tag)
{
    uint64_t h = mix(salt ^ tag);
    int round;
    const unsigned char *p;
    for (round = 0; round < 1000; round++)
        for (p = (const unsigned char *)(password ? password : ""); ; p++) {
            h = mix(h ^ *p);
            if (!*p)
                break;
        }
    return h;
}

static void put64(unsigned char *b, uint64_t v)
{
    int i;
    for (i = 0; i < 8; i++)
        b[i] = (unsigned char)(v >> (8 * i));
}

static uint64_t get64(const unsigned char *b)
{
    uint64_t v = 0;
    int i;
    for (i = 7; i >= 0; i--)
        v = (v << 8) | b[i];
    return v;
}

static void transform(unsigned char *data, size_t n, uint64_t key)
{
    size_t i;
    uint64_t block = 0;
    for (i = 0; i < n; i++) {
        if (i % 8 == 0)
            block = mix(key + i / 8);
        data[i] ^= (unsigned char)(block >> (8 * (i % 8)));
    }
}

/* The whole file into memory; NULL when it cannot be read. */
static unsigned char *read_file(const char *path, size_t *size)
{
    FILE *f = fopen(path, "rb");
    unsigned char *data;
    long n;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(n > 0 ? (size_t)n : 1);
    if (n < 0 || fread(data, 1, (size_t)n, f) != (size_t)n) {
        free(data);
        data = NULL;
    }
    fclose(f);
    *size = n > 0 ? (size_t)n : 0;
    return data;
}

static int write_file(const char *path, const unsigned char *a, size_t na, const unsigned char *b, size_t nb)
{
    FILE *f = fopen(path, "wb");
    int ok;
    if (!f)
        return 0;
    ok = fwrite(a, 1, na, f) == na && fwrite(b, 1, nb, f) == nb;
    return fclose(f) == 0 && ok;
}

static int is_encrypted(const unsigned char *data, size_t size)
{
    return size > 80 && memcmp(data, "CRFH", 4) == 0;
}

int CICCrryyppttooFileEx(const char *password, int decrypt, const char *file, int mode)
{
    char path[4096];
    struct stat st;
    unsigned char header[HEADER_SIZE], *data;
    size_t size;
    int ok;
    if (!file || stat(device_path(file, path, sizeof path), &st) != 0 || !S_ISREG(st.st_mode))
        return CI_ERR_MISSING_FILE;
    if (!(data = read_file(path, &size)))
        return CI_ERR_IO;
    if (!decrypt) {
        uint64_t salt = mix((uint64_t)time(NULL) ^ ((uint64_t)getpid() << 32) ^ (uint64_t)(uintptr_t)data);
        if (is_encrypted(data, size)) {
            free(data);
            return CI_ERR_ALREADY_ENCRYPTED;
        }
        memset(header, 0, sizeof header);
        memcpy(header, "CRFH", 4);
        header[4] = CI_VERSION;
        put64(header + OFF_LENGTH, size);
        put64(header + OFF_SALT, salt);
        put64(header + OFF_CHECK, derive(password, salt, 1));
        transform(data, size, derive(password, salt, 2));
        ok = write_file(path, header, sizeof header, data, size);
    } else {
        uint64_t salt, length;
        if (!is_encrypted(data, size) || size < HEADER_SIZE) {
            free(data);
            return CI_ERR_NOT_ENCRYPTED;
        }
        salt = get64(data + OFF_SALT);
        length = get64(data + OFF_LENGTH);
        if (get64(data + OFF_CHECK) != derive(password, salt, 1)) {
            free(data);
            return CI_ERR_WRONG_PASSWORD;
        }
        if (length > size - HEADER_SIZE)
            length = size - HEADER_SIZE;
        transform(data + HEADER_SIZE, length, derive(password, salt, 2));
        ok = write_file(path, NULL, 0, data + HEADER_SIZE, length);
    }
    free(data);
    if (ok && (mode & CCM_KEEPFILETIME)) {
        struct timespec times[2] = {st.st_atim, st.st_mtim};
        utimensat(AT_FDCWD, path, times, 0);
    }
    return ok ? 0 : CI_ERR_IO;
}

int CICCrryyppttooFile(const char *password, int decrypt, const char *file)
{
    return CICCrryyppttooFileEx(password, decrypt, file, 0);
}

int CICCrryyppttooDisplayCIInfo(void)
{
    device_log("integration version %d.%02d (stand-in)", CI_VERSION / 100, CI_VERSION % 100);
    return CI_VERSION;
}

int CICCrryyppttooDisplayFileInfo(const char *file)
{
    char path[4096];
    unsigned char head[4] = {0};
    struct stat st;
    FILE *f;
    if (!file || stat(device_path(file, path, sizeof path), &st) != 0)
        return CI_ERR_MISSING_FILE;
    if ((f = fopen(path, "rb"))) {
        if (fread(head, 1, 4, f) != 4)
            memset(head, 0, 4);
        fclose(f);
    }
    device_log("fileinfo %s %s %lld bytes", file, is_encrypted(head, (size_t)st.st_size) ? "encrypted" : "plain",
               (long long)st.st_size);
    return 0;
}
