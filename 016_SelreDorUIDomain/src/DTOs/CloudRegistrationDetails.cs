/*
 * Immutable record that pairs a registration status with an optional, nullable message.
 */
using SelreDor.UI.Domain.Enumerations;

namespace SelreDor.UI.Domain.DTOs
{
    public record CloudRegistrationDetails(RegistrationStatus Status, string? Message);
}
