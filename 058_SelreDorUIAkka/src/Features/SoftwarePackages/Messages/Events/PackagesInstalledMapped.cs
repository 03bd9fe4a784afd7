/*
 * Event that carries a Result holding either the list of installed packages or the exception
 * raised instead.
 */
using Ixdalin.Foundation;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events;

public record PackagesInstalledMapped(Result<List<FilterPackageActor.SoftwarePackageInstalled>, Exception> Packages)
{
    /// <summary>
    /// Shorthand for the success case, wrapping the list with Result.Ok.
    /// </summary>
    public PackagesInstalledMapped(List<FilterPackageActor.SoftwarePackageInstalled> packages) : this(Result.Ok<List<FilterPackageActor.SoftwarePackageInstalled>>(packages)) { }
    /// <summary>
    /// Shorthand for the failure case, wrapping the exception with Result.Error.
    /// </summary>
    public PackagesInstalledMapped(Exception error) : this(Result.Error<List<FilterPackageActor.SoftwarePackageInstalled>>(error)) { }
}
