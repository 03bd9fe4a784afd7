/*
 * Reports that a provider's gateway service is available, with its details kept as a read-only
 * snapshot of the given pairs; the correlation Guid and provider go to the base event.
 */
using Ixdalin.BelraRo.Akka.Features.Software.Messages.Contract.Events;

namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Events;

public record MappedGatewayServiceAvailable : MappedGatewayServiceEvent<Guid>
{
  private readonly IReadOnlyDictionary<string, string> _details;

  public MappedGatewayServiceAvailable(Guid correlationId, string provider,
    IEnumerable<KeyValuePair<string, string>> details) : base(correlationId, provider)
  {
    ArgumentNullException.ThrowIfNull(details);
    // ToDictionary throws on a null or repeated key.
    _details = details.ToDictionary(
      keySelector: kvp => kvp.Key,
      elementSelector: kvp => kvp.Value
    ).AsReadOnly();
  }

  public IReadOnlyDictionary<string, string> Details => _details;

  public static readonly string TOPIC = nameof(MappedGatewayServiceAvailable);
}
