/*
 * Outcomes of an installation check; the manager branches on NONE, INSTALLED and anything else.
 */
namespace InstallationDomain.Akka.Features.Installation.Features.Installation.Messages.Events;

public enum ValidationStatus
{
    NONE,
    INSTALLED,
    NOT_INSTALLED
}
