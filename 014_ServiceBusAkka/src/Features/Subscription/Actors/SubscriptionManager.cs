/*
 * Keeps a registry of actors that send SelreDorSubscribe and forwards package installation events
 * to them. Each subscriber is keyed by its actor path string with its last contact time, and the
 * whole map is saved through IDataPersistence after every change. The constructor loads the saved
 * map and registers the handlers. PreStart subscribes to two cluster pub-sub topics, and PostStop
 * unsubscribes from them. Incoming topic events are converted to SDK messages and passed to
 * PublishToSubscribers, which first drops subscribers that have gone silent past HEARTBEAT_LIMIT.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixdalin.Foundation;

using SelreDorInstallationStatus = Ixdalin.SelreDor.SDK.InstallationStatus;
using SelreDorInstalationCollection = Ixdalin.SelreDor.SDK.Features.Software.Messages.Events.MappedPackagesInstalled;
using SelreDorDownloadDetails = Ixdalin.SelreDor.SDK.Features.Software.Messages.Events.DownloadDetails;

using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Configuration;
using Akka.Event;
using Akka.Util.Internal;

using ServiceBus.Akka.Features.Subscription.DTO;
using ServiceBus.Akka.Features.Subscription.Messages.Events;
using ServiceBus.Akka.Services.Contract;
using System.Collections;

using PackageModule = Ixdalin.SelreDor.SDK.Features.Software.DTOs.PackageModule;
using PackageDetails = Ixdalin.SelreDor.SDK.Features.Software.DTOs.PackageDetails;
using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Features.Subscription.Messages.Commands;
using ServiceBus.Akka.Extensions;
using Ixdalin.SelreDor.SDK.Features.Subscription.Messages.Events;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using Ixdalin.SelreDor.SDK.Features.Subscription.Messages;

namespace ServiceBus.Akka.Features.Subscription.Actors;

public sealed class SubscriptionManager : ReceiveActor
{
	public const string Name = "SubscriptionManager";
	private readonly ILoggingAdapter _log;
	private readonly IActorRef _mediator;

	private readonly IDataPersistence _dataPersistence;
	/// <summary>
	/// Maps a sender's actor path string to the last time it subscribed or sent a heartbeat.
	/// PublishToSubscribers resolves each key back to an actor through ActorSelection.
	/// </summary>
	private readonly IDictionary<string, DateTime> _subscribers;
	/// <summary>
	/// Subscribers silent longer than this are dropped at the next publish. The same limit is
	/// returned in SelreDorSubscribed.
	/// </summary>
	private readonly TimeSpan HEARTBEAT_LIMIT = TimeSpan.FromSeconds(60);

	/// <summary>
	/// These are the pub-sub topics joined in PreStart. Their messages reach the
	/// CollectedPackagesInstalled and PackageInstallationStatusChanged handlers below.
	/// </summary>
	private readonly string[] _topicsSubscribe =
	[
		CollectedPackagesInstalled.TOPIC,
		PackageInstallationStatusChanged.TOPIC,
	];

	public SubscriptionManager(IDataPersistence dataPersistence)
	{
		ArgumentNullException.ThrowIfNull(dataPersistence, nameof(dataPersistence));

		_dataPersistence = dataPersistence;

		_log = Context.GetLogger();
		_mediator = DistributedPubSub.Get(Context.System).Mediator;
		// When the persistence layer yields a null map, an empty dictionary is used in its place.
		_dataPersistence.TryGetSubscribers(out _subscribers);
		if (_subscribers is null || _subscribers is null)
		{
			_subscribers = new Dictionary<string, DateTime>();
		}

		Receive<SelreDorSubscribe>(msg =>
		{
			_log.ReceiveMessageInfo(Name, msg, Sender);

			// If the path is already registered, TryAdd fails and only the timestamp is refreshed,
			// so subscribing twice never creates a duplicate entry.
			if (!_subscribers.TryAdd(Sender.Path.ToString(), DateTime.Now))
			{
				_subscribers[Sender.Path.ToString()] = DateTime.Now;
			}

			_dataPersistence.SaveSubscribers(_subscribers);

			SelreDorSubscribed userOut = new SelreDorSubscribed(msg.CorrelationId, HEARTBEAT_LIMIT);
			Sender.Tell(userOut, Self);
		});

		Receive<SelreDorHeartbeat>(msg =>
		{
			// Heartbeats from actors that never subscribed, or were already pruned, are ignored.
			// Such an actor must send SelreDorSubscribe again to be registered.
			if (!_subscribers.ContainsKey(Sender.Path.ToString())) return;

			_subscribers[Sender.Path.ToString()] = DateTime.Now;

			_dataPersistence.SaveSubscribers(_subscribers);
		});

		Receive<SelreDorUnsubscribe>(msg =>
		{
			_log.ReceiveMessageInfo(Name, msg, Sender);

			_subscribers.Remove(Sender.Path.ToString());

			_dataPersistence.SaveSubscribers(_subscribers);

			SelreDorUnsubscribed userOut = new SelreDorUnsubscribed(msg.CorrelationId);
			Sender.Tell(userOut, Self);
		});

		Receive<CollectedPackagesInstalled>(msg =>
		{
			_log.ReceiveMessageInfo(Name, msg, Sender);

			// Dictionary keys are discarded. Only each value's name, version and owner go into the
			// SDK list.
			var listPkgDetails = msg.Packages
			.Select(kvp => new PackageDetails(kvp.Value.Name, kvp.Value.Version, kvp.Value.Owner))
			.ToList();

			// convert to the SDK response format
			SelreDorInstalationCollection installedPackages = new(msg.CorrelationId, listPkgDetails.AsReadOnly());

			PublishToSubscribers(installedPackages);
		});

		// Use this when a (sub)package reports progress to send it to all subscribers
		Receive<PackageInstallationStatusChanged>(msg =>
		{
			_log.ReceiveMessageInfo(Name, msg, Sender);

			SelreDorInstallationStatus sdkStatus = ConvertToSDKInstallationStatus(msg.Status);
			PackageModule packageKey = new PackageModule(msg.PackageName, msg.PackageVersion, msg.PackageDisplayName);
			PackageModule subPackageKey = new PackageModule(msg.SubPackageName, msg.SubPackageVersion, msg.SubPackageDisplayName);
			SelreDorDownloadDetails? downloadDetails = null;
			// Download details are built only for DOWNLOADING, and msg.DownloadDetails is assumed
			// non-null then. Every other status publishes null details.
			if (InstallationOperationStatus.DOWNLOADING.Equals(msg.Status))
			{
				downloadDetails = new(msg.DownloadDetails!.SubPackageSizeInMB,
								msg.DownloadDetails!.SubPackageProgress,
								msg.DownloadDetails.GlobalProgress);
			}

			var packageStatusChanged =
			new InstallationStatusChanged(msg.CorrelationId,
										  msg.InstallationCorrelationId,
										  packageKey,
										  subPackageKey,
										  sdkStatus,
										  msg.Progress,
										  msg.SenderMessage,
										  msg.Timeout,
										  downloadDetails);

			PublishToSubscribers(packageStatusChanged);
		});
	}

	public static Props CreateProps(IDataPersistence dataPersistence) => Props.Create<SubscriptionManager>(dataPersistence);

	#region [AKKA HOOKS]
	protected override void PreStart()
	{
		// The mediator routes events published on these topics to this actor.
		_topicsSubscribe.ForEach(topic =>
		{
			_mediator.Tell(new Subscribe(topic, Self));
		});

		base.PreStart();
	}

	protected override void PostStop()
	{
		// Leaves the same topics on stop, so the mediator no longer routes to this actor.
		_topicsSubscribe.ForEach(topic =>
		{
			_mediator.Tell(new Unsubscribe(topic, Self));
		});

		base.PostStop();
	}
	#endregion

	#region [AUXILIARY METHODS]
	private void PublishToSubscribers(object message)
	{
		// TimeSpan.Compare returns 1 only when the silence is strictly longer than the limit. For
		// example, a subscriber last seen 61 s ago is removed, while one seen exactly 60 s ago is
		// kept.
		_subscribers.Where(kvp => TimeSpan.Compare(DateTime.Now.Subtract(kvp.Value), HEARTBEAT_LIMIT).Equals(1))
					.Select(kvp => kvp.Key).ForEach(subscriber =>
		{
			_log.Info("Subscriber {name} is lost", subscriber);
			_subscribers.Remove(subscriber);
		});
		// The map is saved on every publish, even when nothing was pruned.
		_dataPersistence.SaveSubscribers(_subscribers);

		_subscribers.ForEach(kvp =>
		{
			// Each remaining path is sent the message without waiting for delivery or a reply.
			Context.ActorSelection(kvp.Key).Tell(message, Self);
		});
	}

	/// <summary>
	/// Matches on the status name rather than the value. Any name not listed, including future
	/// statuses, maps to FINISH_ERROR.
	/// </summary>
	private SelreDorInstallationStatus ConvertToSDKInstallationStatus(InstallationOperationStatus status) => status.Name switch
	{
		nameof(InstallationOperationStatus.STARTED) => SelreDorInstallationStatus.START,
		nameof(InstallationOperationStatus.PREPARING) => SelreDorInstallationStatus.PREPARING,
		nameof(InstallationOperationStatus.INSTALLING) => SelreDorInstallationStatus.INSTALLING,
		nameof(InstallationOperationStatus.DOWNLOADING) => SelreDorInstallationStatus.DOWNLOADING,
		nameof(InstallationOperationStatus.FINISHED_SUCCESS) => SelreDorInstallationStatus.FINISH_SUCCESS,
		nameof(InstallationOperationStatus.FINISHED_ERROR) => SelreDorInstallationStatus.FINISH_ERROR,
		nameof(InstallationOperationStatus.FINISHED_ERROR_ALREADYUPDATED) => SelreDorInstallationStatus.FINISH_ERROR_ALREADYUPDATED,
		nameof(InstallationOperationStatus.FINISHED_ERROR_METADATA) => SelreDorInstallationStatus.FINISH_ERROR_METADATA,
		nameof(InstallationOperationStatus.FINISHED_ERROR_TIMEOUT_METADATA) => SelreDorInstallationStatus.FINISH_ERROR_TIMEOUT_METADATA,
		nameof(InstallationOperationStatus.FINISHED_ERROR_DOWNLOADING) => SelreDorInstallationStatus.FINISH_ERROR_DOWNLOAD_BINARIES,
		_ => SelreDorInstallationStatus.FINISH_ERROR,
	};
	#endregion
}
