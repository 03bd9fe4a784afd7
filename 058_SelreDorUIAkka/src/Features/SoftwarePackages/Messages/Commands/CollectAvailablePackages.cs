/*
 * Command to collect available packages; the parameterless form tags it with a fresh Guid.
 */
using System;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands
{
    public record CollectAvailablePackages(Guid RequesterId)
    {
        public CollectAvailablePackages() : this(Guid.NewGuid())
        {
        }
    }
}
