/*
 * Query message pairing raw content bytes with the keys to read from them. The string-keyed
 * subtype passes both arguments to the generic base, which checks them for null.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;

namespace SharedDomain.Messages.Queries
{
    public record GetSoftwareUpdatableOperationInfo(byte[] content, IEnumerable<string> keys) : GetDigitalTwinInfo<string>(content, keys);

    public record GetDigitalTwinInfo <TKey>
    {
        public GetDigitalTwinInfo (byte[] content, IEnumerable<TKey> keys)
        {
            Content = content.ThrowIfNull(nameof(content));

            // The keys are enumerated once into a new list, so a deferred sequence is evaluated
            // here rather than each time Keys is read.
            Keys = keys.ThrowIfNull(nameof(keys))
                       .ToList();
        }
        public IEnumerable<TKey> Keys { get; }

        public byte[] Content { get; }
    }
}
