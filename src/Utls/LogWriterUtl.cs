/*
 * Writes a line to the console; because of Conditional, calls to ConsoleWriteLog are compiled only
 * when the calling code defines the Test symbol.
 */
using System.Diagnostics;

namespace MovieMaker.Common.Utls
{
    public static class LogWriterUtl
    {
        
        [Conditional("Test")]
        public static void ConsoleWriteLog(string logContent) {
            System.Console.WriteLine(logContent);
        }
    }
}
