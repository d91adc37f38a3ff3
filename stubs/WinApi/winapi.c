/*
 * Stands in for the operating system's window and shell API (user32, kernel32, shell32, dwmapi,
 * iphlpapi, ntdll), which these machines lack: exactly the functions that the project declares
 * through DllImport, with their declared signatures, and two of its own that hand it the mouse and
 * the keyboard (MouseMessage, KeyMessage). The build compiles this file once and puts it beside every program and test as
 * libuser32.so, libkernel32.so, libshell32.so, libdwmapi.so, libiphlpapi.so and libntdll.so, the
 * names Mono probes for those DLLs in the assembly's folder.
 *
 * Each function does the plain thing that lets its caller go on. State the caller reads back is
 * kept: window and class longs, scroll ranges and positions, disabled windows, the foreground
 * window last set, registered hooks. Windows themselves belong to Mono's own toolkit: GetWindowRect
 * asks the X server it draws on, and any other query about one answers as the system does for an
 * unknown handle: FALSE, a zero rectangle, no child or sibling windows, no class name.
 */
#include <dirent.h>
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef intptr_t HANDLE;
typedef int32_t BOOL;

/* ------------------------------------------------------------ kept state */

/* One value kept for a window: a window long, a class long, an enabled flag or a scroll bar; or a hook (its type,
 * and its procedure in p). */
typedef struct Kept { HANDLE hwnd; int kind, index; int32_t v[5]; void *p; struct Kept *next; } Kept;
enum { K_LONG, K_CLASS, K_DISABLED, K_SCROLL, K_HOOK };

static Kept *s_kept;
static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static HANDLE s_foreground, s_nextHandle = 0x1000;

static Kept *find(HANDLE hwnd, int kind, int index, int create)
{
	Kept *k;
	for (k = s_kept; k; k = k->next)
		if (k->hwnd == hwnd && k->kind == kind && k->index == index)
			return k;
	if (!create)
		return NULL;
	k = calloc(1, sizeof(Kept));
	k->hwnd = hwnd; k->kind = kind; k->index = index;
	k->next = s_kept; s_kept = k;
	return k;
}

static void drop(HANDLE hwnd, int kind, int index)
{
	Kept **p;
	for (p = &s_kept; *p; p = &(*p)->next)
		if ((*p)->hwnd == hwnd && (*p)->kind == kind && (*p)->index == index) {
			Kept *k = *p; *p = k->next; free(k); return;
		}
}

/* Sets a kept value and gives the one it replaces. */
static int32_t swap(HANDLE hwnd, int kind, int index, int32_t value)
{
	pthread_mutex_lock(&s_lock);
	Kept *k = find(hwnd, kind, index, 1);
	int32_t old = k->v[0];
	k->v[0] = value;
	pthread_mutex_unlock(&s_lock);
	return old;
}

static int32_t get(HANDLE hwnd, int kind, int index)
{
	pthread_mutex_lock(&s_lock);
	Kept *k = find(hwnd, kind, index, 0);
	int32_t v = k ? k->v[0] : 0;
	pthread_mutex_unlock(&s_lock);
	return v;
}

/* ------------------------------------------------------------ windows */

int32_t GetWindowLong(HANDLE hwnd, int32_t index) { return get(hwnd, K_LONG, index); }
int32_t SetWindowLong(HANDLE hwnd, int32_t index, int32_t value) { return swap(hwnd, K_LONG, index, value); }
int32_t SetClassLong(HANDLE hwnd, int32_t index, int32_t value) { return swap(hwnd, K_CLASS, index, value); }

/* Gives nonzero when the window was disabled before. */
int32_t EnableWindow(HANDLE hwnd, int32_t enable) { return swap(hwnd, K_DISABLED, 0, !enable); }
int32_t IsWindowEnabled(HANDLE hwnd) { return !get(hwnd, K_DISABLED, 0); }

HANDLE GetForegroundWindow(void) { return s_foreground; }
HANDLE GetActiveWindow(void) { return s_foreground; }
int32_t SetForegroundWindow(HANDLE hwnd) { s_foreground = hwnd; return hwnd != 0; }
HANDLE SetFocus(HANDLE hwnd) { return 0; }
int32_t ReleaseCapture(void) { return 1; }

