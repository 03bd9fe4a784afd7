/*
 * Positional event record carrying either the installed software packages or the Exception raised
 * while mapping them.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    using Ixdalin.Foundation;
    using global::System;
    using System.Collections.Generic;

    public record PackagesInstalledMapped(Result<IEnumerable<SoftwarePackageInstalled>, Exception> Packages)
    {
        /// <summary>
        /// Each overload wraps its argument on one side of the Result and chains to the positional
        /// constructor.
        /// </summary>
        public PackagesInstalledMapped(IEnumerable<SoftwarePackageInstalled> packages) :
            this(Result.Ok<IEnumerable<SoftwarePackageInstalled>>(packages))
        {
        }

        public PackagesInstalledMapped(Exception error) : this(Result.Error<IEnumerable<SoftwarePackageInstalled>>(error))
        {
        }

    }
}
