/*
 * Declares P/Invoke entry points into the Windows libraries user32, comdlg32, Shlwapi and gdi32,
 * called as ordinary static methods.
 */
using System.Runtime.InteropServices;

namespace MovieMaker.Common.Utls
{
    public static class UnsafeMethodNative
    {
        [DllImport("user32.dll")]
        public static extern bool EnableWindow(System.IntPtr hWnd, bool bEnable);

        /// <summary>
        /// Returns the error code of the last common dialog failure, or zero if there was none.
        /// </summary>
        [DllImport("comdlg32.dll", SetLastError = true)]
        public static extern int CommDlgExtendedError();

        /// <summary>
        /// Compares digit runs as numbers, so "2" sorts before "10". The result is negative, zero
        /// or positive.
        /// </summary>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);

        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(System.IntPtr hWnd, bool fAltTab);

        /// <summary>
        /// Frees a GDI object, such as the bitmap handle that Bitmap.GetHbitmap hands out.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(System.IntPtr hObject);

    }
}
