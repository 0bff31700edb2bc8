/* Stand-in for the Windows clipboard calls of the key generator (user32.dll / kernel32.dll), not Windows
 * code: built as libuser32.so and libkernel32.so so that Mono finds them for those DLL names. The clipboard
 * text is kept, as UTF-8, in the file $CLIPBOARD_FILE (default: $HOME/.clipboard). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

static uint16_t *data;

static const char *clipboard_file(void)
{
    const char *file = getenv("CLIPBOARD_FILE");
    static char path[4096];
    if (file && *file) return file;
    snprintf(path, sizeof path, "%s/.clipboard", getenv("HOME") ? getenv("HOME") : ".");
    return path;
}

int OpenClipboard(void *owner) { (void)owner; return 1; }
int CloseClipboard(void) { return 1; }
void *GlobalLock(void *mem) { return mem; }
int GlobalUnlock(void *mem) { (void)mem; return 1; }

int SetClipboardData(unsigned format, const uint16_t *text)
{
    FILE *f = fopen(clipboard_file(), "wb");
    (void)format;
    if (!f) return 0;
    for (; text && *text; text++) {
        unsigned c = *text;
        if (c < 0x80) fputc(c, f);
        else if (c < 0x800) { fputc(0xC0 | c >> 6, f); fputc(0x80 | (c & 0x3F), f); }
        else { fputc(0xE0 | c >> 12, f); fputc(0x80 | (c >> 6 & 0x3F), f); fputc(0x80 | (c & 0x3F), f); }
    }
    fclose(f);
    return 1;
}

void *GetClipboardData(unsigned format)
{
    FILE *f = fopen(clipboard_file(), "rb");
    size_t n = 0;
    int c;
    (void)format;
    if (!f) return NULL;
    free(data);
    data = malloc(sizeof(uint16_t));
    while ((c = fgetc(f)) != EOF) {
        unsigned u = (unsigned)c;
        if (u >= 0xE0) { u = (u & 0x0F) << 12; u |= (fgetc(f) & 0x3F) << 6; u |= fgetc(f) & 0x3F; }
        else if (u >= 0xC0) { u = (u & 0x1F) << 6; u |= fgetc(f) & 0x3F; }
        data = realloc(data, (n + 2) * sizeof(uint16_t));
        data[n++] = (uint16_t)u;
    }
    data[n] = 0;
    fclose(f);
    return n ? data : NULL;
}
