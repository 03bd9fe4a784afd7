namespace Ixdalin.BelraRo.Akka.Messages.Queries;

using Foundation.Collections.Generic;
using Foundation;

/// <summary>
///     Query to return provisioning of device.
/// </summary>
public class MappedProvisioningInfo
{
    /// <summary>
    ///     Mapped provisioning info.
    /// </summary>
    public Result<IReadOnlyDictionary<string, object>, Exception> Info { get; }

    /// <summary>
    ///     Ctor.
    /// </summary>
    /// <param name="result">
    ///     Payload containing provisioning info.
    /// </param>
    public MappedProvisioningInfo(IEnumerable<KeyValuePair<string, object>> result)
    {
        // Same copy rule as connection info: a duplicate key throws. This is a class, not a
        // record, so equality is by reference.
        var info = result.ThrowIfNull(nameof(result)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        Info = Result.Ok(new ReadOnlyDictionary<string, object>(info) as IReadOnlyDictionary<string, object>);
    }

    /// <summary>
    ///     Ctor
    /// </summary>
    /// <param name="error">
    ///     Error.
    /// </param>
    public MappedProvisioningInfo(Exception error)
    {
        // The error case carries no partial values.
        Info = Result.Error<IReadOnlyDictionary<string, object>>(error);
    }
}
