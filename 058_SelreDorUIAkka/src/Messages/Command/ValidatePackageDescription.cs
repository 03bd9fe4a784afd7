/*
 * Immutable command naming a package description file to validate, with retry settings; both
 * constructors funnel into the four-argument one, which assigns all four read-only properties.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ixdalin.Foundation;
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Messages.Command;

public record ValidatePackageDescription
{
    /// <summary>
    /// Called with only the file, the message holds zero retry attempts, TimeSpan.Zero as backoff
    /// and a growth factor of 0.
    /// </summary>
    public ValidatePackageDescription(IFileInfo packageDescriptionFile) : this(packageDescriptionFile, 0, TimeSpan.Zero, 0)
    {
    }

    public ValidatePackageDescription(IFileInfo packageDescriptionFile, int maximumRetryAttempts, TimeSpan backoffTime, double backoffTimeIncreaseFactor)
    {
        PackageDescriptionFile = packageDescriptionFile.ThrowIfNull(nameof(packageDescriptionFile));
        MaximumRetryAttempts = maximumRetryAttempts;
        BackoffTime = backoffTime;
        BackoffTimeIncreaseFactor = backoffTimeIncreaseFactor;
    }

    public int MaximumRetryAttempts { get; }

    public TimeSpan BackoffTime { get; }

    public double BackoffTimeIncreaseFactor { get; }

    public IFileInfo PackageDescriptionFile { get; }
}
