/*
 * Packages a device's hardware details as a UI message, built by an explicit cast from a
 * MappedDeviceHardware event.
 */
using Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Events;
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.About.Actors;

public sealed record DivarIPDetailsObtained(
    string HostName, 
    string FamilyName, 
    string CTN, 
    string SerialNumber, 
    string ChassisType) : IMessage
{
    /// <summary>
    /// The cast reads every field from Outcome.Ok, so it expects an event that carries a successful
    /// outcome.
    /// </summary>
    public static explicit operator DivarIPDetailsObtained(MappedDeviceHardware msg)
    {
        return new DivarIPDetailsObtained(
            msg.Outcome.Ok.HostName, 
            msg.Outcome.Ok.FamilyName, 
            msg.Outcome.Ok.CTN, 
            msg.Outcome.Ok.SerialNumber, 
            msg.Outcome.Ok.ChassisType);
    }
}
