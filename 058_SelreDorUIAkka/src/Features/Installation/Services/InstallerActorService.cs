/*
 * Forwards install and mapping commands to the InstallPackageManager actor found in the
 * Akka.Hosting ActorRegistry. Tell is fire-and-forget, so callers get no reply.
 */
using Akka.Actor;
using Akka.Hosting;
using Ixdalin.SelreDor.SDK.Features.Software.Actors;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;

namespace SelreDor.UI.Akka.Features.Installation.Services;

public class InstallerActorService : IInstallerActorService
{
	private readonly ActorRegistry _akkaRegistry;

	public InstallerActorService(ActorRegistry ActorRegistry)
	{
		_akkaRegistry = ActorRegistry;
	}

	public void StartInstallingPackage(InstallPackage installPackage)
	{
		try
		{
			_akkaRegistry.Get<InstallPackageManager>().Tell(installPackage);
		}
		catch
		{
			//OK to not do anything
		}
	}

	public void StartMapCurrentInstallation()
	{
		try
		{
			// Each mapping request gets a new Guid, and any exception from the lookup or Tell is
			// swallowed, so the call always returns normally.
			_akkaRegistry.Get<InstallPackageManager>().Tell(new MapCurrentInstallation(Guid.NewGuid()));
		}
		catch
		{
			//OK to not do anything
		}
	}
}
