/*
 * Settings holder for the bucket path that the manifest mapper resolves.
 */
namespace Ixdalin.Scoop.Akka.Features.Manifest.Configurations;

public class ScoopOptions
{
    public static string Options = "Scoop";

    public string BucketPath { get; set; }
}
