using Ixdalin.Foundation;
using Ixdalin.BelraRo.Akka.DTO.Interface;

namespace Ixdalin.BelraRo.Akka.Messages.Events;
/// <summary>
/// Record equality compares requestor id, provider and the Result field by field.
/// </summary>
public record MappedHealthProviderAvailable
{
    private readonly Guid _requestorId;
    private readonly string _provider;
    private readonly Result<IHealthProviderSummary, Exception> _details;

    /// <summary>
    /// Health Provider(s) were seen on the network.
    /// </summary>
    /// <param name="requestorId">Unique identifier for who requested the available providers</param>
    /// <param name="provider">The health provider.</param>
    /// <param name="details">The summary of the health provider, or the error that occurred.</param>
    public MappedHealthProviderAvailable(Guid requestorId, string provider, Result<IHealthProviderSummary, Exception> details)
    {
        _requestorId = requestorId.ThrowIfNull(nameof(requestorId));
        // Only the main constructor runs these checks. The Ok and Error overloads chain into it,
        // so every instance goes through the same checks.
        _provider = provider.ThrowIfNull(nameof(provider));
        _details = details.ThrowIfNull(nameof(details));
    }

    /// <summary>
    /// Success form. The summary is wrapped as Ok, so consumers always read Details as a Result.
    /// </summary>
    public MappedHealthProviderAvailable(Guid requestorId, string provider, IHealthProviderSummary details)
          : this(requestorId, provider, Result.Ok<IHealthProviderSummary, Exception>(details)) { }

    /// <summary>
    /// Failure form. The exception is wrapped as Error and keeps the provider name, so the failure
    /// can be traced to one provider.
    /// </summary>
    public MappedHealthProviderAvailable(Guid requestorId, string provider, Exception error)
        : this(requestorId, provider, Result.Error<IHealthProviderSummary, Exception>(error)) { }

    public Guid RequestorId
    {
        get { return _requestorId; }
    }

    public string Provider
    {
        get { return _provider; }
    }

    public Result<IHealthProviderSummary, Exception> Details
    {
        get { return _details; }
    }
}
