/*
 * Holds installer descriptions as plain property records and groups them in a Collection subclass
 * with no added behaviour.
 */
using System.Collections.ObjectModel;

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
        /// Stored as a string, so nothing here parses or range-checks the duration.
        /// </summary>
        public string DurationInMinutes { get; set; }
    }

    public class KnowInstallers : Collection<InstallerDetails>
    {
        public KnowInstallers()
        {

        }


    }
}
