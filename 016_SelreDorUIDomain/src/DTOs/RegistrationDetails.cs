/*
 * Immutable record that carries only a remote identifier string.
 */
namespace SelreDor.UI.Domain.DTOs
{
    public record RegistrationDetails(string RemoteID);
}
