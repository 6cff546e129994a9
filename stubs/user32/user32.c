/* Stand-in for Windows' User32.dll over Xlib, so that ObleMex runs under Mono on Linux; only the
   functions that ObleMex calls. The top-level windows are the root window's children. WM_COPYDATA
   is handed over as a file in the temp folder, named after the display and the target window's
   title, which the receiving program (stubs/Companion) reads, handles and deletes. */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define WM_COPYDATA 0x4A

typedef struct { intptr_t dwData; int cbData; char *lpData; } COPYDATASTRUCT;
typedef int (*EnumWindowsProc)(intptr_t hWnd, intptr_t lParam);

static Display *dpy;

static int ignore_error(Display *d, XErrorEvent *e) { return 0; }

static Display *display(void)
{
	if (!dpy) {
		dpy = XOpenDisplay(NULL);
		/* a window may be gone by the time it is asked about */
		XSetErrorHandler(ignore_error);
	}
	return dpy;
}

/* The window's title in UTF-8, or NULL; free it with XFree. */
static char *title(Window w)
{
	Atom type; int format; unsigned long n, after; unsigned char *s = NULL;
	XGetWindowProperty(display(), w, XInternAtom(display(), "_NET_WM_NAME", False), 0, 4096, False,
		AnyPropertyType, &type, &format, &n, &after, &s);
	if (!s) XFetchName(dpy, w, (char **)&s);
	return (char *)s;
}

/* Writes the UTF-16 of a UTF-8 string into out, at most max units, and returns how many it has. */
static int utf16(const unsigned char *s, unsigned short *out, int max)
{
	int n = 0;
#define PUT(u) do { if (n < max) out[n] = (u); n++; } while (0)
	while (*s) {
		unsigned c = *s++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more) c &= 0x3F >> more;
		while (more-- && (*s & 0xC0) == 0x80) c = c << 6 | (*s++ & 0x3F);
		if (c > 0xFFFF) { PUT(0xD7C0 + (c >> 10)); PUT(0xDC00 | (c & 0x3FF)); }
		else PUT(c);
	}
	return n;
}

int GetWindowTextLength(intptr_t hWnd)
{
	char *s = title(hWnd);
	int n = s ? utf16((unsigned char *)s, NULL, 0) : 0;
	if (s) XFree(s);
	return n;
}

int GetWindowText(intptr_t hWnd, unsigned short *text, int maxCount)
{
	char *s = title(hWnd);
	int n = 0;
	if (s) {
		n = utf16((unsigned char *)s, text, maxCount - 1);
		if (n > maxCount - 1) n = maxCount - 1;
		XFree(s);
	}
	text[n] = 0;
	return n;
}

int IsWindowVisible(intptr_t hWnd)
{
	XWindowAttributes a;
	return XGetWindowAttributes(display(), hWnd, &a) && a.map_state == IsViewable;
}

/* Top window first; stops when the callback returns false, and then returns false. */
int EnumWindows(EnumWindowsProc proc, intptr_t lParam)
{
	Window root, parent, *kids = NULL;
	unsigned int n;
	int go = 1;
	if (!XQueryTree(display(), DefaultRootWindow(display()), &root, &parent, &kids, &n)) return 1;
	while (go && n > 0) go = proc(kids[--n], lParam);
	if (kids) XFree(kids);
	return go;
}

struct find { const char *className, *windowName; Window found; };

static int match(intptr_t hWnd, intptr_t lParam)
{
	struct find *f = (struct find *)lParam;
	XClassHint hint = { NULL, NULL };
	char *s = title(hWnd);
	int same = s && (!f->windowName || strcmp(s, f->windowName) == 0);
	if (s) XFree(s);
	if (same && f->className) {
		XGetClassHint(dpy, hWnd, &hint);
		same = (hint.res_name && strcmp(hint.res_name, f->className) == 0)
			|| (hint.res_class && strcmp(hint.res_class, f->className) == 0);
		if (hint.res_name) XFree(hint.res_name);
		if (hint.res_class) XFree(hint.res_class);
	}
	if (same) f->found = hWnd;
	return !same;
}

int FindWindow(const char *lpClassName, const char *lpWindowName)
{
	struct find f = { lpClassName, lpWindowName, 0 };
	EnumWindows(match, (intptr_t)&f);
	return (int)f.found;
}

int SetForegroundWindow(int hWnd)
{
	XWindowAttributes a;
	if (!XGetWindowAttributes(display(), hWnd, &a)) return 0;
	XRaiseWindow(dpy, hWnd);
	XSetInputFocus(dpy, hWnd, RevertToParent, CurrentTime);
	XSync(dpy, False);
	return 1;
}

int ShowWindow(int hWnd, int nCmdShow)
{
	XMapRaised(display(), hWnd);
	XSync(dpy, False);
	return 1;
}

/* Returns once the receiver has taken and handled the data, or 0 after 5 seconds. */
int SendMessage(int hWnd, int Msg, int wParam, COPYDATASTRUCT *lParam)
{
	char path[4096], part[4100];
	char *s;
	FILE *f;
	int i;
	if (Msg != WM_COPYDATA || !(s = title(hWnd))) return 0;
	snprintf(path, sizeof path, "%s/user32-%s-%s.msg", getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp",
		DisplayString(dpy), s);
	XFree(s);
	snprintf(part, sizeof part, "%s.new", path);
	if (!(f = fopen(part, "wb"))) return 0;
	fwrite(lParam->lpData, 1, lParam->cbData - 1, f);
	fclose(f);
	rename(part, path);
	for (i = 0; i < 50 && access(path, F_OK) == 0; i++) usleep(100000);
	/* withdrawn when not taken, so that it is not read later */
	return unlink(path) != 0;
}
