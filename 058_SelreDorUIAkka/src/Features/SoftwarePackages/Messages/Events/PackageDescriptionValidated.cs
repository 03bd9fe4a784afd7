/*
 * Event pairing a package description file with the outcome of validating it: a PackageAvailable
 * on success or the exception raised. The convenience constructors wrap either side in a Result.
 */
using Ixdalin.Foundation;
using System;
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events
{
    internal sealed record PackageDescriptionValidated
    {
        public PackageDescriptionValidated(IFileInfo packageDescriptionFile, Result<PackageAvailable, Exception> info)
        {
            // Both arguments go through ThrowIfNull with their parameter names before they are
            // stored.
            PackageDescriptionFile = packageDescriptionFile.ThrowIfNull(nameof(packageDescriptionFile));
            Info = info.ThrowIfNull(nameof(info));
        }
        public PackageDescriptionValidated(IFileInfo packageDescriptionFile, PackageAvailable info)
            : this(packageDescriptionFile, Result.Ok<PackageAvailable, Exception>(info))
        { }

        public PackageDescriptionValidated(IFileInfo packageDescriptionFile, Exception error)
            : this(packageDescriptionFile, Result.Error<PackageAvailable, Exception>(error))
        { }

        public IFileInfo PackageDescriptionFile { get; }
        public Result<PackageAvailable, Exception> Info { get; }
    }
}
