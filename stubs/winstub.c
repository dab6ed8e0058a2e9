/* Stand-in for the Windows DLLs that the module imports (KERNEL32, USER32, OLE32, OLEAUT32,
   VERSION, VCRUNTIME140, ucrtbase), for the 32-bit Mono on Linux. It is built as libwinstub.so and
   reached through the dllmap entries of TelemetryServer.exe.config. Only the functions that the
   module calls are here; calloc, free and memmove are the C library's own. Win32 functions
   are stdcall, C runtime ones cdecl; strings are UTF-16. COM is in-process: a class object that
   the server registers is found by CoCreateInstance in the same process. */
#define _GNU_SOURCE
#include <errno.h>
#include <malloc.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/syscall.h>
#include <time.h>
#include <unistd.h>

#define WINAPI __attribute__((stdcall))
typedef uint16_t WCHAR;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

static __thread uint32_t last_error;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake = PTHREAD_COND_INITIALIZER;

static size_t wlen(const WCHAR *s) { size_t n = 0; while (s[n]) n++; return n; }

/* UTF-16 to UTF-8 (for file names); the result is malloc'd. */
static char *to_utf8(const WCHAR *s)
{
    char *out = malloc(wlen(s) * 3 + 1), *o = out;
    for (; *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) *o++ = c;
        else if (c < 0x800) { *o++ = 0xC0 | c >> 6; *o++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *o++ = 0xE0 | c >> 12; *o++ = 0x80 | (c >> 6 & 0x3F); *o++ = 0x80 | (c & 0x3F); }
        else { *o++ = 0xF0 | c >> 18; *o++ = 0x80 | (c >> 12 & 0x3F); *o++ = 0x80 | (c >> 6 & 0x3F); *o++ = 0x80 | (c & 0x3F); }
    }
    *o = 0;
    return out;
}

/* UTF-8 to UTF-16 into out (room for n characters and the terminator); gives the length. */
static size_t to_utf16(const char *s, WCHAR *out, size_t n)
{
    size_t len = 0;
    while (*s && len < n) {
        uint32_t c = (unsigned char)*s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0x7F;
        while (more-- && *s) c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000 && len + 1 < n) { out[len++] = 0xD800 + ((c - 0x10000) >> 10); c = 0xDC00 + (c & 0x3FF); }
        out[len++] = c;
    }
    out[len] = 0;
    return len;
}

/* ---- KERNEL32 ---- */

static uintptr_t pointer_key;

__attribute__((constructor)) static void init_pointer_key(void)
{
    pointer_key = ((uintptr_t)getpid() << 12 ^ (uintptr_t)time(NULL) ^ (uintptr_t)&pointer_key) | 1;
}

void *WINAPI EncodePointer(void *p) { return (void *)((uintptr_t)p ^ pointer_key); }
void *WINAPI DecodePointer(void *p) { return (void *)((uintptr_t)p ^ pointer_key); }

/* An exception that nothing handles ends the process with its code. */
void WINAPI RaiseException(uint32_t code, uint32_t flags, uint32_t nargs, const uint32_t *args)
{
    fprintf(stderr, "winstub: unhandled exception 0x%08X\n", code);
    fflush(NULL);
    _exit((int)code);
}

uint32_t WINAPI GetLastError(void) { return last_error; }
void WINAPI SetLastError(uint32_t e) { last_error = e; }
uint32_t WINAPI GetCurrentThreadId(void) { return (uint32_t)syscall(SYS_gettid); }

/* A critical section (24 bytes) holds a recursive mutex. */
_Static_assert(sizeof(pthread_mutex_t) <= 24, "a critical section holds a mutex");
int WINAPI InitializeCriticalSectionEx(pthread_mutex_t *cs, uint32_t spin, uint32_t flags)
{
    pthread_mutexattr_t a;
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(cs, &a);
    return 1;
}
void WINAPI EnterCriticalSection(pthread_mutex_t *cs) { pthread_mutex_lock(cs); }
void WINAPI LeaveCriticalSection(pthread_mutex_t *cs) { pthread_mutex_unlock(cs); }
void WINAPI DeleteCriticalSection(pthread_mutex_t *cs) { pthread_mutex_destroy(cs); }

/* Events are the only kernel handles made here. */
#define EVENT_KIND 0x45564E54u
typedef struct { uint32_t kind; int manual, signaled; } event_t;

