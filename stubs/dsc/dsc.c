/* Stand-in for DSC.dll, the native DSC codec library that BelriTia.DSCCodec calls through CodecMain.
   It is NOT a DSC codec. It takes the same arguments and reads and writes the same files:
   "DSCF" + a 128-byte PPS + picHeight lines of (picWidth / sliceWidth) chunks. But each chunk holds
   the pixels of one slice line cut down to BITS_PER_PIXEL bits per pixel (the bits spread over R, G
   and B). It is not DSC-compressed.
   DSC [-E errFile] [-F rcFile] in out [-O "NAME value"] [-log logFile] [-status statusFile] [-nsh sliceWidth]
       [-nsv sliceHeight] [-e422|-uyi|-bpe|-ppso|-lbpc|-rbswp|-rbswpo|-dpxbugs|-dpxpad value]
   Arguments are applied in order, so a setting after -F overrides the rc file. FUNCTION 1 encodes a
   DPX to .dsc, FUNCTION 2 decodes a .dsc to DPX. While running, the percentage done goes on line 1 of
   the status file. If the status file is deleted, the run aborts and returns -114.
   Build: gcc -shared -fPIC -o DSC.dll dsc.c -ldl */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdarg.h>
#include <dlfcn.h>

#define ABORT_CODE -114

static char g_key[64][40], g_val[64][260];
static int g_nkeys;
static FILE *g_err;

/* the option flags and the settings they override */
static const char *g_opts[][2] = {
    {"-nsh", "SLICE_WIDTH"}, {"-nsv", "SLICE_HEIGHT"}, {"-e422", "NATIVE_422"}, {"-uyi", "USE_YUV_INPUT"},
    {"-bpe", "BLOCK_PRED_ENABLE"}, {"-ppso", "PPS_ONLY"}, {"-lbpc", "LINE_BUFFER_BPC"}, {"-rbswp", "SWAP_R_AND_B"},
    {"-rbswpo", "SWAP_R_AND_B_OUT"}, {"-dpxbugs", "DPX_BUGS"}, {"-dpxpad", "DPX_PAD_LINE_ENDS"},
    {"-log", "LOG_FILENAME"}, {"-status", "STATUS_FILENAME"}, {"-E", "ERROR_FILENAME"}};

static int fail(const char *fmt, ...)
{
    va_list ap;
    va_start(ap, fmt);
    vfprintf(g_err ? g_err : stderr, fmt, ap);
    fputc('\n', g_err ? g_err : stderr);
    va_end(ap);
    return -1;
}

static void set_key(const char *k, const char *v)
{
    int i = 0;
    while (i < g_nkeys && strcasecmp(g_key[i], k))
        i++;
    if (i == 64)
        return;
    if (i == g_nkeys)
        snprintf(g_key[g_nkeys++], 40, "%s", k);
    snprintf(g_val[i], 260, "%s", v);
}

static const char *get_str(const char *k)
{
    for (int i = 0; i < g_nkeys; i++)
        if (!strcasecmp(g_key[i], k))
            return g_val[i];
    return NULL;
}

static int get_int(const char *k, int def)
{
    const char *v = get_str(k);
    return v ? atoi(v) : def;
}

