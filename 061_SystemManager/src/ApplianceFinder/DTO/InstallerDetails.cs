/*
 * Plain data record for one installer: identifiers, vendor, the installer and its parameters, and
 * an expected duration.
 */
namespace ApplianceFinder.DTO
{
    public class InstallerDetails
    {
        public string ID { get; set; }
        public string DisplayName { get; set; }
        public string Vendor { get; set; }
        public string Installer { get; set; }
        public string Parameters { get; set; }
        /// <summary>
        /// Duration is kept as text; nothing here parses it.
        /// </summary>
        public string DurationInMinutes { get; set; }
    }
}
