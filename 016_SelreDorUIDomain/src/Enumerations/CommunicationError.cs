/*
 * Lists communication error kinds; TIMEOUT is the sole member and also the default value.
 */
namespace SelreDor.UI.Domain.Enumerations
{
    public enum CommunicationError
    {
        TIMEOUT
    }
}
