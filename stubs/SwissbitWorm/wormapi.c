/*
 * Stands in for the Swissbit PS-WORM SDK library (libWormAPI.so) that Slovakia's WORM storage (CHDU) calls through
 * 002 Implementation/Shared/Swissbit/Worm/DLLUsage/WormApiNative.cs. The device can't be had here: this library
 * exports only the functions the code calls (WormHardwareDeviceDll through WormApi: init/exit, version, status,
 * read, transact, CBC-MAC key policy) and keeps the card in the folder it is given as mount point:
 *   WORMINFO.DAT   the 512-byte status block (rewritten on every change; the code finds the card by it and WORMCOMM.DAT)
 *   WORMSTO.DAT    the written blocks, 512 bytes each: 4-byte big-endian length, the data, zeros up to the block end
 *   WORMKEY.DAT    what the card holds for itself: transaction counter, fused flag, the CBC-MAC key
 * A transaction appends one record; once a CBC-MAC key is enabled the card takes only records whose AES-128 CBC-MAC
 * (zero IV, zero padded) over length + data matches, and answers every transaction with a receipt (start block,
 * block count, counter, SHA-256 of the record) that it authenticates with its key. A fused card takes no new key.
 * Error codes are this stand-in's own (the SDK's numbers are not in the tree; the code only tests for 0).
 * Build (from the repository root; needs gcc and libssl-dev):
 *   mkdir -p stubs/SwissbitWorm/bin && gcc -shared -fPIC -O2 -o stubs/SwissbitWorm/bin/libWormAPI.so stubs/SwissbitWorm/wormapi.c -lcrypto
 * The program loads it from ExternalLibraries/SwissBit/Worm/Linux/Linux64/libWormAPI.so next to itself (the 002 build
 * copies it there).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <openssl/evp.h>

#define BLOCK 512
#define WORM_BLOCKS 4194304u /* a 2 GiB card */
#define ERR_PARAMETER 1
#define ERR_NO_CARD 2
#define ERR_IO 3
#define ERR_NO_SPACE 4
#define ERR_MAC 5
#define ERR_FUSED 6
#define ERR_BUFFER 7

typedef struct { char dir[4096]; } worm_ctx;
typedef struct { uint32_t counter; uint8_t fused; uint8_t has_key; uint8_t key[16]; } card_state;

static void path_of(const worm_ctx *c, const char *name, char *out) { snprintf(out, 4200, "%s/%s", c->dir, name); }

static void put_be32(uint8_t *p, uint32_t v) { p[0] = v >> 24; p[1] = v >> 16; p[2] = v >> 8; p[3] = v; }

static int read_state(const worm_ctx *c, card_state *s)
{
    char p[4200];
    memset(s, 0, sizeof *s);
    path_of(c, "WORMKEY.DAT", p);
    FILE *f = fopen(p, "rb");
    if (!f) return 0;
    size_t n = fread(s, 1, sizeof *s, f);
    fclose(f);
    return n == sizeof *s ? 0 : ERR_IO;
}

static uint32_t used_blocks(const worm_ctx *c)
{
    char p[4200];
    struct stat st;
    path_of(c, "WORMSTO.DAT", p);
    return stat(p, &st) == 0 ? (uint32_t)(st.st_size / BLOCK) : 0;
}

static void status_block(const worm_ctx *c, const card_state *s, uint8_t *b)
{
    uint32_t used = used_blocks(c);
    memset(b, 0, BLOCK);
    put_be32(b + 20, WORM_BLOCKS);
    put_be32(b + 24, used);
    b[28] = 0x01 | (s->has_key ? 0x02 : 0) | (s->fused ? 0x80 : 0); /* open, CBC-MAC protected, fused */
    b[29] = 1;                                                       /* 4-byte length field */
    put_be32(b + 32, used);
    put_be32(b + 36, 0x00010001);                                    /* firmware 1.0.1 */
    b[46] = 3;                                                       /* PIN retries */
}

static int write_state(const worm_ctx *c, const card_state *s)
{
    char p[4200];
    uint8_t b[BLOCK];
    path_of(c, "WORMKEY.DAT", p);
    FILE *f = fopen(p, "wb");
    if (!f || fwrite(s, 1, sizeof *s, f) != sizeof *s) { if (f) fclose(f); return ERR_IO; }
    fclose(f);
    status_block(c, s, b);
    path_of(c, "WORMINFO.DAT", p);
    f = fopen(p, "wb");
    if (!f || fwrite(b, 1, BLOCK, f) != BLOCK) { if (f) fclose(f); return ERR_IO; }
    fclose(f);
    return 0;
}

/* AES-128 CBC-MAC, zero IV, data zero padded to 16 bytes: the last cipher block */
static int cbc_mac(const uint8_t *key, const uint8_t *data, size_t len, uint8_t *mac)
{
    size_t padded = (len + 15) / 16 * 16;
    uint8_t *buf = calloc(padded ? padded : 16, 1), *enc = malloc(padded + 16), iv[16] = {0};
    int n = 0, ok;
    memcpy(buf, data, len);
    EVP_CIPHER_CTX *x = EVP_CIPHER_CTX_new();
    ok = EVP_EncryptInit_ex(x, EVP_aes_128_cbc(), NULL, key, iv) && EVP_CIPHER_CTX_set_padding(x, 0)
         && EVP_EncryptUpdate(x, enc, &n, buf, (int)padded) && n >= 16;
    if (ok) memcpy(mac, enc + n - 16, 16);
    EVP_CIPHER_CTX_free(x);
    free(buf);
    free(enc);
    return ok ? 0 : ERR_IO;
}

