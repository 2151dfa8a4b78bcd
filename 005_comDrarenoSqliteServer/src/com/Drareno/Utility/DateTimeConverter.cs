using System;

namespace com.Drareno.Utility
{
    /// <summary>
    /// The database keeps times in UTC ("Greenwish" time); the program shows local time. The UTC
    /// value goes out unmarked (DateTimeKind.Unspecified), so it is stored and read back as written.
    /// </summary>
    public static class DateTimeConverter
    {
        public static DateTime LocalTime2GreenwishTime(DateTime localTime)
        {
            return DateTime.SpecifyKind(DateTime.SpecifyKind(localTime, DateTimeKind.Local).ToUniversalTime(), DateTimeKind.Unspecified);
        }

        public static DateTime GreenwishTime2LocalTime(DateTime greenwishTime)
        {
            return DateTime.SpecifyKind(greenwishTime, DateTimeKind.Utc).ToLocalTime();
        }
    }
}
