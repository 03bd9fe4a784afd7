/*
 * Turns an actor name into a child of the given context. Only UserCompaniesMapper is recognised,
 * and it receives the options captured when the factory was built.
 */
using Akka.Actor;
using Ixdalin.RemotePortal.Akka.Http.Configurations;
using Ixdalin.RemotePortal.Akka.Http.Actors;
using Microsoft.Extensions.Options;
using Ixdalin.RemotePortal.Akka.Http.Services.Contract;

namespace Ixdalin.RemotePortal.Akka.Http.Services
{
    public class RemotePortalActorHttpFactory : IRemotePortalActorHttpFactory
    {
        private readonly RemotePortalHttpOptions _options;

        public RemotePortalActorHttpFactory(IOptions<RemotePortalHttpOptions> options)
        {
            // Reading Value here triggers the registered options validation, so invalid settings
            // fail when the factory is constructed.
            ArgumentNullException.ThrowIfNull(options.Value);
            _options = options.Value;
        }

        public IActorRef CreateActor(string actorName, IUntypedActorContext context)
            => actorName switch
            {
                nameof(UserCompaniesMapper) => context.ActorOf(UserCompaniesMapper.CreateProps(_options)),

                _ => ActorRefs.Nobody
            };
    }
}
