/* Stand-in for BRAVORIOLonDLL, the native LON interface library that BRAVORIOLonInterface calls.
 * It plays the LON interfaces and the nodes on their bus listed in a node file: the file named by
 * the environment variable BRAVORIO_LON_NODES, else nodes.txt beside this library. The RCI codes
 * and offsets come from rci-layout.txt beside this library, shared with the RCICompiler stand-in.
 *
 * Every frame handed to INT_ReadBlocking has a 16-byte head, then the LON message:
 *   [0] 0x16 from the bus, 0x15 answer of the interface itself; [1] bytes after [1];
 *   [3] completion 0x10 success / 0x20 failure, 0 for a message; [4] message length;
 *   message from a node: [6] subnet, [7] domain index << 7 | node;
 *   completion: [5] address format (0 broadcast, 1 subnet/node, 2 neuron ID),
 *   [6] domain index << 7 | node, [9] subnet, and the message sent as the message. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef unsigned char u8;
enum { MAXIF = 8, MAXNODE = 64, MAXQ = 512, FRAME = 128, LATENCY_NS = 3000000 };

typedef struct { u8 d[FRAME]; int n; struct timespec due; } frame_t;
typedef struct { char name[25]; u8 domain[15]; int open, head, count; frame_t q[MAXQ]; } iface_t;
typedef struct {
    int iface, quiet, drop, dropped, open;
    char family[9], program[64], date[64], *descriptor;
    u8 subnet, node, nid[6], version[3];
    unsigned session, length, blocks, blocksize, check;
    u8 *data, *got;
} node_t;

static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static iface_t ifs[MAXIF];
static node_t nodes[MAXNODE];
static int nif, nnode;
static char keys[32][32];
static long vals[32];
static int nkey;

static long L(const char *key)
{
    for (int i = 0; i < nkey; i++)
        if (!strcmp(keys[i], key)) return vals[i];
    return -1;
}

static FILE *beside(const char *file)
{
    Dl_info info;
    char path[4096];
    dladdr((void *)L, &info);
    snprintf(path, sizeof path, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    snprintf(slash ? slash + 1 : path, sizeof path - (slash ? slash + 1 - path : 0), "%s", file);
    return fopen(path, "r");
}

static unsigned be(const u8 *p, int n)
{
    unsigned v = 0;
    while (n--) v = v << 8 | *p++;
    return v;
}

static int putbe(u8 *p, unsigned v, int n)
{
    for (int i = n - 1; i >= 0; i--, v >>= 8) p[i] = (u8)v;
    return n;
}

static void put(iface_t *f, u8 type, u8 flags, u8 b5, u8 b6, u8 b7, u8 b9, const u8 *msg, int n)
{
    if (!f->open || f->count == MAXQ) return;
    frame_t *fr = &f->q[(f->head + f->count++) % MAXQ];
    if (n > FRAME - 16) n = FRAME - 16;
    memset(fr->d, 0, 16);
    fr->d[0] = type; fr->d[1] = (u8)(14 + n); fr->d[3] = flags; fr->d[4] = (u8)n;
    fr->d[5] = b5; fr->d[6] = b6; fr->d[7] = b7; fr->d[9] = b9;
    memcpy(fr->d + 16, msg, n);
    fr->n = 16 + n;
    clock_gettime(CLOCK_REALTIME, &fr->due);
    fr->due.tv_nsec += LATENCY_NS;
    if (fr->due.tv_nsec >= 1000000000) { fr->due.tv_sec++; fr->due.tv_nsec -= 1000000000; }
    pthread_cond_broadcast(&cv);
}

/* A message from node n to the interface; a is the RCI message after '>' */
static void answer(node_t *n, u8 *a, int len)
{
    u8 m[FRAME];
    m[0] = 0x3e;
    memcpy(m + 1, a, len);
    put(&ifs[n->iface], 0x16, 0, 0, n->subnet, 0x80 | n->node, 0, m, len + 1);
}

