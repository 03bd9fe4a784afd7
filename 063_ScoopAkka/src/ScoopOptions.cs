/*
 * Settings under the configuration section name "Scoop", carrying the bucket path.
 */
namespace Scoop.Akka;

public class ScoopOptions
{
    public static string Options = "Scoop";

    public string BucketPath { get; set; }
}
