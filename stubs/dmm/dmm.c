/* A stand-in for the DMM6000 instrument and its driver DLL, used when the tests run on Linux (no socket is opened). */
/*
 * Built as libdmm.so: gcc -shared -fPIC -o libdmm.so stubs/dmm/dmm.c -lm -lpthread
 * One instrument per process, kept in globals and guarded by one mutex (the program calls in from
 * its work thread, its data log reader and its firmware thread). It keeps the settings it is sent
 * and answers each query in the form the matching DMMDeviceProxy getter parses.
 * Commands are "HEADER args" (a setting, empty reply) or "HEADER? args" (a query); headers are
 * matched case-insensitively on their full text. Its own command SIM:INP v1,v2,... sets the values
 * it measures, taken in turn (cycling) by READ?, FETC? (trigger source IMM), INIT and the data log.
 */
#define _POSIX_C_SOURCE 200809L
#include <math.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define VALLEN 64
#define MAX_INPUT 8192
#define MAX_LOG 200000
#define MAX_ERR 16
#define OUTMAX 65536
#define OVERLOAD 9.9E+37

/* ---- per-function tables (order of SCPICommand row 0 / MeasureMode) ---- */
static const double T_DCV[] = {0.1, 1.0, 10, 100, 1000};
static const double T_ACV[] = {0.1, 1.0, 10, 100, 750};
static const double T_DCI[] = {0.0001, 0.001, 0.01, 0.1, 1.0, 3.0};
static const double T_ACI[] = {0.001, 0.01, 0.1, 1.0, 3.0};
static const double T_RES[] = {1.0e2, 1.0e3, 1.0e4, 1.0e5, 1.0e6, 1.0e7, 1.0e8, 1.0e9};
static const double T_CAP[] = {1.0e-9, 1.0e-8, 1.0e-7, 1.0e-6, 1.0e-5, 1.0e-4};

typedef struct {
    const char *lname, *sname, *rang, *res; /* SENS:FUNC value, SENS:FUNC? answer, range and resolution headers */
    const double *tab;
    int ntab;
    double defrange; /* auto range reported before any reading */
} FuncInfo;

#define N(a) (int)(sizeof(a) / sizeof((a)[0]))
static const FuncInfo FN[] = {
    {"VOLT:DC", "DCV", "SENS:VOLT:DC:RANG", "SENS:VOLT:DC:RES", T_DCV, N(T_DCV), 10},
    {"VOLT:AC", "ACV", "SENS:VOLT:AC:RANG", "SENS:VOLT:AC:RES", T_ACV, N(T_ACV), 10},
    {"CURR:DC", "DCI", "SENS:CURR:DC:RANG", "SENS:CURR:DC:RES", T_DCI, N(T_DCI), 0.1},
    {"CURR:AC", "ACI", "SENS:CURR:AC:RANG", "SENS:CURR:AC:RES", T_ACI, N(T_ACI), 0.1},
    {"RES", "RES", "SENS:RES:RANG", "SENS:RES:RES", T_RES, N(T_RES), 1.0e4},
    {"FRES", "FRES", "SENS:FRES:RANG", "SENS:FRES:RES", T_RES, N(T_RES), 1.0e4},
    {"CAP", "CAP", "SENS:CAP:RANG", NULL, T_CAP, N(T_CAP), 1.0e-6},
    {"FREQ", "FREQ", "SENS:FREQ:VOLT:RANG", NULL, T_ACV, N(T_ACV), 10},
    {"CONT", "CONT", NULL, NULL, NULL, 0, 0},
    {"DIOD", "DIOD", NULL, NULL, NULL, 0, 0},
    {"TEMP", "TEMP", NULL, NULL, NULL, 0, 0},
};
#define NFUNC N(FN)
#define FREQ_FUNC 7 /* FN row of FREQ: its range is the signal's voltage range, not the frequency's */

/* ---- plain stored settings: header, power-on value, current value ---- */
typedef struct {
    const char *hdr, *def;
    char val[VALLEN];
} Stored;

