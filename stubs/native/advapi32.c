/*
 * Stand-in for Windows' Service Control Manager (advapi32), built as advapi32.dll beside
 * ValteVel.exe, with only the calls ServiceInstaller makes. It starts no process: it keeps the
 * installed services, a line "<name>\t<state>\t<binary path>" each, in the file that SCM_SERVICES
 * names, else ~/.scm-services. A service is created stopped (1); start marks it running (4),
 * stop marks it stopped.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define STOPPED 1
#define RUNNING 4
#define CONTROL_STOP 1

typedef struct {
    uint32_t type, state, controls_accepted, exit_code, specific_exit_code, check_point, wait_hint;
} SERVICE_STATUS;

static int manager;

static const char *services_file(void)
{
    static char path[4096];
    const char *setting = getenv("SCM_SERVICES");
    if (setting != NULL)
        return setting;
    snprintf(path, sizeof path, "%s/.scm-services", getenv("HOME"));
    return path;
}

/* Rewrites the file with the named service set to state, or left out when state is 0;
   answers the state it had, 0 when it is not installed. state < 0 only looks. */
static int update(const char *name, int state)
{
    FILE *file = fopen(services_file(), "r");
    char *kept = calloc(1, 1), line[8192];
    size_t kept_length = 0;
    int found = 0;
    while (file != NULL && fgets(line, sizeof line, file) != NULL) {
        char *tab = strchr(line, '\t');
        if (tab != NULL && (size_t)(tab - line) == strlen(name) && strncmp(line, name, tab - line) == 0) {
            found = atoi(tab + 1);
            if (state == 0)
                continue;
            if (state > 0) {
                char path[sizeof line];
                strcpy(path, strchr(tab + 1, '\t') ? strchr(tab + 1, '\t') : "\t\n");
                snprintf(line, sizeof line, "%s\t%d%s", name, state, path);
            }
        }
        kept = realloc(kept, kept_length + strlen(line) + 1);
        strcpy(kept + kept_length, line);
        kept_length += strlen(line);
    }
    if (file != NULL)
        fclose(file);
    if (found && state >= 0 && (file = fopen(services_file(), "w")) != NULL) {
        fputs(kept, file);
        fclose(file);
    }
    free(kept);
    return found;
}

void *OpenSCManagerA(const char *machine, const char *database, uint32_t access)
{
    return &manager;
}

void *OpenServiceA(void *scm, const char *name, uint32_t access)
{
    return update(name, -1) ? strdup(name) : NULL;
}

void *CreateServiceA(void *scm, const char *name, const char *display_name, uint32_t access, uint32_t type,
                     uint32_t start_type, uint32_t error_control, const char *binary_path, const char *group,
                     void *tag, const char *dependencies, const char *user, const char *password)
{
    if (update(name, -1))
        return NULL;
    FILE *file = fopen(services_file(), "a");
    if (file == NULL)
        return NULL;
    fprintf(file, "%s\t%d\t%s\n", name, STOPPED, binary_path);
    fclose(file);
    return strdup(name);
}

int StartServiceA(void *service, uint32_t argc, const char **argv)
{
    return update(service, -1) == STOPPED && update(service, RUNNING);
}

int ControlService(void *service, uint32_t control, SERVICE_STATUS *status)
{
    int state = update(service, -1);
    if (control != CONTROL_STOP || state != RUNNING)
        return 0;
    update(service, STOPPED);
    memset(status, 0, sizeof *status);
    status->state = STOPPED;
    return 1;
}

int QueryServiceStatus(void *service, SERVICE_STATUS *status)
{
    int state = update(service, -1);
    memset(status, 0, sizeof *status);
    status->type = 0x10;
    status->state = state;
    return state != 0;
}

int DeleteService(void *service)
{
    return update(service, 0) != 0;
}

int CloseServiceHandle(void *handle)
{
    if (handle != &manager)
        free(handle);
    return 1;
}
