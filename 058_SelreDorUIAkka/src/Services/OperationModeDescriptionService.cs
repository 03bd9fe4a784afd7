/*
 * Turns JSON text into an OperationModeDescription by copying the deserialized fields one to one.
 * The two timeout strings are converted to TimeSpan values.
 */
using Newtonsoft.Json;
using SelreDor.UI.Akka.PackageDescription;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Services;

public class OperationModeDescriptionService : IOperationModeDescriptionService
{
    public OperationModeDescription ParseOperationModeDescription(string content)
    {
        var attributes = JsonConvert.DeserializeObject<OperationModeDescriptionAttributes>(content);

        // A missing or unparsable string leaves the value at TimeSpan.Zero. For example,
        // "00:05:00" gives five minutes and "abc" gives zero.
        TimeSpan.TryParse(attributes.Timeout, out var timeout);
        TimeSpan.TryParse(attributes.DisplayTimeout, out var displayTimeout);

        return new OperationModeDescription(
            attributes.Name,
            attributes.DisplayName,
            attributes.Version,
            attributes.Filename,
            timeout,
            displayTimeout,
            attributes.EULAFile,
            attributes.EULAFileHash,
            attributes.Signature,
            attributes.FileNameHash,
            attributes.Packages);
    }
}
