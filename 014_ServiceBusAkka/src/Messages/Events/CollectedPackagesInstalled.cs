/*
 * Carries the answer to an installed-packages request: the requester's id plus a read-only map
 * from key to package representation, filled once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;
using ServiceBus.Akka.DTO.Interface;

namespace ServiceBus.Akka.Messages.Events
{
    /// <summary>
    /// Collected packages result when a CollectServerPackageInstalled requested to CommitActor
    /// </summary>
    public record CollectedPackagesInstalled
    {
        public CollectedPackagesInstalled(
            Guid requestorId,
            IEnumerable<KeyValuePair<string, IPackageRepresentation>> packages)
        {
            RequestorId = Ixdalin.Foundation.ObjectExtensions.ThrowIfNull(requestorId, nameof(requestorId));

            // ToDictionary copies the pairs into a new dictionary, so later changes to the source
            // do not reach this event; a repeated key throws ArgumentException.
            var temp = Ixdalin.Foundation.ObjectExtensions.ThrowIfNull(packages, nameof(packages))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            Packages= new Ixdalin.Foundation.Collections.Generic.ReadOnlyDictionary<string, IPackageRepresentation>(temp);
        }

        public Guid RequestorId { get; }

        public IReadOnlyDictionary<string, IPackageRepresentation> Packages { get; }
    }
}
