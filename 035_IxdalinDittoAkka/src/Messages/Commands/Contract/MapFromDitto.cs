/*
 * Base message for data arriving from Ditto, carrying a correlation id and the raw content bytes;
 * a null content array is rejected on construction.
 */
using System.Text;

using Ixdalin.Ditto.Akka.Messages.Contract;


namespace Ixdalin.Ditto.Akka.Messages.Commands.Contract;

public abstract record MapFromDitto : MessageIdentifiable<Guid>
{
    private readonly byte[] _content;

    public MapFromDitto(Guid correlationId, byte[] content) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(content);

        _content = content;
    }
    
    public byte[] Content => _content;

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("MapFromDitto");
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    protected override bool PrintMembers(StringBuilder builder)
    {
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }
        builder.Append("Content = ");
        // Appending the array as an object prints its type name rather than the bytes, giving text
        // like "MapFromDitto { CorrelationId = ..., Content = System.Byte[] }".
        builder.Append((object?)Content);
        return true;
    }
}
