/*
 * Runs one system call through a fixed sequence of logging hooks for an Akka actor. The
 * constructor keeps the actor context and a logger taken from it. SetCall stores the call and then
 * runs Initialize, SetCommand, AddArguments and AddParameters in that order. Each hook is virtual
 * and here only logs with the call's correlation and execution ids. Execute and ExecuteAsync read
 * the same stored call, so SetCall has to run first.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using System.Threading.Tasks;
using Akka.Util.Internal;

namespace Ixdalin.WindowsPlatform.Akka.Services;

public abstract class CallService : ICallService
{
    /// <summary>
    /// Set only by SetCall; every hook and both Execute methods read it, so calling them before
    /// SetCall dereferences null when they log.
    /// </summary>
    protected ProcessSystemCall ProcessSystemCall;
    protected readonly IUntypedActorContext Context;
    protected ILoggingAdapter Log;

    protected CallService(IUntypedActorContext context)
    {
        Context = context;
        Log = context.GetLogger();
    }


    public virtual ICallService SetCall(ProcessSystemCall processSystemCall)
    {
        ProcessSystemCall = processSystemCall;

        // Overrides rely on this order: Initialize runs before the command is set, and arguments
        // are added before parameters. The hooks' return values are ignored here, so an override
        // must work through state rather than the instance it returns.
        Initialize();

        SetCommand();
        AddArguments();
        AddParameters();

        return this;
    }

    protected virtual ICallService Initialize()
    {
        Log.Info("[{CorrelationId}][{ExecutionId}] Initializing {CommandName}",
            ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId, ProcessSystemCall.CommandName);

        return this;
    }

    protected virtual ICallService SetCommand()
    {
        Log.Info("[{CorrelationId}][{ExecutionId}] Set command {Command}",
            ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId, ProcessSystemCall.Command);

        return this;
    }

    protected virtual ICallService AddArguments()
    {
        var arguments = ProcessSystemCall.Arguments;

        // The null-conditional call skips the loop when Arguments is null, so a call with no
        // arguments logs no argument lines.
        arguments?.ForEach(argument =>
        {
            Log.Info("[{CorrelationId}][{ExecutionId}] Add Argument {Argument}",
                ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId, argument);
        });

        return this;
    }

    protected virtual ICallService AddParameters()
    {
        var parameters = ProcessSystemCall.Parameters;

        parameters?.ForEach(parameter =>
        {
            // A parameter whose Value is null is logged by its name alone.
            if (parameter.Value != null)
            {
                Log.Info("[{CorrelationId}][{ExecutionId}] Add Parameter {Parameter} with Value {Value}",
                    ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId, parameter.Parameter, parameter.Value);
            }
            else
            {
                Log.Info("[{CorrelationId}][{ExecutionId}] Add Parameter {Parameter}",
                    ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId, parameter.Parameter);
            }
        });

        return this;
    }


    /// <summary>
    /// The base version only logs and returns null, and ExecuteAsync below does the same; any real
    /// result has to come from an override.
    /// </summary>
    public virtual ProcessedSystemCall Execute()
    {
        Log.Info("[{CorrelationId}][{ExecutionId}] Executing command correlated",
            ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId);

        return null;
    }

    public virtual Task<ProcessedSystemCall> ExecuteAsync()
    {
        Log.Info("[{CorrelationId}][{ExecutionId}] Executing command correlated",
            ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId);

        return null;
    }


    public virtual void Dispose()
    {
        
    }

}