static Stored ST[] = {
    {"TRIG:SOUR", "IMM"}, {"TRIG:DEL", "0"}, {"TRIG:DEL:AUTO", "ON"}, {"SAMP:COUN", "1"},
    {"TRIG:COUN", "1"}, {"TRIG:EXT", "RISE"}, {"TRIG:VMC", "RISE"}, {"INP:IMP:AUTO", "OFF"},
    {"SENS:DET:BAND", "20"}, {"SYST:BEEP:STAT", "ON"}, {"SYST:BEEP", ""}, {"DISP", "ON"},
    {"SENS:TEMP:TYPE", "PT100"}, {"SENS:TEMP:UNIT", "C"}, {"CALC:FUNC", "NULL"},
    {"CALC:STAT", "OFF"}, {"CALC:LIM:UPP", "0"}, {"CALC:LIM:LOW", "0"}, {"CALC:DB:REF", "0"},
    {"CALC:DBM:REF", "600"}, {"CALC:NULL:OFFS", "0"}, {"CAL", "SUCCESS"}, {"CAL:COUN", "0"},
    {"CAL:SEC:STAT", "ON"}, {"CAL:VAL", "0"}, {"CAL:STR", ""}, {"ROUT:TERM", "FRON"},
    {"SYST:SER", "DMM6000-SIM-000001"}, {"*TST", "SUCCESS"}, {"DAT:CONF:RATE", "100"},
    {"DAT:CONF:STAR", "AUTO"}, {"DAT:CONF:DEL", "0"}, {"DAT:CONF:STOP:TIM", "10"},
    {"DAT:CONF:STOP:COUN", "100"},
};

/* ---- the instrument ---- */
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static int g_inited, g_connected;

static int g_func;                           /* index into FN */
static int g_auto[NFUNC];                    /* auto range on */
static double g_range[NFUNC];                /* manual range */
static int g_digits[NFUNC];                  /* resolution as a digit count */
static double g_last[NFUNC];                 /* last reading of each function (raw input) */
static int g_haslast[NFUNC];

static double g_input[MAX_INPUT];
static int g_ninput, g_inidx;
static double g_fetch;                       /* reading taken by INIT (or the last FETC?) */
static int g_hasfetch;

static double g_smax, g_smin, g_ssum;        /* statistics */
static long g_scount;
static int g_nulltake;                       /* NULL takes the next reading as its offset */

static double g_log[MAX_LOG];                /* data log */
static long g_logn, g_logcap;
static double g_lograte;
static int g_logrun;
static struct timespec g_logt0;
static int g_stoptimer;                      /* DAT:CONF:STOP mode: 1 timer, 0 counter */

static char g_err[MAX_ERR][64];
static int g_nerr;

static char g_out[OUTMAX];                   /* reply being built */
static size_t g_outlen;

/* firmware (kept across *RST) */
static char g_version[VALLEN] = "V1.00.00";
static int g_upgrading, g_upgradeok;
static unsigned char *g_img;
static size_t g_imglen, g_imgcap;

/* ---- small helpers ---- */
static void out(const char *fmt, ...)
{
    va_list ap;
    if (g_outlen >= OUTMAX - 1) return;
    va_start(ap, fmt);
    int n = vsnprintf(g_out + g_outlen, OUTMAX - g_outlen, fmt, ap);
    va_end(ap);
    if (n < 0) return;
    g_outlen = (g_outlen + (size_t)n >= OUTMAX) ? OUTMAX - 1 : g_outlen + (size_t)n;
}

static void push_error(const char *e)
{
    if (g_nerr < MAX_ERR) snprintf(g_err[g_nerr++], sizeof g_err[0], "%s", e);
    else snprintf(g_err[MAX_ERR - 1], sizeof g_err[0], "-350,\"Queue overflow\"");
}

static void bad_param(void) { push_error("-224,\"Illegal parameter value\""); }

