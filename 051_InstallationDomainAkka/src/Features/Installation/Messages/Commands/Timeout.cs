/*
 * Record wrapping a TimeSpan; its default constructor gives zero, for which IsZero is true.
 */
namespace InstallationDomain.Akka.Features.Installation.Messages.Commands;

public record Timeout(TimeSpan Duration)
{
    public Timeout() : this(default(TimeSpan))
    { }

    public bool IsZero => Duration.Equals(TimeSpan.Zero);
}
