/*
 * Immutable record of a register outcome: a detailed status, a separate success flag and an
 * optional message.
 */
using SelreDor.UI.Domain.Enumerations;

namespace SelreDor.UI.Domain.DTOs
{
    public record RegistrationResult(RegisterStatus Status, bool Success, string? Message);
}
