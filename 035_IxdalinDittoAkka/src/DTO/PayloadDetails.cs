/*
 * Carries one converted payload string inside the mappers' result events.
 */
namespace Ixdalin.Ditto.Akka.DTO;

public record PayloadDetails(string Payload);
