/*
 * Event answering a request for one app, keyed by correlation id. It pairs the app name with a
 * Result that holds either the AppDetails found or an Exception.
 */
using System;

using Ixdalin.Foundation;
using Ixdalin.Scoop.Akka.Features.Apps.DTO;
using Ixdalin.Scoop.Akka.Messages.Contract.Events;

using static System.StringComparison;
namespace Ixdalin.Scoop.Akka.Features.Apps.Messages.Events {
  public record MappedAppInfo : MappedEventResult< Guid, AppDetails, Exception> {
    public static readonly string TOPIC = nameof( MappedAppInfo );

    public MappedAppInfo( Guid correlationId, string appName, Result< AppDetails, Exception> outcome ) : base( correlationId, outcome ) {
      ArgumentNullException.ThrowIfNull( appName, nameof( appName ) );
      // Whitespace-only names fail like null ones, so every event names its app.
      if( string.IsNullOrWhiteSpace( appName ) ) throw new ArgumentNullException( nameof( appName ) );
      this.appName = appName;
    }

    /// <summary>
    /// Shortcut that wraps the details as Ok; the next constructor wraps an exception as Error.
    /// </summary>
    public MappedAppInfo( Guid correlationId, string appName, AppDetails details )
          : this( correlationId, appName, Result.Ok( details ) ) {
    }
    public MappedAppInfo( Guid correlationId, string appName, Exception ex )
      : this( correlationId, appName, Result.Error< AppDetails>( ex ) ) {
    }
    private readonly string appName;
    public string AppName => appName;
  }
}
