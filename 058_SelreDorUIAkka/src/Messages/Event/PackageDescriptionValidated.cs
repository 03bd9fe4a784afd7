/*
 * Event record pairing a package description file with the outcome of validating it. The outcome
 * is a Result holding either a PackageAvailable event or an Exception. The two convenience
 * constructors wrap one side and chain to the primary constructor.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    using System;
    using System.IO.Abstractions;
    using Ixdalin.Foundation;

    public record PackageDescriptionValidated
    {
        public PackageDescriptionValidated(IFileInfo packageDescriptionFile, Result<PackageAvailable, Exception> info)
        {
            // Both values go through ThrowIfNull before they are stored, and every overload
            // reaches this check.
            this.PackageDescriptionFile = packageDescriptionFile.ThrowIfNull();
            this.Info = info.ThrowIfNull();
        }

        public PackageDescriptionValidated(IFileInfo packageDescriptionFile, PackageAvailable info) : this(packageDescriptionFile, Result.Ok<PackageAvailable, Exception>(info))
        {
        }

        public PackageDescriptionValidated(IFileInfo packageDescriptionFile, Exception error) : this(packageDescriptionFile, Result.Error<PackageAvailable, Exception>(error))
        {
        }

        public IFileInfo PackageDescriptionFile { get; }

        public Result<PackageAvailable, Exception> Info { get; }
    }
}
