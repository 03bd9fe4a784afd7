/*
 * Message that carries install operation details, with its correlation id passed to the
 * MessageIdentifiable base.
 */
namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands
{
    using System;
    using Ixdalin.BelraRo.Akka.Features.Software.DTOs;
    using Ixdalin.BelraRo.Akka.Messages.Contract;

    public record InstallCommand
    (
        Guid correlationId,
        InstallOperationDetails Command
    ) : MessageIdentifiable<Guid>(correlationId)
        , IEquatable<InstallCommand>
    {
        /// <summary>
        /// Holds the record's own type name, so renaming the record changes this topic string.
        /// </summary>
        public static readonly string TOPIC = nameof(InstallCommand);
    }
}
