/*
 * Immutable record that pairs a cloud connection status with a message text.
 */
using SelreDor.UI.Domain.Enumerations;

namespace SelreDor.UI.Domain.DTOs
{
    public record CloudConnectionDetails(CloudConnectionStatus Status, string Message);
}
