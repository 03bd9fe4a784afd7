using System;
using System.IO;

namespace ApplianceFinder
{
    /// <summary>
    /// Singleton that appends time-stamped lines to ApplianceFinder.log in the temp folder. A line
    /// that cannot be written is dropped, so logging never stops the finder.
    /// </summary>
    internal class Logger
    {
        private const string LOG_FILENAME = "ApplianceFinder.log";
        private static Logger s_instance;
        private readonly object m_lock = new object();
        private readonly string m_logFileName = Path.Combine(Path.GetTempPath(), LOG_FILENAME);

        internal static Logger TheLogger
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new Logger();
                }
                return s_instance;
            }
        }

        private Logger()
        {
        }

        internal void WriteLog(string message)
        {
            lock (m_lock)
            {
                try
                {
                    File.AppendAllText(m_logFileName, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, message, Environment.NewLine));
                }
                catch { }
            }
        }

        internal void WriteLog(Exception exception)
        {
            WriteLog(exception.ToString());
        }
    }
}
