/*
 * Immutable event listing installed packages keyed by string, optionally tied to the requester
 * that asked for them.
 */
using Ixdalin.Foundation;
using Ixdalin.BelraRo.Akka.DTO.Interface;

namespace Ixdalin.BelraRo.Akka.Messages.Events;
public record MappedPackagesInstalled
{
    private readonly Guid _requestorId;
    private readonly IReadOnlyDictionary<string, IPackageDetails> _packages;

    public MappedPackagesInstalled(Guid requestorId,
                                IEnumerable<KeyValuePair<string, IPackageDetails>> packages)
    {
        _requestorId = requestorId;
        // The pairs are copied with ToDictionary before wrapping, so the event does not share the
        // caller's collection; a duplicate or null key makes it throw.
        var dict = packages.ThrowIfNull(nameof(packages)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        _packages = new Foundation.Collections.Generic.ReadOnlyDictionary<string, IPackageDetails>(dict);
    }

    public MappedPackagesInstalled(IEnumerable<KeyValuePair<string, IPackageDetails>> packages)
        : this(Guid.NewGuid(), packages) { }

    public Guid RequestorId
    {
        get { return _requestorId; }
    }

    public IReadOnlyDictionary<string, IPackageDetails> Packages
    {
        get { return _packages; }
    }
}
