/*
 * Immutable record of an unregister outcome: a detailed status, a separate success flag and an
 * optional message.
 */
using SelreDor.UI.Domain.Enumerations;

namespace SelreDor.UI.Domain.DTOs
{
    public record UnregistrationResult(UnregisterStatus Status, bool Success, string? Message);
}
