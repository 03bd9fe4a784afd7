/*
 * Carries a directory and a requester id; the one-argument constructor generates a new random id.
 */
using System;

namespace InstallationDomain.Akka.Messages.Commands
{
    public record ValidateFilesIntegrity(Guid RequesterId, string Directory)
    {
        public ValidateFilesIntegrity(string directory) : this(Guid.NewGuid(), directory) { }
    }
}
