using SelreDor.Security.Akka.Messages.Contracts;

namespace InstallationDomain.Akka.Features.Hashing.Messages.Commands;

/// <summary>
/// Validate the provided SHA256 against the FullFilePath
/// </summary>
/// <param name="CorrelationId"></param>
/// <param name="SHA256"></param>
/// <param name="FullFilePath"></param>
public sealed record ValidateFileHash(Guid CorrelationId, string SHA256, string FullFilePath) : MessageIdentifiable<Guid>(CorrelationId);
