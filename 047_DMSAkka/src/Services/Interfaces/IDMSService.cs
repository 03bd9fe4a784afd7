using DMS.Akka.Messages.Commands;
using DMS.Akka.Messages.Events;

namespace DMS.Akka.Services.Interfaces;
/// <summary>
/// Each inner sequence from MapHttpRequestSequence fits one HttpRequestSequence, and HttpActor runs
/// its requests in order, so a request can rely on earlier ones in the same group. HttpActor stores
/// any received status code as Ok, so whether a code is expected is decided separately, by
/// IsHttpCodeExpected.
/// </summary>
public interface IDMSService
{
    /// <summary>
    /// Maps the collection of Dms commands into a collection of http requests and their dependencies
    /// </summary>
    /// <param name="commands">Collection of internal DMS commands</param>
    /// <param name="parameters">Any dictionary with data to be used during the mapping</param>
    IEnumerable<IEnumerable<HttpRequest>> MapHttpRequestSequence(DMSInfo dmsInfo, IEnumerable<DMSCommand> commands, IDictionary<string, string> parameters);
    /// <summary>
    /// Builds the Http requests required to retrieve the certificates
    /// </summary>
    /// <returns>collection of http request to downloade certificates from DMS</returns>
    IEnumerable<HttpRequest> GetCertificateRequests();
    /// <summary>
    /// Builds the Http requests required to store a camera on the DMS
    /// </summary>
    /// <param name="cameraURL">camera URL?</param>
    /// <param name="username">username</param>
    /// <param name="password">password</param>
    /// <param name="certificate">certificate URL</param>
    /// <param name="mode">mode</param>
    /// <param name="parameters">collection of other parameters</param>
    IEnumerable<HttpRequest> GetUpdateCameraRequests(
        string id,
        string cameraURL,
        string username,
        char[] password,
        string certificate,
        string mode,
        IDictionary<string, string> parameters
    );
    /// <summary>
    /// Builds the Http requests required to remove a camera on the DMS
    /// </summary>
    /// <param name="id">Camera exid</param>
    /// <param name="parameters">parameters</param>
    IEnumerable<HttpRequest> GetDeleteCameraRequests(string id, IDictionary<string, string> parameters);
    /// <summary>
    /// Builds the Http requests required to Sync a DMS
    /// </summary>
    /// <param name="dmsId">DMS exid</param>
    IEnumerable<HttpRequest> GetSyncSignalRequests(string dmsId, IDictionary<string, string> parameters);
    /// <summary>
    /// Builds the Http requests required to get all things on the DMS
    /// </summary>
    IEnumerable<HttpRequest> GetDMSThings(IDictionary<string, string> parameters);
    /// <summary>
    /// Validates if a http response is expected based on the response http code
    /// </summary>
    /// <param name="response">http response</param>
    (bool Valid, IEnumerable<int> supportedCodes) IsHttpCodeExpected(HttpResponse response);
    /// <summary>
    /// Returns the timeout as a string; this contract fixes neither its unit nor its format.
    /// </summary>
    string GetDmsTimeout();
}
