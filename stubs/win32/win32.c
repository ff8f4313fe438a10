/* A stand-in for the Windows calls (kernel32/user32) the program makes, used when the tests run on Linux. */
/*
 * Built twice from this one file, as libkernel32.so and libuser32.so; each exports everything.
 * Events are real (manual and auto reset). The events of one library share one lock and one
 * futex word, bumped and woken on every SetEvent, which keeps waiting on several of them simple.
 * A futex wait, unlike pthread_cond_wait, ends when Mono signals the thread to stop it (it does
 * so at exit and waits for the thread to leave native code); an INFINITE wait so ended returns
 * WAIT_FAILED, and the program's callers simply wait again. There are no window messages:
 * PeekMessage finds none, and the window calls do nothing.
 */
#include <errno.h>
#include <linux/futex.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/syscall.h>
#include <time.h>
#include <unistd.h>

#define WAIT_TIMEOUT 0x102u
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu
#define MAX_HANDLES 64
#define EVENT_MAGIC 0x45564E54

/*
 * The two libraries are separate copies of this code, so an event carries the lock of the copy
 * that made it: events come from kernel32's CreateEvent and are waited on by user32 as well.
 */
typedef struct Sync {
    pthread_mutex_t lock;
    int nGeneration;     /* futex word, bumped by every SetEvent */
    struct Event *pFree; /* closed events, kept for reuse */
} Sync;

typedef struct Event {
    int nMagic, nManualReset, nSignalled, nWaiters, nClosed;
    Sync *pSync;
    struct Event *pNext;
} Event;

static Sync g_sync = { PTHREAD_MUTEX_INITIALIZER, 0, NULL };

/*
 * Event memory is never given back, only reused once closed and no longer waited on, so a stale
 * handle never points at freed memory; until reused it is refused. Returns the locked event or NULL.
 */
static Event *Lock(void *h)
{
    Event *pEvent = h;
    if (pEvent == NULL || pEvent->nMagic != EVENT_MAGIC)
        return NULL;
    pthread_mutex_lock(&pEvent->pSync->lock);
    if (!pEvent->nClosed)
        return pEvent;
    pthread_mutex_unlock(&pEvent->pSync->lock);
    return NULL;
}

/* With the lock held: puts the event up for reuse once it is closed and nobody waits on it. */
static void Release(Event *pEvent)
{
    if (pEvent->nClosed && pEvent->nWaiters == 0) {
        pEvent->pNext = pEvent->pSync->pFree;
        pEvent->pSync->pFree = pEvent;
    }
}

/* The name is ignored: every call makes a new event. */
void *CreateEvent(void *lpEventAttributes, int bManualReset, int bInitialState, const char *lpName)
{
    (void)lpEventAttributes; (void)lpName;
    pthread_mutex_lock(&g_sync.lock);
    Event *pEvent = g_sync.pFree;
    if (pEvent != NULL)
        g_sync.pFree = pEvent->pNext;
    else if ((pEvent = calloc(1, sizeof(Event))) != NULL) {
        pEvent->nMagic = EVENT_MAGIC;
        pEvent->pSync = &g_sync;
    }
    if (pEvent != NULL) {
        pEvent->nManualReset = bManualReset != 0;
        pEvent->nSignalled = bInitialState != 0;
        pEvent->nWaiters = pEvent->nClosed = 0;
    }
    pthread_mutex_unlock(&g_sync.lock);
    return pEvent;
}

int SetEvent(void *h)
{
    Event *pEvent = Lock(h);
    if (pEvent == NULL)
        return 0;
    pEvent->nSignalled = 1;
    __atomic_add_fetch(&pEvent->pSync->nGeneration, 1, __ATOMIC_SEQ_CST);
    syscall(SYS_futex, &pEvent->pSync->nGeneration, FUTEX_WAKE_PRIVATE, INT32_MAX, NULL, NULL, 0);
    pthread_mutex_unlock(&pEvent->pSync->lock);
    return 1;
}