void *WINAPI CreateEventW(void *sa, int manual, int initial, const WCHAR *name)
{
    event_t *e = malloc(sizeof *e);
    e->kind = EVENT_KIND;
    e->manual = manual;
    e->signaled = initial;
    return e;
}

int WINAPI SetEvent(event_t *e)
{
    pthread_mutex_lock(&lock);
    e->signaled = 1;
    pthread_cond_broadcast(&wake);
    pthread_mutex_unlock(&lock);
    return 1;
}

static void deadline(struct timespec *t, uint32_t ms)
{
    clock_gettime(CLOCK_REALTIME, t);
    t->tv_sec += ms / 1000;
    t->tv_nsec += (long)(ms % 1000) * 1000000;
    if (t->tv_nsec >= 1000000000) { t->tv_sec++; t->tv_nsec -= 1000000000; }
}

uint32_t WINAPI WaitForSingleObject(event_t *e, uint32_t ms)
{
    struct timespec t;
    deadline(&t, ms);
    pthread_mutex_lock(&lock);
    while (!e->signaled) {
        if (ms == 0xFFFFFFFFu) pthread_cond_wait(&wake, &lock);
        else if (pthread_cond_timedwait(&wake, &lock, &t) == ETIMEDOUT) {
            pthread_mutex_unlock(&lock);
            return 258; /* WAIT_TIMEOUT */
        }
    }
    if (!e->manual) e->signaled = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

int WINAPI CloseHandle(event_t *e)
{
    if (!e || e->kind != EVENT_KIND) { last_error = 6; return 0; } /* ERROR_INVALID_HANDLE */
    e->kind = 0;
    free(e);
    return 1;
}

/* The process's arguments, from /proc/self/cmdline, separated by NULs. */
static char *arguments(size_t *size)
{
    static char buf[8192];
    static size_t n;
    if (!n) {
        FILE *f = fopen("/proc/self/cmdline", "rb");
        if (f) { n = fread(buf, 1, sizeof buf - 1, f); fclose(f); }
    }
    *size = n;
    return buf;
}

WCHAR *WINAPI GetCommandLineW(void)
{
    static WCHAR line[8192];
    if (!line[0]) {
        size_t n, i;
        char copy[8192], *args = arguments(&n);
        memcpy(copy, args, n);
        for (i = 0; i + 1 < n; i++) if (!copy[i]) copy[i] = ' ';
        copy[n] = 0;
        to_utf16(copy, line, 8191);
    }
    return line;
}

/* The program's own file: the first argument of the process that ends in .exe. */
uint32_t WINAPI GetModuleFileNameW(void *module, WCHAR *buf, uint32_t size)
{
    size_t n, i, len;
    char *args = arguments(&n), path[4096] = "";
    for (i = 0; i < n; i += strlen(args + i) + 1) {
        len = strlen(args + i);
        if (len > 4 && !strcmp(args + i + len - 4, ".exe")) {
            if (!realpath(args + i, path)) snprintf(path, sizeof path, "%s", args + i);
            break;
        }
    }
    if (!size) return 0;
    len = to_utf16(path, buf, size - 1);
    if (len == size - 1 && strlen(path) >= size - 1) { last_error = 122; return size; } /* ERROR_INSUFFICIENT_BUFFER */
    return len;
}

/* The process heap: each block keeps its size in 8 bytes before it. */
static int process_heap;
void *WINAPI GetProcessHeap(void) { return &process_heap; }

void *WINAPI HeapAlloc(void *heap, uint32_t flags, uint32_t n)
{
    uint32_t *p = (flags & 8) ? calloc(1, n + 8) : malloc(n + 8); /* HEAP_ZERO_MEMORY */
    if (!p) return NULL;
    *p = n;
    return p + 2;
}

void *WINAPI HeapReAlloc(void *heap, uint32_t flags, void *mem, uint32_t n)
{
    uint32_t *p = realloc((uint32_t *)mem - 2, n + 8);
    if (!p) return NULL;
    *p = n;
    return p + 2;
}

int WINAPI HeapFree(void *heap, uint32_t flags, void *mem) { free((uint32_t *)mem - 2); return 1; }
uint32_t WINAPI HeapSize(void *heap, uint32_t flags, void *mem) { return ((uint32_t *)mem)[-2]; }

/* ---- VCRUNTIME140 and ucrtbase ---- */

void *new(uint32_t n) { return malloc(n); }
void *NewArray(uint32_t n) { return malloc(n); }
void delete(void *p, uint32_t n) { free(p); }
void DeleteArray(void *p) { free(p); }
int *_errno(void) { return &errno; }
void _invalid_parameter_noinfo(void) { }
void _cexit(void) { fflush(NULL); }

/* Grows or shrinks a calloc'd block of count elements, zeroing what is added. */
void *_recalloc(void *p, uint32_t count, uint32_t size)
{
    size_t old = p ? malloc_usable_size(p) : 0, n = (size_t)count * size;
    void *q = realloc(p, n ? n : 1);
    if (q && n > old) memset((char *)q + old, 0, n - old);
    return q;
}

static uint64_t printf_options;
uint64_t *__local_stdio_printf_options(void) { return &printf_options; }

static int put(WCHAR *buf, uint32_t count, int n, WCHAR c)
{
    if (buf && (uint32_t)n + 1 < count) buf[n] = c;
    return n + 1;
}

/* Counts, and writes when given a buffer, what a format gives: the flags - 0 + space and #, a width
   and a precision (either may be *), the sizes h, l and w, and %d %i %u %x %X %o %p %c %s %%.
   args is the x86 argument list: 4-byte slots. In a wide format %s is wide and %hs narrow. */
int __stdio_common_vswprintf(uint64_t options, WCHAR *buf, uint32_t count, const WCHAR *fmt, void *locale, char *args)
{
    int n = 0;
    for (; *fmt; fmt++) {
        WCHAR tmp[12], *t = tmp + 12, prefix[2], sign = 0;
        const WCHAR *s = NULL;
        const char *narrow = NULL;
        int width = 0, precision = -1, left = 0, zero = 0, alt = 0, is_short = 0, npre = 0, zeros = 0, len, i;
        if (*fmt != '%') { n = put(buf, count, n, *fmt); continue; }
        for (fmt++; ; fmt++) {
            if (*fmt == '-') left = 1;
            else if (*fmt == '0') zero = 1;
            else if (*fmt == '+' || *fmt == ' ') { if (sign != '+') sign = *fmt; }
            else if (*fmt == '#') alt = 1;
            else break;
        }
        if (*fmt == '*') { width = *(int32_t *)args; args += 4; fmt++; }
        else while (*fmt >= '0' && *fmt <= '9') width = width * 10 + (*fmt++ - '0');
        if (width < 0) { left = 1; width = -width; }
        if (*fmt == '.') {
            precision = 0;
            if (*++fmt == '*') { precision = *(int32_t *)args; args += 4; fmt++; }
            else while (*fmt >= '0' && *fmt <= '9') precision = precision * 10 + (*fmt++ - '0');
        }
        if (*fmt == 'h') { is_short = 1; fmt++; }
        else if (*fmt == 'l' || *fmt == 'w') fmt++;
        switch (*fmt) {
        case 'd': case 'i': case 'u': case 'x': case 'X': case 'o': case 'p': {
            uint32_t v = *(uint32_t *)args, base = *fmt == 'o' ? 8 : *fmt == 'x' || *fmt == 'X' || *fmt == 'p' ? 16 : 10;
            int is_signed = *fmt == 'd' || *fmt == 'i';
            args += 4;
            if (is_short) v = is_signed ? (uint32_t)(int16_t)v : (uint16_t)v;
            /* A precision is the least number of digits (1 when none is given) and turns off 0. */
            if (precision >= 0) zero = 0;
            else precision = 1;
            if (*fmt == 'p') precision = 8;
            if (!is_signed) sign = 0;
            else if ((int32_t)v < 0) { sign = '-'; v = -v; }
            if (sign) prefix[npre++] = sign;
            if (alt && v && (*fmt == 'x' || *fmt == 'X')) { prefix[npre++] = '0'; prefix[npre++] = *fmt; }
            for (; v; v /= base) *--t = (*fmt == 'x' ? "0123456789abcdef" : "0123456789ABCDEF")[v % base];
            s = t;
            len = (int)(tmp + 12 - t);
            if (len < precision) zeros = precision - len;
            if (alt && base == 8 && !zeros) zeros = 1;
            break;
        }
        case 'c': *--t = (WCHAR)*(uint32_t *)args; args += 4; s = t; len = 1; break;
        case 's':
            if (is_short) narrow = *(const char **)args;
            else s = *(const WCHAR **)args;
            args += 4;
            /* A precision is the most characters of a string. */
            for (len = 0; (precision < 0 || len < precision) && (narrow ? narrow[len] : s[len]); len++) { }
            break;
        case '%': *--t = '%'; s = t; len = 1; break;
        default: return -1;
        }
        if (zero && !left && width > npre + zeros + len) zeros = width - npre - len;
        for (width -= npre + zeros + len; !left && width > 0; width--) n = put(buf, count, n, ' ');
        for (i = 0; i < npre; i++) n = put(buf, count, n, prefix[i]);
        for (; zeros > 0; zeros--) n = put(buf, count, n, '0');
        while (len--) n = put(buf, count, n, narrow ? (WCHAR)(unsigned char)*narrow++ : *s++);
        for (; width > 0; width--) n = put(buf, count, n, ' ');
    }
    if (buf && count) buf[(uint32_t)n < count ? (uint32_t)n : count - 1] = 0;
    return n;
}

/* ---- USER32: windows, per-thread message queues, timers ---- */

typedef int (WINAPI *WNDPROC)(void *, uint32_t, uint32_t, int32_t);
typedef struct { void *hwnd; uint32_t message, wParam; int32_t lParam, time, x, y; } MSG;
#define WM_DESTROY 2
#define WM_ENDSESSION 22
#define WM_QUIT 18
#define WM_TIMER 275
#define MAX 64

static struct { uint32_t tid; MSG msgs[MAX]; int head, count; } queues[MAX];
static struct { WCHAR name[64]; WNDPROC proc; } classes[MAX];
static struct { uint32_t tid; WNDPROC proc; int32_t userdata; } windows[MAX];
static struct { void *hwnd; uint32_t id, ms; struct timespec due; } timers[MAX];
static volatile sig_atomic_t live_windows, session_ending;

#define HWND_OF(i) ((void *)(uintptr_t)(0x1000 + (i)))
static int window_index(void *hwnd)
{
    uintptr_t i = (uintptr_t)hwnd - 0x1000;
    return i < MAX && windows[i].proc ? (int)i : -1;
}

/* The queue of a thread (made on first use); the caller holds the lock. */
static int queue_of(uint32_t tid)
{
    int i, free_slot = -1;
    for (i = 0; i < MAX; i++) {
        if (queues[i].tid == tid) return i;
        if (!queues[i].tid && free_slot < 0) free_slot = i;
    }
    if (free_slot >= 0) { queues[free_slot].tid = tid; queues[free_slot].head = queues[free_slot].count = 0; }
    return free_slot;
}

static int post(uint32_t tid, void *hwnd, uint32_t message, uint32_t wParam, int32_t lParam)
{
    int q = queue_of(tid);
    if (q < 0 || queues[q].count == MAX) return 0;
    MSG *m = &queues[q].msgs[(queues[q].head + queues[q].count++) % MAX];
    memset(m, 0, sizeof *m);
    m->hwnd = hwnd; m->message = message; m->wParam = wParam; m->lParam = lParam;
    pthread_cond_broadcast(&wake);
    return 1;
}

int WINAPI PostThreadMessageW(uint32_t tid, uint32_t message, uint32_t wParam, int32_t lParam)
{
    pthread_mutex_lock(&lock);
    int ok = post(tid, NULL, message, wParam, lParam);
    pthread_mutex_unlock(&lock);
    return ok;
}

/* The session ends on SIGINT or SIGTERM while a window exists: each window gets WM_ENDSESSION. */
static void on_signal(int sig)
{
    if (live_windows) { session_ending = 1; return; }
    signal(sig, SIG_DFL);
    raise(sig);
}

static int due(const struct timespec *t, const struct timespec *now)
{
    return t->tv_sec < now->tv_sec || (t->tv_sec == now->tv_sec && t->tv_nsec <= now->tv_nsec);
}

/* Waits for the next message of the calling thread: posted ones first, then its due timers.
   Returns 0 for WM_QUIT. */
int WINAPI GetMessageW(MSG *msg, void *hwnd, uint32_t min, uint32_t max)
{
    uint32_t tid = GetCurrentThreadId();
    pthread_mutex_lock(&lock);
    for (;;) {
        int q = queue_of(tid), i;
        struct timespec now, next;
        if (queues[q].count) {
            *msg = queues[q].msgs[queues[q].head];
            queues[q].head = (queues[q].head + 1) % MAX;
            queues[q].count--;
            pthread_mutex_unlock(&lock);
            return msg->message != WM_QUIT;
        }
        if (session_ending) {
            session_ending = 0;
            for (i = 0; i < MAX; i++)
                if (windows[i].proc) post(windows[i].tid, HWND_OF(i), WM_ENDSESSION, 1, 0);
            continue;
        }
        clock_gettime(CLOCK_REALTIME, &now);
        deadline(&next, 50); /* signals are looked for at least this often */
        for (i = 0; i < MAX; i++) {
            int w = window_index(timers[i].hwnd);
            if (w < 0 || windows[w].tid != tid) continue;
            if (due(&timers[i].due, &now)) {
                memset(msg, 0, sizeof *msg);
                msg->hwnd = timers[i].hwnd; msg->message = WM_TIMER; msg->wParam = timers[i].id;
                deadline(&timers[i].due, timers[i].ms);
                pthread_mutex_unlock(&lock);
                return 1;
            }
            if (due(&timers[i].due, &next)) next = timers[i].due;
        }
        pthread_cond_timedwait(&wake, &lock, &next);
    }
}

int WINAPI TranslateMessage(const MSG *msg) { return 0; }

int WINAPI DispatchMessageW(const MSG *msg)
{
    pthread_mutex_lock(&lock);
    int w = window_index(msg->hwnd);
    WNDPROC proc = w < 0 ? NULL : windows[w].proc;
    pthread_mutex_unlock(&lock);
    return proc ? proc(msg->hwnd, msg->message, msg->wParam, msg->lParam) : 0;
}

/* WNDCLASSEXW: lpfnWndProc at +8, lpszClassName at +40. */
uint16_t WINAPI RegisterClassExW(const uint8_t *wc)
{
    const WCHAR *name = *(const WCHAR **)(wc + 40);
    int i, slot = -1;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX; i++) {
        if (classes[i].proc && !memcmp(classes[i].name, name, (wlen(name) + 1) * 2)) {
            pthread_mutex_unlock(&lock);
            last_error = 1410; /* ERROR_CLASS_ALREADY_EXISTS */
            return 0;
        }
        if (!classes[i].proc && slot < 0) slot = i;
    }
    if (slot >= 0 && wlen(name) < 64) {
        memcpy(classes[slot].name, name, (wlen(name) + 1) * 2);
        classes[slot].proc = *(WNDPROC *)(wc + 8);
    }
    pthread_mutex_unlock(&lock);
    return slot < 0 ? 0 : 0xC000 + slot;
}

