/*
 * Reply message pairing a requestor id with a Result that holds either the mapped DIPSystemDetails
 * or the exception that stopped the mapping. The convenience constructors wrap details in Ok or an
 * exception in Error, and they generate a new Guid when no id is passed.
 */
using DIP.Akka.DTO;
using Ixdalin.Foundation;

namespace DIP.Akka.Messages.Queries;

/// <summary>
///  Message Queries class for mapping detail for checking if DIP 3.0
/// </summary>
public record DIPSystemDetailsMapped(Guid RequestorId, Result<DIPSystemDetails, Exception> Info)
{
    public DIPSystemDetailsMapped(Guid requestorId, DIPSystemDetails details) : this(requestorId, Result.Ok(details))
    {
    }

    public DIPSystemDetailsMapped(DIPSystemDetails details) : this(Guid.NewGuid(), Result.Ok(details))
    {
    }

    public DIPSystemDetailsMapped(Guid requestorId, Exception ex) : this(requestorId, Result.Error<DIPSystemDetails>(ex))
    {
    }

    public DIPSystemDetailsMapped(Exception ex) : this(Guid.NewGuid(), Result.Error<DIPSystemDetails>(ex))
    {
    }
}
