/* Stand-in for Windows' print spooler (winspool.drv) on this machine, for the raw ESC/POS commands the program sends
   (the cash drawer's pulse): each document sent to a printer is appended as it came to
   $PRINTER_STUB_DIR/<printer>.raw (default /tmp/printer-stub). There is no paper and no drawer. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef struct { FILE *file; } PRINTER;

static void name_of(const uint16_t *wide, char *out, size_t size) {
    size_t i = 0;
    for (; wide && wide[i] && i + 1 < size; i++) out[i] = wide[i] < 128 && wide[i] != '/' ? (char)wide[i] : '_';
    out[i] = 0;
}
int OpenPrinterW(const uint16_t *name, PRINTER **printer, void *defaults) {
    char printer_name[256], path[4096];
    const char *dir = getenv("PRINTER_STUB_DIR");
    name_of(name, printer_name, sizeof printer_name);
    if (!printer_name[0]) return 0;
    mkdir(dir ? dir : "/tmp/printer-stub", 0755);
    snprintf(path, sizeof path, "%s/%s.raw", dir ? dir : "/tmp/printer-stub", printer_name);
    *printer = calloc(1, sizeof **printer);
    (*printer)->file = fopen(path, "ab");
    if (!(*printer)->file) { free(*printer); *printer = NULL; return 0; }
    return 1;
}
int OpenPrinter(const uint16_t *name, PRINTER **printer, void *defaults) { return OpenPrinterW(name, printer, defaults); }
int StartDocPrinterW(PRINTER *printer, int level, void *info) { return printer != NULL; }
int StartDocPrinter(PRINTER *printer, int level, void *info) { return printer != NULL; }
int StartPagePrinter(PRINTER *printer) { return printer != NULL; }
int WritePrinter(PRINTER *printer, const void *bytes, int count, int *written) {
    *written = (int)fwrite(bytes, 1, (size_t)count, printer->file);
    return *written == count;
}
int EndPagePrinter(PRINTER *printer) { return fflush(printer->file) == 0; }
int EndDocPrinter(PRINTER *printer) { return fflush(printer->file) == 0; }
int ClosePrinter(PRINTER *printer) { int ok = fclose(printer->file) == 0; free(printer); return ok; }
