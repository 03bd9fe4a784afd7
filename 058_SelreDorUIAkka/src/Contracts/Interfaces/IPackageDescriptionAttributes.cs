/*
 * Mutable package description attributes: name, version, module types and V1 component attributes.
 * An implementation converts them into a PackageDescriptionSummary value.
 */
using static SelreDor.UI.Akka.ValueObjects;
using System.Collections.Generic;

namespace SelreDor.UI.Akka.Contracts.Interfaces
{
    public interface IPackageDescriptionAttributes
    {
        string Name { get; set; }
        string Version { get; set; }
        IEnumerable<string> SoftwareModuleTypes { get; set; }
        IEnumerable<V1.ComponentAttributes> Components { get; set; }
        PackageDescriptionSummary ToPackageDescriptionSummary();
    }
}
