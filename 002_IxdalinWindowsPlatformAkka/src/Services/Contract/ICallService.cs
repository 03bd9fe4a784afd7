/*
 * Contract for a disposable service that runs a ProcessSystemCall and returns a
 * ProcessedSystemCall.
 */
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;

namespace Ixdalin.WindowsPlatform.Akka.Services.Contract;

public interface ICallService : IDisposable
{
    #region Actions

    /// <summary>
    /// Returns the service itself so it can be chained into Execute, and must come before it, as
    /// SystemCallsProcessor does.
    /// </summary>
    ICallService SetCall(ProcessSystemCall processSystemCall);
    ProcessedSystemCall Execute();
    Task<ProcessedSystemCall> ExecuteAsync();

    #endregion
}
