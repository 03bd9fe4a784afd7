/*
 * Turns the captured standard output of a finished process sequence into AppDetails keyed by app
 * name. TryGetAppsDetails reads the first event's output and parses it as a JSON array.
 * ToKeyValuePair filters and reshapes each entry, and ConvertToAppDetails splits each result into
 * its fields. Any failure along the way yields false and an empty dictionary instead of an
 * exception.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Immutable;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Scoop.Akka.Features.Apps;
using Ixdalin.Scoop.Akka.Features.Apps.DTO;
using Ixdalin.Scoop.Akka.Features.Apps.Services.Contract;

namespace Ixdalin.Scoop.Akka.Features.Apps.Services {
  public class ScoopInfoMapper : IMapProcessedInfo {
    
    public bool TryGetAppsDetails( ProcessSequenceExecuted msg, out IDictionary<string, AppDetails> apps ) {
      try {
        if( msg is null ) throw new ArgumentNullException( "No Message Found." );
        if( msg.Events is null ) throw new ArgumentNullException( "No Events Found." );
        var outcome = msg.Events.FirstOrDefault();
        // Only the first event's output is used; if that event failed, the method returns false.
        if( outcome.IsError ) throw new ArgumentNullException( "No Output Found." );
        var opt = ToJsonArray( outcome.Ok.StandardOut );
        if( opt == default( JArray ) || opt.IsNone ) throw new Exception( "Output corrupted." );
        apps = ToKeyValuePair( opt.ValueOrDefault() )
              .ToDictionary( kvp => kvp.Key,
                             kvp => ConvertToAppDetails( kvp.Value.ToString() ) );
        return true;
      }
      catch {
        apps = ImmutableDictionary< string, AppDetails>.Empty;
        return false;
      }
    }


    private Opt<JArray> ToJsonArray( string content )  {
      try {
        return JsonConvert.DeserializeObject( content ) as JArray; // Deserializes the JSON to an object
      }
      catch {
        return Opt.None<JArray>();
      }

    }

    private IEnumerable<KeyValuePair<string, object>> ToKeyValuePair( JArray array ) {
      // Keeps entries with exactly three space-separated words whose third is not *global*. For
      // example, "git (2.40) [main]" becomes "git*(2.40)*[main]", which ConvertToAppDetails turns
      // into name git, version 2.40 and owner main.
      var filtered = array
                     .ToArray()
                     .Where( token => token.ToString().Split( " " ).Length.Equals( 3 ) &&
                                      !token.ToString().Split( " " )[2].Equals( "*global*" ) );

      foreach( JToken token in filtered ) {
        string[] parts = token.ToString().Split( " " );
        string value = parts[ 0 ] + '*' + parts[ 1 ].Replace( "v:", "" ) + '*' + parts[ 2 ];

        yield return Pair.New( parts[ 0 ], ( object )value );
      }
    }

    private AppDetails ConvertToAppDetails( string data ) {
      var auxList = data.ToString().Split( "*" );
      var owner = auxList[ 2 ].Replace( "[", "" ).Replace( "]", "" );
      var name = auxList[ 0 ];
      var version = auxList[ 1 ].Replace( "(", "" ).Replace( ")", "" );

      return new AppDetails( name, version, owner );
    }
  }



}
