/*
 * The line and its time stamp are built on the caller's thread, so it carries the call time. The
 * lock keeps concurrent writes whole, though their order is not fixed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using com.Drareno.Utility;

namespace com.Drareno.Logging
{
    /// <summary>
    /// Appends a line to Log.txt under AppFilePath.DBPath on a background task.
    /// </summary>
    public static class TxtLog
    {
        private static readonly object locker = new object();

        public static void AsynLog(LogSeverity severity, string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, severity, message, Environment.NewLine);
            Task.Run(() =>
            {
                lock (locker)
                {
                    Directory.CreateDirectory(AppFilePath.DBPath);
                    // DBPath is joined with no separator, so it must end with one.
                    File.AppendAllText(AppFilePath.DBPath + "Log.txt", line);
                }
            });
        }
    }
}
