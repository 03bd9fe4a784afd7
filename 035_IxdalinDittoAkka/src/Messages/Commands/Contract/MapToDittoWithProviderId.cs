/*
 * Extends MapToDitto with a provider id that is validated like the thing id and printed after the
 * inherited members.
 */
using System.Text;


namespace Ixdalin.Ditto.Akka.Messages.Commands.Contract;

public abstract record MapToDittoWithProviderId : MapToDitto
{
    private readonly string _providerId;

    public MapToDittoWithProviderId(Guid correlationId, string thingId, DittoCommand command, string providerId) 
        : base(correlationId, thingId, command)
    {
        ArgumentNullException.ThrowIfNull(providerId);

        // An empty or whitespace-only provider id raises ArgumentNullException, just like a null
        // one.
        if (string.IsNullOrWhiteSpace(providerId))
        {
            throw new ArgumentNullException();
        }
        
        _providerId = providerId;
    }

    public string ProviderId => _providerId;

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("MapToDittoWithProviderId");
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
        // The base PrintMembers always returns true, so the ", " separator is always written
        // before ProviderId.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        builder.Append("ProviderId = ");
        builder.Append((object?)ProviderId);

        return true;
    }
}