/* A thread still waiting keeps the event alive (as on Windows) until it leaves the wait. */
int CloseHandle(void *h)
{
    Event *pEvent = Lock(h);
    if (pEvent == NULL)
        return 0;
    pEvent->nClosed = 1;
    Release(pEvent);
    pthread_mutex_unlock(&pEvent->pSync->lock);
    return 1;
}

/* Waits until one of the handles is signalled (returns its index) or the timeout passes. */
static uint32_t WaitAny(uint32_t nCount, void *const *pHandles, uint32_t ms)
{
    Event *pEvents[MAX_HANDLES];
    Sync *pSync;
    uint32_t nResult = WAIT_TIMEOUT, i;
    struct timespec deadline, left;
    if (nCount == 0 || nCount > MAX_HANDLES || pHandles == NULL || (pEvents[0] = Lock(pHandles[0])) == NULL)
        return WAIT_FAILED;
    pSync = pEvents[0]->pSync;
    pEvents[0]->nWaiters++;
    for (i = 1; i < nCount; i++) {
        /* all must share one lock; the others are checked under it */
        pEvents[i] = pHandles[i];
        if (pEvents[i] == NULL || pEvents[i]->nMagic != EVENT_MAGIC || pEvents[i]->pSync != pSync || pEvents[i]->nClosed) {
            nResult = WAIT_FAILED;
            break;
        }
        pEvents[i]->nWaiters++;
    }
    nCount = i;
    clock_gettime(CLOCK_MONOTONIC, &deadline);
    deadline.tv_sec += ms / 1000;
    deadline.tv_nsec += (long)(ms % 1000) * 1000000L;
    while (nResult != WAIT_FAILED) {
        for (i = 0; i < nCount && !pEvents[i]->nSignalled; i++)
            ;
        if (i < nCount) {
            if (!pEvents[i]->nManualReset)
                pEvents[i]->nSignalled = 0;
            nResult = i; /* WAIT_OBJECT_0 + i */
            break;
        }
        if (ms != INFINITE) {
            clock_gettime(CLOCK_MONOTONIC, &left);
            left.tv_sec = deadline.tv_sec - left.tv_sec;
            left.tv_nsec = deadline.tv_nsec - left.tv_nsec;
            for (; left.tv_nsec < 0; left.tv_sec--)
                left.tv_nsec += 1000000000L;
            for (; left.tv_nsec >= 1000000000L; left.tv_sec++)
                left.tv_nsec -= 1000000000L;
            if (left.tv_sec < 0)
                break; /* WAIT_TIMEOUT */
        }
        int nGeneration = pSync->nGeneration;
        pthread_mutex_unlock(&pSync->lock);
        /* sleeps until the next SetEvent (or returns at once if one came since the unlock) */
        long r = syscall(SYS_futex, &pSync->nGeneration, FUTEX_WAIT_PRIVATE, nGeneration,
                         ms == INFINITE ? NULL : &left, NULL, 0);
        int nError = errno;
        pthread_mutex_lock(&pSync->lock);
        /* an endless wait stopped by a signal hands the thread back (a timed one ends anyway) */
        if (r != 0 && nError == EINTR && ms == INFINITE)
            nResult = WAIT_FAILED;
    }
    for (i = 0; i < nCount; i++) {
        pEvents[i]->nWaiters--;
        Release(pEvents[i]);
    }
    pthread_mutex_unlock(&pSync->lock);
    return nResult;
}

uint32_t WaitForSingleObject(void *h, uint32_t ms)
{
    return WaitAny(1, &h, ms);
}

/* No window messages exist, so this never returns nCount; bWaitAll and wakeMask are ignored. */
uint32_t MsgWaitForMultipleObjects(uint32_t nCount, void *const *pHandles, int bWaitAll, uint32_t ms, uint32_t wakeMask)
{
    (void)bWaitAll; (void)wakeMask;
    return WaitAny(nCount, pHandles, ms);
}

int PeekMessage(void *msg, void *hWnd, uint32_t min, uint32_t max, uint32_t remove)
{
    (void)msg; (void)hWnd; (void)min; (void)max; (void)remove;
    return 0;
}

