/*
 * Immutable record describing a sensor that can be offered: its name, unit, category and update
 * interval, set once through the constructor.
 */
using Ixdalin.BelraRo.Akka.DTO.Interface;

namespace Ixdalin.BelraRo.Akka.DTO;

public record HealthProviderAvailableSensor : IHealthProviderAvailableSensor
{
    #region Properties

    /// <summary>
    /// name
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// unit
    /// </summary>
    public string Unit { get; }

    /// <summary>
    /// updateInterval
    /// </summary>
    public int UpdateInterval { get; }

    /// <summary>
    /// category
    /// </summary>
    public string Category { get; }

    #endregion
    
    #region Constructor

    /// <summary>
    /// Arguments are stored as given, with no null or range checks, so UpdateInterval may be zero
    /// or negative.
    /// </summary>
    public HealthProviderAvailableSensor(string name, string unit, int updateInterval, string category)
    {
        Name           = name;
        Unit           = unit;
        UpdateInterval = updateInterval;
        Category       = category;
    }

    #endregion
}
