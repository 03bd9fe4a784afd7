/*
 * Maps JSON package text to an IPackageDescriptionSummary. Only the module types carrying a "dip:"
 * marker are kept, and component details come from the first listed component, if there is one.
 */
using Ixdalin.Foundation.Collections.Generic;
using Newtonsoft.Json;
using SelreDor.UI.Akka.PackageDescription;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.Akka.ValueObject;
using SelreDor.UI.Akka.ValueObject.Contract;

namespace SelreDor.UI.Akka.Services;

public class PackageDescriptionService : IPackageDescriptionService
{
    public IPackageDescriptionSummary MapPackageDescriptionValues(string content)
    {
        var attributes = JsonConvert.DeserializeObject<PackageDescriptionAttributes>(content);

        var softwareModuleTypes = new List<string>();
        if (attributes.SoftwareModuleTypes != null)
        {
            attributes.SoftwareModuleTypes.ForEach(softwareModuleType =>
            {
                // Only entries containing "dip:" are kept, reduced to the text after the last
                // colon; "x:dip:viewer" becomes "viewer". A null list gives an empty array.
                if (softwareModuleType.Contains("dip:"))
                {
                    softwareModuleTypes.Add(softwareModuleType.Split(":").LastOrDefault());
                }
            });
        }

        // With no components, or a null list, the summary gets an empty SoftwareComponent.
        // Otherwise only the first component is used, and an unparsable timeout becomes
        // TimeSpan.Zero.
        var componentAttribute = attributes.Components?.FirstOrDefault();
        if (componentAttribute == null)
        {
            return new PackageDescriptionSummary(attributes.Name, attributes.Version, softwareModuleTypes.ToArray());
        }

        TimeSpan.TryParse(componentAttribute.Timeout, out var timeout);
        return new PackageDescriptionSummary(attributes.Name, attributes.Version, softwareModuleTypes.ToArray(),
            componentAttribute.Name, componentAttribute.MetadataFilename, timeout, componentAttribute.EULAFile,
            componentAttribute.EULAFileHash, componentAttribute.Hash);
    }
}
