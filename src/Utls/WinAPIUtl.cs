/*
 * Declares user32 entry points for finding windows, sending a string message and reading window
 * text, plus a helper that locates a parent's child window by position. FindWindowByIndex calls
 * FindWindowEx repeatedly, each call resuming after the child found last, and counts hits until
 * the requested position is reached.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MovieMaker.Common.Utls
{
    public static class WinAPIUtl
    {
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "FindWindowEx", SetLastError = true)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, string lParam);

        [DllImport("user32", EntryPoint = "GetWindowText")]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        public static IntPtr FindWindowByIndex(IntPtr hwndParent, int index)
        {
            // Index 0 means the parent window itself, not its first child.
            if (index == 0)
            {
                return hwndParent;
            }

            int childIndex = 0;
            IntPtr hWndChildAfter = IntPtr.Zero;
            // Example for index 2: the first call returns child A (count 1), the second returns
            // child B (count 2), and B is returned. With fewer children FindWindowEx yields
            // IntPtr.Zero, which is returned; a negative index returns the first child.
            do
            {
                hWndChildAfter = WinAPIUtl.FindWindowEx(hwndParent, hWndChildAfter, null, null);
                if (hWndChildAfter != IntPtr.Zero)
                {
                    childIndex += 1;
                }
            } while (childIndex < index && hWndChildAfter != IntPtr.Zero);
            return hWndChildAfter;
        }
    }
}
