/*
 * Wraps the WinINet InternetGetConnectedState call to report whether Windows considers the machine
 * connected, passing zero for both arguments.
 */
using System.Runtime.InteropServices;

namespace MovieMaker.Common.Utls
{
    public class InternetUtil
    {
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(int Description, int ReservedValue);

        public static bool IsConnectInternet() {
            return InternetGetConnectedState(0, 0);

        }
    }
}
