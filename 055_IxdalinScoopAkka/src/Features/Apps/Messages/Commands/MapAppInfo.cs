/*
 * Command asking for one app's details, tagged with a correlation id; TOPIC is the record's own
 * name.
 */
using System;
using Ixdalin.Scoop.Akka.Messages.Contract;

using static System.StringComparison;
namespace Ixdalin.Scoop.Akka.Features.Apps.Messages.Commands {
  public record MapAppInfo : MessageIdentifiable<Guid> {
    public static readonly string TOPIC = nameof( MapAppInfo );
    public MapAppInfo( Guid correlationId, String appName ) : base( correlationId ) {
      ArgumentNullException.ThrowIfNull( appName, nameof( appName ) );
      // Blank or whitespace-only names are also rejected with ArgumentNullException.
      if( String.IsNullOrWhiteSpace( appName ) ) throw new ArgumentNullException();
      this.appName = appName;
    }

    private readonly String appName;
    public String AppName => appName;
  }
}
