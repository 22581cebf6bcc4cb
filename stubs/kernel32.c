/*
 * Stand-in for Kernel32.dll, the file functions the setup program calls: CopyFile, and
 * MoveFileEx with MOVEFILE_DELAY_UNTIL_REBOOT, which records a file to delete at the next
 * restart in the list pending-deletions beside the registry store. Both return TRUE or FALSE
 * as Win32 does and take Windows paths.
 */
#include <stdio.h>
#include <sys/stat.h>
#include <unistd.h>
#include "store.h"

#define MOVEFILE_DELAY_UNTIL_REBOOT 4

int CopyFile(const char *existingFile, const char *newFile, int failIfExists)
{
	char *source = unix_path("", existingFile);
	char *target = unix_path("", newFile);
	struct stat st;
	FILE *in = NULL, *out = NULL;
	int copied = 0;
	if (stat(source, &st) == 0 && !(failIfExists && access(target, F_OK) == 0))
	{
		in = fopen(source, "rb");
		out = in != NULL ? fopen(target, "wb") : NULL;
	}
	if (out != NULL)
	{
		char buffer[65536];
		size_t n;
		copied = 1;
		while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
			copied &= fwrite(buffer, 1, n, out) == n;
		copied &= fclose(out) == 0;
		chmod(target, st.st_mode & 07777);
	}
	if (in != NULL)
		fclose(in);
	free(source);
	free(target);
	return copied;
}

int MoveFileEx(const char *existingFile, const char *newFile, int flags)
{
	if (!(flags & MOVEFILE_DELAY_UNTIL_REBOOT) || newFile != NULL)
		return 0;
	char *list = unix_path(registry_store(), "/pending-deletions");
	char *path = unix_path("", existingFile);
	FILE *file = fopen(list, "a");
	if (file != NULL)
	{
		fprintf(file, "%s\n", path);
		fclose(file);
	}
	free(list);
	free(path);
	return file != NULL;
}