/* Nothing to wait for that this library can see: a short pause, then the caller polls again. */
BOOL WaitMessage(void) { usleep(10000); return 1; }

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y, width, height; } RECTANGLE;

/* A window's place on the screen, as the X server that Mono's toolkit draws on answers it: under Mono a handle of
 * the process's windows is the X window it draws. The server is asked through libxcb, loaded when first needed,
 * whose calls answer an unknown window with an error rather than ending the process. */
typedef struct { uint32_t sequence; } XcbCookie;
typedef struct { uint8_t type, depth; uint16_t sequence; uint32_t length, root; int16_t x, y; uint16_t width, height; } XcbGeometry;
typedef struct { uint8_t type, sameScreen; uint16_t sequence; uint32_t length, child; int16_t x, y; } XcbPoint;
static void *s_xcb, *(*s_geometryReply)(void *, XcbCookie, void **), *(*s_pointReply)(void *, XcbCookie, void **);
static XcbCookie (*s_geometry)(void *, uint32_t), (*s_translate)(void *, uint32_t, uint32_t, int16_t, int16_t);

BOOL GetWindowRect(HANDLE hwnd, RECT *rc)
{
	XcbGeometry *g = 0;
	XcbPoint *at = 0;
	void *error = 0;
	memset(rc, 0, sizeof *rc);
	pthread_mutex_lock(&s_lock);
	if (!s_xcb) {
		void *lib = dlopen("libxcb.so.1", RTLD_NOW), *(*connect)(const char *, int *);
		if (lib && (connect = dlsym(lib, "xcb_connect")) && (s_xcb = connect(0, 0))
				&& ((int (*)(void *))dlsym(lib, "xcb_connection_has_error"))(s_xcb))
			s_xcb = 0;
		if (s_xcb) {
			s_geometry = dlsym(lib, "xcb_get_geometry");
			s_geometryReply = dlsym(lib, "xcb_get_geometry_reply");
			s_translate = dlsym(lib, "xcb_translate_coordinates");
			s_pointReply = dlsym(lib, "xcb_translate_coordinates_reply");
		}
	}
	if (s_xcb && hwnd > 0 && hwnd <= 0xffffffff
			&& (g = s_geometryReply(s_xcb, s_geometry(s_xcb, (uint32_t)hwnd), &error)))
		at = s_pointReply(s_xcb, s_translate(s_xcb, (uint32_t)hwnd, g->root, 0, 0), &error);
	pthread_mutex_unlock(&s_lock);
	if (at) {
		rc->left = at->x;
		rc->top = at->y;
		rc->right = at->x + g->width;
		rc->bottom = at->y + g->height;
	}
	free(g);
	free(at);
	free(error);
	return at != 0;
}
BOOL GetClientRect(HANDLE hwnd, void *rc) { memset(rc, 0, sizeof(RECT)); return 0; }
int32_t GetClassName(HANDLE hwnd, char *name, int32_t max) { if (max > 0) name[0] = 0; return 0; }
HANDLE GetParent(HANDLE hwnd) { return 0; }
HANDLE GetTopWindow(HANDLE hwnd) { return 0; }
HANDLE GetWindow(HANDLE hwnd, int32_t cmd) { return 0; }
HANDLE FindWindowEx(HANDLE parent, HANDLE after, const char *cls, HANDLE title) { return 0; }

typedef int32_t (*EnumWindowCallback)(HANDLE hwnd, uint32_t lParam);
int32_t EnumWindows(EnumWindowCallback fn, uint32_t lParam) { return 1; }
int32_t EnumChildWindows(HANDLE parent, EnumWindowCallback fn, uint32_t lParam) { return 1; }

