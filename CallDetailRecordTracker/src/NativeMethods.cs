/*
 * The user32 calls and constants that MainWindow uses to change its window style and to read the
 * window messages it hooks.
 */
using System;
using System.Runtime.InteropServices;

namespace CallDetailRecordTracker
{
    internal static class NativeMethods
    {
        /// <summary>
        /// GWL_STYLE is the index at which GetWindowLongPtr and SetWindowLongPtr read and write the
        /// window style; WS_MAXIMIZEBOX is the style bit of the maximize button.
        /// </summary>
        public const int GWL_STYLE = -16;
        public const int WS_MAXIMIZEBOX = 0x10000;
        /// <summary>
        /// SC_CLOSE is the WM_SYSCOMMAND command value for closing the window.
        /// </summary>
        public const int SC_CLOSE = 0xF060;

        public enum WindowsMessage
        {
            WM_QUERYENDSESSION = 0x0011,
            WM_ENDSESSION = 0x0016,
            WM_SYSCOMMAND = 0x0112
        }

        public static IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex)
        {
            // user32 exports GetWindowLongPtr only in 64-bit processes; a 32-bit process calls
            // GetWindowLong and widens its int result to IntPtr.
            return IntPtr.Size == 8 ? GetWindowLongPtr64(hWnd, nIndex) : new IntPtr(GetWindowLong32(hWnd, nIndex));
        }

        public static IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, int dwNewLong)
        {
            // The new value is an int on both paths, which holds the style bits.
            return IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, nIndex, new IntPtr(dwNewLong)) : new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong));
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
    }
}
