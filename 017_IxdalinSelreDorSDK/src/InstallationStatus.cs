/*
 * Stages of a package installation, from START through downloading and installing to one success
 * value or several error values.
 */
namespace Ixdalin.SelreDor.SDK
{
    public enum InstallationStatus
    {
        START,
        PREPARING,
        DOWNLOADING,
        INSTALLING,
        FINISH_SUCCESS,
        FINISH_ERROR,
        FINISH_ERROR_ALREADYUPDATED,
        FINISH_ERROR_METADATA,
        FINISH_ERROR_TIMEOUT_METADATA,
        FINISH_ERROR_DOWNLOAD_BINARIES,
    }
}
