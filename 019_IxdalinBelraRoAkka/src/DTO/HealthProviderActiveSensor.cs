/*
 * Immutable record holding one active sensor's name, rating and value, all strings assigned once
 * by the constructor.
 */
using Ixdalin.BelraRo.Akka.DTO.Interface;

namespace Ixdalin.BelraRo.Akka.DTO;

public record HealthProviderActiveSensor : IHealthProviderActiveSensor
{
    public HealthProviderActiveSensor(string name, string rating, string value)
    {
        Name   = name;
        Rating = rating;
        Value  = value;
    }

    public string Value { get; }

    public string Rating { get; }

    public string Name { get; }
}
