/*
 * Classifies things by their "type" attribute against the configured DMS and camera types. It also
 * builds DMSInfo for the configured thing id from optional certificate data.
 */
using DMS.Akka.Messages.Queries;
using DMS.Akka.Services.Interfaces;

namespace DMS.Akka.Services;

public sealed class DMSMapService : IDMSMapService
{
    private readonly DMSConfig _dmsConfig;

    public DMSMapService(DMSConfig dmsConfig)
    {
        _dmsConfig = dmsConfig;
    }
    
    /// <summary>
    /// Lazy filter: nothing is checked until the result is enumerated, and the input is read again
    /// on each enumeration.
    /// </summary>
    public IEnumerable<Thing> GetCamerasOnly(IEnumerable<Thing> things)
    {
        foreach (var thing in things)
        {
            if (IsCamera(thing))
                yield return thing;
        }           
    }

    /// <summary>
    /// Returns the first thing whose type matches DMSType, or null when none does or the sequence
    /// is empty.
    /// </summary>
    public Thing GetDmsThing(IEnumerable<Thing> things)
    {
        foreach (var thing in things)
        {
            if (IsDms(thing))
                return thing;
        }
        return null;
    }

    private bool IsDms(Thing thing)
    {
        if (thing.Attributes.AdditionalProperties.Count > 0 && thing.Attributes.AdditionalProperties.ContainsKey("type"))
        {
            var value = thing.Attributes.AdditionalProperties["type"];
            if (value == null) 
                return false;
            // ToString turns whatever value the JSON produced into text, and the match against the
            // configured type is exact and case-sensitive; IsCamera works the same way.
            return value.ToString() == _dmsConfig.DMSType;
        }
                
        return false;
    }

    private bool IsCamera(Thing thing)
    {
        if (thing.Attributes.AdditionalProperties.Count > 0 && thing.Attributes.AdditionalProperties.ContainsKey("type"))
        {
            var value = thing.Attributes.AdditionalProperties["type"];
            if (value == null) 
                return false;
            return value.ToString() == _dmsConfig.CameraType;
        }
        return false;
    }

    public DMSInfo GetDmsInfo(CertificateData certificateData)
    {
        if (certificateData == null!)
            return new DMSInfo(_dmsConfig.DmsThingId);
       
        // Picks the first mode containing EncryptMode as a substring: modes "a-X" and "b-Y" with
        // EncryptMode "Y" give "b-Y". With no match, First throws InvalidOperationException, and
        // null Modes give a null mode.
        var mode = certificateData.Modes?.First(mode => mode.Contains(_dmsConfig.EncryptMode)); 
        
        return new DMSInfo(_dmsConfig.DmsThingId, certificateData.Certificate, mode);
    }
}
