/*
 * Command asking for a file's signature to be checked with a certificate, a hash algorithm and a
 * signature encoding. It converts either into the signature validator's internal message or into a
 * failed SignatureValidatedEvent that embeds the command.
 */
using Newtonsoft.Json;
using static SelreDor.Security.Akka.Features.Hash.Enums;
using SelreDor.Security.Akka.Features.Signature.Actors;
using SelreDor.Security.Akka.Messages.Contracts;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SelreDor.Security.Akka.Actors;

public record ValidateSignatureCommand(Guid CorrelationId
        , X509Certificate2 Certificate
        , HashEncode SignatureEncode
        , string FilePath
        , HashAlgorithmName AlgorithmName) 
    : MessageIdentifiable<Guid>(CorrelationId)
{
    /// <summary>
    /// Convenience constructor that assigns a new Guid as the correlation id.
    /// </summary>
    public ValidateSignatureCommand(
        X509Certificate2 Certificate
        , HashEncode SignatureEncode
        , string FilePath
        , HashAlgorithmName AlgorithmName) : this(Guid.NewGuid(), Certificate, SignatureEncode, FilePath, AlgorithmName)
    {
    }

    
    
    internal SignatureValidator.ValidateSignature ToValidateSignature() 
        => new(CorrelationId, Certificate, SignatureEncode, FilePath, AlgorithmName);

    
    
    /// <summary>
    /// Failure result with Success set to false, the given message, and this command as its
    /// reference.
    /// </summary>
    internal SignatureValidatedEvent ToEventError(string message) => new(CorrelationId, this, false, message);
}
