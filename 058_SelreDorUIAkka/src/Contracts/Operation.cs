/*
 * Numbered operation states from STARTED (0) to UNKNOWN (8); explicit values fix each name's
 * number.
 */
namespace SelreDor.UI.Akka.Contracts
{
    public enum Operation
    {
        STARTED = 0,
        DOWNLOADING = 1,
        FINISH_DOWNLOAD_FAILED = 2,
        INSTALLING = 3,
        FINISH_SUCCESS = 4,
        FINISH_ERROR = 5,
        FINISH_ERROR_METADATA = 6,
        FINISH_ERROR_TIMEOUT_METADATA = 7,
        UNKNOWN = 8
    }
}
