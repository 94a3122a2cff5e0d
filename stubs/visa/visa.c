/*
 * Stand-in for the VISA library (visa32.dll on Windows), which these Linux machines lack.
 * It serves the VISA C calls that src/VISA/VI.cs and SCPI.cs make: viOpenDefaultRM, viFindRsrc,
 * viFindNext, viOpen, viClose, viWrite, viRead and viSetAttribute (timeout and read termination).
 * Only "TCPIP<n>::<host>::<port>::SOCKET" resources are opened, as plain TCP connections.
 * viFindRsrc lists the resources named in the environment variable VISA_RESOURCES
 * (entries separated by ';') that match the VISA search expression ('?' any character,
 * '*' repeats the preceding one).
 * Built to stubs/out/libvisa32.so; Mono loads it for DllImport("visa32.dll") when it sits
 * beside the exe.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <errno.h>
#include <poll.h>
#include <pthread.h>
#include <unistd.h>
#include <netdb.h>
#include <sys/socket.h>
#include <netinet/in.h>
#include <netinet/tcp.h>

typedef uint32_t ViUInt32;
typedef int32_t ViStatus;
typedef ViUInt32 ViSession;

#define VI_SUCCESS             0
#define VI_SUCCESS_TERM_CHAR   ((ViStatus)0x3FFF0005)
#define VI_SUCCESS_MAX_CNT     ((ViStatus)0x3FFF0006)
#define VI_ERROR_INV_OBJECT    ((ViStatus)0xBFFF000E)
#define VI_ERROR_RSRC_NFOUND   ((ViStatus)0xBFFF0011)
#define VI_ERROR_INV_RSRC_NAME ((ViStatus)0xBFFF0012)
#define VI_ERROR_TMO           ((ViStatus)0xBFFF0015)
#define VI_ERROR_NSUP_ATTR     ((ViStatus)0xBFFF001D)
#define VI_ERROR_SYSTEM_ERROR  ((ViStatus)0xBFFF0000)
#define VI_ERROR_IO            ((ViStatus)0xBFFF003E)
#define VI_ERROR_CONN_LOST     ((ViStatus)0xBFFF00A6)

#define VI_ATTR_TERMCHAR       0x3FFF0018u
#define VI_ATTR_TMO_VALUE      0x3FFF001Au
#define VI_ATTR_TERMCHAR_EN    0x3FFF0038u

#define MAX_SESSIONS 256
#define FIRST_ID     0x100

enum { K_FREE = 0, K_RM, K_INSTR, K_FIND };

typedef struct {
    int kind;
    int fd;
    unsigned timeout_ms;
    int termchar;
    int termchar_en;
    unsigned char rbuf[8192];
    size_t rpos, rlen;
    char **names;
    int count, next;
} session_t;

static session_t g_s[MAX_SESSIONS];
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;

static ViSession alloc_session(int kind)
{
    int i;
    pthread_mutex_lock(&g_lock);
    for (i = 0; i < MAX_SESSIONS; i++) {
        if (g_s[i].kind == K_FREE) {
            memset(&g_s[i], 0, sizeof(g_s[i]));
            g_s[i].kind = kind;
            g_s[i].fd = -1;
            g_s[i].timeout_ms = 2000;
            g_s[i].termchar = '\n';
            pthread_mutex_unlock(&g_lock);
            return (ViSession)(FIRST_ID + i);
        }
    }
    pthread_mutex_unlock(&g_lock);
    return 0;
}

static session_t *get_session(ViSession vi, int kind)
{
    if (vi < FIRST_ID || vi >= FIRST_ID + MAX_SESSIONS) return NULL;
    session_t *s = &g_s[vi - FIRST_ID];
    if (s->kind == K_FREE || (kind != K_FREE && s->kind != kind)) return NULL;
    return s;
}

/* VISA expression: '?' = any one character, 'c*' = zero or more of c; case-insensitive. */
static int match(const char *e, const char *s)
{
    if (*e == '\0') return *s == '\0';
    if (e[1] == '*') {
        for (;;) {
            if (match(e + 2, s)) return 1;
            if (!*s || (*e != '?' && tolower((unsigned char)*e) != tolower((unsigned char)*s))) return 0;
            s++;
        }
    }
    if (*s && (*e == '?' || tolower((unsigned char)*e) == tolower((unsigned char)*s)))
        return match(e + 1, s + 1);
    return 0;
}