/* copies a reply into a caller buffer of capacity *len, sets *len to the length written */
static void give(const char *s, size_t n, char *buf, int *len)
{
    int cap = len ? *len : 0;
    if (!buf || cap <= 0) { if (len) *len = 0; return; }
    if (n > (size_t)(cap - 1)) n = (size_t)(cap - 1);
    memcpy(buf, s, n);
    buf[n] = '\0';
    *len = (int)n;
}

static Stored *stored(const char *hdr)
{
    for (int i = 0; i < N(ST); i++)
        if (strcasecmp(ST[i].hdr, hdr) == 0) return &ST[i];
    return NULL;
}

static const char *sval(const char *hdr) { return stored(hdr)->val; }

static double now_s(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (double)t.tv_sec + t.tv_nsec / 1e9;
}

/* parses a whole number text (leading/trailing blanks allowed) */
static int parse_num(const char *s, double *v)
{
    char *end;
    *v = strtod(s, &end);
    if (end == s) return 0;
    while (*end == ' ' || *end == '\t') end++;
    return *end == '\0';
}

/* ---- power-on state ---- */
static void reset_state(void)
{
    for (int i = 0; i < N(ST); i++) snprintf(ST[i].val, VALLEN, "%s", ST[i].def);
    g_func = 0;
    for (int f = 0; f < NFUNC; f++) {
        g_auto[f] = 1;
        g_range[f] = FN[f].defrange;
        g_digits[f] = 6;
        g_haslast[f] = 0;
        g_last[f] = 0;
    }
    g_input[0] = 0;
    g_ninput = 1;
    g_inidx = 0;
    g_hasfetch = 0;
    g_scount = 0;
    g_smax = g_smin = g_ssum = 0;
    g_logn = g_logcap = 0;
    g_logrun = 0;
    g_lograte = 100;
    g_stoptimer = 0;
    g_nerr = 0;
    g_inited = 1;
}

/* ---- ranges, resolution, readings ---- */
static double cur_range(int f)
{
    const FuncInfo *fi = &FN[f];
    if (!fi->tab) return 0;
    if (!g_auto[f]) return g_range[f];
    if (!g_haslast[f] || f == FREQ_FUNC) return fi->defrange;
    double a = fabs(g_last[f]);
    for (int i = 0; i < fi->ntab; i++)
        if (1.2 * fi->tab[i] >= a) return fi->tab[i];
    return fi->tab[fi->ntab - 1];
}

/* the 750 V and 3 A ranges count their digits from 1000 and 10, as the proxy does */
static double digit_range(double r)
{
    if (r == 750) return 1000;
    if (r == 3.0) return 10;
    return r;
}

static int stats_on(void)
{
    return strncasecmp(sval("CALC:FUNC"), "AVER", 4) == 0 && strcasecmp(sval("CALC:STAT"), "ON") == 0;
}

static int math_on(const char *fn)
{
    return strcasecmp(sval("CALC:FUNC"), fn) == 0 && strcasecmp(sval("CALC:STAT"), "ON") == 0;
}

/* a reading as the math function switched on computes it (AVER and LIM leave it as it is) */
static double apply_math(double v)
{
    double r = 0;
    if (math_on("NULL")) {
        if (g_nulltake) snprintf(stored("CALC:NULL:OFFS")->val, VALLEN, "%.9E", v);
        g_nulltake = 0;
        parse_num(sval("CALC:NULL:OFFS"), &r);
        return v - r;
    }
    if (math_on("DBM") || math_on("DB")) {
        parse_num(sval("CALC:DBM:REF"), &r);
        v = 10 * log10(v * v / (r * 0.001));
        if (math_on("DB")) { parse_num(sval("CALC:DB:REF"), &r); v -= r; }
    }
    return v;
}

static void stats_clear(void)
{
    g_scount = 0;
    g_smax = g_smin = g_ssum = 0;
}

