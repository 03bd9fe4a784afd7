/*
 * Creates map worker actors by name, each given the same options. CreateActor compares the name
 * with each worker class's NAME constant and builds a new actor from that class's Props. A name
 * matching none returns Nobody.Instance without creating anything.
 */
using Akka.Actor;
using CloudConnector.Akka.Http.Actors;
using CloudConnector.Akka.Http.Configurations;
using CloudConnector.Akka.Http.Services.Contract;
using Microsoft.Extensions.Options;
using static Ixdalin.Foundation.ObjectExtensions;

namespace CloudConnector.Akka.Http.Services
{
    internal class CloudConnectorActorHttpFactory: ICloudConnectorActorHttpFactory
    {
        private readonly CloudConnectorHttpOptions _options;
        public CloudConnectorActorHttpFactory(IOptions<CloudConnectorHttpOptions> options)
        {
            // Value is read once here, and the same options instance is handed to every worker
            // this factory creates.
            _options = options.ThrowIfNull(nameof(options)).Value;
        }
        public IActorRef CreateActor(string actorName, IUntypedActorContext context)
        {
            // The context's system is used, so the worker is created as a top-level actor of the
            // system, not as a child of the calling actor.
            return CreateActor(actorName, context.System);
        }

        public IActorRef CreateActor(string actorName, ActorSystem system)
        {
            // Each call builds a new actor with a system-generated name, so several requests of
            // the same kind get separate workers.
            return actorName switch
            {
                RegisterMapActor.NAME => CreateRegisterMapActor(system),
                UnregisterMapActor.NAME => CreateUnregisterMapActor(system),
                ConnectionMapActor.NAME => CreateConnectionMapActor(system),
                RegistrationInfoMapActor.NAME => CreateRegistrationInfoMapActor(system), 
                RegistrationMapActor.NAME => CreateRegistrationMapActor(system),
                _ => global::Akka.Actor.Nobody.Instance
            };
        }

        private IActorRef CreateRegisterMapActor(ActorSystem system)
        {
            return system.ActorOf(RegisterMapActor.CreateProps(_options));
        }

        private IActorRef CreateUnregisterMapActor(ActorSystem system)
        {
            return system.ActorOf(UnregisterMapActor.CreateProps(_options));
        }


        private IActorRef CreateConnectionMapActor(ActorSystem system)
        {
            return system.ActorOf(ConnectionMapActor.CreateProps(_options));
        }

        private IActorRef CreateRegistrationInfoMapActor(ActorSystem system)
        {
            return system.ActorOf(RegistrationInfoMapActor.CreateProps(_options));
        }

        private IActorRef CreateRegistrationMapActor(ActorSystem system)
        {
            return system.ActorOf(RegistrationMapActor.CreateProps(_options));
        }

    }
}
