/*
 * Immutable record pairing a provider state with its ping timestamp.
 */
using HealthMonitor.Akka.DTO.Interface;

namespace HealthMonitor.Akka.DTO;

public record StateElement(ProviderState State, DateTimeOffset Ping) : IStateElement;
