/*
 * Validation outcome keyed by requester; the one-argument constructor yields IsValid false and an
 * empty LicenseContent.
 */
using System;

namespace SelreDor.UI.Akka.Messages.Event
{
    public record OperationModeIntegrityValidated(Guid RequesterId, bool IsValid, string LicenseContent)
    {
        public OperationModeIntegrityValidated(Guid requesterId) : this(requesterId, false, string.Empty){}
    }
}
