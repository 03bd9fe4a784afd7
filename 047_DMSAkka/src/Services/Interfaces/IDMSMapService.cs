using DMS.Akka.Messages.Queries;

namespace DMS.Akka.Services.Interfaces;
/// <summary>
/// Picks cameras and the DMS thing out of a list of things, and supplies the DMSInfo that request
/// URLs are built from. certificateData may be omitted.
/// </summary>
public interface IDMSMapService
{
    /// <summary>
    /// Gets a collection Cameras
    /// </summary>
    public IEnumerable<Thing> GetCamerasOnly(IEnumerable<Thing> things);
    /// <summary>Gets the Device Management System thing</summary>
    /// <param name="things">collection of things whose could containg a DMS thing</param>
    /// <returns>DMS thing</returns>
    public Thing GetDmsThing(IEnumerable<Thing> things);
    /// <summary>Gets the DMS info</summary>
    /// <param name="certifcateData">certificate data</param>
    /// <returns>DMSInfo data required to build the http URLs to get to the API</returns>
    public DMSInfo GetDmsInfo(CertificateData? certifcateData = null);
}
