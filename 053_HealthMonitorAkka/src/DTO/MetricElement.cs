/*
 * Immutable record describing a metric by its name, unit and category.
 */
using HealthMonitor.Akka.DTO.Interface;

namespace HealthMonitor.Akka.DTO;

public record MetricElement(string Name, string Unit, string Category) : IMetricElement;
