/*
 * Immutable record describing a sensor a provider offers: name, unit, update interval and
 * category.
 */
namespace Ixdalin.BelraRo.Akka.Features.Health.DTOs;

public record HealthProviderAvailableSensor(string Name, string Unit, int UpdateInterval, string Category);
