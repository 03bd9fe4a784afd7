namespace SelreDor.Security.Akka.Actors;

using Features.Hash.Actors;
using Features.Hash.Enums;
using Messages.Contracts;
using System.Security.Cryptography;
using static Features.Hash.Actors.HashValidator;

/// <summary>
/// Represents a message command to validate a hash string against content
/// under a specific encoding and algorithm.
/// </summary>
/// <param name="CorrelationId">Correlation id</param>
/// <param name="Content">Content to validate</param>
/// <param name="Hash">Hash string</param>
/// <param name="Algorithm">Hash algorithm to use</param>
/// <param name="Type">Encoding to use</param>
public record ValidateHashCommand(
    Guid CorrelationId,
    byte[] Content,
    string Hash,
    HashAlgorithmName Algorithm,
    HashEncode Type) : MessageIdentifiable<Guid>(CorrelationId)
{
    /// <summary>
    /// Initializes a new instance of the class
    /// </summary>
    /// <param name="Content">Content to validate</param>
    /// <param name="Hash">Hash string</param>
    /// <param name="Algorithm">Hash algorithm to use</param>
    /// <param name="Type">Encoding to use</param>
    public ValidateHashCommand(byte[] Content, string Hash, HashAlgorithmName Algorithm, HashEncode Type) :
        this(Guid.NewGuid(), Content, Hash, Algorithm, Type)
    {
    }

    /// <summary>
    /// Carries the same correlation id into the validator's internal message so its reply can be
    /// matched back to this command.
    /// </summary>
    internal ValidateHash ToValidateHash() =>
        new(CorrelationId, Content, Hash, Algorithm, Type);

    /// <summary>
    /// Builds a failed result that keeps this command's correlation id and attaches the command
    /// itself, so the receiver can tell which request failed and what was asked; false marks
    /// validation as not passed.
    /// </summary>
    internal HashValidatedEvent ToEventError(string message) =>
        new(CorrelationId, this, false, message);
}