void *WINAPI CreateWindowExW(uint32_t exstyle, const WCHAR *cls, const WCHAR *title, uint32_t style, int x, int y,
                             int w, int h, void *parent, void *menu, void *instance, void *param)
{
    static int handlers;
    int i, c;
    pthread_mutex_lock(&lock);
    for (c = 0; c < MAX && !(classes[c].proc && !memcmp(classes[c].name, cls, (wlen(cls) + 1) * 2)); c++) { }
    for (i = 0; i < MAX && windows[i].proc; i++) { }
    if (c == MAX || i == MAX) {
        pthread_mutex_unlock(&lock);
        last_error = c == MAX ? 1407 : 1158; /* ERROR_CANNOT_FIND_WND_CLASS, ERROR_NO_MORE_USER_HANDLES */
        return NULL;
    }
    windows[i].tid = GetCurrentThreadId();
    windows[i].proc = classes[c].proc;
    windows[i].userdata = 0;
    live_windows++;
    if (!handlers++) { signal(SIGINT, on_signal); signal(SIGTERM, on_signal); }
    pthread_mutex_unlock(&lock);
    return HWND_OF(i);
}

int32_t WINAPI SetWindowLongW(void *hwnd, int index, int32_t value)
{
    pthread_mutex_lock(&lock);
    int w = window_index(hwnd);
    int32_t old = 0;
    if (w >= 0 && index == -21) { old = windows[w].userdata; windows[w].userdata = value; } /* GWLP_USERDATA */
    pthread_mutex_unlock(&lock);
    return old;
}

