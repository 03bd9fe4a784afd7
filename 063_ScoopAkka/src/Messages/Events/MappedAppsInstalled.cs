/*
 * Event record carrying installed apps keyed by name, tagged with the given requestor id or a
 * newly generated one.
 */
namespace Scoop.Akka.Messages.Events;

using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Scoop.Akka.DTO.Interface;

public record MappedAppsInstalled
{
    public static readonly string Topic = nameof(MappedAppsInstalled);

    public MappedAppsInstalled(Guid requestorId, IEnumerable<KeyValuePair<string, IAppDetails>> apps)
    {
        RequestorId = requestorId;
        // The pairs are copied into a new dictionary, so later changes to the source sequence are
        // not seen; a duplicate key makes ToDictionary throw.
        var dictionaryTarget = apps.ThrowIfNull(nameof(apps)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        Apps = new ReadOnlyDictionary<string, IAppDetails>(dictionaryTarget);
    }

    public MappedAppsInstalled(IEnumerable<KeyValuePair<string, IAppDetails>> apps)
        : this(Guid.NewGuid(), apps)
    {
    }

    public Guid RequestorId { get; }

    public IReadOnlyDictionary<string, IAppDetails> Apps { get; }
}
