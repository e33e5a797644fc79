/*
 * Stand-in for the two Windows calls that NativeWin32 imports, for X11 under Mono:
 * gdi32's GetDeviceCaps (LOGPIXELSX/LOGPIXELSY answer the X screen's DPI) and user32's
 * mouse_event (MOUSEEVENTF_LEFTDOWN/LEFTUP press and release button 1 where the pointer is,
 * through XTest). App.config's dllmap lines send "user32.dll" and "gdi32.dll" here.
 */
#include <X11/Xlib.h>
#include <X11/extensions/XTest.h>

#define LOGPIXELSX 88
#define LOGPIXELSY 90
#define MOUSEEVENTF_LEFTDOWN 0x0002
#define MOUSEEVENTF_LEFTUP 0x0004

static Display *display;

static Display *open_display(void) {
    if (display == NULL) {
        display = XOpenDisplay(NULL);
    }
    return display;
}

int GetDeviceCaps(void *hdc, int index) {
    Display *d = open_display();
    int screen;
    if (d == NULL) {
        return 0;
    }
    screen = DefaultScreen(d);
    if (index == LOGPIXELSX) {
        return (int)(DisplayWidth(d, screen) * 25.4 / DisplayWidthMM(d, screen) + 0.5);
    }
    if (index == LOGPIXELSY) {
        return (int)(DisplayHeight(d, screen) * 25.4 / DisplayHeightMM(d, screen) + 0.5);
    }
    return 0;
}

void mouse_event(unsigned int flags, long long dx, long long dy, long long data, long long extra) {
    Display *d = open_display();
    if (d == NULL) {
        return;
    }
    if (flags & MOUSEEVENTF_LEFTDOWN) {
        XTestFakeButtonEvent(d, 1, True, 0);
    }
    if (flags & MOUSEEVENTF_LEFTUP) {
        XTestFakeButtonEvent(d, 1, False, 0);
    }
    XSync(d, False);
}
