/*
 * Stand-in for the Windows spooler (winspool.drv), for running the project under Mono on Linux.
 * Not the real DLL: only the functions that src/ObveNia imports. It keeps the default printer's
 * name and each printer's DEVMODE as files in the folder named by $WINSPOOL_DIR (else ".").
 * The DEVMODE layout is the one in src/ObveNia/DevMode.cs, PRINTER_INFO_2 the one in WinSpool.cs.
 * Build: gcc -shared -fPIC -o libwinspool.drv.so winspool.c  (Mono finds it on LD_LIBRARY_PATH)
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    char dmDeviceName[32];
    short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    int dmFields;
    short dmOrientation, dmPaperSize, dmPaperLength, dmPaperWidth, dmScale, dmCopies, dmDefaultSource,
          dmPrintQuality, dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    char dmFormName[32];
    short dmLogPixels, dmBitsPerPel;
    int dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
} DEVMODEA;

typedef struct {
    char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    DEVMODEA *pDevMode;
    char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    int Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2A;

#define DM_COPIES 0x100
#define DM_DUPLEX 0x1000
#define DM_OUT_BUFFER 2
#define DM_IN_BUFFER 8

static void state_path(char *buf, size_t n, const char *name, const char *ext)
{
    const char *dir = getenv("WINSPOOL_DIR");
    snprintf(buf, n, "%s/%s%s", dir ? dir : ".", name, ext);
}

static int write_file(const char *path, const void *data, size_t n)
{
    FILE *f = fopen(path, "wb");
    if (!f) return 0;
    int ok = fwrite(data, 1, n, f) == n;
    return fclose(f) == 0 && ok;
}

/* the printer's stored DEVMODE, or a plain default one: one copy, simplex */
static void load_devmode(const char *printer, DEVMODEA *dm)
{
    char path[4096];
    state_path(path, sizeof path, printer, ".devmode");
    FILE *f = fopen(path, "rb");
    if (f) {
        size_t n = fread(dm, 1, sizeof *dm, f);
        fclose(f);
        if (n == sizeof *dm) return;
    }
    memset(dm, 0, sizeof *dm);
    strncpy(dm->dmDeviceName, printer, sizeof dm->dmDeviceName - 1);
    dm->dmSpecVersion = 0x401;
    dm->dmSize = sizeof *dm;
    dm->dmFields = DM_COPIES | DM_DUPLEX;
    dm->dmCopies = 1;
    dm->dmDuplex = 1;
}

int SetDefaultPrinter(const char *name)
{
    char path[4096];
    if (!name) return 0;
    state_path(path, sizeof path, "default", "");
    return write_file(path, name, strlen(name));
}

int OpenPrinter(const char *name, void **handle, void *defaults)
{
    (void)defaults;
    if (!name || !handle) return 0;
    *handle = strdup(name);
    return *handle != NULL;
}

int ClosePrinter(void *handle)
{
    free(handle);
    return handle != NULL;
}

int GetPrinter(void *handle, int level, unsigned char *buf, int cb, int *needed)
{
    const char *name = handle;
    if (!handle || level != 2) return 0;
    int size = sizeof(PRINTER_INFO_2A) + sizeof(DEVMODEA) + strlen(name) + 1;
    *needed = size;
    if (!buf || cb < size) return 0;
    PRINTER_INFO_2A *info = (PRINTER_INFO_2A *)buf;
    memset(info, 0, sizeof *info);
    info->pDevMode = (DEVMODEA *)(buf + sizeof *info);
    load_devmode(name, info->pDevMode);
    info->pPrinterName = (char *)(buf + sizeof *info + sizeof(DEVMODEA));
    strcpy(info->pPrinterName, name);
    return 1;
}

int SetPrinter(void *handle, int level, unsigned char *buf, int command)
{
    char path[4096];
    (void)command;
    if (!handle) return 0;
    if (level != 2) return level == 0;
    PRINTER_INFO_2A *info = (PRINTER_INFO_2A *)buf;
    if (!info || !info->pDevMode) return 0;
    state_path(path, sizeof path, handle, ".devmode");
    return write_file(path, info->pDevMode, sizeof(DEVMODEA));
}

/* fMode 0: the DEVMODE's size; DM_IN_BUFFER merges the input into the printer's; DM_OUT_BUFFER writes the result */
int DocumentProperties(void *hwnd, void *handle, const char *name, DEVMODEA *out, DEVMODEA *in, int mode)
{
    DEVMODEA dm;
    (void)hwnd;
    if (!handle) return -1;
    if (mode == 0) return sizeof dm;
    load_devmode(name ? name : handle, &dm);
    if ((mode & DM_IN_BUFFER) && in) {
        if (in->dmFields & DM_COPIES) dm.dmCopies = in->dmCopies;
        if (in->dmFields & DM_DUPLEX) dm.dmDuplex = in->dmDuplex;
        dm.dmFields |= in->dmFields & (DM_COPIES | DM_DUPLEX);
    }
    if ((mode & DM_OUT_BUFFER) && out) memcpy(out, &dm, sizeof dm);
    return 1;
}
