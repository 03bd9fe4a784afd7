/*
 * Parses package description JSON into a summary. It first reads only the schema number to pick
 * the V1 or V2 attribute contract, then converts through the shared attribute interface.
 */
using System;
using Newtonsoft.Json;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Akka.Contracts.Interfaces;
using SelreDor.UI.Akka.Contracts.V1;
using SelreDor.UI.Akka.Contracts.V2;
using SelreDor.UI.Akka.Features.SoftwarePackages.Services.Contract;
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Services
{
    internal sealed class PackageDescriptionService : IPackageDescriptionService
    {
        public PackageDescriptionSummary? ParsePackageDescriptionValues(string content)
        {
            try
            {
                var dataSchema = JsonConvert.DeserializeObject<DataSchemaNumberAttribute>(content);
                // Any schema number other than V2 falls back to the V1 contract.
                var packageDescFileAttrs =
                dataSchema!.DataSchemaNumber == DataSchemaNumber.V2
                ? JsonConvert.DeserializeObject<SelreDor.UI.Akka.Contracts.V2.PackageDescriptionAttributes>(content) as IPackageDescriptionAttributes
                : JsonConvert.DeserializeObject<SelreDor.UI.Akka.Contracts.V1.PackageDescriptionAttributes>(content) as IPackageDescriptionAttributes;
                return packageDescFileAttrs?.ToPackageDescriptionSummary();
            }
            catch (Exception)
            {
                // Malformed JSON lands here, as does a null first deserialization, so callers get
                // null rather than an exception.
                return null;
            }
        }
    }
}
