/*
 * A process-wide flag telling whether an export is running, readable and settable from anywhere.
 */
namespace MovieMaker.Common
{

    public static class SystemState
    {
        public static bool IsExporting { get; set; }
    }
}
