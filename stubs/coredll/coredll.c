/* Stands in for Windows CE itself (coredll.dll, cellcore.dll): the OS calls the program and the scanner
 * library make, done on Linux. OEM string and TAPI line facts come from TERMINAL_* environment variables;
 * window and sound calls do nothing; point-to-point message queues are POSIX message queues.
 * Built by Directory.Build.targets as libcoredll.so, copied as libcoredll.so, libCoredll.so, libcellcore.so. */
#include <errno.h>
#include <fcntl.h>
#include <mqueue.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef uint32_t DWORD;
typedef int32_t BOOL;
typedef uint16_t WCHAR;

static const char *env(const char *name, const char *def)
{
    const char *v = getenv(name);
    return v && *v ? v : def;
}

/* UTF-8 to UTF-16 with a terminating NUL; returns the units written including the NUL, 0 if out is too small. */
static size_t utf16(const char *s, WCHAR *out, size_t max)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- && (*p & 0xC0) == 0x80) c = (c << 6) | (*p++ & 0x3F);
        if (c > 0xFFFF) {
            if (n + 2 >= max) return 0;
            c -= 0x10000;
            out[n++] = (WCHAR)(0xD800 | (c >> 10));
            out[n++] = (WCHAR)(0xDC00 | (c & 0x3FF));
        } else {
            if (n + 1 >= max) return 0;
            out[n++] = (WCHAR)c;
        }
    }
    out[n++] = 0;
    return n;
}

#define SPI_GETOEMINFO 0x102

/* uiParam is the buffer size in bytes; fails when the string does not fit. */
BOOL SystemParametersInfoW(DWORD uiAction, DWORD uiParam, void *pvParam, DWORD fWinIni)
{
    if (uiAction != SPI_GETOEMINFO || !pvParam) return 0;
    return utf16(env("TERMINAL_OEM", "M3 Black"), pvParam, uiParam / 2) != 0;
}

/* ---- TAPI: one line device (0) whose general info comes from the environment ---- */
#define LINEERR_STRUCTURETOOSMALL 0x8000004D

int32_t lineInitializeEx(void **lphLineApp, void *hInstance, void *lpfnCallback, const char *lpszFriendlyAppName,
                         DWORD *lpdwNumDevs, DWORD *lpdwAPIVersion, void *lpLineInitializeExParams)
{
    *lphLineApp = (void *)1;
    *lpdwNumDevs = 1;
    return 0;
}

int32_t lineNegotiateAPIVersion(void *hLineApp, DWORD dwDeviceID, DWORD dwAPILowVersion, DWORD dwAPIHighVersion,
                                DWORD *lpdwAPIVersion, DWORD lpExtensionID[4])
{
    *lpdwAPIVersion = dwAPIHighVersion;
    memset(lpExtensionID, 0, 4 * sizeof(DWORD));
    return 0;
}

int32_t lineOpen(void *hLineApp, DWORD dwDeviceID, void **lphLine, DWORD dwAPIVersion, DWORD dwExtVersion,
                 void *dwCallbackInstance, DWORD dwPrivileges, DWORD dwMediaModes, void *lpCallParams)
{
    *lphLine = (void *)1;
    return 0;
}

int32_t lineClose(void *hLine) { return 0; }
int32_t lineShutdown(void *hLineApp) { return 0; }

/* LINEGENERALINFO: dwTotalSize, dwNeededSize, dwUsedSize, then size/offset pairs of manufacturer, model,
 * revision, serial number (IMEI) and subscriber number, as NUL-terminated UTF-16 after the fixed part.
 * A buffer too small for the strings gets only dwNeededSize, as TAPI does. */
int32_t lineGetGeneralInfo(void *hLine, uint8_t *info)
{
    DWORD *d = (DWORD *)info;
    const char *s[5] = { "M3", env("TERMINAL_OEM", "M3 Black"), "1.0",
                         env("TERMINAL_IMEI", "352000000000017"), env("TERMINAL_SERIAL", "M3B0001234") };
    DWORD fixed = 13 * sizeof(DWORD), need = fixed, i;
    WCHAR tmp[256];
    if (d[0] < fixed) return LINEERR_STRUCTURETOOSMALL;
    for (i = 0; i < 5; i++) need += utf16(s[i], tmp, 256) * sizeof(WCHAR);
    memset(info + 4, 0, fixed - 4);
    d[1] = need;
    d[2] = fixed;
    if (d[0] < need) return 0;
    for (i = 0; i < 5; i++) {
        DWORD len = utf16(s[i], (WCHAR *)(info + d[2]), 256) * sizeof(WCHAR);
        d[3 + 2 * i] = len;
        d[4 + 2 * i] = d[2];
        d[2] += len;
    }
    return 0;
}

