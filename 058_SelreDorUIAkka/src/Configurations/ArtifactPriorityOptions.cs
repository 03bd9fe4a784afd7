/*
 * Turns a drive type into a numeric priority taken from the configured Order set. A listed
 * identifier yields its position plus one, an unlisted identifier or a null Order yields 0, and
 * drive types with no mapping yield 99.
 */
using Ixdalin.Foundation.Collections.Generic;

namespace SelreDor.UI.Akka.Configurations;

public class ArtifactPriorityOptions
{
    public const string OPTIONS = "ArtifactPriority";

    public const string LOCAL_IDENTIFIER = "Local";
    public const string REMOVABLE_IDENTIFIER = "Removable";
    public const string NETWORKMAPPING_IDENTIFIER = "NetworkMapping";
    public const string INTERNET_IDENTIFIER = "Internet";

    public HashSet<string> Order { get; set; }

    public int ObtainPriority(DriveType driveType)
    {
        // With Order {"Removable","Local"}, a Fixed drive resolves Local at position 1 and gets 2,
        // and a CDRom drive shares the Removable priority.
        var Priority = driveType switch
        {
            DriveType.Fixed => GetPriority(LOCAL_IDENTIFIER),
            DriveType.Removable => GetPriority(REMOVABLE_IDENTIFIER),
            DriveType.CDRom => GetPriority(REMOVABLE_IDENTIFIER),
            DriveType.Network => GetPriority(NETWORKMAPPING_IDENTIFIER),
            _ => 99,
        };
        return Priority;
    }

    /// <summary>
    /// if identifier does not exist in priority order, retrun 0.
    /// </summary>
    /// <param name="identifier"></param>
    /// <returns></returns>
    public int GetPriority(string identifier)
        => (Order ?? new()).Contains(identifier) ? Order.GetIndexOf(identifier) + 1 : 0;
}
