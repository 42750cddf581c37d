/*
 * Stand-in for the Windows service control manager calls of advapi32.dll that the wizard's
 * WindowsServices makes. These machines have no service manager: this one keeps its service
 * table (name, display name, binary path, state) in the file services.table beside this
 * library, so an install outlives the program, and answers with the Windows error codes.
 * It runs no process: a started service only changes state, and its process id is 0.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_SERVICE_ALREADY_RUNNING 1056
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_NOT_ACTIVE 1062
#define ERROR_SERVICE_EXISTS 1073

#define SERVICE_STOPPED 1
#define SERVICE_RUNNING 4
#define SERVICE_WIN32_OWN_PROCESS 0x10
#define SERVICE_CONTROL_STOP 1
#define SC_STATUS_PROCESS_INFO 0

#define MAX_SERVICES 64
#define MAX_TEXT 1024

typedef struct
{
	char name[MAX_TEXT];
	char displayName[MAX_TEXT];
	char binaryPath[MAX_TEXT];
	int state;
} Service;

typedef struct
{
	uint32_t serviceType, currentState, controlsAccepted, win32ExitCode, serviceSpecificExitCode,
		checkPoint, waitHint, processId, serviceFlags;
} ServiceStatusProcess;

/* A handle is either the manager or an open service, named. */
typedef struct
{
	int isService;
	char name[MAX_TEXT];
} Handle;

static Service Table[MAX_SERVICES];
static int TableCount;

static void TablePath(char *path, size_t size)
{
	Dl_info info;
	const char *slash;
	dladdr((void *)TablePath, &info);
	slash = strrchr(info.dli_fname, '/');
	snprintf(path, size, "%.*sservices.table", slash ? (int)(slash - info.dli_fname + 1) : 0, info.dli_fname);
}

/* One service a line: name, display name, binary path and state, separated by tabs. */
static void Load(void)
{
	char path[MAX_TEXT], line[4 * MAX_TEXT];
	FILE *file;
	TableCount = 0;
	TablePath(path, sizeof(path));
	if (!(file = fopen(path, "r")))
		return;
	while (TableCount < MAX_SERVICES && fgets(line, sizeof(line), file))
	{
		Service *s = &Table[TableCount];
		char *name = strtok(line, "\t"), *display = strtok(NULL, "\t"), *binary = strtok(NULL, "\t"), *state = strtok(NULL, "\t\n");
		if (!name || !display || !binary || !state)
			continue;
		snprintf(s->name, MAX_TEXT, "%s", name);
		snprintf(s->displayName, MAX_TEXT, "%s", display);
		snprintf(s->binaryPath, MAX_TEXT, "%s", binary);
		s->state = atoi(state);
		TableCount++;
	}
	fclose(file);
}

static int Save(void)
{
	char path[MAX_TEXT];
	FILE *file;
	int i;
	TablePath(path, sizeof(path));
	if (!(file = fopen(path, "w")))
		return 0;
	for (i = 0; i < TableCount; i++)
		fprintf(file, "%s\t%s\t%s\t%d\n", Table[i].name, Table[i].displayName, Table[i].binaryPath, Table[i].state);
	fclose(file);
	return 1;
}

/* Names compare without regard to case, as Windows does. */
static Service *Find(const char *name)
{
	int i;
	for (i = 0; i < TableCount; i++)
		if (strcasecmp(Table[i].name, name) == 0)
			return &Table[i];
	return NULL;
}

static int Fail(int error)
{
	errno = error;
	return 0;
}

static void *FailHandle(int error)
{
	errno = error;
	return NULL;
}

static Handle *NewHandle(int isService, const char *name)
{
	Handle *h = calloc(1, sizeof(Handle));
	h->isService = isService;
	snprintf(h->name, MAX_TEXT, "%s", name ? name : "");
	return h;
}

/* The service behind an open handle, read anew from the table. */
static Service *ServiceOf(Handle *h)
{
	Service *s;
	if (!h || !h->isService)
		return FailHandle(ERROR_INVALID_HANDLE);
	Load();
	if (!(s = Find(h->name)))
		return FailHandle(ERROR_SERVICE_DOES_NOT_EXIST);
	return s;
}

void *OpenSCManagerA(const char *machineName, const char *databaseName, uint32_t desiredAccess)
{
	(void)databaseName; (void)desiredAccess;
	if (machineName && *machineName)
		return FailHandle(ERROR_INVALID_PARAMETER);
	return NewHandle(0, NULL);
}

