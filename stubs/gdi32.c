/*
 * Stand-in for the display driver, reached through gdi32's CreateDCA, DeleteDC and ExtEscape.
 * It knows one display, \\.\DISPLAY1, and answers the version and memory escapes of
 * Matrox.PrecisionCAD.Escapes from its settings: GDI32_DRIVER_VERSION, and GDI32_VIDEO_MEMORY
 * and GDI32_AGP_MEMORY in bytes (environment variables, 0 when unset). Any other display gets
 * no DC.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define DISPLAY_NAME          "\\\\.\\DISPLAY1"
#define DISPLAY_DC            ((intptr_t)1)
#define MATROXSIG             0x1A1A49F8
#define ESCAPEVERSION_CURRENT 1
#define ESCAPE_QUERYVERSION   0x1001
#define ESCAPE_GETMEMORYINFO  0x1002

struct EscapeIn { int32_t escapeVersion; };
struct QueryVersionOut { int32_t signature; int32_t driverVersion; };
struct GetMemoryInfoOut { uint32_t videoMem; uint32_t agpMem; };

static uint32_t setting(const char *name)
{
	const char *value = getenv(name);
	return value != NULL ? (uint32_t)strtoul(value, NULL, 0) : 0;
}

intptr_t CreateDCA(const char *driver, const char *device, const char *output, const void *deviceMode)
{
	return driver != NULL && strcmp(driver, DISPLAY_NAME) == 0 ? DISPLAY_DC : 0;
}

int DeleteDC(intptr_t hdc)
{
	return hdc == DISPLAY_DC;
}

/* Returns 1 when answered, 0 for an escape it does not know, -1 for a bad call. */
int ExtEscape(intptr_t hdc, int escape, int inSize, const void *in, int outSize, void *out)
{
	if (hdc != DISPLAY_DC || inSize < (int)sizeof(struct EscapeIn)
		|| ((const struct EscapeIn *)in)->escapeVersion != ESCAPEVERSION_CURRENT)
		return -1;
	if (escape == ESCAPE_QUERYVERSION && outSize >= (int)sizeof(struct QueryVersionOut))
	{
		struct QueryVersionOut *version = out;
		version->signature = MATROXSIG;
		version->driverVersion = (int32_t)setting("GDI32_DRIVER_VERSION");
		return 1;
	}
	if (escape == ESCAPE_GETMEMORYINFO && outSize >= (int)sizeof(struct GetMemoryInfoOut))
	{
		struct GetMemoryInfoOut *memory = out;
		memory->videoMem = setting("GDI32_VIDEO_MEMORY");
		memory->agpMem = setting("GDI32_AGP_MEMORY");
		return 1;
	}
	return 0;
}