/* takes the next input value as a reading of the current function */
static double take_reading(void)
{
    double v = g_input[g_inidx];
    g_inidx = (g_inidx + 1) % g_ninput;
    int f = g_func;
    g_last[f] = v;
    g_haslast[f] = 1;
    if (FN[f].tab && f != FREQ_FUNC && !g_auto[f] && fabs(v) > 1.2 * g_range[f]) v = OVERLOAD;
    else v = apply_math(v);
    if (stats_on()) {
        if (g_scount == 0 || v > g_smax) g_smax = v;
        if (g_scount == 0 || v < g_smin) g_smin = v;
        g_ssum += v;
        g_scount++;
    }
    return v;
}

/* ---- data log ---- */
static void log_update(void)
{
    if (!g_logrun) return;
    double due = floor((now_s() - ((double)g_logt0.tv_sec + g_logt0.tv_nsec / 1e9)) * g_lograte + 1e-9);
    long n = due > (double)g_logcap ? g_logcap : (long)due;
    while (g_logn < n) g_log[g_logn++] = take_reading();
    if (g_logn >= g_logcap) g_logrun = 0;
}

static void log_start(void)
{
    double rate = 0, n = 0;
    parse_num(sval("DAT:CONF:RATE"), &rate);
    if (rate <= 0) rate = 100;
    if (g_stoptimer) { parse_num(sval("DAT:CONF:STOP:TIM"), &n); n = floor(n * rate + 1e-9); }
    else parse_num(sval("DAT:CONF:STOP:COUN"), &n);
    if (n < 0) n = 0;
    if (n > MAX_LOG) n = MAX_LOG;
    g_lograte = rate;
    g_logcap = (long)n;
    g_logn = 0;
    clock_gettime(CLOCK_MONOTONIC, &g_logt0);
    g_logrun = 1;
    log_update();
}

/* ---- one command (everything handled here or in ST is a known header) ---- */
static int is_range_hdr(const char *hdr, int *f, int *isauto)
{
    char buf[VALLEN];
    for (int i = 0; i < NFUNC; i++) {
        if (!FN[i].rang) continue;
        if (strcasecmp(hdr, FN[i].rang) == 0) { *f = i; *isauto = 0; return 1; }
        snprintf(buf, sizeof buf, "%s:AUTO", FN[i].rang);
        if (strcasecmp(hdr, buf) == 0) { *f = i; *isauto = 1; return 1; }
    }
    return 0;
}

static int is_res_hdr(const char *hdr)
{
    for (int i = 0; i < NFUNC; i++)
        if (FN[i].res && strcasecmp(hdr, FN[i].res) == 0) return i;
    return -1;
}

static int on_off(const char *a, int *v)
{
    if (strcasecmp(a, "ON") == 0 || strcmp(a, "1") == 0) { *v = 1; return 1; }
    if (strcasecmp(a, "OFF") == 0 || strcmp(a, "0") == 0) { *v = 0; return 1; }
    return 0;
}

static void set_input(const char *a)
{
    double tmp;
    int n = 0;
    const char *p = a;
    char *end;
    static double vals[MAX_INPUT];
    while (*p && n < MAX_INPUT) {
        tmp = strtod(p, &end);
        if (end == p) { bad_param(); return; }
        vals[n++] = tmp;
        p = end;
        while (*p && strchr(" \t\r\n,\"", *p)) p++;
    }
    if (n == 0) { bad_param(); return; }
    memcpy(g_input, vals, sizeof(double) * (size_t)n);
    g_ninput = n;
    g_inidx = 0;
}

