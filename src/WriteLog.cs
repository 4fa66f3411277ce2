/*
 * Appends timestamped lines to one log file, one thread at a time.
 */
using System;
using System.IO;

namespace DevOpt
{
    public class WriteLog
    {
        /// <summary>
        /// Kept beside the application's base directory.
        /// </summary>
        private static string _file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DevOpt.log");
        private static object _lck = new object();

        public static void WriteMessage(string msg)
        {
            lock (_lck)
            {
                File.AppendAllText(_file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + msg + Environment.NewLine);
            }
        }

        public static void WriteError(string msg, Exception ex)
        {
            // The exception's full ToString output follows the message.
            WriteMessage(msg + "：" + ex);
        }
    }
}
