/*
 * Carries dependency names to be mapped; a null sequence is rejected at construction.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Messages.Commands
{
    [Serializable]
    public class MapDependencies
    {
        public IEnumerable<string> Dependencies { get; }
        public MapDependencies(IEnumerable<string> dependencies)
        {
            Dependencies = dependencies.ThrowIfNull(nameof(dependencies));
        }
    }
}
