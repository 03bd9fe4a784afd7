using Ixdalin.Foundation;
using System;

namespace GARTEVO.Akka.Message.Events;

/// <summary>
/// Message for Decrypted File
/// </summary>
public sealed class DecryptedFile
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DecryptedFile"/> class.
    /// </summary>
    public DecryptedFile(Guid requesterId, GARTEVOCameraExport result)
    {
        RequesterId = requesterId;
        Info = Result.Ok<GARTEVOCameraExport, Exception>(result);

    }
    /// <summary>
    /// Initializes a new instance of the <see cref="DecryptedFile"/> class.
    /// </summary>
    public DecryptedFile(Guid requesterId, Exception error)
    {
        RequesterId = requesterId;
        Info = Result.Error<GARTEVOCameraExport, Exception>(error);
    }

    /// <summary>
    /// Get the request id who came from
    /// </summary>
    public Guid RequesterId { get; }

    /// <summary>
    /// Exactly one side is set: Ok with the parsed export or Error with the cause. GARTEVOActor picks
    /// its handler by this and matches the reply by RequesterId.
    /// </summary>
    public Result<GARTEVOCameraExport, Exception> Info { get; }
}