static void command(const char *cmd)
{
    char hdr[VALLEN], arg[VALLEN];
    const char *p = cmd, *a;
    size_t hl = 0, al;
    int f, isauto, q, b;
    double v;

    while (*p == ' ' || *p == '\t') p++;
    if (!*p || *p == '\r' || *p == '\n') return;
    while (p[hl] && p[hl] != ' ' && p[hl] != '\t' && p[hl] != '?' && p[hl] != '\r' && p[hl] != '\n') hl++;
    q = p[hl] == '?';
    if (hl >= sizeof hdr) { push_error("-113,\"Undefined header\""); return; }
    memcpy(hdr, p, hl);
    hdr[hl] = '\0';
    a = p + hl + q;
    while (*a == ' ' || *a == '\t') a++;
    /* short argument copy: trailing blanks cut, one pair of surrounding quotes removed */
    al = strlen(a);
    while (al && (a[al - 1] == ' ' || a[al - 1] == '\t' || a[al - 1] == '\r' || a[al - 1] == '\n')) al--;
    if (al >= 2 && (a[0] == '"' || a[0] == '\'') && a[al - 1] == a[0]) { a++; al -= 2; }
    if (al >= sizeof arg) al = sizeof arg - 1;
    memcpy(arg, a, al);
    arg[al] = '\0';

    if (is_range_hdr(hdr, &f, &isauto)) {
        if (isauto && q) out("%s", g_auto[f] ? "ON" : "OFF");
        else if (q) out("%.15g", cur_range(f));
        else if (isauto) {
            if (!on_off(arg, &b)) { bad_param(); return; }
            if (!b && g_auto[f]) g_range[f] = cur_range(f); /* manual holds the range in use */
            g_auto[f] = b;
        } else {
            if (!parse_num(arg, &v)) { bad_param(); return; }
            int i = 0;
            while (i < FN[f].ntab - 1 && FN[f].tab[i] < fabs(v) * (1 - 1e-12)) i++;
            g_range[f] = FN[f].tab[i];
            g_auto[f] = 0;
        }
        return;
    }
    if ((f = is_res_hdr(hdr)) >= 0) {
        double r = digit_range(cur_range(f));
        if (q) { out("%.15g", r / pow(10, g_digits[f])); return; }
        if (!parse_num(arg, &v) || v <= 0) { bad_param(); return; }
        int n = (int)lround(log10(r / v));
        g_digits[f] = n < 4 ? 4 : n > 6 ? 6 : n;
        return;
    }
    if (strcasecmp(hdr, "SENS:FUNC") == 0) {
        if (q) { out("%s", FN[g_func].sname); return; }
        for (int i = 0; i < NFUNC; i++)
            if (strcasecmp(arg, FN[i].lname) == 0 || strcasecmp(arg, FN[i].sname) == 0) { g_func = i; return; }
        bad_param();
        return;
    }
    if (strcasecmp(hdr, "*RST") == 0) { if (!q) reset_state(); return; }
    if (strcasecmp(hdr, "SIM:INP") == 0) {
        if (q) for (int i = 0; i < g_ninput; i++) out(i ? ",%.9E" : "%.9E", g_input[i]);
        else set_input(a);
        return;
    }
    if (strcasecmp(hdr, "READ") == 0) { if (q) out("%.9E", take_reading()); return; }
    if (strcasecmp(hdr, "INIT") == 0) { g_fetch = take_reading(); g_hasfetch = 1; return; }
    if (strcasecmp(hdr, "FETC") == 0) {
        if (!q) return;
        if (strncasecmp(sval("TRIG:SOUR"), "IMM", 3) == 0) { g_fetch = take_reading(); g_hasfetch = 1; }
        if (g_hasfetch) out("%.9E", g_fetch);
        return;
    }
    if (strcasecmp(hdr, "SYST:ERR") == 0) {
        if (!q) return;
        if (g_nerr == 0) { out("0,\"No error\""); return; }
        out("%s", g_err[0]);
        memmove(g_err[0], g_err[1], sizeof g_err[0] * (size_t)(g_nerr - 1));
        g_nerr--;
        return;
    }
    if (strcasecmp(hdr, "SYST:VERS") == 0) { if (q) out("%s", g_version); return; }
    const char *w = hdr + 10;
    if (strncasecmp(hdr, "CALC:AVER:", 10) == 0 && (strcasecmp(w, "MAX") == 0 || strcasecmp(w, "MIN") == 0
                                                     || strcasecmp(w, "AVER") == 0 || strcasecmp(w, "COUN") == 0)) {
        if (!q) return;
        if (strcasecmp(w, "COUN") == 0) out("%ld", g_scount);
        else if (g_scount == 0) out("%.9E", 0.0);
        else if (strcasecmp(w, "MAX") == 0) out("%.9E", g_smax);
        else if (strcasecmp(w, "MIN") == 0) out("%.9E", g_smin);
        else out("%.9E", g_ssum / (double)g_scount);
        return;
    }
    if (!q && (strcasecmp(hdr, "CALC:FUNC") == 0 || strcasecmp(hdr, "CALC:STAT") == 0)) {
        int was = stats_on(), wasnull = math_on("NULL");
        snprintf(stored(hdr)->val, VALLEN, "%s", arg);
        if (!was && stats_on()) stats_clear();
        if (!wasnull && math_on("NULL")) g_nulltake = 1;
        return;
    }
    if (strcasecmp(hdr, "DAT:CONF:STOP") == 0) {
        if (q) {
            out("%s %s", g_stoptimer ? "TIMER" : "COUNTER",
                sval(g_stoptimer ? "DAT:CONF:STOP:TIM" : "DAT:CONF:STOP:COUN"));
            return;
        }
        char word[VALLEN] = "", val[VALLEN] = "";
        int n = sscanf(arg, "%63s %63s", word, val);
        if (n < 1) { bad_param(); return; }
        if (strncasecmp(word, "TIM", 3) == 0) g_stoptimer = 1;
        else if (strncasecmp(word, "COUN", 4) == 0) g_stoptimer = 0;
        else { bad_param(); return; }
        if (n == 2) {
            if (!parse_num(val, &v) || v < 0) { bad_param(); return; }
            snprintf(stored(g_stoptimer ? "DAT:CONF:STOP:TIM" : "DAT:CONF:STOP:COUN")->val, VALLEN, "%s", val);
        }
        return;
    }
    if (strcasecmp(hdr, "DAT:RUN") == 0) {
        if (q) { log_update(); out("%s", g_logrun ? "RUN" : "STOP"); }
        else log_start();
        return;
    }
    if (strcasecmp(hdr, "DAT:STOP") == 0) { log_update(); g_logrun = 0; return; }
    if (strcasecmp(hdr, "DAT:COUN") == 0) { if (q) { log_update(); out("%ld", g_logn); } return; }
    if (strcasecmp(hdr, "DAT:DATA") == 0) {
        if (!q) return;
        long start = 1, count = 1;
        if (sscanf(arg, "%ld , %ld", &start, &count) < 1) { bad_param(); return; }
        log_update();
        if (start < 1) start = 1;
        for (long i = start - 1, k = 0; i < g_logn && k < count; i++, k++) {
            char one[32];
            int n = snprintf(one, sizeof one, k ? ",%.7E" : "%.7E", g_log[i]);
            if (g_outlen + (size_t)n >= OUTMAX) break;
            out("%s", one);
        }
        return;
    }
    Stored *s = stored(hdr);
    if (!s) { push_error("-113,\"Undefined header\""); return; }
    if (q) { out("%s", s->val); return; }
    if (strcasecmp(hdr, "CAL:SEC:STAT") == 0) arg[strcspn(arg, " ,\t")] = '\0';
    snprintf(s->val, VALLEN, "%s", arg);
}

