/*
 * Worker that answers two kinds of request about the log file's producer: a state check, and a
 * full status that also carries the most recent mapped log data. Both take the current time as the
 * ping and ask the log file service for the status, passing the configured path and update
 * interval. If a handler throws, PreRestart sends the matching response type carrying the
 * exception, so either request still gets an answer.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using SuperDoctor.Akka.Configurations;
using SuperDoctor.Akka.DTO;
using SuperDoctor.Akka.DTO.Interface;
using SuperDoctor.Akka.Messages.Commands;
using SuperDoctor.Akka.Messages.Events;
using SuperDoctor.Akka.Messages.Queries;
using SuperDoctor.Akka.Services.Contract;

namespace SuperDoctor.Akka.Actors;

public class SuperDoctorOperatorActor : ReceiveActor
{
    public const string Name = nameof(SuperDoctorOperatorActor);
    private readonly ILogging _log;
    private readonly ILogFileService _service;
    private readonly SuperDoctorOptions _options;

    public SuperDoctorOperatorActor(SuperDoctorOptions options, ILogFileService logFileService)
    {
        _options = options.ThrowIfNull(nameof(options))!;
        _service = logFileService.ThrowIfNull(nameof(logFileService))!;
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        Become(Ready);
    }

    public static Props CreateProps(SuperDoctorOptions options, ILogFileService logFileService)
    {
        return Props.Create<SuperDoctorOperatorActor>(options, logFileService);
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
        // The reply type follows the failing message's type: StateRequest yields StateResponse,
        // MapFullStatus yields MappedFullStatus, and any other message gets no reply.
        if (message is StateRequest stateRequest)
        {
            Sender.Tell(new StateResponse(stateRequest.RequestorId, cause));
        }
        else if (message is MapFullStatus mapFullStatus)
        {
            Sender.Tell(new MappedFullStatus(mapFullStatus.RequestorId, cause));
        }

        base.PreRestart(cause, message);
    }

    private void Ready()
    {
        Receive<StateRequest>(
            msg =>
            {
                _log.Info(nameof(StateRequest), $"Requestor: {msg.RequestorId}");
                // Taken before the status call, so the ping marks when handling began rather than
                // when the status was ready.
                var mostRecentTimestamp = DateTimeOffset.Now;
                var status = _service.LogFileProducerStatus(_options.LogFile!.Path, _options.LogFile.UpdateIntervalSeconds);
                var stateResponse = new StateResponse(msg.RequestorId,
                    new StateElement(mostRecentTimestamp, status));
                Sender.Tell(stateResponse);
            });

        Receive<MapFullStatus>(
            msg =>
            {
                _log.Info(nameof(MapFullStatus), $"Requestor: {msg.RequestorId}");
                var mostRecentTimestamp = DateTimeOffset.Now;
                var status = _service.LogFileProducerStatus(_options.LogFile!.Path, _options.LogFile.UpdateIntervalSeconds);
                // A separate service call from the status one; StatusDetails turns a null sensor
                // sequence into an empty map, so a null result here still builds a valid response.
                var logFileData = _service.MapLogMostRecentData(_options.LogFile!.Path);
                var mappedFullStatus = new MappedFullStatus(msg.RequestorId,
                    new StatusDetails(mostRecentTimestamp, status, logFileData!));
                Sender.Tell(mappedFullStatus);
            });
    }
}
