/*
 * A message that names an operation-mode file to validate, plus optional retry settings: a maximum
 * attempt count, an initial backoff time and a factor for increasing it. The one-argument
 * constructor sets zero attempts, a zero backoff and a zero factor.
 */
using System.IO.Abstractions;
using Ixdalin.Foundation;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Commands
{
  public sealed record ValidateOperationMode
  {
    public ValidateOperationMode(IFileInfo operationModeFile)
      : this(operationModeFile, 0, TimeSpan.Zero, 0)
    { }

    public ValidateOperationMode(
      IFileInfo operationModeFile,
      int maximumRetryAttempts,
      TimeSpan backoffTime,
      double backoffTimeIncreaseFactor)
    {
      // Only the file is checked, with ThrowIfNull; the retry values are stored as given, so
      // negative counts or factors are not rejected.
      this.OperationModeFile = operationModeFile.ThrowIfNull(nameof(operationModeFile));
      this.MaximumRetryAttempts = maximumRetryAttempts;
      this.BackoffTime = backoffTime;
      this.BackoffTimeIncreaseFactor = backoffTimeIncreaseFactor;
    }

    public int MaximumRetryAttempts { get; }

    public TimeSpan BackoffTime { get; }

    public double BackoffTimeIncreaseFactor { get; }

    public IFileInfo OperationModeFile { get; }
  }
}
