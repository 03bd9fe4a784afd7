/*
 * Filters lists of installed packages against display-info files found under a baseline path, and
 * sends the ones it keeps, renamed for display, to a notification actor. Each received list is
 * checked against the display-info files, which are reread from disk and parsed one by one.
 * Parsing goes through a separate info actor with a blocking Ask. Packages are matched first by
 * top-level component, then by sub-component, then by whitelist prefix. Only a non-empty result is
 * sent, as a PackagesInstalledMapped message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Notification.Services.Contract;
using SelreDor.UI.Akka.ValueObject;
using SelreDor.UI.Akka.ValueObject.Contract;

namespace SelreDor.UI.Akka.Actors
{
	public class FilterPackageActor : ReceiveActor
	{
		public const string Name = nameof(FilterPackageActor);
		private readonly ILogging _log;
		private readonly INotificationActorFactory _notifyActorFactory;
		private readonly IFileSystem _fileSystem;
		private readonly PackageDisplayInfoOptions _options;
		private readonly TimeSpan _timeout;
		private IActorRef _notifyActor;
		/// <summary>
		/// Set only by the four-argument constructor; otherwise it stays null until
		/// MapPackageDisplayInfo first needs it.
		/// </summary>
		private ICanTell _infoActor;

		public FilterPackageActor(
			PackageDisplayInfoOptions options,
			INotificationActorFactory notifyActorFactory,
			IFileSystem fileSystem)
		{
			_notifyActorFactory = notifyActorFactory.ThrowIfNull(nameof(notifyActorFactory));
			_fileSystem = fileSystem.ThrowIfNull(nameof(fileSystem));
			_options = options.ThrowIfNull(nameof(options));

			_log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
			// The notify actor is created once, through the factory with this actor's context, and
			// every filtered result goes to it.
			_notifyActor = _notifyActorFactory.CreateActor("NotifyActor", Context);
			// Bounds each Ask made to the info actor, once per display-info file.
			_timeout = TimeSpan.FromMinutes(1);
			// Installs the Ready handlers; an empty package list or an empty filter result ends
			// the message without sending anything.
			Become(Ready);
		}

		/// <summary>
		/// Lets a caller supply the info actor, so MapPackageDisplayInfo does not create it through
		/// SystemActors.
		/// </summary>
		public FilterPackageActor(PackageDisplayInfoOptions options, INotificationActorFactory notifyActorFactory,
			IFileSystem fileSystem, ICanTell infoActor) : this(options, notifyActorFactory, fileSystem)
		{
			_infoActor = infoActor;
		}

		public static Props CreateProps(PackageDisplayInfoOptions options, INotificationActorFactory notifyActorFactory, IFileSystem fileSystem)
		{
			return Props.Create<FilterPackageActor>(options, notifyActorFactory, fileSystem);
		}

		public static Props CreateProps(PackageDisplayInfoOptions options, INotificationActorFactory notifyActorFactory, IFileSystem fileSystem, ICanTell infoActor)
		{
			return Props.Create<FilterPackageActor>(options, notifyActorFactory, fileSystem, infoActor);
		}

		protected override void Unhandled(object message)
		{
			_log.Debug(
				$"{message.GetType().Name}",
				"Message Unhandle");
		}

		protected override void PreStart()
		{
			_log.Debug("Started.");
			base.PreStart();
		}

		protected override void PostStop()
		{
			_log.Debug("Stopped.");
			base.PostStop();
		}

		private void Ready()
		{
			Receive<IEnumerable<IPackageItem>>(packages =>
			{
				_log.Info(nameof(IEnumerable<IPackageItem>), String.Empty);
				if (packages.Any() is false)
				{
					_log.Warning("No installed packages to filter");
					return;
				}

				_log.Debug("Started to filter Installed packages");
				var filtered = Filter(packages);

				if (filtered.Any() is false)
				{
					_log.Debug("No installed packages to display");
					return;
				}

				var message = new PackagesInstalledMapped(filtered);
				_notifyActor.Tell(message);
			});
		}

		/// <summary>
		/// Matching is case-insensitive and runs in this order: an exact top-level Component match,
		/// then sub-components across all display infos, then whitelist prefixes. `found` is set
		/// only when a sub-component entry is added. So a package whose sub-component matched but
		/// was already listed can still fall through to the whitelist.
		/// </summary>
		private IEnumerable<SoftwarePackageInstalled> Filter(IEnumerable<IPackageItem> packages)
		{
			var displayPackageInfos = GetPackageDisplayInfoRepresentations();
			var filteredPackages = new List<SoftwarePackageInstalled>();

			if (displayPackageInfos.Any() is false)
			{
				_log.Warning("No package display info in the repository");
				return filteredPackages;
			}

			foreach (var package in packages)
			{
				var first = displayPackageInfos.FirstOrDefault(p => p.Component
					                                                .Equals(package.Name, StringComparison.OrdinalIgnoreCase));

				if (first != null )
				{
					filteredPackages.Add(new SoftwarePackageInstalled(first.Name, first.Component, package.Version));
				}
				else
				{
					var found = false;
					foreach (var filtered in displayPackageInfos)
					{
						var subComponent = filtered.SubComponents
							.FirstOrDefault(component => component.Component
								.Equals(package.Name, StringComparison.OrdinalIgnoreCase));

						if (subComponent is null)
						{
							continue;
						}
						
						// Skips adding when an entry with this ComponentName already exists, so
						// one package is added at most once even if several display infos list it
						// as a sub-component.
						if (false == filteredPackages.Any(filtered =>filtered.ComponentName.Equals(package.Name, StringComparison.OrdinalIgnoreCase)))
						{
							filteredPackages.Add(new SoftwarePackageInstalled(subComponent.Name, subComponent.Component, package.Version));
							found = true;
						}
					}
					
					if (!found)
					{
						// Only the first whitelist entry whose Prefix occurs in the name is used.
						// For example, name "foo-bar-baz" with Prefix "foo-bar" and Rename "FB"
						// becomes "foo bar baz", then "FB baz".
						if (_options.Whitelist.Any(w => package.Name.Contains(w.Prefix)))
						{
							var whitelist = _options.Whitelist.First(w => package.Name.Contains(w.Prefix));
							var sprefix = whitelist.Prefix.Replace("-", " ");
							var sname = package.Name.Replace("-", " ").Replace(sprefix, whitelist.Rename);

							filteredPackages.Add(new SoftwarePackageInstalled(sname, package.Name, package.Version));
						}
					}
				}
			}
			return filteredPackages;
		}
		
		private IEnumerable<PackageDisplayInfoRepresentation> GetPackageDisplayInfoRepresentations()
		{
			// Searches recursively under BaselinePath for files matching the Filename pattern, so
			// every call rereads the whole tree.
			var packages = _fileSystem.Directory
				.EnumerateFiles(_options.BaselinePath, _options.Filename, SearchOption.AllDirectories);

			var packageDisplayInfos = new List<PackageDisplayInfoRepresentation>();
			packages.ForEach(file =>
			{ 
				var packageInfo = GetPackageDisplayInfoRepresentation(file);
				// Corrupted files yield null and are dropped, so one bad file does not stop the
				// others from loading.
				if (packageInfo is null)
					return;
				
				packageDisplayInfos.Add(packageInfo);
			});
			return packageDisplayInfos;
		}

		private PackageDisplayInfoRepresentation GetPackageDisplayInfoRepresentation(string file)
		{
			var content = _fileSystem.File.ReadAllText(file);
			var packageInfoMapped = MapPackageDisplayInfo(content);
			
			if (packageInfoMapped.Info.IsError)
			{
				_log.Warning($"Package Display Info <{file}> Corrupted: {packageInfoMapped.Info.Error.Message}");
				return null;
			}
			
			return packageInfoMapped.Info.Ok;
		}

		private PackageDisplayInfoMapped MapPackageDisplayInfo(string content)
		{
			if (_infoActor is null)
			{
				_infoActor = SystemActors.PackageDisplayInfoActor(Context);
			}

			var message = new MapPackageDisplayInfo(content);
			var future = _infoActor.Ask<PackageDisplayInfoMapped>(message, _timeout);
			// Blocks this actor until the reply arrives or the one-minute timeout expires; no
			// other message is handled meanwhile.
			return future.GetAwaiter().GetResult();
		}
	}
}
