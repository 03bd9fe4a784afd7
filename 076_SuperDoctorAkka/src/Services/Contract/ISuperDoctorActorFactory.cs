using Akka.Actor;

namespace SuperDoctor.Akka.Services.Contract;

/// <summary>
/// Creates the workers of ClusterSuperDoctorActor by their class name, as children of the given context.
/// </summary>
public interface ISuperDoctorActorFactory
{
    IActorRef CreateActor(string ActorName, IUntypedActorContext Context);
}
