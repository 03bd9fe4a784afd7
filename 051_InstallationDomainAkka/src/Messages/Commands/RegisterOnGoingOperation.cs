/*
 * Registers an operation under a requestor id.
 */
using InstallationDomain.Akka.DTO.Interface;

namespace InstallationDomain.Akka.Messages.Commands
{
    public record RegisterOnGoingOperation(Guid RequestorId, IOperationDetails Operation)
    {
        /// <summary>
        /// Without a requestor, a fresh random Guid is created for it.
        /// </summary>
        public RegisterOnGoingOperation(IOperationDetails Operation) : this(Guid.NewGuid(), Operation) { }
    }
}
