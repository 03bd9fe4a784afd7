using System.Configuration;
using ApplianceFinder.DTO;

namespace ApplianceFinder.Properties
{
    /// <summary>
    /// The application-scoped settings in the applicationSettings section of App.config.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings s_defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return s_defaultInstance; }
        }

        /// <summary>
        /// The installers the finder lists, serialized as XML (ArrayOfInstallerDetails).
        /// </summary>
        [ApplicationScopedSetting]
        public KnowInstallers KnowInstallers
        {
            get { return (KnowInstallers)this["KnowInstallers"]; }
        }
    }
}