/* ---- shell and window calls: succeed and do nothing ---- */
BOOL PlaySound(const char *pszSound, void *hmod, DWORD fdwSound) { return 1; }
void *GetCapture(void) { return NULL; }
BOOL MoveWindow(void *hWnd, int X, int Y, int nWidth, int nHeight, BOOL bRepaint) { return 1; }
int32_t GetWindowLong(void *hWnd, int nIndex) { return 0; }
int32_t SetWindowLong(void *hWnd, int nIndex, int32_t dwNewLong) { return 0; }

/* ---- point-to-point message queues over POSIX message queues; HANDLE = descriptor + 1 ---- */
typedef struct { DWORD dwSize, dwFlags, dwMaxMessages, cbMaxMessage; BOOL bReadAccess; } MSGQUEUEOPTIONS;
typedef struct {
    DWORD dwSize, dwFlags, dwMaxMessages, cbMaxMessage, dwCurrentMessages, dwMaxQueueMessages;
    uint16_t wNumReaders, wNumWriters;
} MSGQUEUEINFO;

#define INFINITE 0xFFFFFFFFu
#define WAIT_TIMEOUT 0x102u
#define WAIT_FAILED 0xFFFFFFFFu
#define MSGQUEUE_MSGALERT 1
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_TIMEOUT 1460

#define FD(h) ((mqd_t)((intptr_t)(h) - 1))

static long proc_limit(const char *path, long def)
{
    FILE *f = fopen(path, "r");
    long v = def;
    if (f) { if (fscanf(f, "%ld", &v) != 1) v = def; fclose(f); }
    return v;
}

static struct timespec deadline(DWORD ms)
{
    struct timespec t;
    clock_gettime(CLOCK_REALTIME, &t);
    t.tv_sec += ms / 1000;
    t.tv_nsec += (long)(ms % 1000) * 1000000;
    if (t.tv_nsec >= 1000000000) { t.tv_sec++; t.tv_nsec -= 1000000000; }
    return t;
}

/* lpszName: UTF-16 (LPCWSTR); the POSIX name is "/" + the name, '/' replaced by '_'. dwMaxMessages 0 (no limit)
 * or above /proc/sys/fs/mqueue/msg_max becomes msg_max; cbMaxMessage is clamped to msgsize_max likewise.
 * Opened O_RDONLY when bReadAccess, else O_WRONLY; created if absent. Returns NULL on failure. */
void *CreateMsgQueue(const WCHAR *lpszName, MSGQUEUEOPTIONS *lpOptions)
{
    char name[256] = "/";
    size_t n = 1;
    struct mq_attr attr = { 0 };
    long maxmsg = proc_limit("/proc/sys/fs/mqueue/msg_max", 10);
    long maxsize = proc_limit("/proc/sys/fs/mqueue/msgsize_max", 8192);
    mqd_t fd;
    if (!lpszName || !lpOptions) return NULL;
    for (; lpszName[n - 1] && n < sizeof name - 1; n++)
        name[n] = lpszName[n - 1] == '/' || lpszName[n - 1] > 0x7F ? '_' : (char)lpszName[n - 1];
    name[n] = 0;
    attr.mq_maxmsg = lpOptions->dwMaxMessages == 0 || lpOptions->dwMaxMessages > maxmsg ? maxmsg : lpOptions->dwMaxMessages;
    attr.mq_msgsize = lpOptions->cbMaxMessage == 0 || lpOptions->cbMaxMessage > maxsize ? maxsize : lpOptions->cbMaxMessage;
    fd = mq_open(name, O_CREAT | (lpOptions->bReadAccess ? O_RDONLY : O_WRONLY), 0666, &attr);
    return fd == (mqd_t)-1 ? NULL : (void *)((intptr_t)fd + 1);
}

/* Fails (errno = ERROR_TIMEOUT) when the queue stays full for dwTimeout ms; MSGQUEUE_MSGALERT sends with priority 1. */
BOOL WriteMsgQueue(void *hMsgQ, const void *lpBuffer, DWORD cbDataSize, DWORD dwTimeout, DWORD dwFlags)
{
    unsigned prio = dwFlags & MSGQUEUE_MSGALERT ? 1 : 0;
    int r;
    struct timespec t = deadline(dwTimeout);
    do r = dwTimeout == INFINITE ? mq_send(FD(hMsgQ), lpBuffer, cbDataSize, prio)
                                 : mq_timedsend(FD(hMsgQ), lpBuffer, cbDataSize, prio, &t);
    while (r < 0 && errno == EINTR);
    if (r < 0 && errno == ETIMEDOUT) errno = ERROR_TIMEOUT;
    return r == 0;
}

