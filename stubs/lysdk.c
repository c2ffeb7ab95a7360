/*
 * Stand-in for the PC maker's native sign-in SDK (LYSDK2.dll), mapped to this shared object by
 * the dllmap in TorlaVex.Account.dll.config. No window is shown: LidLogin signs in with the token
 * in LYSDK_TOKEN, and the signed-in token is kept in the file that LYSDK_STATE_FILE names.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void (*login_callback)(char *token);
typedef void (*logout_callback)(int error);

static login_callback on_login;
static logout_callback on_logout;

/* Reads the first line of a file, without its line end; empty when there is none. */
static void read_line(const char *path, char *buf, int size)
{
    FILE *f = path ? fopen(path, "r") : NULL;
    buf[0] = '\0';
    if (f) {
        if (!fgets(buf, size, f))
            buf[0] = '\0';
        fclose(f);
    }
    buf[strcspn(buf, "\r\n")] = '\0';
}

static void write_state(const char *token)
{
    const char *path = getenv("LYSDK_STATE_FILE");
    FILE *f = path ? fopen(path, "w") : NULL;
    if (f) {
        fputs(token, f);
        fclose(f);
    }
}

int LYSDK_LidInit(const char *appInfo, login_callback login, logout_callback logout)
{
    if (!appInfo || !*appInfo)
        return 1;
    on_login = login;
    on_logout = logout;
    return 0;
}

int LYSDK_LidClose(void)
{
    on_login = NULL;
    on_logout = NULL;
    return 0;
}

int LYSDK_LidGetLoginStatus(char *loginInfo, int bufLen)
{
    char token[1024];
    read_line(getenv("LYSDK_STATE_FILE"), token, sizeof token);
    snprintf(loginInfo, bufLen, "{\"loginInfo\":{\"loginstatus\":%s,\"token\":\"%s\"}}",
             *token ? "true" : "false", token);
    return 0;
}

int LYSDK_LidLogin(void *hwndParent)
{
    char token[1024];
    const char *given = getenv("LYSDK_TOKEN");
    if (!on_login)
        return 1;
    snprintf(token, sizeof token, "%s", given ? given : "");
    if (*token)
        write_state(token);
    on_login(token);
    return 0;
}

int LYSDK_LidLogout(void)
{
    write_state("");
    if (on_logout)
        on_logout(0);
    return 0;
}

int LYSDK_GetDeviceID(const char *appInfo, char *deviceId, int bufLen)
{
    char id[64];
    read_line("/etc/machine-id", id, sizeof id);
    snprintf(deviceId, bufLen, "%s", id);
    return *id ? 0 : 1;
}
