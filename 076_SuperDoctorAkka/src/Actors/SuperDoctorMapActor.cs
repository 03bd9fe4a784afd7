/*
 * Worker that asks the log file service for the most recent data in the configured log file and
 * replies with it, tagged with the request's requestor id. If handling throws, PreRestart replies
 * with the exception instead, so the requester still gets a MappedLogMostRecentData.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using SuperDoctor.Akka.Configurations;
using SuperDoctor.Akka.DTO.Interface;
using SuperDoctor.Akka.Messages.Commands;
using SuperDoctor.Akka.Messages.Events;
using SuperDoctor.Akka.Services.Contract;

namespace SuperDoctor.Akka.Actors;

public class SuperDoctorMapActor : ReceiveActor
{
    public const string Name = nameof(SuperDoctorMapActor);
    private readonly ILogging _log;
    private readonly ILogFileService _service;
    private readonly SuperDoctorOptions _options;

    public SuperDoctorMapActor(SuperDoctorOptions options, ILogFileService logFileService)
    {
        _options = options.ThrowIfNull(nameof(options))!;
        _service = logFileService.ThrowIfNull(nameof(logFileService))!;
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());

        Become(Ready);
    }

    public static Props CreateProps(SuperDoctorOptions options, ILogFileService logFileService)
    {
        return Props.Create<SuperDoctorMapActor>(options, logFileService);
    }

    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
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

    protected override void PreRestart(Exception cause, object message)
    {
        // Only a failing MapLogMostRecentData gets an error reply; any other message behind the
        // restart is passed on with no reply.
        if (message is MapLogMostRecentData msg)
        {
            Sender.Tell(new MappedLogMostRecentData(msg.RequestorId, cause));
        }

        base.PreRestart(cause, message);
    }

    private void Ready()
    {
        Receive<MapLogMostRecentData>(
            msg =>
            {
                _log.Info(nameof(MapLogMostRecentData), $"Requestor: {msg.RequestorId}");
                // LogFile is used without a null check; ValidateSuperDoctorOptions rejects options
                // whose LogFile is null or whose Path is blank.
                var logFileData = _service.MapLogMostRecentData(_options.LogFile!.Path);
                var response = new MappedLogMostRecentData(msg.RequestorId, logFileData);
                // Sender is the actor that sent the request, which is the cluster actor when that
                // actor started this worker.
                Sender.Tell(response);
            });
    }
}