void *CreateServiceA(Handle *manager, const char *serviceName, const char *displayName, uint32_t desiredAccess, uint32_t serviceType,
	uint32_t startType, uint32_t errorControl, const char *binaryPathName, const char *loadOrderGroup, uint32_t *tagId,
	const char *dependencies, const char *serviceStartName, const char *password)
{
	Service *s;
	(void)desiredAccess; (void)serviceType; (void)startType; (void)errorControl; (void)loadOrderGroup; (void)tagId;
	(void)dependencies; (void)serviceStartName; (void)password;
	if (!manager || manager->isService)
		return FailHandle(ERROR_INVALID_HANDLE);
	if (!serviceName || !*serviceName || !binaryPathName)
		return FailHandle(ERROR_INVALID_PARAMETER);
	Load();
	if (Find(serviceName))
		return FailHandle(ERROR_SERVICE_EXISTS);
	if (TableCount == MAX_SERVICES)
		return FailHandle(ERROR_INVALID_PARAMETER);
	s = &Table[TableCount++];
	snprintf(s->name, MAX_TEXT, "%s", serviceName);
	snprintf(s->displayName, MAX_TEXT, "%s", displayName ? displayName : serviceName);
	snprintf(s->binaryPath, MAX_TEXT, "%s", binaryPathName);
	s->state = SERVICE_STOPPED;
	if (!Save())
		return FailHandle(errno);
	return NewHandle(1, serviceName);
}

void *OpenServiceA(Handle *manager, const char *serviceName, uint32_t desiredAccess)
{
	(void)desiredAccess;
	if (!manager || manager->isService)
		return FailHandle(ERROR_INVALID_HANDLE);
	Load();
	if (!serviceName || !Find(serviceName))
		return FailHandle(ERROR_SERVICE_DOES_NOT_EXIST);
	return NewHandle(1, serviceName);
}

int StartServiceA(Handle *service, uint32_t numServiceArgs, const char **serviceArgVectors)
{
	Service *s = ServiceOf(service);
	(void)numServiceArgs; (void)serviceArgVectors;
	if (!s)
		return 0;
	if (s->state != SERVICE_STOPPED)
		return Fail(ERROR_SERVICE_ALREADY_RUNNING);
	if (access(s->binaryPath, F_OK) != 0)
		return Fail(ERROR_FILE_NOT_FOUND);
	s->state = SERVICE_RUNNING;
	return Save() ? 1 : Fail(errno);
}

int ControlService(Handle *service, uint32_t control, ServiceStatusProcess *status)
{
	Service *s = ServiceOf(service);
	if (!s)
		return 0;
	if (control != SERVICE_CONTROL_STOP)
		return Fail(ERROR_INVALID_PARAMETER);
	if (s->state == SERVICE_STOPPED)
		return Fail(ERROR_SERVICE_NOT_ACTIVE);
	s->state = SERVICE_STOPPED;
	if (!Save())
		return Fail(errno);
	memset(status, 0, sizeof(*status));
	status->serviceType = SERVICE_WIN32_OWN_PROCESS;
	status->currentState = SERVICE_STOPPED;
	return 1;
}

int DeleteService(Handle *service)
{
	Service *s = ServiceOf(service);
	if (!s)
		return 0;
	*s = Table[--TableCount];
	return Save() ? 1 : Fail(errno);
}

int QueryServiceStatusEx(Handle *service, int infoLevel, ServiceStatusProcess *buffer, uint32_t bufferSize, uint32_t *bytesNeeded)
{
	Service *s = ServiceOf(service);
	if (!s)
		return 0;
	*bytesNeeded = sizeof(ServiceStatusProcess);
	if (infoLevel != SC_STATUS_PROCESS_INFO || bufferSize < sizeof(ServiceStatusProcess))
		return Fail(ERROR_INVALID_PARAMETER);
	memset(buffer, 0, sizeof(*buffer));
	buffer->serviceType = SERVICE_WIN32_OWN_PROCESS;
	buffer->currentState = (uint32_t)s->state;
	return 1;
}

int CloseServiceHandle(Handle *handle)
{
	if (!handle)
		return Fail(ERROR_INVALID_HANDLE);
	free(handle);
	return 1;
}
