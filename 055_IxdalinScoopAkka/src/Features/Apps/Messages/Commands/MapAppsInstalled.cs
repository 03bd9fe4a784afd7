/*
 * Command requesting all installed apps; it carries only a correlation id and a topic name.
 */
using System;

using Ixdalin.Scoop.Akka.Messages.Contract;

using static System.StringComparison;

namespace Ixdalin.Scoop.Akka.Features.Apps.Messages.Commands {
  public record MapAppsInstalled( Guid correlationId ) : MessageIdentifiable<Guid>( correlationId ) {
    public static readonly string TOPIC = nameof( MapAppsInstalled );
  }
}
