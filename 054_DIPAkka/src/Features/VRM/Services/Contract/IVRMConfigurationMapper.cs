/*
 * Requests details, with results going to the given callback actor.
 */
using Akka.Actor;

namespace DIP.Akka.Features.VRM.Services.Contract;

public interface IVRMConfigurationMapper
{
    void RequestDetails(Guid correlationId, IActorRef callbackActorRef);
}
