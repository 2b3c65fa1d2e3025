/*
 * Changes a WPF window's native frame through user32. Each method takes the HWND from
 * WindowInteropHelper, reads the current style, changes one bit and writes the style back. The
 * handle is zero until the window's source exists, so the methods only work once that source has
 * been created.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Common
{
    /// <summary>Window-frame changes for the controller's dialogs (call from OnSourceInitialized).</summary>
    public static class WindowFormHelper
    {
        private const int GWL_STYLE = -16, GWL_EXSTYLE = -20;
        private const int WS_MINIMIZEBOX = 0x20000, WS_EX_DLGMODALFRAME = 0x0001;
        private const int SWP_NOSIZE = 0x1, SWP_NOMOVE = 0x2, SWP_NOZORDER = 0x4, SWP_FRAMECHANGED = 0x20;
        private const uint WM_SETICON = 0x80;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, int flags);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Takes the minimize button off the window's title bar.</summary>
        public static void DisableMinimize(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            // The AND with the complement clears only the minimize bit and keeps every other style
            // bit.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_MINIMIZEBOX);
        }

        /// <summary>Takes the icon off the window's title bar.</summary>
        public static void RemoveIcon(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_DLGMODALFRAME);
            // Sending WM_SETICON with 0 and then with 1 clears the small icon and then the big
            // icon.
            SendMessage(hwnd, WM_SETICON, new IntPtr(0), IntPtr.Zero);
            SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);
            // SWP_FRAMECHANGED makes the new frame take effect. The other flags keep the window's
            // position, size and z-order, so the zero arguments are ignored.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
        }
    }
}