/* CRC of the download check methods: IBM24, IBM32 or LON16, most significant bit first, start 0 */
static unsigned crc(unsigned method, const u8 *p, unsigned n, int *width)
{
    static const unsigned poly[] = { 0x1B7, 0x147, 0x1021 };
    static const int bits[] = { 24, 32, 16 };
    if (method > 2) method = 1;
    int w = *width = bits[method];
    uint64_t r = 0, mask = (1ull << w) - 1;
    while (n--) {
        r ^= (uint64_t)*p++ << (w - 8);
        for (int b = 0; b < 8; b++) r = ((r >> (w - 1)) & 1 ? (r << 1) ^ poly[method] : r << 1) & mask;
    }
    return (unsigned)r;
}

/* First missing block and how many follow it missing; 0 blocks when all arrived */
static int missing(node_t *n, u8 *a)
{
    unsigned first = 0, count = 0;
    while (first < n->blocks && n->got[first]) first++;
    while (first + count < n->blocks && !n->got[first + count]) count++;
    return putbe(a, first, 4) + putbe(a + 4, count, 4);
}

static void store(node_t *n, const u8 *q, int len)
{
    unsigned block = be(q + 4, 4), size = q[8];
    if (block >= n->blocks || 9 + (int)size > len || (unsigned long)block * n->blocksize + size > n->length) return;
    if (n->drop == (int)block && !n->dropped) { n->dropped = 1; return; }
    memcpy(n->data + block * n->blocksize, q + 9, size);
    n->got[block] = 1;
}

/* The download protocol of NewLoader: q is the message after '>', one = addressed to this node */
static void download(node_t *n, unsigned code, const u8 *q, int len, int one)
{
    u8 a[FRAME];
    int k = putbe(a, code | L("Answer"), 2) + putbe(a + 2, be(q + 2, 2), 2);
    if (code == 2035 && len >= 18 && one) {
        free(n->data); free(n->got);
        n->session = be(q + 2, 2); n->length = be(q + 6, 4); n->blocks = be(q + 10, 4);
        n->blocksize = be(q + 14, 2); n->check = be(q + 16, 2);
        n->open = n->length && (unsigned long)n->blocks * n->blocksize >= n->length;
        n->data = calloc(n->length + 1, 1); n->got = calloc(n->blocks + 1, 1); n->dropped = 0;
        a[k++] = n->open ? 0 : 1;
        answer(n, a, k);
        return;
    }
    if (!n->open || len < 4 || be(q + 2, 2) != n->session) return;
    if (code == 2036 && len >= 9) store(n, q, len);
    else if (code == 2037 && len >= 9 && one) {
        store(n, q, len);
        k += putbe(a + k, n->blocks, 4);
        answer(n, a, k + missing(n, a + k));
    } else if (code == 2038 && one) {
        int w, m = missing(n, a + k + 1);
        unsigned c = crc(n->check, n->data, n->length, &w);
        if (be(a + k + 5, 4)) a[k++] = 1, k += m;
        else a[k++] = (len >= 4 + w / 8 && be(q + 4, w / 8) == c) ? 0 : 2;
        answer(n, a, k);
    } else if (code == 2039) {
        free(n->data); free(n->got);
        n->data = n->got = NULL; n->open = 0;
    }
}

static void rci(node_t *n, const u8 *q, int len, int one)
{
    if (len < 2) return;
    unsigned code = be(q, 2);
    long F = L("Function"), D = L("Data"), C = L("Complete"), P = L("Piece");
    u8 a[FRAME] = { 0 };
    putbe(a, code | L("Answer"), 2);
    if (code == L("GetVersion") && len > F && one) {
        long fn = a[F] = q[F];
        const char *s = fn == L("ProgramNameEnquiry") ? n->program : fn == L("BuildDateEnquiry") ? n->date : NULL;
        int k = s ? (int)strlen(s) : fn == L("VersionEnquiry") ? 3 : 0;
        memcpy(a + D, s ? (const u8 *)s : n->version, k);
        answer(n, a, D + k);
    } else if (code == L("GetVersionDescriptor") && one) {
        const char *s = n->descriptor ? n->descriptor : "";
        long total = strlen(s), at = 0;
        do {
            long k = total - at < P ? total - at : P;
            a[C] = at + k >= total;
            memcpy(a + D, s + at, k);
            answer(n, a, D + k);
            at += k;
        } while (at < total);
    } else if (code >= 2035 && code <= 2039) download(n, code, q, len, one);
}

