/*
 * Declares metadata lookup and validation keyed by correlation id and component name, where an
 * empty repository path is the default except when validating a whole repository.
 */
using InstallationDomain.Akka.Features.Metadata;

namespace InstallationDomain.Akka.Services.Contract;

public interface IMetadataMapper
{
    string GetMetadataValue(Guid correlationId, string componentName, string key, string repositoryPath = "");

    MetadataValidationStatus ValidateMetadata(Guid correlationId, string componentName,
        string repositoryPath = "");

    MetadataValidationStatus ValidateMetadataRepository(Guid correlationId, string repositoryPath);
}