int32_t WINAPI GetWindowLongW(void *hwnd, int index)
{
    pthread_mutex_lock(&lock);
    int w = window_index(hwnd);
    int32_t value = (w >= 0 && index == -21) ? windows[w].userdata : 0;
    pthread_mutex_unlock(&lock);
    return value;
}

/* Sends WM_DESTROY to the window, then removes it and its timers. */
int WINAPI DestroyWindow(void *hwnd)
{
    int i, w;
    pthread_mutex_lock(&lock);
    w = window_index(hwnd);
    WNDPROC proc = w < 0 ? NULL : windows[w].proc;
    pthread_mutex_unlock(&lock);
    if (!proc) { last_error = 1400; return 0; } /* ERROR_INVALID_WINDOW_HANDLE */
    proc(hwnd, WM_DESTROY, 0, 0);
    pthread_mutex_lock(&lock);
    windows[w].proc = NULL;
    live_windows--;
    for (i = 0; i < MAX; i++) if (timers[i].hwnd == hwnd) timers[i].hwnd = NULL;
    pthread_mutex_unlock(&lock);
    return 1;
}

uint32_t WINAPI SetTimer(void *hwnd, uint32_t id, uint32_t ms, void *proc)
{
    int i, slot = -1;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX; i++) {
        if (timers[i].hwnd == hwnd && timers[i].id == id) { slot = i; break; }
        if (!timers[i].hwnd && slot < 0) slot = i;
    }
    if (slot >= 0 && window_index(hwnd) >= 0) {
        timers[slot].hwnd = hwnd; timers[slot].id = id; timers[slot].ms = ms;
        deadline(&timers[slot].due, ms);
        pthread_cond_broadcast(&wake);
    } else id = 0;
    pthread_mutex_unlock(&lock);
    return id;
}

