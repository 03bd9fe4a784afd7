/*
 * Named collection type for InstallerDetails entries; it adds no members to the base Collection.
 */
using System.Collections.ObjectModel;

namespace ApplianceFinder.DTO
{
    public class KnowInstallers : Collection<InstallerDetails>
    {
    }
}
