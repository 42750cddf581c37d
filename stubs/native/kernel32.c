/*
 * Stand-in for the loader calls of kernel32.dll that the wizard's NDllOperations makes
 * (SetErrorMode, LoadLibrary, GetProcAddress, FreeLibrary, GetLastError). These machines are
 * not Windows: this one does that work with the system's own loader, so a library that cannot
 * load here (a Windows DLL) gives a zero handle and an error, as LoadLibrary does.
 */
#include <dlfcn.h>
#include <stddef.h>
#include <stdint.h>

#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127
#define ERROR_INVALID_HANDLE 6

static uint32_t ErrorMode;
static int LastError;

uint32_t SetErrorMode(uint32_t mode)
{
	uint32_t previous = ErrorMode;
	ErrorMode = mode;
	return previous;
}

void *LoadLibrary(const char *fileName)
{
	void *module = dlopen(fileName, RTLD_NOW | RTLD_LOCAL);
	LastError = module ? 0 : ERROR_MOD_NOT_FOUND;
	return module;
}

void *GetProcAddress(void *module, const char *procName)
{
	void *address = module ? dlsym(module, procName) : NULL;
	LastError = address ? 0 : ERROR_PROC_NOT_FOUND;
	return address;
}

int FreeLibrary(void *module)
{
	if (!module || dlclose(module) != 0)
	{
		LastError = ERROR_INVALID_HANDLE;
		return 0;
	}
	return 1;
}

int GetLastError(void)
{
	return LastError;
}
