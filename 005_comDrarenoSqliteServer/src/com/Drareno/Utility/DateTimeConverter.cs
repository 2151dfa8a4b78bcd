using System;

namespace com.Drareno.Utility
{
    /// <summary>
    /// The database keeps times in UTC ("Greenwish" time); the program shows local time.
    /// </summary>
    public static class DateTimeConverter
    {
        public static DateTime LocalTime2GreenwishTime(DateTime localTime)
        {
            return DateTime.SpecifyKind(localTime, DateTimeKind.Local).ToUniversalTime();
        }

        public static DateTime GreenwishTime2LocalTime(DateTime greenwishTime)
        {
            return DateTime.SpecifyKind(greenwishTime, DateTimeKind.Utc).ToLocalTime();
        }
    }
}
