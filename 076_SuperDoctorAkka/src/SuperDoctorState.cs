/*
 * Producer status enumeration with only DOWN (0) and RUNNING (1); the private constructor forbids
 * other values.
 */
using Ixdalin.Foundation;

namespace SuperDoctor.Akka;

public class SuperDoctorState : Enumeration
{
    public static readonly SuperDoctorState DOWN    = new(0, nameof(DOWN));
    public static readonly SuperDoctorState RUNNING = new(1, nameof(RUNNING));

    private SuperDoctorState(int value, string name) : base(value, name) { }
}
