/*
 * Requests the installed software list by telling the registered InstalledPackagesMapActor a fresh
 * map request, without waiting for a reply.
 */
using Akka.Actor;
using Akka.Hosting;

using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;

using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.Akka.SDK.Actors;
using SelreDor.UI.Akka.Services;

namespace SelreDor.UI.Akka.SDK.Services;

internal sealed class SoftwareProvider
    : BaseSoftwareProvider
{
    private readonly ActorRegistry _actorRegistry;

    public SoftwareProvider(
        IRequiredActor<InstallerActor> installerActor,
        ActorRegistry                  actorRegistry)
        : base(
               installerActor,
               actorRegistry)
    {
        _actorRegistry = actorRegistry;
    }

    public override void RequestSoftwarePackages()
    {
        // Each call creates a new correlation Guid and a 30-second timeout. Tell returns at once,
        // so this method yields nothing itself.
        _actorRegistry.Get <InstalledPackagesMapActor>()
                      .Tell(new MapPackagesInstalled(Guid.NewGuid(), TimeSpan.FromSeconds(30)));
    }
}
