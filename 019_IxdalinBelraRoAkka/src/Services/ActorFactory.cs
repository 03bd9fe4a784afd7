/*
 * Maps an actor name to a child actor created in the given context. ProvisionMapper is the only
 * recognised name.
 */
using Akka.Actor;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Actors;
using Ixdalin.BelraRo.Akka.Services.Contracts;

namespace Ixdalin.BelraRo.Akka.Services;

public class ActorFactory: IActorFactory
{
    public IActorRef CreateActor(string actorName, IUntypedActorContext context)
    {
        IActorRef actor;

        switch (actorName)
        {
            case nameof(ProvisionMapper):
                actor = context.ActorOf(ProvisionMapper.CreateProps());
                break;

            // An unknown name returns Nobody.Instance instead of throwing, and messages sent to it
            // are dropped.
            default:
                actor = Nobody.Instance;
                break;
        }

        return actor;
    }
}
