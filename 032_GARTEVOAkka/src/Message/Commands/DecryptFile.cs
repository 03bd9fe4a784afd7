using System;

namespace GARTEVO.Akka.Message.Commands;

/// <summary>
/// Command to Decrypt a File
/// </summary>
[Serializable]
public sealed class DecryptFile
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DecryptFile"/> class.
    /// </summary>
    public DecryptFile(Guid requesterId, string fullPath, bool isEncrypted)
    {
        // RequesterId keys the retry state in GARTEVOActor, so two pending commands must not share
        // one.
        RequesterId = requesterId;
        FullPath = fullPath;
        IsEncrypted = isEncrypted;
    }

    /// <summary>
    /// Get the id of the requester that request the command
    /// </summary>
    public Guid RequesterId { get; }

    /// <summary>
    /// get the full path of the file to decrypt
    /// </summary>
    public string FullPath { get; }

    /// <summary>
    /// True sends the file through certificate and data protection decryption; false reads it as
    /// plain export JSON.
    /// </summary>
    public bool IsEncrypted { get; }
}
