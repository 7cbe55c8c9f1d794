using System;

namespace MovieMaker.LogFactory.ITF
{
    /// <summary>
    /// Logger that the library's callers hand in; the library writes through it and holds none of its own.
    /// </summary>
    public interface ILog
    {
        void Log(LogType type, string message, Exception ex);
    }
}
