/*
 * Immutable record holding one active sensor's name, rating and value, all as strings.
 */
namespace Ixdalin.BelraRo.Akka.Features.Health.DTOs;

public record HealthProviderActiveSensor(string Name, string Rating, string Value);