/* ---- exported driver entry points ---- */
static void enter(void)
{
    pthread_mutex_lock(&g_lock);
    if (!g_inited) reset_state();
}

static void leave(void) { pthread_mutex_unlock(&g_lock); }

int dmm_select(const char *addr)
{
    enter();
    g_connected = (addr == NULL || strcmp(addr, "127.0.0.1") == 0);
    int r = g_connected ? 0 : -1;
    leave();
    return r;
}

int dmm_read(const char *cmd, char *buf, int *len)
{
    enter();
    g_outlen = 0;
    g_out[0] = '\0';
    if (!g_connected) {
        give("", 0, buf, len);
        leave();
        return -1;
    }
    if (cmd) command(cmd);
    give(g_out, g_outlen, buf, len);
    leave();
    return 0;
}

/* ---- firmware upgrade (layout: 16 bytes version text, body, 4 bytes CRC-32 little-endian) ---- */
typedef struct {
    int (*StartUpgrade)(void);
    int (*StopUpgrade)(void);
    int (*UpgradeFirmware)(const char *path);
    int (*UpgradeFirewareByBytes)(const unsigned char *buf, int len);
    int (*GetFirmwareVersion)(char *buf, int *len);
    int (*GetUpgradeState)(char *buf, int *len);
} FirmwareUpgrade;

