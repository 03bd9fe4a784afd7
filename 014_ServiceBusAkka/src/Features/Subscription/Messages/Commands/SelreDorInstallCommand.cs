/*
 * Install command holding correlation ids, package name and version, timeout, metadata URL with
 * SHA-256 digest, and optional binaries URL. Its TOPIC equals the type name.
 */
using System;

using ServiceBus.Akka.Messages.Contract;

namespace ServiceBus.Akka.Features.Subscription.Messages.Commands;

public sealed record SelreDorInstallCommand(
		Guid CorrelationId,
		string InstallationCorrelationId,
		string PackageName,
		string PackageVersion,
		TimeSpan Timeout,
		string MetadataURL,
		string MetadataFileSHA256,
		string? BinariesURL = null
	) : MessageIdentifiable<Guid>(CorrelationId)
{
	public static readonly string TOPIC = nameof(SelreDorInstallCommand);
}
