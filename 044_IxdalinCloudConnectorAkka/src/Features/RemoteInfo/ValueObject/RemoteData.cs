using System;

using Ixdalin.Foundation;

namespace Ixdalin.CloudConnector.Akka.Features.RemoteInfo.ValueObject;

/// <summary>
/// An immutable record holding the remote identifier of a device.
/// </summary>
public record RemoteData
{
    /// <summary>
    /// Record equality compares this with ordinal, case-sensitive string equality.
    /// </summary>
    private readonly String remoteID;

    /// <summary>
    /// Constructor that accepts the permitted state values
    /// </summary>
    /// <param name="RemoteID"></param>
    public RemoteData(String RemoteID)
    {
        // Stored without a check, so RemoteID may be null.
        this.remoteID = RemoteID;
    }

    /// <summary>
    /// Gets the remote identifier.
    /// </summary>
    public String RemoteID
    {
        get
        {
            return this.remoteID;
        }
        init
        {
            this.remoteID = value;
        }
    }

    /// <summary>
    /// Deconstructs the 'RemoteID' property
    /// </summary>
    /// <param name="RemoteID">The value of the 'RemoteID' property</param>
    public void Deconstruct(out String RemoteID)
    {
        // Reads the same field that the constructor and init write.
        RemoteID = this.remoteID;
    }
}