ViStatus viOpenDefaultRM(ViSession *vi)
{
    *vi = alloc_session(K_RM);
    return *vi ? VI_SUCCESS : VI_ERROR_SYSTEM_ERROR;
}

ViStatus viFindRsrc(ViSession rm, const char *expr, ViUInt32 *findList, ViUInt32 *retCnt, char *desc)
{
    const char *env = getenv("VISA_RESOURCES");
    char *copy, *tok, *save = NULL;
    char **names = NULL;
    int n = 0;

    if (findList) *findList = 0;
    if (retCnt) *retCnt = 0;
    if (!get_session(rm, K_RM)) return VI_ERROR_INV_OBJECT;
    copy = strdup(env ? env : "");
    for (tok = strtok_r(copy, ";", &save); tok; tok = strtok_r(NULL, ";", &save)) {
        while (isspace((unsigned char)*tok)) tok++;
        size_t l = strlen(tok);
        while (l && isspace((unsigned char)tok[l - 1])) tok[--l] = '\0';
        if (l == 0 || !match(expr ? expr : "?*", tok)) continue;
        names = realloc(names, sizeof(char *) * (n + 1));
        names[n++] = strdup(tok);
    }
    free(copy);
    if (n == 0) return VI_ERROR_RSRC_NFOUND;

    ViSession f = alloc_session(K_FIND);
    if (!f) return VI_ERROR_SYSTEM_ERROR;
    session_t *s = get_session(f, K_FIND);
    s->names = names;
    s->count = n;
    s->next = 1;
    strncpy(desc, names[0], 255);
    desc[255] = '\0';
    if (findList) *findList = f;
    if (retCnt) *retCnt = (ViUInt32)n;
    return VI_SUCCESS;
}

ViStatus viFindNext(ViUInt32 findList, char *desc)
{
    session_t *s = get_session(findList, K_FIND);
    if (!s) return VI_ERROR_INV_OBJECT;
    if (s->next >= s->count) return VI_ERROR_RSRC_NFOUND;
    strncpy(desc, s->names[s->next++], 255);
    desc[255] = '\0';
    return VI_SUCCESS;
}

ViStatus viOpen(ViSession rm, const char *name, ViUInt32 mode, ViUInt32 timeout, ViSession *vi)
{
    char host[256], port[32];
    const char *p, *q;
    struct addrinfo hints, *res = NULL, *ai;
    int fd = -1;

    (void)mode; (void)timeout;
    *vi = 0;
    if (!get_session(rm, K_RM)) return VI_ERROR_INV_OBJECT;
    /* TCPIP[board]::host::port::SOCKET */
    if (strncasecmp(name, "TCPIP", 5) != 0) return VI_ERROR_INV_RSRC_NAME;
    p = strstr(name, "::");
    if (!p) return VI_ERROR_INV_RSRC_NAME;
    p += 2;
    q = strstr(p, "::");
    if (!q || (size_t)(q - p) >= sizeof(host)) return VI_ERROR_INV_RSRC_NAME;
    memcpy(host, p, q - p);
    host[q - p] = '\0';
    p = q + 2;
    q = strstr(p, "::");
    if (!q || (size_t)(q - p) >= sizeof(port) || strcasecmp(q + 2, "SOCKET") != 0) return VI_ERROR_INV_RSRC_NAME;
    memcpy(port, p, q - p);
    port[q - p] = '\0';

    memset(&hints, 0, sizeof(hints));
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &res) != 0) return VI_ERROR_RSRC_NFOUND;
    for (ai = res; ai; ai = ai->ai_next) {
        fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
        if (fd < 0) continue;
        if (connect(fd, ai->ai_addr, ai->ai_addrlen) == 0) break;
        close(fd);
        fd = -1;
    }
    freeaddrinfo(res);
    if (fd < 0) return VI_ERROR_RSRC_NFOUND;
    int one = 1;
    setsockopt(fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof(one));

    *vi = alloc_session(K_INSTR);
    if (!*vi) {
        close(fd);
        return VI_ERROR_SYSTEM_ERROR;
    }
    get_session(*vi, K_INSTR)->fd = fd;
    return VI_SUCCESS;
}

