/*
 * Bridges two message vocabularies over Akka's distributed pub-sub mediator, turning BelraRo-side
 * requests into installation-domain commands and domain replies and status events back into
 * BelraRo messages. A MapPackagesInstalled request becomes a CollectComponentsInstalled command,
 * and the CollectedComponentsInstalled reply, success or error, comes back as
 * MappedPackagesInstalled under the same correlation id. An InstallCommand becomes a
 * SelreDorCommand, and each later InstallationStatusChanged is converted into an
 * OperationStatusChanged through two name-based lookup tables. Download-progress events are
 * throttled against the last published download status, the actor's only mutable state, which a
 * new install command or any non-download status clears. Subscriptions to all handled topics are
 * made in PreStart and removed in PostStop.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.BelraRo.Akka;
using Ixdalin.BelraRo.Akka.Extensions;
using Ixdalin.BelraRo.Akka.Features.Software.DTOs.Collected;
using Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Software.Messages.Events;
using Ixdalin.BelraRo.Akka.Messages.Contract;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Installation;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;
using InstallationDomain.Akka.Messages.Interfaces;

namespace InstallationDomain.Akka.BelraRo.Actors
    ;

/// <summary>
/// Actor that translates between BelraRo topics and installation-domain topics over the cluster
/// pub-sub mediator. It subscribes to both sides and republishes each message in the other side's
/// vocabulary. It keeps the correlation id so replies can be matched to requests.
/// </summary>
public sealed class BelraRoInstallationDomainMapper : ReceiveActor
{
    /// <summary>
    /// Actor name passed to every ReceiveMessageInfo log call in the handlers below.
    /// </summary>
    public const string Name = "BelraRoInstallationDomainMapper";

    private readonly ILoggingAdapter _log;
    /// <summary>
    /// Every outgoing message is sent as a Publish to this mediator, and subscriptions go through
    /// it as well; no handler replies to Sender directly.
    /// </summary>
    private readonly IActorRef _mediator;
    /// <summary>
    /// Topics carrying BelraRo-side requests. These arrays drive PreStart and PostStop, so a topic
    /// added here needs a matching Receive handler in the constructor or its messages go unhandled.
    /// </summary>
    private readonly string[]      _topicsSubscribeBelraRo;
    /// <summary>
    /// Topics carrying installation-domain replies and status events, subscribed and unsubscribed
    /// the same way as the BelraRo list.
    /// </summary>
    private readonly string[]      _topicsSubscribeInstallationDomain;

    /// <summary>
    /// Last download-progress event that was actually published, with the local time of
    /// publication. Null means nothing has been published in the current download phase, which
    /// makes the next download event pass the throttle.
    /// </summary>
    private (InstallationStatusChanged Installation, DateTime Timestamp)? _lastDownloadStatus;

    public BelraRoInstallationDomainMapper()
    {
        _topicsSubscribeBelraRo = new[]
                                      {
                                          MapPackagesInstalled.TOPIC
                                        , InstallCommand.TOPIC
                                      };

        _topicsSubscribeInstallationDomain = new[]
                                                 {
                                                     CollectedComponentsInstalled.TOPIC
                                                   , InstallationStatusChanged.TOPIC
                                                 };

        _log      = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        // Forwards the request as a collection command, keeping its correlation id so the later
        // CollectedComponentsInstalled reply can be matched to it.
        Receive<MapPackagesInstalled>(
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var collectComponentsInstalledMsg
                    = new CollectComponentsInstalled(msg.CorrelationId);
                _mediator.Tell(
                               new Publish(
                                           CollectComponentsInstalled.TOPIC
                                         , collectComponentsInstalledMsg)
                              );
            }
        );

        // Akka tries handlers for the same message type in registration order and uses the first
        // whose predicate matches; this error handler and the Ok handler below split on Outcome.
        Receive<CollectedComponentsInstalled>(
            msg => msg.Outcome.IsError,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // On error a reply is still published, with an empty package map and the request's
                // correlation id, so the requester receives an answer for that id. The error
                // detail held in Outcome is not forwarded.
                var emptyDict =
                    new Dictionary<string, Ixdalin.BelraRo.Akka.Features.Software.DTOs.PackageDetails>();
                var mappedPackagesInstalledErrMsg 
                    = new MappedPackagesInstalled(msg.CorrelationId, emptyDict);
                _mediator.Tell(
                               new Publish(
                                           MappedPackagesInstalled.TOPIC
                                         , mappedPackagesInstalledErrMsg)
                              );
            }
        );

        // The null-forgiving Ok! relies on IsOk meaning a result is present. An empty Ok map
        // produces an empty published map, which carries the same content as the error reply.
        Receive<CollectedComponentsInstalled>(
            msg => msg.Outcome.IsOk,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Keeps the collected keys as they are and copies only name, version, owner and
                // type into the BelraRo package type.
                var collected =
                    msg.Outcome.Ok!.ToDictionary(
                                                 kvp => kvp.Key,
                                                 kvp =>
                                                     new Ixdalin.BelraRo.Akka.Features.Software
                                                             .DTOs.PackageDetails(
                                                          kvp.Value.Name,
                                                          kvp.Value.Version,
                                                          kvp.Value.Owner,
                                                          kvp.Value.Type
                                                         )
                                                );

                // The reply reuses the correlation id of the collected result, closing the loop
                // opened by the MapPackagesInstalled handler.
                var mappedPackagesInstalledMsg
                    = new MappedPackagesInstalled(msg.CorrelationId, collected);
                _mediator.Tell(
                               new Publish(
                                           MappedPackagesInstalled.TOPIC
                                         , mappedPackagesInstalledMsg)
                              );
            }
        );

        // Converts the install command into a SelreDorCommand of type INSTALL, copying component
        // name, version, URL, timeout and file SHA-256 from the nested Command.
        Receive<InstallCommand>(
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Both the envelope's CorrelationId and the nested command's CorrelationID are
                // passed on as separate arguments.
                var selreDorCommand
                    = new SelreDorCommand(msg.CorrelationId, msg.Command.CorrelationID,
                                        SelreDorCommandType.INSTALL,
                                        msg.Command.ComponentName, msg.Command.ComponentVersion,
                                        msg.Command.URL,           msg.Command.Timeout,
                                        msg.Command.FileSHA256);

                _log.Info(selreDorCommand.ToString());

                _mediator.Tell(
                               new Publish(SelreDorCommand.TOPIC, selreDorCommand)
                              );

                // Clearing the throttle state makes the first download event of this operation
                // publish even if it repeats the last percentage of an earlier operation; a
                // previous download left at 40% would otherwise suppress a new 40% report.
                _lastDownloadStatus = null;
                _log.Info("====================================================================================================================================================== INSTALL OPERATION START ");
            }
        );

        Receive<InstallationStatusChanged>(
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Only DOWNLOADING_BINARIES events go through the throttle; every other status is
                // published at once.
                if (InstallationStatus.DOWNLOADING_BINARIES.Equals(msg.Status))
                {
                    if (ShouldPublishDownloadStatus(msg))
                    {
                        // Only published events are stored, so later comparisons are made against
                        // what the BelraRo side last saw, not against suppressed events.
                        _lastDownloadStatus = (msg, DateTime.Now);
                        PublishStatus(msg);
                    }
                }
                else
                {
                    // Leaving the download phase resets the throttle so a later download phase
                    // starts fresh.
                    _lastDownloadStatus = null;
                    PublishStatus(msg);
                }
            }
        );
        
    }

    /// <summary>
    /// Props for spawning the actor; the constructor takes no arguments, so all configuration is
    /// fixed in code.
    /// </summary>
    public static Props CreateProps()
    {
        return Props.Create<BelraRoInstallationDomainMapper>();
    }

    /// <summary>
    /// Subscribes Self to every topic in both arrays; the mediator then delivers each message
    /// published on them to this actor, including those from other cluster nodes.
    /// </summary>
    protected override void PreStart()
    {
        _topicsSubscribeBelraRo.ForEach(
                                        topic =>
                                            _mediator.Tell(new Subscribe(topic, Self))
                                       );

        _topicsSubscribeInstallationDomain.ForEach(
                                                   topic =>
                                                       _mediator.Tell(new Subscribe(topic, Self))
                                                  );

        base.PreStart();
    }

    /// <summary>
    /// Removes the same subscriptions so the mediator stops routing messages to the stopped actor.
    /// </summary>
    protected override void PostStop()
    {
        _topicsSubscribeBelraRo.ForEach(
                                        topic =>
                                            _mediator.Tell(new Unsubscribe(topic, Self))
                                       );

        _topicsSubscribeInstallationDomain.ForEach(
                                                   topic =>
                                                       _mediator.Tell(new Unsubscribe(topic, Self))
                                                  );

        base.PostStop();
    }

    #region COVERT METHODS

    /// <summary>
    /// Converts the InstallationStatus to the corresponding BelraRo operation status.
    /// 
    /// <remarks>
    /// Observations: <b><c>DOWNLOADING</c> = at least one I/O operation is in progress</b>
    /// </remarks>
    /// </summary>
    /// <param name="installation"></param>
    /// <returns></returns>
    private BelraRoperationStatus
        ConvertToBelraRoOperationStatus(InstallationStatus installation)
        => installation.Name switch
           {
               InstallationStatus.NameValue.START => BelraRoperationStatus.STARTED
             , "PROCESS_METADATA"
                   => BelraRoperationStatus.DOWNLOADING
             , InstallationStatus.NameValue.DOWNLOADING_BINARIES
                   => BelraRoperationStatus.DOWNLOADING
             , InstallationStatus.NameValue.INSTALLING => BelraRoperationStatus.INSTALLING
             , InstallationStatus.NameValue.FINISHED_SUCCESS
                   => BelraRoperationStatus.FINISHED_SUCCESS
             , InstallationStatus.NameValue.BUSY => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.COMMAND_ERROR
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.OPERATION_NOT_ALLOWED
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_FILE
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_EXTRACTION
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_EXTRACTION_CONTENT
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_SYNC
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_UNKNOWN
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.ALREADY_UPDATED
                   => BelraRoperationStatus.FINISHED_WARNING
             , InstallationStatus.NameValue.INSTALLATION_ERROR_METADATA_FILE
                   => BelraRoperationStatus.FINISHED_ERROR
             , InstallationStatus.NameValue.INSTALLATION_ERROR => BelraRoperationStatus.FINISHED_ERROR
             , InstallationStatus.NameValue.BINARIES_DOWNLOAD_ERROR
                   => BelraRoperationStatus.FINISHED_REJECTED
             , InstallationStatus.NameValue.BINARIES_HASH_ERROR
                   => BelraRoperationStatus.FINISHED_REJECTED //there's no dedicated error for this case
             , InstallationStatus.NameValue.UNKNOWN => BelraRoperationStatus.UNKNOWN
             , _                                    => BelraRoperationStatus.UNKNOWN
           };

    /// <summary>
    /// The download status code is built from the global progress value rather than looked up by
    /// name, so it carries the percentage.
    /// </summary>
    private BelraRoStatusCode ConvertToBelraRoStatusCode(int progress)
        => BelraRoStatusCode.S_DOWNLOADING(progress);

    /// <summary>
    /// Name-based table from domain status to BelraRo status code. DOWNLOADING_BINARIES has no arm
    /// here and would fall to E_UNKNOWN, so PublishStatus sends that status to the progress
    /// overload instead. PROCESS_METADATA is matched as a literal string and reported as
    /// S_UPDATE_METADATA.
    /// </summary>
    private BelraRoStatusCode
        ConvertToBelraRoStatusCode(InstallationStatus installation)
        => installation.Name switch
           {
               InstallationStatus.NameValue.START            => BelraRoStatusCode.S_START
             , "PROCESS_METADATA"
                   => BelraRoStatusCode.S_UPDATE_METADATA
             , InstallationStatus.NameValue.INSTALLING       => BelraRoStatusCode.S_INSTALLING
             , InstallationStatus.NameValue.FINISHED_SUCCESS => BelraRoStatusCode.S_FINISHED_SUCCESS
             , InstallationStatus.NameValue.BUSY             => BelraRoStatusCode.E_BUSY
             , InstallationStatus.NameValue.COMMAND_ERROR    => BelraRoStatusCode.E_COMMAND_ERROR
             , InstallationStatus.NameValue.OPERATION_NOT_ALLOWED
                   => BelraRoStatusCode.E_OPERATION_NOT_ALLOWED
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_FILE
                   => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_FILE
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN
                   => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION
                   => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT
                   => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_EXTRACTION
                   => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_EXTRACTION
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_EXTRACTION_CONTENT
                   => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_EXTRACTION_CONTENT
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA
                   => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_SYNC
                   => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_SYNC
             , InstallationStatus.NameValue.UPDATE_METADATA_ERROR_UNKNOWN
                   => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_UNKNOWN
             , InstallationStatus.NameValue.ALREADY_UPDATED
                   => BelraRoStatusCode.S_ALREADY_UP_TO_DATE
             , InstallationStatus.NameValue.INSTALLATION_ERROR_METADATA_FILE
                   => BelraRoStatusCode.E_INSTALLATION_ERROR_METADATA_FILE
             , InstallationStatus.NameValue.INSTALLATION_ERROR
                   => BelraRoStatusCode.E_INSTALLATION_ERROR
             , InstallationStatus.NameValue.BINARIES_DOWNLOAD_ERROR
                   => BelraRoStatusCode.E_BINARIES_FAILED_DOWNLOAD
             , InstallationStatus.NameValue.BINARIES_HASH_ERROR
                   => BelraRoStatusCode.E_BINARIES_HASH_ERROR
             , InstallationStatus.NameValue.UNKNOWN => BelraRoStatusCode.E_UNKNOWN
             , _                                    => BelraRoStatusCode.E_UNKNOWN
           };

    #endregion
    
    #region COMMON METHODS

    /// <summary>
    /// Builds one OperationStatusChanged from a domain status event and publishes it. The operation
    /// status comes from ConvertToBelraRoOperationStatus: PROCESS_METADATA and DOWNLOADING_BINARIES
    /// become DOWNLOADING, busy, command, not-allowed, metadata-update and binary download or hash
    /// errors become FINISHED_REJECTED, installation errors FINISHED_ERROR, ALREADY_UPDATED
    /// FINISHED_WARNING, and any unmatched name UNKNOWN.
    /// </summary>
    private void PublishStatus(InstallationStatusChanged msg)
    {
        // Download events take the progress-based code; all other statuses use the name table.
        var belraRoStatusCode
            = InstallationStatus.DOWNLOADING_BINARIES
                                .Equals(msg.Status)
                  ? ConvertToBelraRoStatusCode(msg.DownloadProgress.Global)
                  : ConvertToBelraRoStatusCode(msg.Status);

        // OperationCorrelationId is sent in string form. Progress is the event's own Progress
        // field, separate from the DownloadProgress.Global value used for the status code.
        var operationStatusChangedMsg
            = new OperationStatusChanged(msg.CorrelationId, msg.OperationCorrelationId.ToString(),
                                         ConvertToBelraRoOperationStatus(msg.Status),

                                         msg.Status.Description, belraRoStatusCode,
                                         msg.MainComponentModule.ComponentName,
                                         msg.MainComponentModule.ComponentVersion, msg.Progress);

        _mediator.Tell(
                       new Publish(
                                   OperationStatusChanged.TOPIC,
                                   operationStatusChangedMsg
                                  )
                      );
    }

    /// <summary>
    /// Publishes a download event when global progress is 100, or when it differs from the last
    /// published value and at least 5 seconds have passed since that publication. With the last
    /// publish at 40% at t=0: 40% at t=7 is dropped as unchanged, 45% at t=3 is dropped as too
    /// soon, 45% at t=6 is published, and 100% at t=6.5 is published regardless of the interval.
    /// </summary>
    private bool ShouldPublishDownloadStatus(InstallationStatusChanged msg)
    {
        var interval = TimeSpan.FromSeconds(5);
        var maxStatus = 100;
        // Any event reporting 100 is published, repeats included, so completion is never held back
        // by the interval.
        var hasReachedMaxStatus = maxStatus.Equals(msg.DownloadProgress.Global);
        if (hasReachedMaxStatus)
            return true;

        // The variable is reused to hold the current progress for the comparison below.
        maxStatus = msg.DownloadProgress.Global;
        // Null when nothing has been published in this phase; int.Equals then receives a boxed
        // null and returns false, so the check below treats the value as changed.
        var lastMaxStatus = _lastDownloadStatus?.Installation.DownloadProgress?.Global;
        // This is a plain inequality test, so a percentage lower than the last published one also
        // passes.
        var hasClimbed = !maxStatus.Equals(lastMaxStatus);
        if (!hasClimbed)
            return false;

        var now = DateTime.Now;
        var lastTimestamp = _lastDownloadStatus?.Timestamp;

        // With no earlier timestamp the default DateTime of year 1 is used, so the elapsed time
        // far exceeds 5 seconds and the event is published. DateTime.Now is local time, so clock
        // adjustments shift the measured interval.
        return interval <= now.Subtract(lastTimestamp ?? default);
    }

    #endregion 
}
