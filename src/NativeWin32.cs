using System;
using System.Runtime.InteropServices;

namespace WebEcs {
    /// <summary>
    /// The Windows calls that WebViewer makes to read the display's DPI and to press the
    /// portal's buttons with real mouse clicks.
    /// </summary>
    public class NativeWin32 {
        public const int LOGPIXELSX = 88;
        public const int LOGPIXELSY = 90;

        public const int MOUSEEVENTF_LEFTDOWN = 0x0002;
        public const int MOUSEEVENTF_LEFTUP = 0x0004;

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        public static extern void mouse_event(uint dwFlags, long dx, long dy, long dwData, long dwExtraInfo);
    }
}