ViStatus viClose(ViUInt32 vi)
{
    int i;
    pthread_mutex_lock(&g_lock);
    session_t *s = get_session(vi, K_FREE);
    if (!s) {
        pthread_mutex_unlock(&g_lock);
        return VI_ERROR_INV_OBJECT;
    }
    if (s->fd >= 0) close(s->fd);
    for (i = 0; i < s->count; i++) free(s->names[i]);
    free(s->names);
    s->kind = K_FREE;
    pthread_mutex_unlock(&g_lock);
    return VI_SUCCESS;
}

ViStatus viSetAttribute(ViUInt32 vi, ViUInt32 attr, uintptr_t value)
{
    session_t *s = get_session(vi, K_FREE);
    if (!s) return VI_ERROR_INV_OBJECT;
    switch (attr) {
    case VI_ATTR_TMO_VALUE: s->timeout_ms = (unsigned)value; return VI_SUCCESS;
    case VI_ATTR_TERMCHAR: s->termchar = (int)(value & 0xFF); return VI_SUCCESS;
    case VI_ATTR_TERMCHAR_EN: s->termchar_en = value != 0; return VI_SUCCESS;
    default: return VI_ERROR_NSUP_ATTR;
    }
}

ViStatus viWrite(ViSession vi, const unsigned char *buf, ViUInt32 cnt, ViUInt32 *retCnt)
{
    session_t *s = get_session(vi, K_INSTR);
    ViUInt32 done = 0;
    if (retCnt) *retCnt = 0;
    if (!s) return VI_ERROR_INV_OBJECT;
    while (done < cnt) {
        ssize_t n = send(s->fd, buf + done, cnt - done, MSG_NOSIGNAL);
        if (n < 0 && errno == EINTR) continue;
        if (n <= 0) {
            if (retCnt) *retCnt = done;
            return VI_ERROR_CONN_LOST;
        }
        done += (ViUInt32)n;
    }
    if (retCnt) *retCnt = done;
    return VI_SUCCESS;
}

/* Reads until cnt bytes, or through the termination character when it is enabled. */
ViStatus viRead(ViSession vi, unsigned char *buf, ViUInt32 cnt, ViUInt32 *retCnt)
{
    session_t *s = get_session(vi, K_INSTR);
    ViUInt32 done = 0;
    if (retCnt) *retCnt = 0;
    if (!s) return VI_ERROR_INV_OBJECT;
    while (done < cnt) {
        if (s->rpos == s->rlen) {
            struct pollfd pfd = { s->fd, POLLIN, 0 };
            int r = poll(&pfd, 1, (int)s->timeout_ms);
            if (r < 0 && errno == EINTR) continue;
            if (r == 0) {
                if (retCnt) *retCnt = done;
                return VI_ERROR_TMO;
            }
            ssize_t n = recv(s->fd, s->rbuf, sizeof(s->rbuf), 0);
            if (n < 0 && errno == EINTR) continue;
            if (n <= 0) {
                if (retCnt) *retCnt = done;
                return n == 0 ? VI_ERROR_CONN_LOST : VI_ERROR_IO;
            }
            s->rpos = 0;
            s->rlen = (size_t)n;
        }
        unsigned char c = s->rbuf[s->rpos++];
        buf[done++] = c;
        if (s->termchar_en && c == (unsigned char)s->termchar) {
            if (retCnt) *retCnt = done;
            return VI_SUCCESS_TERM_CHAR;
        }
    }
    if (retCnt) *retCnt = done;
    return VI_SUCCESS_MAX_CNT;
}
