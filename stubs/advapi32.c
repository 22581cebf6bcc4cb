/*
 * Stand-in for Advapi32.dll, the Windows registry functions the setup program calls:
 * RegOpenKey, RegCreateKeyEx and RegCloseKey, for HKEY_LOCAL_MACHINE only. They work on Mono's
 * registry store, the same one Microsoft.Win32.Registry reads: a folder a key under
 * LocalMachine/, names lower-cased, volatile keys under volatile-keys/LocalMachine/, which Mono
 * clears when the boot time it keeps in last-btime is not the machine's.
 */
#include <ctype.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/stat.h>
#include "store.h"

#define HKEY_LOCAL_MACHINE      0x80000002u
#define ERROR_SUCCESS           0
#define ERROR_FILE_NOT_FOUND    2
#define ERROR_ACCESS_DENIED     5
#define REG_OPTION_VOLATILE     1
#define REG_CREATED_NEW_KEY     1
#define REG_OPENED_EXISTING_KEY 2

/* The key's folder, which also serves as its handle. */
static char *key_folder(const char *subKey, int isVolatile)
{
	char *prefix = unix_path(registry_store(), isVolatile ? "/volatile-keys/LocalMachine/" : "/LocalMachine/");
	char *folder = unix_path(prefix, subKey);
	for (char *p = folder + strlen(prefix); *p != '\0'; p++)
		*p = tolower((unsigned char)*p);
	free(prefix);
	return folder;
}

static int is_folder(const char *path)
{
	struct stat st;
	return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static int make_folders(char *path)
{
	for (char *p = path + 1; *p != '\0'; p++)
	{
		if (*p == '/')
		{
			*p = '\0';
			mkdir(path, 0755);
			*p = '/';
		}
	}
	return mkdir(path, 0755) == 0 || errno == EEXIST;
}

/* Volatile keys live as long as Mono's record of the boot time: record it when it is missing. */
static void keep_boot_time(void)
{
	char *record = unix_path(registry_store(), "/last-btime");
	FILE *file = fopen(record, "r");
	long btime = 0;
	if (file == NULL)
	{
		FILE *stat = fopen("/proc/stat", "r");
		char line[256];
		while (stat != NULL && fgets(line, sizeof line, stat) != NULL)
			if (sscanf(line, "btime %ld", &btime) == 1)
				break;
		if (stat != NULL)
			fclose(stat);
		file = fopen(record, "w");
		if (file != NULL)
			fprintf(file, "%ld", btime);
	}
	if (file != NULL)
		fclose(file);
	free(record);
}

/* Opens an existing key, volatile or not. */
int RegOpenKey(uint32_t hKey, const char *subKey, intptr_t *result)
{
	if (hKey != HKEY_LOCAL_MACHINE)
		return ERROR_FILE_NOT_FOUND;
	for (int isVolatile = 0; isVolatile <= 1; isVolatile++)
	{
		char *folder = key_folder(subKey, isVolatile);
		if (is_folder(folder))
		{
			*result = (intptr_t)folder;
			return ERROR_SUCCESS;
		}
		free(folder);
	}
	return ERROR_FILE_NOT_FOUND;
}

/* Opens the key if it exists, else creates it, volatile when the options say so. */
int RegCreateKeyEx(uint32_t hKey, const char *subKey, int reserved, const char *keyClass, int options,
	intptr_t samDesired, intptr_t securityAttributes, intptr_t *result, int *disposition)
{
	if (hKey != HKEY_LOCAL_MACHINE)
		return ERROR_ACCESS_DENIED;
	if (RegOpenKey(hKey, subKey, result) == ERROR_SUCCESS)
	{
		*disposition = REG_OPENED_EXISTING_KEY;
		return ERROR_SUCCESS;
	}
	int isVolatile = (options & REG_OPTION_VOLATILE) != 0;
	if (isVolatile)
		keep_boot_time();
	char *folder = key_folder(subKey, isVolatile);
	if (!make_folders(folder))
	{
		free(folder);
		return ERROR_ACCESS_DENIED;
	}
	*result = (intptr_t)folder;
	*disposition = REG_CREATED_NEW_KEY;
	return ERROR_SUCCESS;
}

int RegCloseKey(intptr_t key)
{
	free((char *)key);
	return ERROR_SUCCESS;
}
