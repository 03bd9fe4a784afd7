/*
 * Lists the reasons a command is rejected and converts a reason into an installation status.
 */
using System.Dynamic;

namespace InstallationDomain.Akka.Messages.Events
{
    public class InvalidCommandCode : Ixdalin.Foundation.Enumeration
    {
        public static readonly InvalidCommandCode METADATA_INVALID = new InvalidCommandCode(1, "METADATA_INVALID");
        public static readonly InvalidCommandCode ALREADY_UPDATED = new InvalidCommandCode(2, "ALREADY_UPDATED");

        public InvalidCommandCode() : base() {}

        private InvalidCommandCode(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Matches on Name. METADATA_INVALID gives INSTALLATION_ERROR_METADATA_FILE,
        /// ALREADY_UPDATED gives ALREADY_UPDATED, and anything else gives UNKNOWN.
        /// </summary>
        public static explicit operator InstallationStatus(InvalidCommandCode invalidCommandErrorCode) => invalidCommandErrorCode.Name switch
        {
            nameof(InvalidCommandCode.METADATA_INVALID) => InstallationStatus.INSTALLATION_ERROR_METADATA_FILE,
            nameof(InvalidCommandCode.ALREADY_UPDATED) => InstallationStatus.ALREADY_UPDATED,
            _ => InstallationStatus.UNKNOWN
        };
    }
}
