using System;
using System.IO.Abstractions;

using Ixdalin.Foundation;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands;

/// <summary>
/// This record is not a MessageIdentifiable and carries no message identifier. The one-argument
/// constructor means zero retries, zero backoff and a factor of 0.
/// </summary>
public record ValidatePackageDescription
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ValidatePackageDescription"/> class.
	/// </summary>
	/// <param name="packageDescriptionFile">The package description file to validate.</param>
	public ValidatePackageDescription(IFileInfo packageDescriptionFile) : this(packageDescriptionFile, 0, TimeSpan.Zero, 0) { }

	/// <summary>
	/// Initializes a new instance of the <see cref="ValidatePackageDescription"/> class.
	/// </summary>
	/// <param name="packageDescriptionFile">The package description file to validate.</param>
	/// <param name="maximumRetryAttempts">The maximum retry attempts.</param>
	/// <param name="backoffTime">The backoff time for each retry attempt.</param>
	/// <param name="backoffTimeIncreaseFactor">The factor which should increase the backoff time for each retry attempt.</param>
	public ValidatePackageDescription(IFileInfo packageDescriptionFile, int maximumRetryAttempts, TimeSpan backoffTime, double backoffTimeIncreaseFactor)
	{
		// Only the file is checked, and a null file throws here. Retry count, backoff and factor
		// pass through unchanged, including zero or negative values.
		PackageDescriptionFile = packageDescriptionFile.ThrowIfNull(nameof(packageDescriptionFile));
		MaximumRetryAttempts = maximumRetryAttempts;
		BackoffTime = backoffTime;
		BackoffTimeIncreaseFactor = backoffTimeIncreaseFactor;
	}

	/// <summary>
	/// Gets the maximum retry attempts.
	/// </summary>
	public int MaximumRetryAttempts { get; }

	/// <summary>
	/// Gets the backoff time.
	/// </summary>
	public TimeSpan BackoffTime { get; }

	/// <summary>
	/// Gets the backoff time increase factor.
	/// </summary>
	public double BackoffTimeIncreaseFactor { get; }

	/// <summary>
	/// Gets the package description file to validate.
	/// </summary>
	public IFileInfo PackageDescriptionFile { get; }
}