/* Hands a message to the nodes it reaches and reports its completion to the interface */
static int deliver(int h, u8 domain, u8 type, u8 format, u8 subnet, u8 node, const u8 *nid, const u8 *m, short len)
{
    if (h < 1 || h > nif || len < 1) return -1;
    iface_t *f = &ifs[h - 1];
    pthread_mutex_lock(&mx);
    int taken = 0, answered = 0;
    for (int i = 0; i < nnode; i++) {
        node_t *n = &nodes[i];
        if (n->iface != h - 1 || (format == 0 && subnet && n->subnet != subnet)
            || (format == 1 && (n->subnet != subnet || n->node != node)) || (format == 2 && memcmp(n->nid, nid, 6)))
            continue;
        taken = 1;
        if (domain != 1) continue;
        if (m[0] == 0x61 && !answered && !n->quiet) {
            u8 id[16] = { 0x21 };
            memcpy(id + 1, n->nid, 6);
            memcpy(id + 7, n->family, strlen(n->family));
            put(f, 0x16, 0, 0, n->subnet, 0x80 | n->node, 0, id, 15);
            answered = 1;
        } else if (m[0] == 0x62 && len > 1) n->quiet = !m[1];
        else if (m[0] == 0x3e) rci(n, m + 1, len - 1, format != 0);
    }
    int ok = type < 2 || (m[0] == 0x61 ? answered : taken);
    put(f, 0x16, ok ? 0x10 : 0x20, format, (u8)(domain << 7 | (format == 1 ? node : 0)), 0, format == 1 ? subnet : 0, m, len);
    pthread_mutex_unlock(&mx);
    return 0;
}

static void freeall(void)
{
    for (int i = 0; i < nnode; i++) free(nodes[i].descriptor), free(nodes[i].data), free(nodes[i].got);
    memset(nodes, 0, sizeof nodes);
    nnode = nif = nkey = 0;
}

const char *INT_GetVersion(void) { return "BRAVORIOLonDLL stand-in 1.0"; }

int INT_Initialize(void)
{
    char line[4096], nid[13];
    pthread_mutex_lock(&mx);
    freeall();
    FILE *fp = beside("rci-layout.txt");
    while (fp && nkey < 32 && fgets(line, sizeof line, fp))
        if (line[0] != '#' && sscanf(line, "%31s %ld", keys[nkey], &vals[nkey]) == 2) nkey++;
    if (fp) fclose(fp);
    const char *path = getenv("BRAVORIO_LON_NODES");
    fp = path && *path ? fopen(path, "r") : beside("nodes.txt");
    while (fp && fgets(line, sizeof line, fp)) {
        iface_t *f = &ifs[nif];
        node_t *n = &nodes[nnode];
        unsigned s, d;
        int at = 0;
        line[strcspn(line, "\r\n")] = 0;
        if (nif < MAXIF && sscanf(line, "interface %24s %u %u", f->name, &s, &d) == 3) {
            u8 dom[15] = { 0x55, 0, 0, 0, 0, 0, (u8)s, (u8)(0x80 | d), 1, 255, 255, 255, 255, 255, 255 };
            memcpy(f->domain, dom, 15);
            f->open = f->count = 0;
            nif++;
        } else if (nif && nnode < MAXNODE && sscanf(line, "node %8s %u %u %12s %3c %63s %63s %n", n->family, &s, &d, nid,
                                          (char *)n->version, n->program, n->date, &at) == 7 && at) {
            n->iface = nif - 1; n->subnet = (u8)s; n->node = (u8)d; n->drop = -1;
            for (int i = 0; i < 6; i++) sscanf(nid + 2 * i, "%2hhx", &n->nid[i]);
            int more = 0;
            if (sscanf(line + at, "drop=%d %n", &n->drop, &more) == 1) at += more;
            if (line[at]) n->descriptor = strdup(line + at);
            nnode++;
        }
    }
    if (fp) fclose(fp);
    pthread_mutex_unlock(&mx);
    return nif ? 0 : -1;
}

