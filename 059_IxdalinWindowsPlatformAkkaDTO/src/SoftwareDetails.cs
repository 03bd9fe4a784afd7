/*
 * Holds one software item's name, version and publisher as a record, so two instances with equal
 * values compare equal.
 */
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace Ixdalin.WindowsPlatform.Akka.DTO
{
    /// <inheritdoc/>
    public record SoftwareDetails : ISoftwareDetails
    {
        /// <inheritdoc/>
        public SoftwareDetails(string name, string version, string publisher)
        {
            // Each property is set only here, so an instance never changes after it is built.
            Name = name;
            Version = version;
            Publisher = publisher;
        }

        /// <inheritdoc/>
        public string Name { get; }

        /// <inheritdoc/>
        public string Version { get; }

        /// <inheritdoc/>
        public string Publisher { get; }
    }
}
