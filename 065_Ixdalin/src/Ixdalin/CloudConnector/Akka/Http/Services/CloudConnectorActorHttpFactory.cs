/*
 * Creates the HTTP mapper actors by name as unnamed children of the given context. Each is built
 * from one shared CloudConnectorHttpOptions instance, taken from IOptions when the factory is
 * constructed. Reading options.Value there runs the registered options validation, so a blank Url
 * fails at construction. An unknown name returns ActorRefs.Nobody instead of throwing.
 */
using Akka.Actor;
using Ixdalin.CloudConnector.Akka.Http.Configurations;
using Ixdalin.CloudConnector.Akka.Http.Services.Contract;
using CloudConnector.Akka.Http.Actors;
using Microsoft.Extensions.Options;

namespace Ixdalin.CloudConnector.Akka.Http.Services;

public class CloudConnectorActorHttpFactory : ICloudConnectorActorHttpFactory
{
    private readonly CloudConnectorHttpOptions _options;

    public CloudConnectorActorHttpFactory(IOptions<CloudConnectorHttpOptions> options)
    {
        ArgumentNullException.ThrowIfNull(options.Value, nameof(options.Value));
        _options = options.Value;
    }

    public IActorRef CreateActor(string actorName, IUntypedActorContext context)
    {
        return actorName switch
        {
            CertificateMapper.Name => context.ActorOf(CertificateMapper.CreateProps(_options)),
            ProvisionMapper.Name => context.ActorOf(ProvisionMapper.CreateProps(_options)),
            UnregisterMapper.Name => context.ActorOf(UnregisterMapper.CreateProps(_options)),
            ConnectionMapper.Name => context.ActorOf(ConnectionMapper.CreateProps(_options)),
            RemoteInfoMapper.Name => context.ActorOf(RemoteInfoMapper.CreateProps(_options)),
            RegistrationMapper.Name => context.ActorOf(RegistrationMapper.CreateProps(_options)),
            _ => ActorRefs.Nobody
        };
    }
}
