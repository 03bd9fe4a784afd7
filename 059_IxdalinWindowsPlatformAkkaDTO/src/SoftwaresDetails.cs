/*
 * Builds a fixed lookup of software details under string keys from a sequence of key-value pairs,
 * and exposes it read-only through Softwares.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace Ixdalin.WindowsPlatform.Akka.DTO
{
    /// <inheritdoc/>
    public record SoftwaresDetails : ISoftwaresDetails
    {
        private readonly IReadOnlyDictionary<string, ISoftwareDetails> _softwares;

        /// <inheritdoc/>
        public SoftwaresDetails(IEnumerable<KeyValuePair<string, ISoftwareDetails>> softwares)
        {
            // ToDictionary copies the pairs into a new dictionary, so later changes to the source
            // sequence don't show here; keys compare case-sensitively, and a repeated key throws
            // ArgumentException.
            var _softwaresDictionary = softwares.ThrowIfNull(nameof(softwares)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            _softwares = new ReadOnlyDictionary<string, ISoftwareDetails>(_softwaresDictionary);
        }

        /// <inheritdoc/>
        public IReadOnlyDictionary<string, ISoftwareDetails> Softwares => _softwares;
    }
}
