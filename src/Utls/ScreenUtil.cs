/*
 * Reads the screen's horizontal and vertical DPI from a Graphics for the desktop window handle,
 * disposing it once both values are copied out.
 */
using System;
using System.Drawing;

namespace MovieMaker.Common.Utls
{
    public static class ScreenUtil
    {
        /// <summary>
        /// 获取屏幕DPI
        /// </summary>
        public static void GetSystemDPI(out double dpiX, out double dpiY)
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                dpiX = graphics.DpiX;
                dpiY = graphics.DpiY;
            }
        }
    }
}
