/*
 * Contract that resolves a manifest bucket's local path and validates the bucket to a status.
 */
using Ixdalin.Scoop.Akka.Features.Manifest;


namespace Ixdalin.Scoop.Akka.Services.Contract;

public interface IManifestsRepository
{
    string GetLocalManifestPath(string manifestBucket);
    ScoopBucketStatus ValidateManifestBucket(string manifestBucket);
}
