namespace SelreDor.Security.Akka.Features.Hash.Services.Contracts;

/// <summary>
/// Service key of the SHA-512 hash service.
/// </summary>
public interface IHashServiceSHA512 : IHashService
{
}
