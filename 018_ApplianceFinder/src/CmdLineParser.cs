using System;
using System.Collections.Generic;
using System.Windows;

namespace ApplianceFinder
{
    /// <summary>
    /// Singleton holding the command-line options. An argument "-Name" (any case) that names one of
    /// Options starts that option; the arguments after it, up to the next option, are its
    /// parameters. Example: -Mode ProgressBar -ProgressBarModeCmd "setup.exe /q".
    /// Arguments before the first option are ignored.
    /// </summary>
    internal class CmdLineParser
    {
        internal enum Options
        {
            Mode,
            ProgressBarModeCmd
        }

        private const string OPTION_PREFIX = "-";
        private static CmdLineParser s_instance;
        private readonly Dictionary<Options, List<string>> m_options = new Dictionary<Options, List<string>>();

        internal static CmdLineParser Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new CmdLineParser();
                }
                return s_instance;
            }
        }

        private CmdLineParser()
        {
        }

        internal void Init(StartupEventArgs e)
        {
            m_options.Clear();
            List<string> parameters = null;
            foreach (var arg in e.Args)
            {
                Options option;
                if (arg.StartsWith(OPTION_PREFIX) && Enum.TryParse(arg.Substring(OPTION_PREFIX.Length), true, out option) && Enum.IsDefined(typeof(Options), option))
                {
                    parameters = new List<string>();
                    m_options[option] = parameters;
                }
                else if (parameters != null)
                {
                    parameters.Add(arg);
                }
            }
        }

        internal static bool IsOptionSet(Options option)
        {
            return Instance.m_options.ContainsKey(option);
        }

        /// <summary>
        /// The parameters given after the option; empty when the option is not set.
        /// </summary>
        internal static List<string> GetParameter(Options option)
        {
            List<string> parameters;
            return Instance.m_options.TryGetValue(option, out parameters) ? parameters : new List<string>();
        }
    }
}
