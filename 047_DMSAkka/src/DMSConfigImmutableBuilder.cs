/*
 * Collects DMS settings through chained With methods, each storing its arguments and returning the
 * same builder. Build passes the builder to DMSConfig's constructor, which copies the values.
 * Properties have private setters, so only these methods change them, and calling a method again
 * overwrites the earlier values. No call is required before Build, and unset values stay null.
 */
using SharedDomain.Builder;

namespace DMS.Akka;

public sealed class DMSConfigImmutableBuilder : IBuilder<DMSConfig>
{
    public string BaseUrl { get; private set; }
    public string ApiUrl { get; private set; }
    public string ApiUrlThings { get; private set; }
    public string ApiUrlSearchThings {get; private set; }
    public string ApiUrlMessageThingsFeatures { get; private set; }
    public string ApiUrlMessageCertificate { get; private set; }
    public string DmsThingId { get; private set; }
    public string SecureElementFeature { get; private set; }
    public string EncryptMode { get; private set; }
    public string DMSType { get; private set; }
    public string CameraType { get; private set; }
    public string RequestTimeout { get; private set; }
    public string LoginFeature { get; private set; }
    public string LoginMessageSubject{ get; private set; }
    public string SyncSignalFeature { get; private set; }
    public string SyncSignalMessageSubject { get; private set; }
    public Dictionary<string, IEnumerable<int>> HttpCodesExpected { get; private set; }
    
    public DMSConfigImmutableBuilder WithFinalUrl(string baseUrl, string apiUrl)
    {
        BaseUrl = baseUrl;
        ApiUrl = apiUrl;
        return this;
    }

    public DMSConfigImmutableBuilder WithThingsUrl(string apiUrlThings, string apiUrlSearchThings, string apiUrlMessageThingsFeatures)
    {
        ApiUrlThings = apiUrlThings;
        ApiUrlSearchThings = apiUrlSearchThings;
        ApiUrlMessageThingsFeatures = apiUrlMessageThingsFeatures;
        return this;
    }
    
    /// <summary>
    /// Every "{thingId}" in the template is replaced by the thing id: "a/{thingId}/b" with id "t1"
    /// becomes "a/t1/b". A null template throws NullReferenceException, and a null id removes the
    /// placeholder.
    /// </summary>
    public DMSConfigImmutableBuilder WithCertifcateUrl(string certificateUrl,string dmsThingId)
    {
        ApiUrlMessageCertificate = certificateUrl.Replace("{thingId}", dmsThingId);
        DmsThingId = dmsThingId;
        return this;
    }

    public DMSConfigImmutableBuilder WithSecureEncrypt(string secureElementFeature, string encryptMode) 
    {
        SecureElementFeature = secureElementFeature;
        EncryptMode = encryptMode;
        return this;
    }
    
    public DMSConfigImmutableBuilder WithType(string dmsType, string cameraType) 
    {
        DMSType = dmsType;
        CameraType = cameraType;
        return this;
    }
    
    /// <summary>
    /// Keeps only whole numbers from 0 to 60 and falls back to "10" for anything else, including
    /// null. For example, "30" stays "30", "05" becomes "5", and "61" or "abc" become "10".
    /// </summary>
    public DMSConfigImmutableBuilder WithRequestTimeout(string requestTimeout) 
    {
        RequestTimeout = "10";
        if (int.TryParse(requestTimeout, out var timeout) && timeout >= 0 && timeout <= 60)
        {
            RequestTimeout = timeout.ToString();
        }
        return this;
    }
    
    public DMSConfigImmutableBuilder WithLogin(string loginFeature, string loginMessageSubject)
    {
        LoginFeature = loginFeature;
        LoginMessageSubject = loginMessageSubject;
        return this;
    }
    
    public DMSConfigImmutableBuilder WithSyncSignal(string syncSignalFeature, string syncSignalMessageSubject)
    {
        SyncSignalFeature = syncSignalFeature;
        SyncSignalMessageSubject = syncSignalMessageSubject;
        return this;
    }

    /// <summary>
    /// Each call builds a new dictionary, so a DMSConfig built earlier keeps the one it was given.
    /// </summary>
    public DMSConfigImmutableBuilder WithHttpCodesExpected()
    {
        var result = new Dictionary<string, IEnumerable<int>>
                     {
                         { "PUT", new[] { 201, 204 } },
                         { "POST", new[] { 200, 202 } },
                         { "DELETE", new[] { 204 } },
                         { "GET", new[] { 200 } }
                     };

        HttpCodesExpected = result;
        return this;
    }
    
    /// <summary>
    /// Can be called repeatedly; each call creates a new DMSConfig from the current values.
    /// </summary>
    public DMSConfig Build()
    {
        return new DMSConfig(this);
    }
    
}
