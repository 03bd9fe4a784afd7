/*
 * Read-only view of one active sensor: its name, value and rating, all as strings.
 */
namespace Ixdalin.BelraRo.Akka.DTO.Interface
{
    public interface IHealthProviderActiveSensor
    {
        string Name { get; }

        string Value { get; }

        string Rating { get; }
    }
}
