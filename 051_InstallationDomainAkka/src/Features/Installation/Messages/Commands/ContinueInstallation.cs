using System;
using System.Collections.Generic;

namespace InstallationDomain.Akka.Features.Installation.Messages.Commands;

using InstallationDomain.Akka.Messages.Contract;

/// <summary>
/// Start the rest of the Installation once the update registry is done with setting or validating the dependencies.
/// </summary>
/// <param name="CorrelationId">The <see cref="CorrelationId"/> which identified the validation run</param>
/// <param name="MainCommand">The command of the installation</param>
/// <param name="Commands">The collection of dependencies/additional commands</param>
public record ContinueInstallation(Guid CorrelationId, SelreDorCommand MainCommand, IEnumerable<SelreDorCommand> Commands) : MessageIdentifiable<Guid>(CorrelationId);
