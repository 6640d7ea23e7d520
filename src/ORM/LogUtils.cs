/*
 * Appends one line per call to a per-day file under the logs folder of the current working
 * directory. Each public method fixes a level and hands off to Write with an empty prefix. The
 * exception overload first flattens the exception chain with GetDetailException. Write creates the
 * folder on demand and holds one lock around every append.
 */
using System;
using System.IO;
using System.Text;

namespace Brivivia.CSPAdapter.ORM
{
    /// <summary>
    /// 日志（写入工作目录下 logs\yyyyMMdd.log）
    /// </summary>
    public static class LogUtils
    {
        /// <summary>
        /// Serialises appends from threads in this process only; it does not cover other processes
        /// writing the same file.
        /// </summary>
        private static readonly object Locker = new object();

        public static void Info(string msg)
        {
            Write(string.Empty, "INFO", msg);
        }

        public static void Debug(string msg)
        {
            Write(string.Empty, "DEBUG", msg);
        }

        public static void Error(string msg)
        {
            Write(string.Empty, "ERROR", msg);
        }

        public static void Error(string msg, Exception ex)
        {
            Write(string.Empty, "ERROR", msg + Environment.NewLine + GetDetailException(ex));
        }

        /// <summary>
        /// 取异常及其内部异常的信息和堆栈
        /// </summary>
        public static string GetDetailException(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            // The walk goes outermost first, so an exception with one inner exception yields two
            // entries, each a type-and-message line followed by its stack trace.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                sb.AppendLine(e.GetType().FullName + ": " + e.Message);
                sb.AppendLine(e.StackTrace);
            }
            return sb.ToString();
        }

        internal static void Write(string prefix, string level, string msg)
        {
            // Read once, so the file name and the line stamp agree even for a write at the day
            // boundary.
            DateTime now = DateTime.Now;
            string dir = Path.Combine(Environment.CurrentDirectory, "logs");
            lock (Locker)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, prefix + now.ToString("yyyyMMdd") + ".log"),
                    now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + msg + Environment.NewLine, Encoding.UTF8);
            }
        }
    }
}
