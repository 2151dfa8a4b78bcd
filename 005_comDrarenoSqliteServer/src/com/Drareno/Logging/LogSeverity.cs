/*
 * Levels written into log lines; ERROR is a second name for Error's value.
 */
namespace com.Drareno.Logging
{
    public enum LogSeverity
    {
        Info,
        Warning,
        Error,
        ERROR = Error
    }
}