/* a lock on the card's communication file, so that transactions of several contexts don't interleave */
static int lock_card(const worm_ctx *c)
{
    char p[4200];
    path_of(c, "WORMCOMM.DAT", p);
    int fd = open(p, O_RDWR | O_CREAT, 0644);
    if (fd >= 0) flock(fd, LOCK_EX);
    return fd;
}

static void unlock_card(int fd) { if (fd >= 0) { flock(fd, LOCK_UN); close(fd); } }

const char *worm_getVersion(void) { return "1.0.1"; }

int worm_init(worm_ctx **context, const char *mountPoint)
{
    char p[4200];
    struct stat st;
    if (!context || !mountPoint) return ERR_PARAMETER;
    *context = NULL;
    worm_ctx *c = calloc(1, sizeof *c);
    snprintf(c->dir, sizeof c->dir, "%s", mountPoint);
    path_of(c, "WORMINFO.DAT", p);
    if (stat(p, &st) != 0) { free(c); return ERR_NO_CARD; }
    if (st.st_size < BLOCK) /* a new card: its status block is written on first use */
    {
        card_state s;
        int fd = lock_card(c), r = read_state(c, &s);
        if (r == 0) r = write_state(c, &s);
        unlock_card(fd);
        if (r) { free(c); return r; }
    }
    *context = c;
    return 0;
}

int worm_exit(worm_ctx *context) { free(context); return 0; }

int worm_DataReadStatus(worm_ctx *context, uint8_t *statusBuffer, uint32_t *statusBufferSize)
{
    card_state s;
    if (!context || !statusBuffer || !statusBufferSize) return ERR_PARAMETER;
    if (*statusBufferSize < BLOCK) return ERR_BUFFER;
    int r = read_state(context, &s);
    if (r) return r;
    status_block(context, &s, statusBuffer);
    *statusBufferSize = BLOCK;
    return 0;
}

int worm_DataRead(worm_ctx *context, uint8_t *data, uint32_t offset, uint32_t numBlocks)
{
    char p[4200];
    if (!context || !data || numBlocks == 0) return ERR_PARAMETER;
    if ((uint64_t)offset + numBlocks > used_blocks(context)) return ERR_PARAMETER;
    path_of(context, "WORMSTO.DAT", p);
    int fd = open(p, O_RDONLY);
    if (fd < 0) return ERR_IO;
    ssize_t n = pread(fd, data, (size_t)numBlocks * BLOCK, (off_t)offset * BLOCK);
    close(fd);
    return n == (ssize_t)numBlocks * BLOCK ? 0 : ERR_IO;
}

int worm_DataTransact(worm_ctx *context, const uint8_t *inBuffer, uint32_t inBufferSize, uint8_t *outBuffer, uint32_t *outBufferSize,
                      const uint8_t *cbcMacDataBuffer, uint32_t cbcMacDataBufferSize)
{
    char p[4200];
    card_state s;
    uint8_t mac[16], receipt[60];
    if (!context || !inBuffer || inBufferSize == 0 || !outBuffer || !outBufferSize) return ERR_PARAMETER;
    if (*outBufferSize < sizeof receipt) return ERR_BUFFER;
    uint32_t blocks = (4 + inBufferSize + BLOCK - 1) / BLOCK;
    uint8_t *record = calloc((size_t)blocks * BLOCK, 1);
    put_be32(record, inBufferSize);
    memcpy(record + 4, inBuffer, inBufferSize);

    int fd = lock_card(context), r = read_state(context, &s);
    uint32_t start = used_blocks(context);
    if (!r && (uint64_t)start + blocks > WORM_BLOCKS) r = ERR_NO_SPACE;
    if (!r && s.has_key)
    {
        r = cbc_mac(s.key, record, 4 + (size_t)inBufferSize, mac);
        if (!r && (cbcMacDataBufferSize != 16 || !cbcMacDataBuffer || memcmp(mac, cbcMacDataBuffer, 16) != 0)) r = ERR_MAC;
    }
    if (!r)
    {
        path_of(context, "WORMSTO.DAT", p);
        int data = open(p, O_WRONLY | O_CREAT | O_APPEND, 0644);
        ssize_t n = data < 0 ? -1 : write(data, record, (size_t)blocks * BLOCK);
        if (data >= 0) { fsync(data); close(data); }
        if (n != (ssize_t)blocks * BLOCK) r = ERR_IO;
    }
    if (!r)
    {
        s.counter++;
        r = write_state(context, &s);
    }
    if (!r)
    {
        unsigned int hashLength = 32;
        put_be32(receipt, start);
        put_be32(receipt + 4, blocks);
        put_be32(receipt + 8, s.counter);
        EVP_Digest(record, 4 + (size_t)inBufferSize, receipt + 12, &hashLength, EVP_sha256(), NULL);
        *outBufferSize = 44;
        if (s.has_key && cbc_mac(s.key, receipt, 44, receipt + 44) == 0) *outBufferSize = 60;
        memcpy(outBuffer, receipt, *outBufferSize);
    }
    unlock_card(fd);
    free(record);
    return r;
}

int worm_PolicyEnableCBCMacKeyPlain(worm_ctx *context, int keyType, const uint8_t *keyDataBuffer, uint32_t keyDataBufferSize, int doFuse)
{
    card_state s;
    if (!context || !keyDataBuffer || keyType != 0 /* AES-128 */ || keyDataBufferSize != 16) return ERR_PARAMETER;
    int fd = lock_card(context), r = read_state(context, &s);
    if (!r && s.fused) r = ERR_FUSED;
    if (!r)
    {
        memcpy(s.key, keyDataBuffer, 16);
        s.has_key = 1;
        s.fused = doFuse ? 1 : 0;
        r = write_state(context, &s);
    }
    unlock_card(fd);
    return r;
}