static uint32_t crc32_of(const unsigned char *p, size_t n)
{
    uint32_t c = 0xFFFFFFFFu;
    for (size_t i = 0; i < n; i++) {
        c ^= p[i];
        for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320u & (0u - (c & 1u)));
    }
    return c ^ 0xFFFFFFFFu;
}

static int fw_start(void)
{
    enter();
    g_imglen = 0;
    g_upgrading = 1;
    g_upgradeok = 0;
    leave();
    return 0;
}

static int fw_bytes(const unsigned char *buf, int len)
{
    int r = -1;
    enter();
    if (g_upgrading && len >= 0 && (buf || len == 0)) {
        if (g_imglen + (size_t)len > g_imgcap) {
            size_t cap = (g_imglen + (size_t)len) * 2 + 1024;
            unsigned char *p = realloc(g_img, cap);
            if (!p) goto done;
            g_img = p;
            g_imgcap = cap;
        }
        memcpy(g_img + g_imglen, buf, (size_t)len);
        g_imglen += (size_t)len;
        r = 0;
    }
done:
    leave();
    return r;
}

static int fw_stop(void)
{
    int r = -1;
    enter();
    g_upgradeok = 0;
    if (g_upgrading && g_imglen >= 20) {
        const unsigned char *t = g_img + g_imglen - 4;
        uint32_t want = (uint32_t)t[0] | (uint32_t)t[1] << 8 | (uint32_t)t[2] << 16 | (uint32_t)t[3] << 24;
        char ver[17];
        memcpy(ver, g_img, 16);
        ver[16] = '\0';
        size_t n = strlen(ver);
        while (n && ver[n - 1] == ' ') ver[--n] = '\0';
        size_t s = strspn(ver, " ");
        if (want == crc32_of(g_img, g_imglen - 4) && ver[s]) {
            snprintf(g_version, VALLEN, "%s", ver + s);
            g_upgradeok = 1;
            r = 0;
        }
    }
    g_upgrading = 0;
    g_imglen = 0;
    leave();
    return r;
}

static int fw_file(const char *path)
{
    unsigned char chunk[4096];
    size_t n;
    FILE *fp = path ? fopen(path, "rb") : NULL;
    if (!fp) {
        enter();
        g_upgrading = 0;
        g_upgradeok = 0;
        leave();
        return -1;
    }
    fw_start();
    while ((n = fread(chunk, 1, sizeof chunk, fp)) > 0) fw_bytes(chunk, (int)n);
    fclose(fp);
    return fw_stop();
}

static int fw_version(char *buf, int *len)
{
    if (!buf || !len) return -1;
    enter();
    give(g_version, strlen(g_version), buf, len);
    leave();
    return 0;
}

static int fw_state(char *buf, int *len)
{
    if (!buf || !len) return -1;
    enter();
    const char *s = g_upgradeok ? "SUCCESS" : "FAILURE";
    give(s, strlen(s), buf, len);
    leave();
    return 0;
}

int CreatePrivateInterface(FirmwareUpgrade *p)
{
    if (!p) return -1;
    p->StartUpgrade = fw_start;
    p->StopUpgrade = fw_stop;
    p->UpgradeFirmware = fw_file;
    p->UpgradeFirewareByBytes = fw_bytes;
    p->GetFirmwareVersion = fw_version;
    p->GetUpgradeState = fw_state;
    return 0;
}
