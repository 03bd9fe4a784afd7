/*
 * Immutable command naming an operation mode file to validate, together with retry settings; both
 * constructors end in the four-argument one, which sets every read-only property once.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ixdalin.Foundation;
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Messages.Command;

public record ValidateOperationMode
{
    /// <summary>
    /// Without retry arguments the message carries zero attempts, a TimeSpan.Zero backoff and an
    /// increase factor of 0.
    /// </summary>
    public ValidateOperationMode(IFileInfo operationModeFile) : this(operationModeFile, 0, TimeSpan.Zero, 0)
    {
    }

    public ValidateOperationMode(IFileInfo operationModeFile, int maximumRetryAttempts, TimeSpan backoffTime, double backoffTimeIncreaseFactor)
    {
        OperationModeFile = operationModeFile.ThrowIfNull(nameof(operationModeFile));
        MaximumRetryAttempts = maximumRetryAttempts;
        BackoffTime = backoffTime;
        BackoffTimeIncreaseFactor = backoffTimeIncreaseFactor;
    }

    public int MaximumRetryAttempts { get; }

    public TimeSpan BackoffTime { get; }

    public double BackoffTimeIncreaseFactor { get; }

    public IFileInfo OperationModeFile { get; }
}