/* Windows paths reach here under Mono: use '/' */
static char *fix_path(char *p)
{
    for (char *c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

/* rc file: "NAME value" lines, // comments, INCLUDE file (relative to the including file if not found as given) */
static int read_cfg(const char *fn, int depth)
{
    char line[600], k[40], v[260], path[600];
    FILE *f = fopen(fn, "r");
    if (!f)
        return fail("Can't open rate control file %s", fn);
    while (fgets(line, sizeof line, f)) {
        char *c = strstr(line, "//");
        if (c)
            *c = 0;
        if (sscanf(line, " %39s \"%259[^\"]", k, v) < 2 && sscanf(line, " %39s %259s", k, v) < 2)
            continue;
        fix_path(v);
        if (strcasecmp(k, "INCLUDE")) {
            set_key(k, v);
            continue;
        }
        const char *slash = strrchr(fn, '/');
        snprintf(path, sizeof path, "%.*s%s", (v[0] == '/' || !slash) ? 0 : (int)(slash - fn + 1), fn, v);
        FILE *t = fopen(v, "r");
        if (t)
            fclose(t);
        if (depth > 8 || read_cfg(t ? v : path, depth + 1) < 0) {
            fclose(f);
            return fail("Error in INCLUDE %s in %s", v, fn);
        }
    }
    fclose(f);
    return 0;
}

/* Writes the percentage on line 1 of the status file; 1 when the file is gone (abort). */
static int status(int pct)
{
    const char *fn = get_str("STATUS_FILENAME");
    if (!fn)
        return 0;
    FILE *f = fopen(fn, "r+");
    if (!f)
        return 1;
    fprintf(f, "%d\n", pct);
    fclose(f);
    return 0;
}

static unsigned rd(const unsigned char *p, int n, int be)
{
    unsigned v = 0;
    for (int i = 0; i < n; i++)
        v |= (unsigned)p[be ? i : n - 1 - i] << (8 * (n - 1 - i));
    return v;
}

static void wr(unsigned char *p, int n, unsigned v)
{
    for (int i = 0; i < n; i++)
        p[i] = (unsigned char)(v >> (8 * (n - 1 - i)));
}

static unsigned char *read_file(const char *fn, long *size)
{
    FILE *f = fopen(fn, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    *size = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *d = malloc(*size + 1);
    if (fread(d, 1, *size, f) != (size_t)*size) {
        free(d);
        d = NULL;
    }
    fclose(f);
    return d;
}

/* DPX (big or little endian; RGB, RGBA or luma; 8, 10 (filled 32-bit words) or 16 bits) -> RGB samples of bpc bits.
   Line padding (ImageMagick pads 8-bit lines to 32 bits) is taken from the file size. */
static int read_dpx(const char *fn, int bpc, unsigned short **pix, int *w, int *h)
{
    long size;
    unsigned char *d = read_file(fn, &size);
    if (!d)
        return fail("Can't read DPX file %s", fn);
    int be = !memcmp(d, "SDPX", 4), err = 0;
    if (size < 2048 || (!be && memcmp(d, "XPDS", 4))) {
        free(d);
        return fail("Not a DPX file: %s", fn);
    }
    unsigned off = rd(d + 808, 4, be), desc = d[800], bits = d[803];
    *w = rd(d + 772, 4, be);
    *h = rd(d + 776, 4, be);
    if (off == 0 || off == 0xFFFFFFFF)
        off = rd(d + 4, 4, be);
    int nc = desc == 50 ? 3 : desc == 51 || desc == 52 ? 4 : desc == 6 ? 1 : 0;
    long raw = bits == 10 ? (*w * nc + 2) / 3 * 4 : (long)*w * nc * bits / 8;
    long stride = *h > 0 ? ((long)size - off) / *h : 0;
    if (!nc || (bits != 8 && bits != 10 && bits != 16))
        err = fail("Unsupported DPX format in %s (descriptor %u, %u bits)", fn, desc, bits);
    else if (*w <= 0 || *h <= 0 || off > size || stride < raw)
        err = fail("Bad DPX size or truncated file %s", fn);
    if (err) {
        free(d);
        return err;
    }
    *pix = malloc(sizeof(unsigned short) * 3 * *w * *h);
    for (int y = 0; y < *h; y++)
        for (int x = 0; x < *w; x++)
            for (int c = 0; c < 3; c++) {
                long i = (long)x * nc + (nc == 1 ? 0 : c);
                const unsigned char *row = d + off + y * stride;
                unsigned v = bits == 8 ? row[i] : bits == 16 ? rd(row + 2 * i, 2, be)
                    : (rd(row + i / 3 * 4, 4, be) >> (22 - 10 * (i % 3))) & 0x3FF;
                (*pix)[((long)y * *w + x) * 3 + c] = (unsigned short)((int)bits >= bpc ? v >> (bits - bpc) : v << (bpc - bits));
            }
    free(d);
    return 0;
}

/* RGB samples of bpc bits -> big-endian DPX, 8 bits when bpc is 8, else 16. pad: 8-bit lines padded to 32 bits,
   the layout ImageMagick reads (it reads 16-bit lines unpadded). */
static int write_dpx(const char *fn, const unsigned short *pix, int w, int h, int bpc, int pad)
{
    int bits = bpc <= 8 ? 8 : 16;
    long row = (long)w * 3 * bits / 8, stride = pad && bits == 8 ? (row + 3) & ~3L : row, size = 2048 + stride * h;
    unsigned char *d = calloc(1, size);
    memcpy(d, "SDPX", 4);
    wr(d + 4, 4, 2048);
    memcpy(d + 8, "V2.0", 4);
    wr(d + 16, 4, size);
    wr(d + 24, 4, 1664);
    wr(d + 28, 4, 384);
    wr(d + 770, 2, 1);
    wr(d + 772, 4, w);
    wr(d + 776, 4, h);
    wr(d + 792, 4, (1u << bits) - 1);
    d[800] = 50;
    d[801] = d[802] = 2;
    d[803] = bits;
    wr(d + 808, 4, 2048);
    wr(d + 812, 4, stride - row);
    for (long y = 0; y < h; y++)
        for (long i = 0; i < 3L * w; i++) {
            unsigned v = pix[y * 3 * w + i] << (bits - bpc);
            if (bits == 8)
                d[2048 + y * stride + i] = v;
            else
                wr(d + 2048 + y * stride + 2 * i, 2, v);
        }
    FILE *f = fopen(fn, "wb");
    int ok = f && fwrite(d, 1, size, f) == (size_t)size;
    if (f)
        fclose(f);
    free(d);
    return ok ? 0 : fail("Can't write DPX file %s", fn);
}

/* bits kept of R, G and B in a pixel of bpp bits */
static void comp_bits(int bpp, int bpc, int nb[3])
{
    nb[0] = nb[2] = bpp / 3;
    nb[1] = bpp / 3 + (bpp % 3 > 0);
    nb[0] += bpp % 3 > 1;
    for (int c = 0; c < 3; c++)
        if (nb[c] > bpc)
            nb[c] = bpc;
}

static void swap_rb(unsigned short *pix, long n)
{
    for (long i = 0; i < n; i++) {
        unsigned short t = pix[3 * i];
        pix[3 * i] = pix[3 * i + 2];
        pix[3 * i + 2] = t;
    }
}

static int encode(const char *in, const char *out, FILE *log)
{
    int bpc = get_int("BITS_PER_COMPONENT", 8), bpp = get_int("BITS_PER_PIXEL", 8), w = 0, h = 0, nb[3], err;
    unsigned short *pix = NULL;
    if (bpc < 8 || bpc > 12 || bpp < 6 || bpp > 3 * bpc)
        return fail("Unsupported BITS_PER_COMPONENT %d / BITS_PER_PIXEL %d", bpc, bpp);
    if ((err = read_dpx(in, bpc, &pix, &w, &h)) < 0)
        return err;
    if (get_int("SWAP_R_AND_B", 0))
        swap_rb(pix, (long)w * h);
    int sw = get_int("SLICE_WIDTH", 0), sh = get_int("SLICE_HEIGHT", 0);
    sw = sw > 0 ? sw : w;
    sh = sh > 0 ? sh : h;
    if (w % sw || sh > h) {
        free(pix);
        return fail("Picture %dx%d does not hold whole slices of %dx%d", w, h, sw, sh);
    }
    int chunk = (sw * bpp + 7) / 8, lbpc = get_int("LINE_BUFFER_BPC", bpc + 1);
    unsigned char pps[128] = {0x11}, *c = calloc(1, chunk);
    pps[3] = bpc << 4 | (lbpc & 15);
    pps[4] = (get_int("BLOCK_PRED_ENABLE", 1) != 0) << 5 | !get_int("USE_YUV_INPUT", 0) << 4
        | (get_int("NATIVE_422", 0) != 0) << 3 | (bpp * 16) >> 8;
    pps[5] = bpp * 16;
    wr(pps + 6, 2, h);
    wr(pps + 8, 2, w);
    wr(pps + 10, 2, sh);
    wr(pps + 12, 2, sw);
    wr(pps + 14, 2, chunk);
    comp_bits(bpp, bpc, nb);
    fprintf(log, "encode %s: %dx%d, %d bpc, %d bpp, slices %dx%d, chunk %d bytes\n", in, w, h, bpc, bpp, sw, sh, chunk);
    FILE *f = fopen(out, "wb");
    if (!f)
        err = fail("Can't write %s", out);
    else {
        fwrite("DSCF", 1, 4, f);
        fwrite(pps, 1, 128, f);
    }
    for (int y = 0; !err && !get_int("PPS_ONLY", 0) && y < h; y++) {
        if (status(y * 100 / h)) {
            err = ABORT_CODE;
            break;
        }
        for (int x0 = 0; x0 < w; x0 += sw) {
            memset(c, 0, chunk);
            for (long x = 0, bit = 0; x < sw; x++, bit = x * bpp)
                for (int k = 0; k < 3; k++)
                    for (int b = nb[k] - 1; b >= 0; b--, bit++)
                        if ((pix[((long)y * w + x0 + x) * 3 + k] >> (bpc - nb[k] + b)) & 1)
                            c[bit / 8] |= 0x80 >> (bit % 8);
            fwrite(c, 1, chunk, f);
        }
    }
    if (f && fclose(f) && !err)
        err = fail("Can't write %s", out);
    if (err)
        remove(out);
    else if (status(100))
        err = ABORT_CODE;
    free(pix);
    free(c);
    return err;
}

static int decode(const char *in, const char *out, FILE *log)
{
    long size;
    int nb[3], err = 0;
    unsigned char *d = read_file(in, &size), *p = d + 4;
    if (!d || size < 132 || memcmp(d, "DSCF", 4)) {
        free(d);
        return fail("Can't read DSC file %s", in);
    }
    int bpc = p[3] >> 4, bpp = (p[5] | (p[4] & 3) << 8) >> 4, h = rd(p + 6, 2, 1), w = rd(p + 8, 2, 1);
    int sw = rd(p + 12, 2, 1), chunk = rd(p + 14, 2, 1);
    if (p[0] >> 4 != 1 || bpc < 8 || bpc > 12 || bpp < 6 || !sw || w % sw || chunk != (sw * bpp + 7) / 8
        || size != 132 + (long)chunk * (w / sw) * h) {
        free(d);
        return fail("Unexpected PPS or length in DSC file %s", in);
    }
    fprintf(log, "decode %s: %dx%d, %d bpc, %d bpp, slice width %d, chunk %d bytes\n", in, w, h, bpc, bpp, sw, chunk);
    comp_bits(bpp, bpc, nb);
    unsigned short *pix = malloc(sizeof(unsigned short) * 3 * w * h);
    const unsigned char *c = d + 132;
    for (int y = 0; y < h && !err; y++) {
        if (status(y * 100 / h))
            err = ABORT_CODE;
        for (int x0 = 0; x0 < w && !err; x0 += sw, c += chunk)
            for (long x = 0, bit = 0; x < sw; x++, bit = x * bpp)
                for (int k = 0; k < 3; k++) {
                    unsigned v = 0;
                    for (int b = 0; b < nb[k]; b++, bit++)
                        v = v << 1 | ((c[bit / 8] >> (7 - bit % 8)) & 1);
                    pix[((long)y * w + x0 + x) * 3 + k] = nb[k] ? v * ((1u << bpc) - 1) / ((1u << nb[k]) - 1) : 0;
                }
    }
    if (!err && get_int("SWAP_R_AND_B_OUT", 0))
        swap_rb(pix, (long)w * h);
    if (!err && (err = write_dpx(out, pix, w, h, bpc, get_int("DPX_PAD_LINE_ENDS", 0))) == 0 && status(100))
        err = ABORT_CODE;
    free(pix);
    free(d);
    return err;
}

int CodecMain(int argc, char **argv)
{
    char *files[2] = {NULL, NULL}, buf[300];
    int nfiles = 0, err = 0;
    g_nkeys = 0;
    g_err = NULL;
    for (int i = 1; i < argc && !err; i++) {
        char *a = argv[i];
        int o = 0;
        while (o < 14 && strcmp(a, g_opts[o][0]))
            o++;
        if (o < 14 || !strcmp(a, "-F") || !strcmp(a, "-O")) {
            if (++i >= argc) {
                err = fail("Missing value after %s", a);
                break;
            }
            if (o < 14)
                set_key(g_opts[o][1], o >= 11 ? fix_path(argv[i]) : argv[i]);
            if (o == 13 && !(g_err = fopen(argv[i], "w")))
                err = fail("Can't write error file %s", argv[i]);
            else if (!strcmp(a, "-F"))
                err = read_cfg(fix_path(argv[i]), 0);
            else if (!strcmp(a, "-O")) {
                snprintf(buf, sizeof buf, "%s", argv[i]);
                char *v = buf + strcspn(buf, " \t");
                if (*v)
                    *v++ = 0;
                set_key(buf, v + strspn(v, " \t"));
            }
        } else if (a[0] != '-' && nfiles < 2)
            files[nfiles++] = fix_path(a);
        else
            err = fail("Unexpected argument %s", a);
    }
    int fn = get_int("FUNCTION", 1);
    if (!err && nfiles != 2)
        err = fail("Need an input and an output file");
    if (!err && fn != 1 && fn != 2)
        err = fail("FUNCTION must be 1 (encode) or 2 (decode)");
    if (!err) {
        const char *logFn = get_str("LOG_FILENAME");
        FILE *log = logFn ? fopen(logFn, "w") : NULL;
        err = fn == 1 ? encode(files[0], files[1], log ? log : stdout) : decode(files[0], files[1], log ? log : stdout);
        if (log)
            fclose(log);
    }
    if (g_err)
        fclose(g_err);
    g_err = NULL;
    return err;
}

/* kernel32's LoadLibraryW for Mono: CPhyGen.exe.config maps NativeMethods.LoadLibrary (a UTF-16 path) here. */
void *LoadLibraryW(const unsigned short *w)
{
    char p[4096];
    int n = 0;
    for (; *w && n < 4090; w++) {
        unsigned c = *w;
        if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++w - 0xDC00);
        if (c < 0x80)
            p[n++] = c;
        else {
            int k = c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;
            p[n++] = (char)((0xFF << (7 - k)) | c >> (6 * k));
            while (k--)
                p[n++] = 0x80 | ((c >> (6 * k)) & 0x3F);
        }
    }
    p[n] = 0;
    return dlopen(fix_path(p), RTLD_NOW);
}
