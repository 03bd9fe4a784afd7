/*
 * Base message for data to be sent to Ditto, naming the target thing and the DittoCommand whose
 * topic will be used. Both values are checked on construction and exposed read-only.
 */
using System.Text;

using Ixdalin.Ditto.Akka.Messages.Contract;


namespace Ixdalin.Ditto.Akka.Messages.Commands.Contract;

public abstract record MapToDitto : MessageIdentifiable<Guid>
{
    private readonly string _thingId;
    private readonly DittoCommand _command;

    public MapToDitto(Guid correlationId, string thingId, DittoCommand command) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(thingId);
        ArgumentNullException.ThrowIfNull(command);

        // Empty or whitespace-only ids such as "" or "  " also raise ArgumentNullException, with
        // no parameter name, the same exception type as a null id.
        if (string.IsNullOrWhiteSpace(thingId))
        {
            throw new ArgumentNullException();
        }

        _thingId = thingId;
        _command = command;
    }

    public string ThingId => _thingId;

    public DittoCommand Command => _command;

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("MapToDitto");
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
        builder.Append("ThingId = ");
        builder.Append((object?)ThingId);
        // This separator is written unconditionally, so Command always follows ThingId in the
        // printed text.
        builder.Append(", ");
        builder.Append("Command = ");
        builder.Append((object?)Command);

        return true;
    }
}
