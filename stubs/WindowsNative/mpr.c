/* Stand-in for the Windows host's mpr.dll (the WNet network-connection API) off Windows: the WNetAddConnection2,
   WNetCancelConnection2 and WNetGetConnection calls that 039's and 057's WNetDriveMappingService make. A mapping is
   state of the Windows host: one file per drive letter, $WINDOWS_HOST/drives/<letter> (default ~/.windows-host),
   holding the remote name and the user; a connection without a local name is a file in $WINDOWS_HOST/connections
   named after the remote name (its backslashes as '!') until WNetCancelConnection2 of that name. The remote name must
   be \\host\share and the host must resolve; no share is mounted and the password is not checked or kept.
   Strings arrive as .NET marshals them off Windows: UTF-16, the CharSet.Unicode parameters and NETRESOURCE's LPTStr
   fields alike. */
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define NO_ERROR 0
#define ERROR_BAD_NET_NAME 67
#define ERROR_ALREADY_ASSIGNED 85
#define ERROR_MORE_DATA 234
#define ERROR_BAD_DEVICE 1200
#define ERROR_NOT_CONNECTED 2250

typedef uint16_t WCHAR;

typedef struct {
    int dwScope;
    int dwType;
    int dwDisplayType;
    int dwUsage;
    WCHAR *lpLocalName;
    WCHAR *lpRemoteName;
    WCHAR *lpComment;
    WCHAR *lpProvider;
} NETRESOURCE;

static int done(int code)
{
    errno = code; /* SetLastError */
    return code;
}

/* UTF-16 to a malloc'd UTF-8 string (NULL stays NULL). */
static char *utf8(const WCHAR *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *o = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *o++ = c;
        else if (c < 0x800) { *o++ = 0xC0 | c >> 6; *o++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *o++ = 0xE0 | c >> 12; *o++ = 0x80 | (c >> 6 & 0x3F); *o++ = 0x80 | (c & 0x3F); }
        else { *o++ = 0xF0 | c >> 18; *o++ = 0x80 | (c >> 12 & 0x3F); *o++ = 0x80 | (c >> 6 & 0x3F); *o++ = 0x80 | (c & 0x3F); }
    }
    *o = 0;
    return out;
}

/* UTF-8 to UTF-16 into out (when not NULL); returns the UTF-16 length without the terminator. */
static size_t utf16(const char *s, WCHAR *out)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xF0) { c = (c & 0x07) << 18; c |= (*p++ & 0x3F) << 12; c |= (*p++ & 0x3F) << 6; c |= *p++ & 0x3F; }
        else if (c >= 0xE0) { c = (c & 0x0F) << 12; c |= (*p++ & 0x3F) << 6; c |= *p++ & 0x3F; }
        else if (c >= 0xC0) { c = (c & 0x1F) << 6; c |= *p++ & 0x3F; }
        if (c >= 0x10000) {
            if (out) { out[n] = 0xD800 + ((c - 0x10000) >> 10); out[n + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
            n += 2;
        } else {
            if (out) out[n] = c;
            n++;
        }
    }
    return n;
}

/* $WINDOWS_HOST/<folder> (created when asked), the same root as the registry stand-in's. */
static void host_folder(const char *folder, char *path, size_t size, int create)
{
    const char *host = getenv("WINDOWS_HOST");
    char root[4096];
    if (host && *host) snprintf(root, sizeof root, "%s", host);
    else snprintf(root, sizeof root, "%s/.windows-host", getenv("HOME") ? getenv("HOME") : "");
    snprintf(path, size, "%s/%s", root, folder);
    if (create) {
        mkdir(root, 0700);
        mkdir(path, 0700);
    }
}

/* "X:" (any case) gives the upper-case letter, anything else 0. */
static char drive_letter(const char *name)
{
    if (!name || strlen(name) != 2 || name[1] != ':') return 0;
    char c = name[0] & ~0x20;
    return c >= 'A' && c <= 'Z' ? c : 0;
}

