/*
 * Maps a SelreDorCommand request to a collection type constrained to enumerate ComponentCommand
 * values built from the same three type arguments.
 */
using SharedDomain.Messages.Commands;
using System.Collections.Generic;

namespace SharedDomain.Services
{
    public interface ICommandProviderService<TCommand,TArgs,TComponent,TComponentCommand> 
        where TComponentCommand : IEnumerable<ComponentCommand<TCommand,TArgs,TComponent>>
    {
        TComponentCommand MapFromCommandSequence(SelreDorCommand commandRequest);

    }
}
