/*
 * Command that asks for the current connection status and is identified only by its correlation
 * id. TOPIC holds the type name as a string.
 */
using System;
using System.Text;
using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Commands;

public record FetchConnectionStatus : MessageIdentifiable<Guid>
{
    public FetchConnectionStatus(Guid CorrelationId) : base(CorrelationId)
    {
    }

    public static readonly string TOPIC = nameof(FetchConnectionStatus);

    public void Deconstruct(out Guid CorrelationId)
    {
        CorrelationId = this.CorrelationId;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("FetchConnectionStatus");
        builder.Append(" { ");
        // PrintMembers writes the base record's members. The space is added only when it wrote
        // something, so an empty result reads "FetchConnectionStatus { }".
        if (PrintMembers(builder))
            builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }
}
