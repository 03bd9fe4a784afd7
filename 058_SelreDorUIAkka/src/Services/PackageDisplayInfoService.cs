/*
 * Deserializes a display-info JSON string into PackageDisplayInfoAttributes and then copies it
 * into the PackageDisplayInfoRepresentation value object. Sub-components are mapped one by one
 * into PackageDisplayInfoSubComponent values.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SelreDor.UI.Akka.PackageDescription;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Services
{
  public class PackageDisplayInfoService : IPackageDisplayInfoService
  {
    public PackageDisplayInfoRepresentation MapPackageDisplayInfoValues(string content)
    {
      var attributes = JsonConvert.DeserializeObject<PackageDisplayInfoAttributes>(content);
      var subComponents = MapSubComponents(attributes.SubComponents);

      return new PackageDisplayInfoRepresentation(attributes.Name, attributes.Component, subComponents);
    }

    /// <summary>
    /// A missing "SubComponents" array gives an empty sequence, so callers can enumerate the result
    /// without a null check.
    /// </summary>
    private IEnumerable<PackageDisplayInfoSubComponent> MapSubComponents(IEnumerable<SubComponentAttributes> subComponents)
    {
      if (subComponents == null)
      {
        return Enumerable.Empty<PackageDisplayInfoSubComponent>();
      }

      // Select is deferred, so the sub-component objects are built only when the result is
      // enumerated, and a fresh set is built on every enumeration.
      return subComponents.Select(subComponent => new PackageDisplayInfoSubComponent(subComponent.Name, subComponent.Component));
    }
  }
}
