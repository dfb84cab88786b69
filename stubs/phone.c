/*
 * Stand-in for phone.dll, the device's phone service, which cannot be had here: a call goes to
 * the device log with its number, the called party and whether the device prompts first.
 */
#include <errno.h>
#include <stdint.h>
#include "device.h"

#define PHONE_E_INVALIDARG 0x80070057 /* no number to dial */
#define PMCF_PROMPTBEFORECALLING 0x00000002

typedef struct {
    int32_t cbSize, dwFlags;
    const unsigned char *pszDestAddress, *pszAppName, *pszCalledParty, *pszComment;
} PHONEMAKECALLINFO;

int PhoneMakeCall(const PHONEMAKECALLINFO *info)
{
    char number[512], party[512];
    utf16_to_utf8(info->pszDestAddress, 256, number, sizeof number);
    utf16_to_utf8(info->pszCalledParty, 256, party, sizeof party);
    if (!number[0]) {
        errno = 87; /* ERROR_INVALID_PARAMETER */
        return (int)PHONE_E_INVALIDARG;
    }
    device_log("call %s party=%s prompt=%s", number, party,
               (info->dwFlags & PMCF_PROMPTBEFORECALLING) ? "yes" : "no");
    return 0;
}
