using System;
using System.Windows.Controls;

/// <summary>
/// 系统时间
/// </summary>
public sealed class DateKeyComparer
{
    public DateKeyComparer() { }

    /// <summary>
    /// 日期比较
    /// </summary>
    /// <param name="dateTime"></param>
    /// <param name="datetime"></param>
    /// <returns></returns>
    public static int CompareDateKeys(DateTime dateTime, DateTime datetime)
    {
        // Both values go through a date-only string and are parsed back, so the time of day is
        // dropped before comparing. Parsing uses the current culture, so the pattern must be one
        // that culture can read back.
        return Convert.ToDateTime(dateTime.ToString("yyyy年MM月dd日")).CompareTo(Convert.ToDateTime(datetime.ToString("yyyy年MM月dd日")));
    }

    /// <summary>
    /// 日期时间比较（精确到分钟）
    /// </summary>
    /// <param name="dateTime"></param>
    /// <param name="datetime"></param>
    /// <returns></returns>
    public static int CompareTimeKeys(DateTime dateTime, DateTime datetime)
    {
        // Seconds and fractions are cut off, so 10:05:01 and 10:05:59 on the same day compare as
        // 0.
        return Convert.ToDateTime(dateTime.ToString("yyyy-MM-dd HH:mm")).CompareTo(Convert.ToDateTime(datetime.ToString("yyyy-MM-dd HH:mm")));
    }

    /// <summary>
    /// 时间比较
    /// </summary>
    /// <param name="dateTime"></param>
    /// <param name="datetime"></param>
    /// <returns></returns>
    public static int CompareSecondKeys(DateTime dateTime, DateTime datetime)
    {
        // Only the time of day is kept, and the parsed value takes today's date, so values on
        // different days are compared by clock time alone.
        return Convert.ToDateTime(dateTime.ToString("HH:mm:ss")).CompareTo(Convert.ToDateTime(datetime.ToString("HH:mm:ss")));
    }

    /// <summary>
    /// 输出 2009年11月09日 格式日期
    /// </summary>
    /// <param name="datetime"></param>
    /// <returns></returns>
    public static DateTime ToDateKey(DateTime datetime)
    {
        return Convert.ToDateTime(datetime.ToString("yyyy年MM月dd日"));
    }

    /// <summary>
    /// 输出 2009-11-09 23:59 格式时间
    /// </summary>
    /// <param name="datetime"></param>
    /// <returns></returns>
    public static DateTime ToTimeKey(DateTime datetime)
    {
        return Convert.ToDateTime(datetime.ToString("yyyy-MM-dd HH:mm"));
    }

    /// <summary>
    /// 输出 23:59:59 格式时间
    /// </summary>
    /// <param name="datetime"></param>
    /// <param name="other"></param>
    /// <returns></returns>
    public static DateTime ToSecondKey(DateTime datetime, DateTime other)
    {
        // The result is today's date with the given time of day, truncated to whole seconds.
        return Convert.ToDateTime(datetime.ToString("HH:mm:ss"));
    }
}//End class
