/*
 * Event listing installed apps keyed by name under a correlation id; the constructor copies the
 * given pairs into a dictionary and exposes it read-only.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Collections.Immutable;

using Ixdalin.Scoop.Akka.Messages.Contract;
using Ixdalin.Scoop.Akka.Features.Apps.DTO;

using static System.StringComparison;

namespace Ixdalin.Scoop.Akka.Features.Apps.Messages.Events {

  public record MappedAppsInstalled : MessageIdentifiable<Guid>

                                   , IEquatable<MappedAppsInstalled> {

    public static readonly String TOPIC = nameof( MappedAppsInstalled );


    public MappedAppsInstalled( Guid correlationId, IEnumerable<KeyValuePair<String, AppDetails>> apps ) : base( correlationId ) {
      ArgumentNullException.ThrowIfNull( apps, nameof( apps ) );
                // Because the pairs are copied, later changes to the source sequence don't reach
                // the event; a repeated key makes ToDictionary throw.
                this.apps = apps.ToDictionary( kvp => kvp.Key, kvp => kvp.Value )
                                .AsReadOnly();
    }

    private readonly IReadOnlyDictionary< String, AppDetails> apps;
    public IReadOnlyDictionary< String, AppDetails> Apps => apps;
  }
}
