using SelreDor.Security.Akka.Messages.Contracts;

namespace InstallationDomain.Akka.Features.Hashing.Messages.Events;

/// <summary>
/// Emit an event when the specified File was validated with the SHA 
/// </summary>
/// <param name="CorrelationId"></param>
/// <param name="Valid"></param>
/// <param name="FullFilePath"></param>
internal sealed record FileHashValidated(Guid CorrelationId, bool Valid, string FullFilePath) : MessageIdentifiable<Guid>(CorrelationId);
