/* Stand-in for the Windows host APIs (kernel32, user32, gdi32, wininet) used by the library, built 32-bit for Mono. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <fcntl.h>
#include <sys/stat.h>

#define MAXW 32
#define PATHMAX 4096

static int copy_file(const char *src, const char *dst, int failIfExists)
{
    char buf[8192];
    ssize_t n;
    int in, out, ok = 1;
    if (!src || !dst) return 0;
    if (failIfExists && access(dst, F_OK) == 0) return 0;
    in = open(src, O_RDONLY);
    if (in < 0) return 0;
    out = open(dst, O_WRONLY | O_CREAT | O_TRUNC, 0666);
    if (out < 0) { close(in); return 0; }
    while ((n = read(in, buf, sizeof buf)) > 0)
        if (write(out, buf, n) != n) { ok = 0; break; }
    if (n < 0) ok = 0;
    close(in);
    if (close(out) != 0) ok = 0;
    return ok;
}

/* kernel32 */
int DeleteFileA(const char *path) { return path && unlink(path) == 0; }
int CopyFileA(const char *src, const char *dst, int failIfExists) { return copy_file(src, dst, failIfExists); }
int CreateDirectoryA(const char *path, void *sa) { (void)sa; return path && mkdir(path, 0777) == 0; }
int SetCurrentDirectoryA(const char *path) { return path && chdir(path) == 0; }

/* user32 */
static struct { void *hwnd; int result; } dialogs[MAXW];
static struct { void *hwnd; int rect[4]; } windows[MAXW];
static void *cursor;
static unsigned helpCmd, helpData;

int DispatchMessageA(void *msg) { (void)msg; return 0; }

int EndDialog(void *hwnd, int result)
{
    int i, free_slot = -1;
    for (i = 0; i < MAXW; i++) {
        if (dialogs[i].hwnd == hwnd) break;
        if (!dialogs[i].hwnd && free_slot < 0) free_slot = i;
    }
    if (i == MAXW) i = free_slot >= 0 ? free_slot : 0;
    dialogs[i].hwnd = hwnd;
    dialogs[i].result = result;
    return 1;
}

void *SetCursor(void *c) { void *prev = cursor; cursor = c; return prev; }
int DestroyWindow(void *hwnd) { (void)hwnd; return 1; }
int GetSystemMetrics(int index) { return index == 0 ? 1024 : index == 1 ? 768 : 0; }

int GetWindowRect(void *hwnd, int *rect)
{
    int i;
    static const int def[4] = { 0, 0, 300, 200 };
    if (!rect) return 0;
    memcpy(rect, def, sizeof def);
    for (i = 0; i < MAXW; i++)
        if (windows[i].hwnd && windows[i].hwnd == hwnd) memcpy(rect, windows[i].rect, sizeof def);
    return 1;
}

int MoveWindow(void *hwnd, int x, int y, int w, int h, int repaint)
{
    int i, free_slot = -1;
    (void)repaint;
    for (i = 0; i < MAXW; i++) {
        if (windows[i].hwnd == hwnd) break;
        if (!windows[i].hwnd && free_slot < 0) free_slot = i;
    }
    if (i == MAXW) i = free_slot >= 0 ? free_slot : 0;
    windows[i].hwnd = hwnd;
    windows[i].rect[0] = x; windows[i].rect[1] = y;
    windows[i].rect[2] = x + w; windows[i].rect[3] = y + h;
    return 1;
}

int WinHelpA(void *hwnd, const char *file, unsigned cmd, unsigned data)
{
    (void)hwnd; (void)file;
    helpCmd = cmd; helpData = data;
    return 1;
}

/* gdi32 */
int DeleteObject(void *obj) { return obj != NULL; }

/* wininet: the FTP server is a local folder */
struct ftp { char root[PATHMAX]; char cwd[PATHMAX]; };
static int internet;

void *InternetOpenA(const char *agent, unsigned access, const char *proxy, const char *bypass, unsigned flags)
{
    (void)agent; (void)access; (void)proxy; (void)bypass; (void)flags;
    return &internet;
}

static int is_dir(const char *path) { struct stat st; return stat(path, &st) == 0 && S_ISDIR(st.st_mode); }

void *InternetConnectA(void *hInternet, const char *server, unsigned short port, const char *user,
                       const char *pass, unsigned service, unsigned flags, unsigned context)
{
    struct ftp *f;
    (void)hInternet; (void)port; (void)user; (void)pass; (void)service; (void)flags; (void)context;
    if (!server || !is_dir(server) || strlen(server) >= PATHMAX) return NULL;
    f = calloc(1, sizeof *f);
    if (!f) return NULL;
    strcpy(f->root, server);
    strcpy(f->cwd, "/");
    return f;
}

/* root + cwd (+ "/" + name when name is given) */
static int remote_path(struct ftp *f, const char *cwd, const char *name, char *out)
{
    int n = snprintf(out, PATHMAX, "%s/%s%s%s", f->root, cwd, name ? "/" : "", name ? name : "");
    return n > 0 && n < PATHMAX;
}

int FtpSetCurrentDirectoryA(void *hConnect, const char *dir)
{
    struct ftp *f = hConnect;
    char cwd[PATHMAX], full[PATHMAX];
    int n;
    if (!f || !dir) return 0;
    n = dir[0] == '/' ? snprintf(cwd, PATHMAX, "%s", dir) : snprintf(cwd, PATHMAX, "%s/%s", f->cwd, dir);
    if (n < 0 || n >= PATHMAX || !remote_path(f, cwd, NULL, full) || !is_dir(full)) return 0;
    strcpy(f->cwd, cwd);
    return 1;
}

int FtpPutFileA(void *hConnect, const char *localFile, const char *remoteFile, unsigned flags, unsigned context)
{
    char full[PATHMAX];
    (void)flags; (void)context;
    if (!hConnect || !remoteFile || !remote_path(hConnect, ((struct ftp *)hConnect)->cwd, remoteFile, full)) return 0;
    return copy_file(localFile, full, 0);
}

int FtpGetFileA(void *hConnect, const char *remoteFile, const char *localFile, int failIfExists,
                unsigned attrs, unsigned flags, unsigned context)
{
    char full[PATHMAX];
    (void)attrs; (void)flags; (void)context;
    if (!hConnect || !remoteFile || !remote_path(hConnect, ((struct ftp *)hConnect)->cwd, remoteFile, full)) return 0;
    return copy_file(full, localFile, failIfExists);
}

/* read-back for tests */
int StubGetDialogResult(void *hwnd)
{
    int i;
    for (i = 0; i < MAXW; i++)
        if (dialogs[i].hwnd == hwnd) return dialogs[i].result;
    return -1;
}

unsigned StubGetHelpCall(unsigned *data)
{
    if (data) *data = helpData;
    return helpCmd;
}