int WINAPI KillTimer(void *hwnd, uint32_t id)
{
    int i, found = 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX; i++)
        if (timers[i].hwnd && timers[i].hwnd == hwnd && timers[i].id == id) { timers[i].hwnd = NULL; found = 1; }
    pthread_mutex_unlock(&lock);
    return found;
}

/* ---- OLE32: apartments, class objects, the server process count ---- */

typedef int (WINAPI *QUERYINTERFACE)(void *, const GUID *, void **);
typedef uint32_t (WINAPI *REFCOUNT)(void *);
typedef int (WINAPI *CREATEINSTANCE)(void *, void *, const GUID *, void **);
#define VTBL(p, i) ((*(void ***)(p))[i])
static const GUID IID_IClassFactory = { 1, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

static __thread int apartment, init_count; /* 1 single-threaded, 2 multithreaded */
static struct { GUID clsid; void *unk; uint32_t cookie; int suspended; } class_objects[MAX];
static uint32_t next_cookie = 1;
static int server_refs;

int WINAPI CoInitializeEx(void *reserved, uint32_t flags)
{
    int model = (flags & 2) ? 1 : 2; /* COINIT_APARTMENTTHREADED */
    if (init_count && apartment != model) return (int)0x80010106; /* RPC_E_CHANGED_MODE */
    apartment = model;
    return init_count++ ? 1 : 0;
}

void WINAPI CoUninitialize(void)
{
    if (init_count && !--init_count) apartment = 0;
}

static void print_class(const char *what, const GUID *g, uint32_t cookie)
{
    fprintf(stderr, "winstub: class object {%08X-%04X-%04X-%02X%02X-%02X%02X%02X%02X%02X%02X} %s (cookie %u)\n",
            g->d1, g->d2, g->d3, g->d4[0], g->d4[1], g->d4[2], g->d4[3], g->d4[4], g->d4[5], g->d4[6], g->d4[7], what, cookie);
}

int WINAPI CoRegisterClassObject(const GUID *clsid, void *unk, uint32_t context, uint32_t flags, uint32_t *cookie)
{
    int i;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX && class_objects[i].unk; i++) { }
    if (i == MAX) { pthread_mutex_unlock(&lock); return (int)0x8007000E; } /* E_OUTOFMEMORY */
    ((REFCOUNT)VTBL(unk, 1))(unk);
    class_objects[i].clsid = *clsid;
    class_objects[i].unk = unk;
    class_objects[i].cookie = *cookie = next_cookie++;
    class_objects[i].suspended = (flags & 4) != 0; /* REGCLS_SUSPENDED */
    pthread_mutex_unlock(&lock);
    print_class("registered", clsid, *cookie);
    return 0;
}