/* Takes the oldest message of the highest priority. Fails with errno = ERROR_TIMEOUT when none comes within
 * dwTimeout ms, and with errno = ERROR_INSUFFICIENT_BUFFER (message dropped, its size in *lpNumberOfBytesRead)
 * when it is longer than cbBufferSize. *pdwFlags is MSGQUEUE_MSGALERT for an alert message, else 0. */
BOOL ReadMsgQueue(void *hMsgQ, void *lpBuffer, DWORD cbBufferSize, DWORD *lpNumberOfBytesRead, DWORD dwTimeout,
                  DWORD *pdwFlags)
{
    struct mq_attr attr;
    struct timespec t = deadline(dwTimeout);
    unsigned prio = 0;
    ssize_t r;
    char *buf;
    if (mq_getattr(FD(hMsgQ), &attr) < 0 || !(buf = malloc(attr.mq_msgsize))) return 0;
    do r = dwTimeout == INFINITE ? mq_receive(FD(hMsgQ), buf, attr.mq_msgsize, &prio)
                                 : mq_timedreceive(FD(hMsgQ), buf, attr.mq_msgsize, &prio, &t);
    while (r < 0 && errno == EINTR);
    if (r >= 0) {
        if (lpNumberOfBytesRead) *lpNumberOfBytesRead = (DWORD)r;
        if (pdwFlags) *pdwFlags = prio ? MSGQUEUE_MSGALERT : 0;
        if ((DWORD)r <= cbBufferSize) memcpy(lpBuffer, buf, r);
        else { errno = ERROR_INSUFFICIENT_BUFFER; r = -1; }
    } else if (errno == ETIMEDOUT) errno = ERROR_TIMEOUT;
    free(buf);
    return r >= 0;
}

/* Reader and writer counts are not known to POSIX queues: wNumReaders, wNumWriters and dwMaxQueueMessages are 0. */
BOOL GetMsgQueueInfo(void *hMsgQ, MSGQUEUEINFO *lpInfo)
{
    struct mq_attr attr;
    if (mq_getattr(FD(hMsgQ), &attr) < 0) return 0;
    lpInfo->dwFlags = 0;
    lpInfo->dwMaxMessages = (DWORD)attr.mq_maxmsg;
    lpInfo->cbMaxMessage = (DWORD)attr.mq_msgsize;
    lpInfo->dwCurrentMessages = (DWORD)attr.mq_curmsgs;
    lpInfo->dwMaxQueueMessages = 0;
    lpInfo->wNumReaders = lpInfo->wNumWriters = 0;
    return 1;
}

/* Closes the handle; the queue itself stays in the kernel with its messages (POSIX queues live until mq_unlink). */
BOOL CloseMsgQueue(void *hMsgQ) { return mq_close(FD(hMsgQ)) == 0; }

/* For a queue handle: signalled when the queue has a message (read handle) or room (write handle).
 * Returns 0 (WAIT_OBJECT_0), WAIT_TIMEOUT or WAIT_FAILED. */
DWORD WaitForSingleObject(void *hHandle, DWORD dwMilliseconds)
{
    struct pollfd p = { FD(hHandle), 0, 0 };
    struct timespec now, end;
    int r, ms = dwMilliseconds == INFINITE ? -1 : dwMilliseconds > 0x7FFFFFFF ? 0x7FFFFFFF : (int)dwMilliseconds;
    p.events = (fcntl(p.fd, F_GETFL) & O_ACCMODE) == O_WRONLY ? POLLOUT : POLLIN;
    clock_gettime(CLOCK_MONOTONIC, &end);
    end.tv_sec += ms / 1000;
    end.tv_nsec += (long)(ms % 1000) * 1000000;
    while ((r = poll(&p, 1, ms)) < 0 && errno == EINTR) {
        if (ms <= 0) continue;
        clock_gettime(CLOCK_MONOTONIC, &now);
        ms = (int)((end.tv_sec - now.tv_sec) * 1000 + (end.tv_nsec - now.tv_nsec) / 1000000);
        if (ms < 0) ms = 0;
    }
    return r > 0 ? 0 : r == 0 ? WAIT_TIMEOUT : WAIT_FAILED;
}
