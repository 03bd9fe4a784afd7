/*
 * Carries no data; its presence signals valid metadata.
 */
namespace InstallationDomain.Akka.Messages.Events
{
    public class ValidMetadata
    {
    }
}