int WINAPI CoResumeClassObjects(void)
{
    int i;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX; i++) class_objects[i].suspended = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

int WINAPI CoRevokeClassObject(uint32_t cookie)
{
    int i;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX && !(class_objects[i].unk && class_objects[i].cookie == cookie); i++) { }
    if (i == MAX) { pthread_mutex_unlock(&lock); return (int)0x800401FB; } /* CO_E_OBJNOTREG */
    void *unk = class_objects[i].unk;
    GUID clsid = class_objects[i].clsid;
    class_objects[i].unk = NULL;
    pthread_mutex_unlock(&lock);
    ((REFCOUNT)VTBL(unk, 2))(unk);
    print_class("revoked", &clsid, cookie);
    return 0;
}

uint32_t WINAPI CoAddRefServerProcess(void)
{
    pthread_mutex_lock(&lock);
    uint32_t n = ++server_refs;
    pthread_mutex_unlock(&lock);
    return n;
}

/* When the count reaches 0 the class objects are suspended, so no new activation starts. */
uint32_t WINAPI CoReleaseServerProcess(void)
{
    int i;
    pthread_mutex_lock(&lock);
    uint32_t n = --server_refs;
    if (!n) for (i = 0; i < MAX; i++) class_objects[i].suspended = 1;
    pthread_mutex_unlock(&lock);
    return n;
}

