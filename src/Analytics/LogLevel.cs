/*
 * Logging verbosity levels from None at zero up to All at three.
 */
namespace Analytics
{
    public enum LogLevel
    {
        None = 0,
        CriticalOnly = 1,
        Debug = 2,
        All = 3
    }
}
