/*
 * Appends time-stamped lines to a per-module, per-day log file under the LogPath folder beneath
 * the application's base directory, creating that folder when it is absent.
 */
using System;
using System.Configuration;
using System.IO;

namespace FT
{
    public static class LogWriter
    {
        private static readonly object logLock = new object();

        // Appends one time-stamped line to the day's log file of the module, in the LogPath folder.
        public static void WriteLog(string page, string method, string message, string module)
        {
            string logFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LogPath"]);
            // The time is read once, so the file's date and the line's stamp always agree, even
            // across midnight.
            DateTime now = DateTime.Now;
            Directory.CreateDirectory(logFolder);
            // One static lock keeps concurrent requests in this process from interleaving their
            // appends.
            lock (logLock)
            {
                File.AppendAllText(Path.Combine(logFolder, module + "_" + now.ToString("yyyyMMdd") + ".log"),
                    now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " | " + page + " | " + method + " | " + message + Environment.NewLine);
            }
        }
    }
}