int WINAPI CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **ppv)
{
    int i, hr;
    void *unk = NULL, *factory;
    *ppv = NULL;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX; i++)
        if (class_objects[i].unk && !class_objects[i].suspended && !memcmp(&class_objects[i].clsid, clsid, sizeof *clsid)) {
            unk = class_objects[i].unk;
            ((REFCOUNT)VTBL(unk, 1))(unk);
            break;
        }
    pthread_mutex_unlock(&lock);
    if (!unk) return (int)0x80040154; /* REGDB_E_CLASSNOTREG */
    hr = ((QUERYINTERFACE)VTBL(unk, 0))(unk, &IID_IClassFactory, &factory);
    ((REFCOUNT)VTBL(unk, 2))(unk);
    if (hr < 0) return hr;
    hr = ((CREATEINSTANCE)VTBL(factory, 3))(factory, outer, iid, ppv);
    ((REFCOUNT)VTBL(factory, 2))(factory);
    return hr;
}

/* ---- OLEAUT32: BSTRs and safe arrays ---- */

/* A BSTR has its byte length in the 4 bytes before the characters. */
WCHAR *WINAPI SysAllocString(const WCHAR *s)
{
    if (!s) return NULL;
    size_t n = wlen(s);
    uint32_t *p = malloc(4 + (n + 1) * 2);
    if (!p) return NULL;
    *p = n * 2;
    memcpy(p + 1, s, (n + 1) * 2);
    return (WCHAR *)(p + 1);
}

void WINAPI SysFreeString(WCHAR *s) { if (s) free((uint32_t *)s - 1); }

/* SAFEARRAY: +0 dimensions, +2 features, +4 element size, +8 locks, +12 data. As on Windows, a
   descriptor is allocated with 16 bytes before it: the IID, or the VARTYPE in the last 4. */
typedef struct { uint16_t dims, features; uint32_t element_size, locks; void *data; } SAFEARRAY;

int WINAPI SafeArrayGetVartype(const SAFEARRAY *psa, uint16_t *vt)
{
    if (!psa || !vt) return (int)0x80070057; /* E_INVALIDARG */
    if (psa->features & 0x80) *vt = (uint16_t)((const uint32_t *)psa)[-1]; /* FADF_HAVEVARTYPE */
    else if (psa->features & 0x40) *vt = 13;  /* FADF_HAVEIID: VT_UNKNOWN, even for dispatch arrays */
    else if (psa->features & 0x100) *vt = 8;  /* FADF_BSTR */
    else if (psa->features & 0x200) *vt = 13; /* FADF_UNKNOWN */
    else if (psa->features & 0x400) *vt = 9;  /* FADF_DISPATCH */
    else if (psa->features & 0x800) *vt = 12; /* FADF_VARIANT */
    else return (int)0x80020008;              /* DISP_E_BADVARTYPE */
    return 0;
}

int WINAPI SafeArrayUnlock(SAFEARRAY *psa)
{
    if (!psa) return (int)0x80070057;
    if (!psa->locks) return (int)0x8000FFFF; /* E_UNEXPECTED */
    psa->locks--;
    return 0;
}

int WINAPI SafeArrayDestroy(SAFEARRAY *psa)
{
    if (!psa) return 0;
    if (psa->locks) return (int)0x8002000D; /* DISP_E_ARRAYISLOCKED */
    if (!(psa->features & 7)) free(psa->data); /* not FADF_AUTO, FADF_STATIC or FADF_EMBEDDED */
    free((char *)psa - 16);
    return 0;
}

/* ---- VERSION: the version resource (RT_VERSION) of a PE file ---- */

static uint32_t rd16(const uint8_t *p) { return p[0] | p[1] << 8; }
static uint32_t rd32(const uint8_t *p) { return rd16(p) | rd16(p + 2) << 16; }