/* The file of a drive letter's mapping or of a connection to a remote name. */
static void entry_path(const char *name, char *path, size_t size, int create)
{
    char folder[4200];
    char letter = drive_letter(name);
    if (letter) {
        host_folder("drives", folder, sizeof folder, create);
        snprintf(path, size, "%s/%c", folder, letter);
        return;
    }
    host_folder("connections", folder, sizeof folder, create);
    size_t n = strlen(folder);
    snprintf(path, size, "%s/", folder);
    for (const char *c = name; *c && n + 2 < size; c++) {
        char x = *c == '\\' || *c == '/' ? '!' : *c;
        path[++n] = x >= 'A' && x <= 'Z' ? x | 0x20 : x; /* remote names match without case */
        path[n + 1] = 0;
    }
}

/* \\host\share[\...] whose host resolves. */
static int check_remote_name(const char *remote)
{
    if (!remote || strncmp(remote, "\\\\", 2) != 0) return ERROR_BAD_NET_NAME;
    const char *host = remote + 2, *slash = strchr(host, '\\');
    if (!slash || slash == host || slash[1] == 0 || slash[1] == '\\') return ERROR_BAD_NET_NAME;
    char name[256];
    size_t n = slash - host;
    if (n >= sizeof name) return ERROR_BAD_NET_NAME;
    memcpy(name, host, n);
    name[n] = 0;
    struct addrinfo *found = NULL;
    if (getaddrinfo(name, NULL, NULL, &found) != 0) return ERROR_BAD_NET_NAME;
    freeaddrinfo(found);
    return NO_ERROR;
}

int WNetAddConnection2(NETRESOURCE *resource, const WCHAR *password, const WCHAR *username, int flags)
{
    (void)password;
    (void)flags;
    char *local = resource->lpLocalName && *resource->lpLocalName ? utf8(resource->lpLocalName) : NULL;
    char *remote = utf8(resource->lpRemoteName), *user = utf8(username);
    int code = local && !drive_letter(local) ? ERROR_BAD_DEVICE : check_remote_name(remote);
    if (code == NO_ERROR) {
        char path[8192];
        entry_path(local ? local : remote, path, sizeof path, 1);
        /* A letter is taken once; a connection without a letter is made again over the last one. */
        int fd = open(path, O_WRONLY | O_CREAT | (local ? O_EXCL : O_TRUNC), 0600);
        if (fd < 0) {
            code = errno == EEXIST ? ERROR_ALREADY_ASSIGNED : ERROR_BAD_DEVICE;
        } else {
            dprintf(fd, "%s\n%s\n", remote, user ? user : "");
            close(fd);
        }
    }
    free(local);
    free(remote);
    free(user);
    return done(code);
}

int WNetCancelConnection2(const WCHAR *name, int flags, int force)
{
    (void)flags;
    (void)force;
    char *local = utf8(name);
    if (!local) return done(ERROR_NOT_CONNECTED);
    char path[8192];
    entry_path(local, path, sizeof path, 0);
    free(local);
    return done(unlink(path) == 0 ? NO_ERROR : ERROR_NOT_CONNECTED);
}

int WNetGetConnection(const WCHAR *localName, WCHAR *remoteName, int *length)
{
    char *local = utf8(localName);
    char letter = drive_letter(local);
    free(local);
    if (!letter) return done(ERROR_BAD_DEVICE);
    char path[8192], remote[8192];
    entry_path((char[]){letter, ':', 0}, path, sizeof path, 0);
    FILE *file = fopen(path, "r");
    if (!file) return done(ERROR_NOT_CONNECTED);
    char *line = fgets(remote, sizeof remote, file);
    fclose(file);
    if (!line) return done(ERROR_NOT_CONNECTED);
    remote[strcspn(remote, "\n")] = 0;

    size_t needed = utf16(remote, NULL) + 1;
    if (!remoteName || *length < 0 || (size_t)*length < needed) {
        *length = (int)needed;
        return done(ERROR_MORE_DATA);
    }
    utf16(remote, remoteName);
    remoteName[needed - 1] = 0;
    return done(NO_ERROR);
}

/* The wide-character names of the same calls. */
int WNetAddConnection2W(NETRESOURCE *resource, const WCHAR *password, const WCHAR *username, int flags)
{
    return WNetAddConnection2(resource, password, username, flags);
}

int WNetCancelConnection2W(const WCHAR *name, int flags, int force)
{
    return WNetCancelConnection2(name, flags, force);
}

int WNetGetConnectionW(const WCHAR *localName, WCHAR *remoteName, int *length)
{
    return WNetGetConnection(localName, remoteName, length);
}
