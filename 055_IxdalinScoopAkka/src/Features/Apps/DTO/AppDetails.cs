/*
 * Holds an app's name, version and owner; the name-only form blanks the other two.
 */
using System;

namespace Ixdalin.Scoop.Akka.Features.Apps.DTO {
  public record AppDetails( String Name, String Version , String Owner ) {
    public AppDetails( String name ) : this( name, String.Empty, String.Empty ) {

    }
  }
}
