/*
 * Actor that runs one package installation at a time. In Ready it accepts an install or resume
 * command, records the requester, correlation id and a starting status, publishes the command
 * through the peer-to-peer handler, and switches to Installing. In Installing it forwards each
 * status update to the requester, answers status queries with the latest update, and returns to
 * Ready once a final status arrives or the idle timeout fires. BecomeReady clears the shared
 * fields, so the requester and last status are only valid during an installation.
 */
using System;
using System.Linq;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using Ixdalin.SelreDor.SDK.Services.Contract;
using ResumeInstallPackage = Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands.ResumeInstallPackage;

namespace Ixdalin.SelreDor.SDK.Features.Software.Actors;

public sealed class InstallPackageManager : ReceiveActor
{
    public const string Name = "InstallPackageManager";

    private readonly global::Akka.Event.ILoggingAdapter _log;

    private readonly ISelreDorPeerToPeerHandler _selreDorHandler;

    private Guid _operationId;
    private IActorRef _sender;
    private InstallationStatusChanged? _lastStatus;

    /// <summary>
    /// Statuses that end an installation; any status not listed here, such as START or INSTALLING,
    /// keeps the actor in Installing.
    /// </summary>
    private readonly InstallationStatus[] _finalStatus =
    [
        InstallationStatus.FINISH_ERROR,
        InstallationStatus.FINISH_ERROR_ALREADYUPDATED,
        InstallationStatus.FINISH_ERROR_METADATA,
        InstallationStatus.FINISH_ERROR_TIMEOUT_METADATA,
        InstallationStatus.FINISH_SUCCESS,
        InstallationStatus.FINISH_ERROR_DOWNLOAD_BINARIES
    ];

    public InstallPackageManager(ISelreDorPeerToPeerHandler selreDorHandler)
    {
        ArgumentNullException.ThrowIfNull(selreDorHandler);
        _selreDorHandler = selreDorHandler;
        _log = Context.GetLogger<SerilogLoggingAdapter>();
        BecomeReady();
    }

    public static Props CreateProps(ISelreDorPeerToPeerHandler selreDorHandler)
    {
        return Props.Create<InstallPackageManager>(selreDorHandler);
    }

    /// <summary>
    /// When a handler throws, the requester is sent a FINISH_ERROR status at 100% progress carrying
    /// the exception message before Akka restarts the actor, so the caller still gets a terminal
    /// reply; other message types get no reply.
    /// </summary>
    protected override void PreRestart(Exception cause, object? message)
    {
        switch (message)
        {
            case InstallPackage installPackage:
                // The same package is used as both module arguments, and the third value is left
                // empty because the failed command supplies none.
                var p = new PackageModule(installPackage.Package.Name, installPackage.Package.Version, string.Empty);
                var st = new InstallationStatusChanged(installPackage.CorrelationId,
                    installPackage.InstallationCorrelationId, p, p, InstallationStatus.FINISH_ERROR, 100,
                    cause.Message, installPackage.Timeout);

                Sender.Tell(st);
                break;
            case ResumeInstallPackage installPackage:
                var p1 = new PackageModule(installPackage.Package.Name, installPackage.Package.Version,
                    string.Empty);
                var st1 = new InstallationStatusChanged(installPackage.CorrelationId,
                    installPackage.InstallationCorrelationId, p1, p1, InstallationStatus.FINISH_ERROR, 100,
                    cause.Message, installPackage.Timeout);

                Sender.Tell(st1);
                break;
        }

        base.PreRestart(cause, message);
    }


    /// <summary>
    /// Only install and resume commands are handled here; status updates or queries that arrive
    /// while idle are unhandled.
    /// </summary>
    private void Ready()
    {
        Receive<InstallPackage>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            _sender = Sender;
            _operationId = msg.CorrelationId;
            var package = new PackageModule(msg.Package.Name, msg.Package.Version, string.Empty);

            // The initial status is kept so that a timeout or query before the first device update
            // still has a package, correlation ids and timeout to report; a fresh install starts
            // at START.
            _lastStatus = new InstallationStatusChanged(msg.CorrelationId, msg.InstallationCorrelationId, package,
                package, InstallationStatus.START, 0, string.Empty, msg.Timeout);

            // The behaviour is switched before publishing, so a reply that comes back at once is
            // handled by Installing rather than lost in Ready.
            Become(Installing);

            _selreDorHandler.PublishMessage(Context, msg, Self);
            // Akka's receive timeout counts idle time, so each incoming status update restarts the
            // countdown rather than limiting the whole installation.
            SetReceiveTimeout(msg.Timeout);
        });

        Receive<ResumeInstallPackage>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            _sender = Sender;
            _operationId = msg.CorrelationId;
            var package = new PackageModule(msg.Package.Name, msg.Package.Version, string.Empty);

            // A resumed installation starts as INSTALLING instead of START, with progress still at
            // 0.
            _lastStatus = new InstallationStatusChanged(msg.CorrelationId, msg.InstallationCorrelationId, package,
                package, InstallationStatus.INSTALLING, 0, string.Empty, msg.Timeout);

            Become(Installing);

            _selreDorHandler.PublishMessage(Context, msg, Self);
            SetReceiveTimeout(msg.Timeout);
        });
    }

    /// <summary>
    /// While installing, further install or resume commands are unhandled, so a second installation
    /// cannot start until this one ends.
    /// </summary>
    private void Installing()
    {
        Receive<ReceiveTimeout>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, _operationId);
            // _lastStatus is never null here because both Ready handlers set it before switching;
            // the timeout reply reuses its ids and packages and overrides only the status,
            // progress and message.
            var result = _lastStatus with
            {
                Status = InstallationStatus.FINISH_ERROR, Progress = 100, Message = "Operation Timeout Expired"
            };
            _sender.Tell(result);
            BecomeReady();
        });

        // Updates are forwarded without checking their correlation id against _operationId, and
        // each one replaces the stored status.
        Receive<InstallationStatusChanged>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            _lastStatus = msg;
            _sender.Tell(msg);

            if (_finalStatus.Contains(msg.Status))
            {
                // The timeout is cleared before returning to Ready, so no stale ReceiveTimeout
                // reaches the idle actor.
                SetReceiveTimeout(null);
                BecomeReady();
            }
        });

        // Status queries are answered to the asker, not the original requester, so any actor can
        // poll progress; with no stored status nothing is sent.
        Receive<MapCurrentInstallation>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            if (_lastStatus is not null)
            {
                Sender.Tell(_lastStatus);
            }
        });
    }

    private void BecomeReady()
    {
        _sender = Nobody.Instance;
        _operationId = Guid.Empty;
        _lastStatus = null;

        Become(Ready);
    }
}
