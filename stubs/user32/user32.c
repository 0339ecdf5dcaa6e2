/*
 * Stands in for Windows' user32.dll: just the input entry points that InputManager
 * (Bespoke.MultiTouch.Framework) calls - SetCursorPos, mouse_event and keybd_event - done on
 * the X display named by $DISPLAY through the XTest extension. Mono maps "user32.dll" to this
 * library with the dllmap in Bespoke.MultiTouch.Framework.dll.config.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>

/* Win32 types and constants of the calls below (winuser.h). */
typedef int BOOL;
typedef uint8_t BYTE;
typedef uint32_t DWORD;
typedef uintptr_t ULONG_PTR;

#define MOUSEEVENTF_LEFTDOWN  0x0002
#define MOUSEEVENTF_LEFTUP    0x0004
#define MOUSEEVENTF_RIGHTDOWN 0x0008
#define MOUSEEVENTF_RIGHTUP   0x0010
#define MOUSEEVENTF_WHEEL     0x0800
#define WHEEL_DELTA           120
#define KEYEVENTF_KEYUP       0x0002
#define VK_TAB                0x09
#define VK_SHIFT              0x10
#define VK_MENU               0x12

/* X pointer buttons: 1 left, 3 right, 4 wheel forward (up), 5 wheel back (down). */
#define X_BUTTON_LEFT   1
#define X_BUTTON_RIGHT  3
#define X_BUTTON_UP     4
#define X_BUTTON_DOWN   5

static pthread_mutex_t sLock = PTHREAD_MUTEX_INITIALIZER;
static Display *sDisplay;
static int sDisplayFailed;
/* Wheel movement below one WHEEL_DELTA notch is kept until it adds up to a whole notch. */
static int sWheelRemainder;

/* Opens the display once; callers hold sLock. Returns NULL (and says so once) without one. */
static Display *GetDisplay(void)
{
    int eventBase, errorBase, major, minor;

    if (sDisplay == NULL && !sDisplayFailed)
    {
        sDisplay = XOpenDisplay(NULL);
        if (sDisplay == NULL || !XTestQueryExtension(sDisplay, &eventBase, &errorBase, &major, &minor))
        {
            fprintf(stderr, "user32 (XTest): no X display with the XTest extension; input calls do nothing\n");
            if (sDisplay != NULL)
            {
                XCloseDisplay(sDisplay);
                sDisplay = NULL;
            }
            sDisplayFailed = 1;
        }
    }
    return sDisplay;
}

static void Button(Display *display, unsigned int button, Bool isPress)
{
    XTestFakeButtonEvent(display, button, isPress, CurrentTime);
}

/* Moves the pointer to screen pixel (x, y); X clips it to the screen as Windows does. */
BOOL SetCursorPos(int x, int y)
{
    Display *display;
    BOOL result = 0;

    pthread_mutex_lock(&sLock);
    display = GetDisplay();
    if (display != NULL)
    {
        XTestFakeMotionEvent(display, DefaultScreen(display), x, y, CurrentTime);
        XFlush(display);
        result = 1;
    }
    pthread_mutex_unlock(&sLock);
    return result;
}

/* Button presses and releases (left, right) and the wheel; dwData is a signed wheel amount in
 * WHEEL_DELTA units, positive forward. dx, dy and other flags are not used by InputManager. */
void mouse_event(DWORD dwFlags, DWORD dx, DWORD dy, DWORD dwData, ULONG_PTR dwExtraInfo)
{
    Display *display;
    int notches;

    pthread_mutex_lock(&sLock);
    display = GetDisplay();
    if (display != NULL)
    {
        /* Downs go before ups, so one call carrying both flags gives a click. */
        if (dwFlags & MOUSEEVENTF_LEFTDOWN)
            Button(display, X_BUTTON_LEFT, True);
        if (dwFlags & MOUSEEVENTF_RIGHTDOWN)
            Button(display, X_BUTTON_RIGHT, True);
        if (dwFlags & MOUSEEVENTF_LEFTUP)
            Button(display, X_BUTTON_LEFT, False);
        if (dwFlags & MOUSEEVENTF_RIGHTUP)
            Button(display, X_BUTTON_RIGHT, False);
        if (dwFlags & MOUSEEVENTF_WHEEL)
        {
            sWheelRemainder += (int32_t)dwData;
            notches = sWheelRemainder / WHEEL_DELTA;
            sWheelRemainder -= notches * WHEEL_DELTA;
            for (; notches > 0; notches--)
            {
                Button(display, X_BUTTON_UP, True);
                Button(display, X_BUTTON_UP, False);
            }
            for (; notches < 0; notches++)
            {
                Button(display, X_BUTTON_DOWN, True);
                Button(display, X_BUTTON_DOWN, False);
            }
        }
        XFlush(display);
    }
    pthread_mutex_unlock(&sLock);
}

/* Presses or (with KEYEVENTF_KEYUP) releases the key of a virtual-key code; the scan code is
 * not used. Only the keys InputManager sends are known: Tab, Shift and Alt (VK_MENU). */
void keybd_event(BYTE bVk, BYTE bScan, DWORD dwFlags, ULONG_PTR dwExtraInfo)
{
    Display *display;
    KeySym keySym;
    KeyCode keyCode;

    switch (bVk)
    {
        case VK_TAB:
            keySym = XK_Tab;
            break;
        case VK_SHIFT:
            keySym = XK_Shift_L;
            break;
        case VK_MENU:
            keySym = XK_Alt_L;
            break;
        default:
            return;
    }

    pthread_mutex_lock(&sLock);
    display = GetDisplay();
    if (display != NULL)
    {
        keyCode = XKeysymToKeycode(display, keySym);
        if (keyCode != 0)
        {
            XTestFakeKeyEvent(display, keyCode, (dwFlags & KEYEVENTF_KEYUP) ? False : True, CurrentTime);
            XFlush(display);
        }
    }
    pthread_mutex_unlock(&sLock);
}