int TranslateMessage(void *msg) { (void)msg; return 0; }
void PostQuitMessage(int code) { (void)code; }
void *DispatchMessage(void *msg) { (void)msg; return NULL; }
int ShowWindow(void *hWnd, int nCmdShow) { (void)hWnd; (void)nCmdShow; return 1; }
int SetForegroundWindow(void *hWnd) { (void)hWnd; return 1; }

/* Trims spaces and tabs at both ends, in place; returns the new start. */
static char *Trim(char *s)
{
    size_t n;
    while (*s == ' ' || *s == '\t')
        s++;
    for (n = strlen(s); n > 0 && (s[n - 1] == ' ' || s[n - 1] == '\t'); n--)
        s[n - 1] = '\0';
    return s;
}

static void FlushBlanks(FILE *pOut, int *pBlank)
{
    for (; *pBlank > 0; (*pBlank)--)
        fputs("\r\n", pOut);
}

/*
 * Rewrites the INI file line by line: replaces key=value in [section] or adds it at the end of
 * the section, adds the section at the end of the file if missing. A NULL key drops the section,
 * a NULL value drops the key. Names match without case; lines are written with CRLF, as Windows does.
 */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *filePath)
{
    char szPath[4096], szLine[4096], szCopy[4096];
    char *pBuffer = NULL, *p;
    size_t nSize = 0, nSection;
    int bInSection = 0, bFoundSection = 0, bDone = 0, nBlank = 0, bOk;
    if (section == NULL || filePath == NULL || strlen(filePath) >= sizeof(szPath))
        return 0;
    nSection = strlen(section);
    strcpy(szPath, filePath);
    for (p = szPath; *p; p++)
        if (*p == '\\')
            *p = '/';
    FILE *pOut = open_memstream(&pBuffer, &nSize);
    if (pOut == NULL)
        return 0;
    FILE *pIn = fopen(szPath, "r");
    while (pIn != NULL && fgets(szLine, sizeof(szLine), pIn) != NULL) {
        szLine[strcspn(szLine, "\r\n")] = '\0';
        strcpy(szCopy, szLine);
        char *pText = Trim(szCopy);
        if (pText[0] == '\0') {
            /* held back, so that a key added to a section goes before them */
            nBlank += !(bInSection && key == NULL);
            continue;
        }
        if (pText[0] == '[') {
            if (bInSection && !bDone && key != NULL && value != NULL) {
                fprintf(pOut, "%s=%s\r\n", key, value); /* the key was not in its section */
                bDone = 1;
            }
            p = strchr(pText, ']');
            bInSection = p != NULL && (size_t)(p - pText - 1) == nSection &&
                         strncasecmp(pText + 1, section, nSection) == 0;
            bFoundSection |= bInSection;
        } else if (bInSection && key != NULL && (p = strchr(pText, '=')) != NULL) {
            *p = '\0';
            if (strcasecmp(Trim(pText), key) == 0) {
                if (value != NULL && !bDone)
                    fprintf(pOut, "%s=%s\r\n", key, value);
                bDone = 1;
                continue;
            }
        }
        if (bInSection && key == NULL)
            continue; /* the whole section goes, header included */
        FlushBlanks(pOut, &nBlank);
        fprintf(pOut, "%s\r\n", szLine);
    }
    if (pIn != NULL)
        fclose(pIn);
    if (!bDone && key != NULL && value != NULL) {
        if (!bFoundSection) {
            FlushBlanks(pOut, &nBlank);
            fprintf(pOut, "[%s]\r\n", section);
        }
        fprintf(pOut, "%s=%s\r\n", key, value);
    }
    FlushBlanks(pOut, &nBlank);
    fclose(pOut);
    FILE *pFile = fopen(szPath, "w");
    bOk = pFile != NULL && fwrite(pBuffer, 1, nSize, pFile) == nSize;
    if (pFile != NULL && fclose(pFile) != 0)
        bOk = 0;
    free(pBuffer);
    return bOk;
}
