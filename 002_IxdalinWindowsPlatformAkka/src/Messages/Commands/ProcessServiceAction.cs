/*
 * Builds a command asking for one named service to be started, stopped or restarted within a time
 * limit. Static factories fix the action, so callers pass only the id, the service name and,
 * optionally, a timeout. The constructor gives the correlation id to ProcessCommand and the
 * timeout, as milliseconds, to SetTimeout.
 */
using System;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands;

public record ProcessServiceAction : ProcessCommand
{
    public enum ProcessActionService
    {
        Start,
        Stop,
        Restart
    }

    public static ProcessServiceAction StartService(Guid correlationId, string serviceName, TimeSpan timeOut)
    {
        return new ProcessServiceAction(correlationId, serviceName, ProcessActionService.Start, timeOut);
    }
    public static ProcessServiceAction StopService(Guid correlationId, string serviceName, TimeSpan timeOut)
    {
        return new ProcessServiceAction(correlationId, serviceName, ProcessActionService.Stop, timeOut);
    }
    public static ProcessServiceAction RestartService(Guid correlationId, string serviceName, TimeSpan timeOut)
    {
        return new ProcessServiceAction(correlationId, serviceName, ProcessActionService.Restart, timeOut);
    }

    /// <summary>
    /// Without a timeout, start and stop default to 10000 ms, which is 10 seconds.
    /// </summary>
    public static ProcessServiceAction StartService(Guid correlationId, string serviceName)
    {
        return new ProcessServiceAction(correlationId, serviceName, ProcessActionService.Start, TimeSpan.FromMilliseconds(10000));
    }
    public static ProcessServiceAction StopService(Guid correlationId, string serviceName)
    {
        return new ProcessServiceAction(correlationId, serviceName, ProcessActionService.Stop, TimeSpan.FromMilliseconds(10000));
    }
    /// <summary>
    /// Restart defaults to 20000 ms, twice the start and stop limit.
    /// </summary>
    public static ProcessServiceAction RestartService(Guid correlationId, string serviceName)
    {
        return new ProcessServiceAction(correlationId, serviceName, ProcessActionService.Restart, TimeSpan.FromMilliseconds(20000));
    }

#nullable disable
    public ProcessServiceAction(Guid correlationId, string serviceName, ProcessActionService action, TimeSpan timeOut) : base(correlationId)
    {
        ServiceName = serviceName;
        Action = action;
        // TotalMilliseconds is a double, so a TimeSpan of 1.5 seconds passes 1500 to SetTimeout.
        SetTimeout(timeOut.TotalMilliseconds);

    }
    /// <summary>
    /// Private init setters mean only code inside this record can set these values, so the service
    /// and action are fixed once the command is built.
    /// </summary>
    public string ServiceName { get; private init; }
    public ProcessActionService Action { get; private init; }
}
