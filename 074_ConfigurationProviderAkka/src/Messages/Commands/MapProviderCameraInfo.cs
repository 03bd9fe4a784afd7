/*
 * Asks for provider cameras from a path, with an encryption flag.
 */
namespace ConfigurationProvider.Akka.Messages.Commands
{
    public sealed record MapProviderCameraInfo(Guid RequesterId, string FullPath, bool IsEncrypted);
}