HANDLE SendMessage(HANDLE hwnd, int32_t msg, HANDLE wParam, HANDLE lParam) { return 0; }
int32_t DestroyMenu(HANDLE menu) { return menu != 0; }
int32_t SetWindowPos(HANDLE hwnd, int32_t after, int32_t x, int32_t y, int32_t cx, int32_t cy, int32_t flags) { return 0; }
int32_t InvalidateRect(HANDLE hwnd, RECTANGLE *rc, int32_t erase) { return 0; }
int32_t ScrollWindowEx(HANDLE hwnd, int32_t dx, int32_t dy, int32_t scroll, RECTANGLE *clip, int32_t rgn, int32_t update, int32_t flags) { return 0; }

/* No frame is added: the windows this library sees have no borders of their own. */
int32_t AdjustWindowRectEx(RECTANGLE *rc, int32_t style, int32_t menu, int32_t exStyle) { return 1; }

/* A batch of moves: the handle goes through each call, and there is nothing to apply at the end. */
HANDLE BeginDeferWindowPos(int32_t n) { return ++s_nextHandle; }
HANDLE DeferWindowPos(HANDLE info, HANDLE hwnd, int32_t after, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t flags) { return info; }
int32_t EndDeferWindowPos(HANDLE info) { return info != 0; }

typedef struct { HANDLE hdc; int32_t erase; RECTANGLE paint; int32_t restore, incUpdate; uint8_t reserved[32]; } PAINTSTRUCT;
HANDLE BeginPaint(HANDLE hwnd, PAINTSTRUCT *ps) { memset(ps, 0, sizeof *ps); return 0; }
int32_t EndPaint(HANDLE hwnd, PAINTSTRUCT *ps) { return 1; }

/* ------------------------------------------------------------ scroll bars (v: min, max, page, pos, track) */

enum { SIF_RANGE = 1, SIF_PAGE = 2, SIF_POS = 4, SIF_TRACKPOS = 16 };
typedef struct { int32_t cbSize, fMask, nMin, nMax, nPage, nPos, nTrackPos; } SCROLLINFO;

int32_t GetScrollInfo(HANDLE hwnd, int32_t bar, SCROLLINFO *si)
{
	pthread_mutex_lock(&s_lock);
	Kept *k = find(hwnd, K_SCROLL, bar, 1);
	if (si->fMask & SIF_RANGE) { si->nMin = k->v[0]; si->nMax = k->v[1]; }
	if (si->fMask & SIF_PAGE) si->nPage = k->v[2];
	if (si->fMask & SIF_POS) si->nPos = k->v[3];
	if (si->fMask & SIF_TRACKPOS) si->nTrackPos = k->v[3];
	pthread_mutex_unlock(&s_lock);
	return 1;
}

int32_t GetScrollRange(HANDLE hwnd, int32_t bar, int32_t *min, int32_t *max)
{
	pthread_mutex_lock(&s_lock);
	Kept *k = find(hwnd, K_SCROLL, bar, 1);
	*min = k->v[0]; *max = k->v[1];
	pthread_mutex_unlock(&s_lock);
	return 1;
}

int32_t SetScrollRange(HANDLE hwnd, int32_t bar, int32_t min, int32_t max, int32_t redraw)
{
	pthread_mutex_lock(&s_lock);
	Kept *k = find(hwnd, K_SCROLL, bar, 1);
	k->v[0] = min; k->v[1] = max;
	if (k->v[3] < min) k->v[3] = min;
	if (k->v[3] > max) k->v[3] = max;
	pthread_mutex_unlock(&s_lock);
	return 1;
}

int32_t GetScrollPos(HANDLE hwnd, int32_t bar)
{
	pthread_mutex_lock(&s_lock);
	int32_t pos = find(hwnd, K_SCROLL, bar, 1)->v[3];
	pthread_mutex_unlock(&s_lock);
	return pos;
}

/* Gives the former position; the new one is held within the range. */
int32_t SetScrollPos(HANDLE hwnd, int32_t bar, int32_t pos, int32_t redraw)
{
	pthread_mutex_lock(&s_lock);
	Kept *k = find(hwnd, K_SCROLL, bar, 1);
	int32_t old = k->v[3];
	k->v[3] = pos < k->v[0] ? k->v[0] : pos > k->v[1] ? k->v[1] : pos;
	pthread_mutex_unlock(&s_lock);
	return old;
}

