/*
 * Unit enumeration for sensor readings, chosen from a sensor name.
 */
using Ixdalin.Foundation;
using System;

namespace SuperDoctor.Akka;

public class SuperDoctorUnit : Enumeration
{
    public static readonly SuperDoctorUnit CELSIUS        = new(0, "Celsius");
    public static readonly SuperDoctorUnit RPM            = new(1, "Rotations Per Minute");
    public static readonly SuperDoctorUnit CLASSIFICATION = new(2, "Classification");

    private SuperDoctorUnit(int value, string name) : base(value, name) { }

    /// <summary>
    /// Uses a case-insensitive substring match, checking temp before FAN, so CPU Temp FAN maps to
    /// CELSIUS; names with neither, such as a numeric column, fall back to CLASSIFICATION.
    /// </summary>
    public static SuperDoctorUnit ConvertToSuperDoctorUnit(string sensor)
    {
        if (sensor.Contains("temp", StringComparison.OrdinalIgnoreCase))
            return CELSIUS;
        if (sensor.Contains("FAN", StringComparison.OrdinalIgnoreCase))
            return RPM;

        return CLASSIFICATION;
    }
}
