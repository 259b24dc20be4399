/*
 * Stand-in for Windows' secur32.dll, which does not exist off Windows. It answers the one
 * function the library calls, GetUserNameExW, for the one format it asks for
 * (NameUserPrincipal), so WindowsUpnProbe runs under Mono. Build it as libsecur32.so: Mono
 * maps DllImport("secur32.dll") to that name on LD_LIBRARY_PATH or beside the caller.
 *
 * The UPN is the effective user's login name + "@" + USERDNSDOMAIN, the variable Windows sets
 * in a directory-joined session; without it the call fails as on a machine with no directory.
 * The last error travels through errno, which Mono reports for SetLastError=true.
 */
#include <errno.h>
#include <pwd.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define NAME_USER_PRINCIPAL 8
#define ERROR_MORE_DATA 234
#define ERROR_NONE_MAPPED 1332

unsigned char GetUserNameExW(int format, uint16_t *buffer, uint32_t *size)
{
    const char *domain = getenv("USERDNSDOMAIN");
    const struct passwd *user = getpwuid(geteuid());
    if (format != NAME_USER_PRINCIPAL || domain == NULL || domain[0] == '\0' || user == NULL) {
        errno = ERROR_NONE_MAPPED;
        return 0;
    }

    size_t login = strlen(user->pw_name);
    size_t length = login + 1 + strlen(domain);
    /* The size asked for counts the terminator; the size reported on success does not. */
    if (buffer == NULL || *size < length + 1) {
        *size = (uint32_t)(length + 1);
        errno = ERROR_MORE_DATA;
        return 0;
    }

    /* Login names and DNS domains are ASCII, so each byte widens to one UTF-16 unit. */
    for (size_t i = 0; i < length; i++) {
        buffer[i] = (unsigned char)(i < login ? user->pw_name[i] : i == login ? '@' : domain[i - login - 1]);
    }
    buffer[length] = 0;
    *size = (uint32_t)length;
    return 1;
}
