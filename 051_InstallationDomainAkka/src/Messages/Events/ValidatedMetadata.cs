/*
 * Holds a component's metadata validation outcome: either ValidMetadata or InvalidMetadata with
 * its reason, chosen by the constructor called.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Messages.Events
{
    public class ValidatedMetadata
    {
        public ValidatedMetadata(string componentName, ValidMetadata result)
        {
            ComponentName = componentName;
            Info = Result.Ok<ValidMetadata, InvalidMetadata>(result);
        }

        public ValidatedMetadata(string componentName, InvalidMetadata error)
        {
            ComponentName = componentName;
            Info = Result.Error<ValidMetadata, InvalidMetadata>(error);
        }
        public string ComponentName { get; }
        public Result<ValidMetadata, InvalidMetadata> Info { get; }
    }
}