/* ------------------------------------------------------------ system settings */

/* SPI_GETNONCLIENTMETRICS fills the usual metrics after the caller's size: border 1, scroll bars
 * 17 wide and 17 high, caption 23 by 23. */
int32_t SystemParametersInfoW(int32_t action, int32_t param, int32_t *pv, int32_t winIni)
{
	if (action != 0x29 || !pv)
		return 0;
	pv[1] = 1; pv[2] = 17; pv[3] = 17; pv[4] = 23; pv[5] = 23;
	return 1;
}

int32_t DwmSetWindowAttribute(HANDLE hwnd, int32_t attr, int32_t *value, int32_t size) { return 0; }

/* ------------------------------------------------------------ hooks */

typedef HANDLE (*HookProc)(int32_t code, HANDLE wParam, HANDLE lParam);

HANDLE SetWindowsHookEx(int32_t type, HookProc fn, HANDLE module, int32_t thread)
{
	HANDLE h = ++s_nextHandle;
	pthread_mutex_lock(&s_lock);
	Kept *k = find(h, K_HOOK, 0, 1);
	k->v[0] = type; k->p = (void *)fn;
	pthread_mutex_unlock(&s_lock);
	return h;
}

/* A message to the hooks of a type, as the system hands it to them first: the hook set last first. */
static void CallHooks(int32_t type, HANDLE wParam, HANDLE lParam)
{
	HookProc hooks[16];
	int n = 0, i;
	Kept *k;
	pthread_mutex_lock(&s_lock);
	for (k = s_kept; k && n < 16; k = k->next)
		if (k->kind == K_HOOK && k->v[0] == type)
			hooks[n++] = (HookProc)k->p;
	pthread_mutex_unlock(&s_lock);
	for (i = 0; i < n; i++)
		hooks[i](0 /* HC_ACTION */, wParam, lParam);
}

/* No Windows function: the mouse belongs to Mono's toolkit, so the window that gets a mouse message tells it here
 * (the point on the screen), and it goes to the mouse hooks (WH_MOUSE). */
void MouseMessage(HANDLE hwnd, int32_t message, int32_t x, int32_t y)
{
	struct { int32_t x, y; HANDLE hwnd; int32_t hitTest; HANDLE extraInfo; } info = { x, y, hwnd, 1 /* HTCLIENT */, 0 };
	CallHooks(7 /* WH_MOUSE */, message, (HANDLE)&info);
}

/* No Windows function either: the keyboard too belongs to Mono's toolkit, so a key that the thread gets (its virtual
 * key, going down or up) is told here and goes to the keyboard hooks (WH_KEYBOARD); lParam holds a repeat count of 1
 * and, for a key going up, the previous-state and transition bits. */
void KeyMessage(int32_t key, int32_t up)
{
	CallHooks(2 /* WH_KEYBOARD */, key, up ? (HANDLE)0xC0000001u : 1);
}

int32_t UnhookWindowsHookEx(HANDLE hook)
{
	pthread_mutex_lock(&s_lock);
	int32_t known = find(hook, K_HOOK, 0, 0) != NULL;
	drop(hook, K_HOOK, 0);
	pthread_mutex_unlock(&s_lock);
	return known;
}

HANDLE CallNextHookEx(HANDLE hook, int32_t code, HANDLE wParam, HANDLE lParam) { return 0; }

/* ------------------------------------------------------------ kernel32 */

/* No native module of the host is loaded in this process. */
HANDLE GetModuleHandle(const void *name) { return 0; }
HANDLE GetProcAddress(HANDLE module, const char *name) { return 0; }

/* ------------------------------------------------------------ shell32 */

/* The user's known folders under the home folder (made when missing, as a desktop has them), as UTF-16
 * text the caller frees. The project declares this function with PreserveSig = false and a string result;
 * Mono ignores PreserveSig for a platform call and takes the string as the function's own return value, with
 * no out parameter, so that is how it is given here; an unknown folder gives no string. */
