/*
 * Appends timestamped lines to one fixed log file under the common application data folder,
 * through a single lazily created instance. The first use of Instance runs the constructor, which
 * makes sure the folder and the file exist. Each WriteLog call then opens the file, appends to it
 * and closes it.
 */
using System;
using System.IO;
using System.Text;

namespace LimitedUserSetup
{
    public class Logger
    {
        private readonly string m_logFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
            "Ixdalin", "DivarIP", "log", "LimitedUserSetup.log");
        
        private static readonly Lazy<Logger> lazy = new Lazy<Logger>(() => new Logger());

        public static Logger Instance { get { return lazy.Value; } }

        private Logger()
        {
            try
            {
                var logDirectory = new FileInfo(m_logFilename).Directory?.FullName;

                if (!Directory.Exists(logDirectory))
                    Directory.CreateDirectory(logDirectory);

                if (!File.Exists(m_logFilename))
                    File.Create(m_logFilename).Close();
            }
            catch (IOException ex)
            {
                Console.Out.WriteLine($"Cannot create LoggerFile Exception: \n\n{ex.Message}");
                // If the log file can't be created, the whole process ends with exit code 1 rather
                // than letting the caller go on without logging.
                Environment.Exit(1);
            }
        }

        public void WriteLog(string message)
        {
            // DateTime.Now is formatted with the current culture, so the timestamp layout follows
            // the machine's regional settings.
            var messageLine = $"{DateTime.Now} : {message} {Environment.NewLine}";
            File.AppendAllText(m_logFilename, messageLine);
        }

        public void WriteLog(Exception e)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"{DateTime.Now} Exception: {e.GetType()} was thrown");
            sb.AppendLine(e.StackTrace);
            sb.AppendLine("message: " + e.Message + " " + Environment.NewLine);
            
            File.AppendAllText(m_logFilename, sb.ToString());
        }
    }

}
