/*
 * Query message naming a component and the keys whose values are wanted from it. The non-generic
 * record fixes the key type to string and forwards both arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;

namespace SharedDomain.Messages.Queries
{
    public record GetComponentInfo(string componentName, IEnumerable<string> keys) : GetComponentInfo<string>(componentName, keys);

    public record GetComponentInfo<TKey> : IEquatable<GetComponentInfo<TKey>>
    {
        public GetComponentInfo(string componentName, IEnumerable<TKey> keys)
        {
            ComponentName = componentName.ThrowIfNullOrEmpty(nameof(componentName));

            // ToList enumerates the keys once and stores a new list, so a lazy query is not re-run
            // and later changes to the caller's collection do not show here.
            Keys = keys.ThrowIfNull(nameof(keys))
                       .ToList();
        }

        public IEnumerable<TKey> Keys { get; }

        public string ComponentName { get; }
    }
}
