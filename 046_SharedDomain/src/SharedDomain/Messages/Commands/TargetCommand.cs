/*
 * Abstract generic record that bundles a requester id, a command, a component name, a target, a
 * timeout, a repository URL and a correlation id, leaving the id, command and target types to
 * derived records. The protected constructor copies each argument into an init-only property, and
 * Deconstruct hands them back in the same seven-position order.
 */
#nullable enable
using Ixdalin.Foundation;

namespace SharedDomain.Messages.Commands;

public abstract record TargetCommand<TId, TCommand, TTarget>
{
    protected TargetCommand(TId requesterId,
                         TCommand command,
                         string componentName,
                         TTarget Target,
                         Timeout timeout, string repositoryUrl, string correlationId)
    {
        this.requesterId = requesterId;
        this.command = command;
        this.componentName = componentName;
        this.Target = Target;
        this.timeout = timeout;
        this.repositoryUrl = repositoryUrl;
        this.correlationId = correlationId;
    }

    public TId requesterId { get; init; }

    public TCommand command { get; init; }

    public string? componentName { get; init; }

    public TTarget Target { get; init; }

    public Timeout timeout { get; init; }

    public string? repositoryUrl { get; init; }

    public string correlationId { get; init; }

    /// <summary>
    /// Positional deconstruction follows constructor order, as in var (id, cmd, name, target,
    /// timeout, url, corrId) = command; the out parameters mirror the property annotations, so name
    /// and url may come back null.
    /// </summary>
    public void Deconstruct(out TId requesterId,
                            out TCommand command,
                            out string? componentName,
                            out TTarget Target,
                            out Timeout timeout, out string? repositoryUrl, out string correlationId)
    {
        requesterId = this.requesterId;
        command = this.command;
        componentName = this.componentName;
        Target = this.Target;
        timeout = this.timeout;
        repositoryUrl = this.repositoryUrl;
        correlationId = this.correlationId;
    }
}