/* The first entry of a resource directory with the given id (or any, for -1): its offset. */
static long resource_entry(const uint8_t *rsrc, size_t size, uint32_t dir, long id)
{
    uint32_t named, ids, i;
    if ((size_t)dir + 16 > size) return -1;
    named = rd16(rsrc + dir + 12);
    ids = rd16(rsrc + dir + 14);
    for (i = 0; i < named + ids && (size_t)dir + 24 + i * 8 <= size; i++) {
        const uint8_t *e = rsrc + dir + 16 + i * 8;
        if (id < 0 || (i >= named && rd32(e) == (uint32_t)id)) return rd32(e + 4) & 0x7FFFFFFF;
    }
    return -1;
}

/* Reads the version resource of the file; the result is malloc'd. */
static uint8_t *version_resource(const WCHAR *wpath, uint32_t *size)
{
    char *path = to_utf8(wpath);
    FILE *f = fopen(path, "rb");
    uint8_t *file = NULL, *out = NULL;
    long n = 0;
    free(path);
    if (!f) { last_error = 2; return NULL; } /* ERROR_FILE_NOT_FOUND */
    if (!fseek(f, 0, SEEK_END) && (n = ftell(f)) > 64 && !fseek(f, 0, SEEK_SET) && (file = malloc(n)) && fread(file, 1, n, f) == (size_t)n
        && file[0] == 'M' && file[1] == 'Z') {
        uint32_t pe = rd32(file + 0x3C);
        if ((long)pe + 24 + 112 + 24 <= n && !memcmp(file + pe, "PE\0\0", 4)) {
            const uint8_t *opt = file + pe + 24, *sec = opt + rd16(file + pe + 20);
            uint32_t dirs = rd16(opt) == 0x20B ? 112 : 96, sections = rd16(file + pe + 6), i;
            uint32_t rva = rd32(opt + dirs + 16), raw = 0, raw_size = 0, va = 0;
            for (i = 0; i < sections && sec + 40 * (i + 1) <= file + n; i++) {
                const uint8_t *s = sec + 40 * i;
                if (rva && rva >= rd32(s + 12) && rva < rd32(s + 12) + rd32(s + 16)) {
                    va = rd32(s + 12);
                    raw = rd32(s + 20);
                    raw_size = rd32(s + 16);
                }
            }
            if (raw && (long)raw + raw_size <= n) {
                /* Directories: resource type, name, language; then the data entry (RVA, size). */
                const uint8_t *section = file + raw, *r = section + (rva - va);
                size_t size_left = raw_size - (rva - va);
                long type = resource_entry(r, size_left, 0, 16), name = type < 0 ? -1 : resource_entry(r, size_left, type, -1);
                long lang = name < 0 ? -1 : resource_entry(r, size_left, name, -1);
                if (lang >= 0 && (size_t)lang + 8 <= size_left) {
                    uint32_t data = rd32(r + lang) - va, len = rd32(r + lang + 4);
                    if ((size_t)data + len <= raw_size && len && (out = malloc(len))) {
                        memcpy(out, section + data, len);
                        *size = len;
                    }
                }
            }
        }
    }
    free(file);
    fclose(f);
    if (!out) last_error = 1813; /* ERROR_RESOURCE_TYPE_NOT_FOUND */
    return out;
}

uint32_t WINAPI GetFileVersionInfoSizeW(const WCHAR *path, uint32_t *handle)
{
    uint32_t size = 0;
    if (handle) *handle = 0;
    free(version_resource(path, &size));
    return size;
}

int WINAPI GetFileVersionInfoW(const WCHAR *path, uint32_t handle, uint32_t len, void *buf)
{
    uint32_t size = 0;
    uint8_t *data = version_resource(path, &size);
    if (!data) return 0;
    memcpy(buf, data, size < len ? size : len);
    free(data);
    return 1;
}

/* Only the root block "\": VS_VERSIONINFO's value, the fixed file info, after its key
   "VS_VERSION_INFO" and the padding to 4 bytes. */
int WINAPI VerQueryValueW(const uint8_t *block, const WCHAR *sub, void **value, uint32_t *len)
{
    size_t key = 6;
    if (sub[0] != '\\' || sub[1] || !rd16(block + 2)) return 0;
    while (rd16(block + key)) key += 2;
    *value = (void *)(block + ((key + 2 + 3) & ~(size_t)3));
    *len = rd16(block + 2);
    return 1;
}
