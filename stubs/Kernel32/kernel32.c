/*
 * Stand-in for the two Kernel32.dll functions that Elf2D.Net and TheStory call, which
 * Linux doesn't have. Built by gcc during the .NET build (Elf2D.Net.csproj) and copied
 * as Kernel32.dll and kernel32.dll, the two names that the DllImports spell.
 */
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include <dlfcn.h>

/* Loads a library file, with '\' taken as '/' and a relative name taken from the working folder. */
void *LoadLibrary(const char *fileName)
{
	char path[4096], *c;
	size_t length = 0;
	if (fileName[0] != '/' && fileName[0] != '\\' && getcwd(path, sizeof(path) - 1))
	{
		length = strlen(path);
		path[length++] = '/';
	}
	snprintf(path + length, sizeof(path) - length, "%s", fileName);
	for (c = path; *c; c++)
	{
		if (*c == '\\') *c = '/';
	}
	return dlopen(path, RTLD_NOW);
}

/* There is no console window to free here. */
int FreeConsole(void)
{
	return 1;
}
