/*
 * Shared by the Advapi32 and Kernel32 stand-ins: where this machine keeps what Windows keeps
 * in its registry, and Windows paths turned into this machine's paths.
 */
#include <stdlib.h>
#include <string.h>

/* Mono's own registry store, the one Microsoft.Win32.Registry uses. */
static const char *registry_store(void)
{
	const char *store = getenv("MONO_REGISTRY_PATH");
	return store != NULL ? store : "/etc/mono/registry";
}

/* A malloc'd copy of prefix + path with every '\' turned into '/'. */
static char *unix_path(const char *prefix, const char *path)
{
	char *result = malloc(strlen(prefix) + strlen(path) + 1);
	char *p = stpcpy(result, prefix);
	for (; *path != '\0'; path++)
		*p++ = *path == '\\' ? '/' : *path;
	*p = '\0';
	return result;
}
