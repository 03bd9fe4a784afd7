namespace SelreDor.Security.Akka.Features.Signature.Services.Contracts;

/// <summary>
/// Signing and validation in one service.
/// </summary>
public interface ISignatureService : ISignatureCreator, ISignatureValidator
{
}
