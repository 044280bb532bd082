using System;
using System.IO;

namespace ZALLEVIO.Tests
{
    /// <summary>
    /// A folder of its own under the temp path for each test, removed afterwards; and what the
    /// error log gains while a test runs.
    /// </summary>
    public class TempFolder : IDisposable
    {
        protected readonly string temp = Path.Combine(Path.GetTempPath(), "zallevio-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(temp);
        }

        public void Dispose()
        {
            Directory.Delete(temp, true);
        }

        /// <summary>
        /// Runs action and returns the text that the day's error log gained meanwhile.
        /// </summary>
        public static string LoggedBy(Action action)
        {
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", DateTime.Now.ToString("yyyyMMdd") + ".log");
            long before = System.IO.File.Exists(logPath) ? new FileInfo(logPath).Length : 0;
            action();
            byte[] log = System.IO.File.ReadAllBytes(logPath);
            return System.Text.Encoding.UTF8.GetString(log, (int)before, log.Length - (int)before);
        }
    }
}
