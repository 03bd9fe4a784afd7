/*
 * Commands that ask for an expected hash to be checked against content held either as a byte array
 * or as a stream. Both variants share a base holding the correlation id, the expected hash, the
 * algorithm and the encoding. Each variant converts itself into the validator's internal message,
 * or into a failed HashValidatedEvent that embeds the command. Create overloads either generate a
 * new correlation id or reuse one supplied by the caller.
 */
using Newtonsoft.Json;
using SelreDor.Security.Akka.Features.Hash.Actors;
using static SelreDor.Security.Akka.Features.Hash.Enums;
using SelreDor.Security.Akka.Messages.Contracts;
using System.Security.Cryptography;

namespace SelreDor.Security.Akka.Actors;

public abstract record ValidateHashCommandBase(Guid CorrelationId, string Hash, HashAlgorithmName Algorithm, HashEncode Type)
    : MessageIdentifiable<Guid>(CorrelationId)
{
    
    /// <summary>
    /// Each variant maps its own content field into the validator's message, so the base stays
    /// independent of how the content is held.
    /// </summary>
    internal abstract HashValidator.ValidateHash ToValidateHash();

    
    /// <summary>
    /// Builds an event with Success set to false and the caller's message, keeping this command as
    /// Reference so the requester can match the failure to what it sent.
    /// </summary>
    internal abstract HashValidatedEvent ToEventError(string message);
}

public record ValidateHashCommandByte(Guid CorrelationId,
        byte[] Content,
        string Hash,
        HashAlgorithmName Algorithm,
        HashEncode Type)
    : ValidateHashCommandBase(CorrelationId, Hash, Algorithm, Type)
{
    internal override HashValidator.ValidateHash ToValidateHash() => new(CorrelationId, Content, Hash, Algorithm, Type);

    internal override HashValidatedEvent ToEventError(string message) => new(CorrelationId, this, false, message);

    /// <summary>
    /// Starts a new correlation with Guid.NewGuid; use the next overload to keep an id that already
    /// exists.
    /// </summary>
    public static ValidateHashCommandByte Create(
        
        byte[] Content,
        string Hash,
        HashAlgorithmName Algorithm,
        HashEncode Type) => new ValidateHashCommandByte(Guid.NewGuid(), Content, Hash, Algorithm, Type);

    public static ValidateHashCommandByte Create(
        Guid CorrelationId,
        
        byte[] Content,
        string Hash,
        HashAlgorithmName Algorithm,
        HashEncode Type) => new ValidateHashCommandByte(CorrelationId, Content, Hash, Algorithm, Type);
}


public record ValidateHashCommandStream(
    Guid CorrelationId,
    
    Stream Stream,
    string Hash,
    HashAlgorithmName Algorithm,
    HashEncode Type) : ValidateHashCommandBase(CorrelationId, Hash, Algorithm, Type)
{
    /// <summary>
    /// The stream is passed on as the same reference, and nothing here reads it, moves its position
    /// or disposes it.
    /// </summary>
    internal override HashValidator.ValidateHash ToValidateHash() => new(CorrelationId, Stream, Hash, Algorithm, Type);

    internal override HashValidatedEvent ToEventError(string message) => new(CorrelationId, this, false, message);

    public static ValidateHashCommandStream Create(
        
        Stream Stream,
        string Hash,
        HashAlgorithmName Algorithm,
        HashEncode Type) => new ValidateHashCommandStream(Guid.NewGuid(), Stream, Hash, Algorithm, Type);

    public static ValidateHashCommandStream Create(
        Guid CorrelationId,
        
        Stream Stream,
        string Hash,
        HashAlgorithmName Algorithm,
        HashEncode Type) => new ValidateHashCommandStream(CorrelationId, Stream, Hash, Algorithm, Type);
}
