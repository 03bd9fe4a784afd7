namespace SelreDor.Security.Akka.Features.Hash.Services.Contracts;

/// <summary>
/// Service key of the SHA-256 hash service.
/// </summary>
public interface IHashServiceSHA256 : IHashService
{
}
