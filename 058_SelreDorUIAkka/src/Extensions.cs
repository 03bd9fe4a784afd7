/*
 * Translates between the SDK's installation status values and the UI's Operation values, and sorts
 * Operation values into finished, succeeded or failed. The mapping loses detail one way, so
 * converting a status to an operation and back does not always return the original status.
 */
using Ixdalin.SelreDor.SDK;
using SelreDor.UI.Akka.Contracts;

namespace SelreDor.UI.Akka;
public static class Extensions
{
    /// <summary>
    /// PREPARING folds into STARTED and FINISH_ERROR_ALREADYUPDATED into FINISH_ERROR; any status
    /// not listed becomes UNKNOWN rather than throwing.
    /// </summary>
    public static Operation ConvertToOperation(this InstallationStatus status)
    {
        return status switch
        {
            InstallationStatus.START => Operation.STARTED,
            InstallationStatus.PREPARING => Operation.STARTED,
            InstallationStatus.DOWNLOADING => Operation.DOWNLOADING,
            InstallationStatus.INSTALLING => Operation.INSTALLING,
            InstallationStatus.FINISH_SUCCESS => Operation.FINISH_SUCCESS,
            InstallationStatus.FINISH_ERROR => Operation.FINISH_ERROR,
            InstallationStatus.FINISH_ERROR_ALREADYUPDATED => Operation.FINISH_ERROR,
            InstallationStatus.FINISH_ERROR_METADATA => Operation.FINISH_ERROR_METADATA,
            InstallationStatus.FINISH_ERROR_TIMEOUT_METADATA => Operation.FINISH_ERROR_TIMEOUT_METADATA,
            InstallationStatus.FINISH_ERROR_DOWNLOAD_BINARIES => Operation.FINISH_DOWNLOAD_FAILED,
            _ => Operation.UNKNOWN,
        };
    }

    /// <summary>
    /// Not a true inverse: an operation made from PREPARING comes back as START, and one made from
    /// ALREADYUPDATED comes back as FINISH_ERROR. UNKNOWN and any unlisted value throw
    /// NotImplementedException, so an operation that came from an unmapped status cannot be
    /// converted back.
    /// </summary>
    public static InstallationStatus ConvertToInstallationStatus(this Operation operation)
    {
        return operation switch
        {
            Operation.STARTED => InstallationStatus.START,
            Operation.DOWNLOADING => InstallationStatus.DOWNLOADING,
            Operation.INSTALLING => InstallationStatus.INSTALLING,
            Operation.FINISH_SUCCESS => InstallationStatus.FINISH_SUCCESS,
            Operation.FINISH_ERROR => InstallationStatus.FINISH_ERROR,
            Operation.FINISH_ERROR_METADATA => InstallationStatus.FINISH_ERROR_METADATA,
            Operation.FINISH_ERROR_TIMEOUT_METADATA => InstallationStatus.FINISH_ERROR_TIMEOUT_METADATA,
            Operation.FINISH_DOWNLOAD_FAILED => InstallationStatus.FINISH_ERROR_DOWNLOAD_BINARIES,
            Operation.UNKNOWN => throw new NotImplementedException(),
            _ => throw new NotImplementedException()
        };
    }

    /// <summary>
    /// STARTED, DOWNLOADING, INSTALLING and UNKNOWN give false; every other listed value is
    /// terminal.
    /// </summary>
    public static bool IsFinished(this Operation operation)
    {
        return operation.IsFinishedWithSuccess() || operation.IsFinishedWithError();
    }

    /// <summary>
    /// Only these four values count as failures; UNKNOWN and any value not listed here are treated
    /// as not failed.
    /// </summary>
    public static bool IsFinishedWithError(this Operation operation)
    {
        return operation switch
        {
            Operation.FINISH_DOWNLOAD_FAILED or
            Operation.FINISH_ERROR or
            Operation.FINISH_ERROR_METADATA or
            Operation.FINISH_ERROR_TIMEOUT_METADATA => true,
            _ => false
        };
    }

    public static bool IsFinishedWithSuccess(this Operation operation)
    {
        return operation == Operation.FINISH_SUCCESS;
    }
}
