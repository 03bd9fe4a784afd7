/*
 * Base record for process commands: each instance gets a fresh ExecutionId at construction,
 * separate from the caller's CorrelationId. It carries timeout, retry and output flags, which are
 * set only through chainable methods that mutate this instance and return it. Copies made with a
 * `with` expression keep the same ExecutionId, because the initializer runs only at construction.
 */
using Ixdalin.WindowsPlatform.Akka.Messages.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;

public abstract record ProcessCommand : MessageIdentifiable<Guid>
{
    protected ProcessCommand(Guid CorrelationId) : base(CorrelationId)
    {
    }

    /// <summary>
    /// Gets the command execution identifier.
    /// </summary>
    public Guid ExecutionId { get; } = Guid.NewGuid();

    /// <summary>
    /// Gets the timeout for this command.
    /// </summary>
    public TimeSpan Timeout { get; private set; }

    /// <summary>
    /// Stays 0 until SetRetries is called.
    /// </summary>
    public int MaxNumberOfRetries { get; private set; }

    public bool ReturnOutput { get; private set; }

    public bool ReturnWarningOutput { get; private set; }

    public bool ReturnErrorOutput { get; private set; }

    public ProcessCommand SetTimeout(double milliseconds)
    {
        // For example, SetTimeout(1500) gives 1.5 seconds.
        Timeout = TimeSpan.FromMilliseconds(milliseconds);
        return this;
    }

    public ProcessCommand SetRetries(int maxNumberOfRetries)
    {
        MaxNumberOfRetries = maxNumberOfRetries;
        return this;
    }

    public ProcessCommand WithReturnOutput()
    {
        ReturnOutput = true;
        return this;
    }

    public ProcessCommand WithReturnWarningOutput()
    {
        ReturnWarningOutput = true;
        return this;
    }

    public ProcessCommand WithReturnErrorOutput()
    {
        ReturnErrorOutput = true;
        return this;
    }

    /// <summary>
    /// Yields only CorrelationId, so positional deconstruction gives one value.
    /// </summary>
    public void Deconstruct(out Guid CorrelationId)
    {
        CorrelationId = this.CorrelationId;
    }
}
