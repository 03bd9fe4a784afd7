/*
 * Read-only description of an available sensor: name, unit, integer update interval and category.
 */
namespace Ixdalin.BelraRo.Akka.DTO.Interface
{
    public interface IHealthProviderAvailableSensor
    {
        string Name { get; }

        string Unit { get; }

        int UpdateInterval { get; }

        string Category { get; }
    }
}
