// Stand-in for DTF's Session: the installation's properties and its log, as the host (Windows Installer, here
// stubs/CustomActionHost) hands them to a custom action.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class Session
    {
        private readonly IDictionary<string, string> _properties;
        private readonly TextWriter _log;

        public Session(IDictionary<string, string> properties, TextWriter log)
        {
            _properties = properties;
            _log = log;
        }

        /// <summary>
        /// A property that is not set reads as the empty string, as in Windows Installer.
        /// </summary>
        public string this[string property]
        {
            get => _properties.TryGetValue(property, out var value) ? value : string.Empty;
            set => _properties[property] = value ?? string.Empty;
        }

        public void Log(string msg)
        {
            _log.WriteLine(msg);
        }

        public void Log(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        /// <summary>
        /// Windows Installer shows the message to the user and writes it to the log; the host has no UI and logs it
        /// under its type (the icon flags left out).
        /// </summary>
        public void Message(InstallMessage messageType, Record record)
        {
            Log($"{(InstallMessage)((int)messageType & unchecked((int)0xFF000000))}: {record}");
        }
    }
}