int INT_GetNumberOfInterfaces(void) { return nif; }

int INT_GetInterfaceName(int32_t index, uint16_t *name)
{
    if (index < 0 || index >= nif) return -1;
    int i = 0;
    for (; ifs[index].name[i]; i++) name[i] = (u8)ifs[index].name[i];
    name[i] = 0;
    return 0;
}

int INT_Open(int32_t index)
{
    if (index < 0 || index >= nif) return 0;
    pthread_mutex_lock(&mx);
    ifs[index].open = 1;
    ifs[index].count = 0;
    pthread_mutex_unlock(&mx);
    return index + 1;
}

int INT_Close(int32_t h)
{
    if (h < 1 || h > nif) return -1;
    pthread_mutex_lock(&mx);
    ifs[h - 1].open = 0;
    pthread_cond_broadcast(&cv);
    pthread_mutex_unlock(&mx);
    return 0;
}

static int readframe(int32_t h, u8 *buf, int16_t size, int block)
{
    if (h < 1 || h > nif) return -1;
    iface_t *f = &ifs[h - 1];
    int n = 0;
    pthread_mutex_lock(&mx);
    for (;;) {
        struct timespec now;
        clock_gettime(CLOCK_REALTIME, &now);
        frame_t *fr = &f->q[f->head];
        if (!f->open) break;
        if (f->count && (now.tv_sec > fr->due.tv_sec || (now.tv_sec == fr->due.tv_sec && now.tv_nsec >= fr->due.tv_nsec))) {
            n = fr->n < size ? fr->n : size;
            memcpy(buf, fr->d, n);
            f->head = (f->head + 1) % MAXQ;
            f->count--;
            break;
        }
        if (!block) break;
        if (f->count) pthread_cond_timedwait(&cv, &mx, &fr->due);
        else pthread_cond_wait(&cv, &mx);
    }
    pthread_mutex_unlock(&mx);
    return n;
}

int INT_ReadNonBlocking(int32_t h, u8 *buf, int16_t size) { return readframe(h, buf, size, 0); }

int INT_ReadBlocking(int32_t h, u8 *buf, int16_t size) { return readframe(h, buf, size, 1); }

/* A request to the interface itself (INT_Write sends the same): 0x6A reads its domain entry, 0x63 writes it */
int INT_SendLocalRequest(int32_t h, const u8 *m, int16_t len)
{
    if (h < 1 || h > nif || len < 1) return -1;
    iface_t *f = &ifs[h - 1];
    u8 a[16];
    pthread_mutex_lock(&mx);
    if (m[0] == 0x6A) {
        a[0] = 0x2A;
        memcpy(a + 1, f->domain, 15);
        put(f, 0x15, 0, 0, 0, 0, 0, a, 16);
    } else if (m[0] == 0x63 && len >= 17) {
        memcpy(f->domain, m + 2, 15);
        a[0] = 0x23;
        put(f, 0x15, 0, 0, 0, 0, 0, a, 1);
    }
    pthread_mutex_unlock(&mx);
    return 0;
}

int INT_Write(int32_t h, const u8 *m, int16_t len) { return INT_SendLocalRequest(h, m, len); }

int INT_SendSubnetNode(int32_t h, u8 domain, u8 type, u8 subnet, u8 node, const u8 *m, int16_t len)
{
    return deliver(h, domain, type, 1, subnet, node, NULL, m, len);
}

int INT_SendBroadcast(int32_t h, u8 domain, u8 type, u8 subnet, const u8 *m, int16_t len)
{
    return deliver(h, domain, type, 0, subnet, 0, NULL, m, len);
}

int INT_SendNeuronID(int32_t h, u8 domain, u8 type, const u8 *nid, const u8 *m, int16_t len)
{
    return deliver(h, domain, type, 2, 0, 0, nid, m, len);
}
