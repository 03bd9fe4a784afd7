/*
 * Event holding just a text message; record equality compares instances by that message.
 */
using JetBrains.Annotations;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events;

[UsedImplicitly]
public record MapPackageDisplayInfoFailed
{
    public MapPackageDisplayInfoFailed(string message)
    {
        Message = message;
    }

    public string Message { get; }
}
