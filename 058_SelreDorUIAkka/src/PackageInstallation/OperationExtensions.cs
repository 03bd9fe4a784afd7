/*
 * Converts an SDK installation status into the Operation value used for reporting.
 */
using Ixdalin.SelreDor.SDK;

namespace SelreDor.UI.Akka.PackageInstallation
{
  public class OperationExtensions
  {
    public static Operation ConvertToOperationStatus(InstallationStatus status)
    {
      switch (status)
      {
        case InstallationStatus.Started:
          return Operation.STARTED;
        case InstallationStatus.Installing:
          return Operation.INSTALLING;
        case InstallationStatus.FinishedSuccess:
          return Operation.FINISH_SUCCESS;
        case InstallationStatus.FinishedError:
        // A signature failure and a general failure both map to FINISH_ERROR, so callers cannot
        // tell them apart from the Operation value.
        case InstallationStatus.FinishedErrorSignature:
          return Operation.FINISH_ERROR;
        case InstallationStatus.FinishedErrorMetadata:
          return Operation.FINISH_ERROR_METADATA;
        // Any other status, including an undefined enum value cast from an integer, becomes
        // UNKNOWN instead of throwing.
        default:
          return Operation.UNKNOWN;
      }
    }
  }
}
