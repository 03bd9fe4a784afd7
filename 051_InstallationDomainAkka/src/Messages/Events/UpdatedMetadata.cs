/*
 * Wraps the outcome of a metadata update as a Result. The constructor called decides whether it
 * holds the completed side or the failed side.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Messages.Events
{
    [Serializable]
    public class UpdatedMetadata
    {
        public UpdatedMetadata(UpdateMetadataCompleted result)
        {
            Info = Result.Ok<UpdateMetadataCompleted, UpdateMetadataFailed>(result);
        }

        public UpdatedMetadata(UpdateMetadataFailed error)
        {
            Info = Result.Error<UpdateMetadataCompleted, UpdateMetadataFailed>(error);
        }
        public Result<UpdateMetadataCompleted, UpdateMetadataFailed> Info { get; }
    }
}
