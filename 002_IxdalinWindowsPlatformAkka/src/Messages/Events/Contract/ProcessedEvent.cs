/*
 * Base event for a finished execution, identified by correlation and execution ids. It has
 * standard, warning and error output text that only code in the same assembly can set after
 * construction.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Events.Contract;

using System;

public abstract record ProcessedEvent(Guid CorrelationId, Guid ExecutionId)
{
    public string? StandardOutput { get; private set; }
    public string? WarningOutput { get; private set; }
    public string? ErrorOutput { get; private set; }

    /// <summary>
    /// Only this constructor fills ErrorOutput at creation; otherwise all three outputs stay null
    /// until the internal setters run.
    /// </summary>
    public ProcessedEvent(Guid correlationId, Guid executionId, string errorOutput) : this(correlationId, executionId)
    {
        SetErrorOutput(errorOutput);
    }

    internal void SetStandardOutput(string standardOutput)
    {
        StandardOutput = standardOutput;
    }

    internal void SetWarningOutput(string warningOutput)
    {
        WarningOutput = warningOutput;
    }

    internal void SetErrorOutput(string errorOutput)
    {
        ErrorOutput = errorOutput;
    }
}
