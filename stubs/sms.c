/*
 * Stand-in for sms.dll, the device's SMS service, which cannot be had here: opening the text
 * message protocol to send, and sending a message, which goes to the device log with its number,
 * address type, message class and text.
 */
#include <stdint.h>
#include "device.h"

#define SMS_E_INVALIDPROTOCOL 0x82000001 /* not the text protocol, or not opened to send */
#define SMS_E_INVALIDHANDLE 0x82000002   /* no such open handle */
#define SMS_E_INVALIDADDRESS 0x82000003  /* no destination number */
#define SMS_MODE_SEND 0x0002

static int open_handles[16];
static int message_id;

int SmsOpen(const char *protocol, int mode, int *handle, void *event)
{
    int i;
    (void)event;
    if (!protocol || strcmp(protocol, "Microsoft Text SMS Protocol") != 0 || !(mode & SMS_MODE_SEND))
        return (int)SMS_E_INVALIDPROTOCOL;
    for (i = 0; i < 16; i++)
        if (!open_handles[i]) {
            open_handles[i] = 1;
            *handle = i + 1;
            return 0;
        }
    return (int)SMS_E_INVALIDHANDLE;
}

static int is_open(int handle)
{
    return handle >= 1 && handle <= 16 && open_handles[handle - 1];
}

/* destination: a 4-byte address type, then the UTF-16 number (256 bytes); data: UTF-16 text of
   dataSize bytes; provider: options, message class and replace option at 0, 4 and 8. */
int SmsSendMessage(int handle, const unsigned char *smsc, const unsigned char *destination,
                   const unsigned char *validity, const unsigned char *data, int dataSize,
                   const unsigned char *provider, int providerSize, int encoding, int options, int *messageId)
{
    char number[512], *text;
    int32_t type = 0, fields[3] = {0, 0, 0};
    (void)smsc; (void)validity; (void)encoding; (void)options;
    if (!is_open(handle))
        return (int)SMS_E_INVALIDHANDLE;
    if (destination) {
        memcpy(&type, destination, 4);
        utf16_to_utf8(destination + 4, 128, number, sizeof number);
    } else
        number[0] = 0;
    if (!number[0])
        return (int)SMS_E_INVALIDADDRESS;
    if (provider && providerSize >= 12)
        memcpy(fields, provider, 12);
    text = malloc(3 * (size_t)(dataSize > 0 ? dataSize : 0) + 8);
    utf16_to_utf8(data, dataSize > 0 ? (size_t)dataSize / 2 : 0, text, 3 * (size_t)(dataSize > 0 ? dataSize : 0) + 8);
    device_log("sms %s type=%d class=%d options=%d replace=%d %s", number, type, fields[1], fields[0], fields[2], text);
    free(text);
    if (messageId)
        *messageId = ++message_id;
    return 0;
}

int SmsClose(int handle)
{
    if (!is_open(handle))
        return (int)SMS_E_INVALIDHANDLE;
    open_handles[handle - 1] = 0;
    return 0;
}
