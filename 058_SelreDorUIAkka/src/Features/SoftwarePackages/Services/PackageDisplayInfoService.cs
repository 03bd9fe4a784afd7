/*
 * Deserializes package display info JSON and copies its name, component and subcomponents into a
 * PackageDisplayInfoRepresentation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SelreDor.UI.Akka.Contracts.V1;
using SelreDor.UI.Akka.Features.SoftwarePackages.Services.Contract;
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Services
{
    internal sealed class PackageDisplayInfoService : IPackageDisplayInfoService
    {
        /// <summary>
        /// JSON errors are not caught here, so they reach the caller.
        /// </summary>
        public PackageDisplayInfoRepresentation? ParsePackageDisplayInfoValues(string content)
        {
            var packageDisplayInfo = JsonConvert.DeserializeObject<PackageDisplayInfoAttributes>(content);

            return new PackageDisplayInfoRepresentation(
                packageDisplayInfo!.Name,
                packageDisplayInfo.Component,
                MapSubComponents(packageDisplayInfo.SubComponents));
        }

        private static IEnumerable<PackageDisplayInfoSubComponent> MapSubComponents(IEnumerable<SubComponentAttributes>? subComponents)
        {
            // A missing subcomponent list maps to an empty sequence, so the representation never
            // holds null subcomponents.
            if (subComponents == null)
            {
                return Array.Empty<PackageDisplayInfoSubComponent>();
            }

            // Select is lazy: each subcomponent is converted when the sequence is enumerated, not
            // here.
            return subComponents.Select(subComponent =>
                new PackageDisplayInfoSubComponent(subComponent.Name, subComponent.Component));
        }
    }
}
