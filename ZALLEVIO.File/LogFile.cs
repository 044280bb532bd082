/*
 * Error log shared by both parts: FileTool and DataConvert report the exceptions they catch here.
 * Each call appends one line, the time and the exception's text, to the day's file in the folder
 * Log under the application's base directory, and creates that folder when it is missing.
 */
using System;
using System.IO;

namespace ZALLEVIO
{
    /// <summary>
    /// 日志文件类
    /// </summary>
    public class LogFile
    {
        private static readonly object lockObject = new object();

        /// <summary>
        /// 写入错误日志
        /// </summary>
        /// <param name="ex">异常</param>
        public static void AddErrorLog(Exception ex)
        {
            DateTime now = DateTime.Now;
            string logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            string logPath = Path.Combine(logDir, now.ToString("yyyyMMdd") + ".log");
            lock (lockObject)
            {
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }
                System.IO.File.AppendAllText(logPath, now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex + Environment.NewLine);
            }
        }
    }
}
