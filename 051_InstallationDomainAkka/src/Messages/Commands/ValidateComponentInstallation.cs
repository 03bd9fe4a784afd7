/*
 * Request keyed by a requestor id; the parameterless constructor generates a new random id.
 */
using System;

namespace InstallationDomain.Akka.Messages.Commands
{
    public record ValidateComponentInstallation(Guid RequestorId)
    {
        public ValidateComponentInstallation() : this(Guid.NewGuid()) { }
    }
}
