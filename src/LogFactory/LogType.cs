namespace MovieMaker.LogFactory
{
    /// <summary>
    /// Level of a log entry.
    /// </summary>
    public enum LogType
    {
        Info,
        Warn,
        Error
    }
}