uint16_t *SHGetKnownFolderPath(const uint32_t *id, uint32_t flags, HANDLE token)
{
	static const struct { uint32_t id; const char *name; } known[] = {
		{ 0xFDD39AD0, "Documents" }, { 0x374DE290, "Downloads" }, { 0x4BD8D571, "Music" },
		{ 0x33E28130, "Pictures" }, { 0x4C5C32FF, "Saved Games" } };
	const char *home = getenv("HOME");
	size_t i, j;
	for (i = 0; i < sizeof known / sizeof known[0]; i++)
		if (known[i].id == id[0] && home) {
			char text[4096];
			uint16_t *path;
			snprintf(text, sizeof text, "%s/%s", home, known[i].name);
			mkdir(text, 0755);
			path = malloc((strlen(text) + 1) * 2);
			for (j = 0; j <= strlen(text); j++)
				path[j] = (unsigned char)text[j];
			return path;
		}
	return NULL;
}

/* ------------------------------------------------------------ iphlpapi, ntdll */

/* The owner of a socket: the process one of whose descriptors links to socket:[inode]. */
static uint32_t owner(unsigned long inode)
{
	char want[64], link[64], fd[600];
	DIR *procs = opendir("/proc"), *fds;
	struct dirent *p, *f;
	uint32_t pid = 0;
	snprintf(want, sizeof want, "socket:[%lu]", inode);
	while (procs && !pid && (p = readdir(procs)))
		if (p->d_name[0] >= '0' && p->d_name[0] <= '9') {
			snprintf(fd, sizeof fd, "/proc/%s/fd", p->d_name);
			if (!(fds = opendir(fd)))
				continue;
			while (!pid && (f = readdir(fds))) {
				ssize_t n;
				snprintf(fd, sizeof fd, "/proc/%s/fd/%s", p->d_name, f->d_name);
				n = readlink(fd, link, sizeof link - 1);
				if (n > 0 && (link[n] = 0, strcmp(link, want) == 0))
					pid = (uint32_t)atoi(p->d_name);
			}
			closedir(fds);
		}
	if (procs)
		closedir(procs);
	return pid;
}

/* The IPv4 TCP table with each connection's owning process, read from /proc/net/tcp: a row
 * count, then rows of state, local address and port, remote address and port, and process id.
 * Addresses and ports stay in network byte order. A buffer too small gets the size needed and
 * ERROR_INSUFFICIENT_BUFFER. */
uint32_t GetExtendedTcpTable(uint32_t *table, int32_t *size, BOOL sort, int32_t ipVersion, int32_t tableClass, uint32_t reserved)
{
	static const uint32_t state[] = { 0, 5, 3, 4, 6, 7, 11, 1, 8, 10, 2, 9 };
	uint32_t rows[4096][6], n = 0, i, need;
	char line[512];
	FILE *f = fopen("/proc/net/tcp", "r");
	if (!f)
		return 1;
	fgets(line, sizeof line, f);
	while (n < 4096 && fgets(line, sizeof line, f)) {
		unsigned la, lp, ra, rp, st; unsigned long inode;
		if (sscanf(line, " %*d: %x:%x %x:%x %x %*s %*s %*s %*s %*s %lu", &la, &lp, &ra, &rp, &st, &inode) != 6)
			continue;
		rows[n][0] = st < 12 ? state[st] : 0;
		rows[n][1] = la; rows[n][2] = ((lp & 0xFF) << 8) | (lp >> 8);
		rows[n][3] = ra; rows[n][4] = ((rp & 0xFF) << 8) | (rp >> 8);
		rows[n][5] = owner(inode);
		n++;
	}
	fclose(f);
	need = 4 + n * sizeof rows[0];
	if (!table || (uint32_t)*size < need) {
		*size = (int32_t)need;
		return 122;
	}
	table[0] = n;
	for (i = 0; i < n; i++)
		memcpy(table + 1 + i * 6, rows[i], sizeof rows[0]);
	return 0;
}

/* A process handle belongs to Mono's runtime, not to this library: STATUS_INVALID_HANDLE. */
int32_t NtQueryInformationProcess(HANDLE process, int32_t infoClass, void *info, int32_t length, int32_t *returned)
{
	*returned = 0;
	return (int32_t)0xC0000008;
}
