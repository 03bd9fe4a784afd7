/*
 * Holds the DMS connection settings: fifteen URL, identifier and naming values, a request timeout,
 * and the expected HTTP status codes per verb. CreateDMSConfigConfiguration reads sixteen required
 * keys and fails on the first one that is missing or blank. It then hands the raw strings to
 * DMSConfigImmutableBuilder, whose With methods adjust some of them before Build calls the
 * constructor here. The constructor copies each builder value once, and every property is get-only
 * afterwards.
 */
using Microsoft.Extensions.Configuration;

namespace DMS.Akka;

public sealed  class DMSConfig
{
    /// <summary>
    /// Configuration key names; each appears once in the array that CreateDMSConfigConfiguration
    /// walks, and each must have a non-blank value.
    /// </summary>
    private const string DMSBASEURL = "DMSBaseUrl";
    private const string DMSAPIURL = "DMSApiUrl";
    private const string DMSAPIURLTHINGS = "DMSApiUrlThings";
    private const string DMSAPIURLSEARCHTHINGS = "DMSApiUrlSearchThings";
    private const string DMSAPIURLMESSAGETHINGSFEATURES = "DMSApiUrlMessageThingsFeatures";
    private const string DMSAPIURLMESSAGECERTIFICATE = "DMSApiUrlCertificate";
    private const string DMSTHINGID = "DMSThingId";
    private const string DMSFEATURESECUREELEMENT = "DMSFeatureSecureElement";
    private const string DMSENCRYPTMODE = "DMSEncryptMode";
    private const string DMSTIMEOUTSECONDS = "DMSTimeoutSeconds";
    private const string DMSLOGINFEATURE = "DMSLoginFeature";
    private const string DMSLOGINMESSAGESUBJECT = "DMSLoginMessageSubject";
    private const string DMSSYNCSIGNALFEATURE = "DMSSyncSignalFeature";
    private const string DMSSYNCSIGNALMESSAGESUBJECT = "DMSSyncSignalMessageSubject";
    private const string DMSTYPE = "DMSType";
    private const string DMSCAMERATYPE = "DMSCameraType";

    /// <summary>
    /// Copies the builder's current values without checks, so a value whose With method was never
    /// called arrives as null; HttpCodesExpected takes the builder's dictionary instance rather
    /// than a copy.
    /// </summary>
    public DMSConfig(DMSConfigImmutableBuilder builder)
    {
        BaseUrl = builder.BaseUrl;
        ApiUrl = builder.ApiUrl;
        ApiUrlThings = builder.ApiUrlThings;
        ApiUrlSearchThings = builder.ApiUrlSearchThings;
        ApiUrlMessageThingsFeatures = builder.ApiUrlMessageThingsFeatures;
        ApiUrlMessageCertificate = builder.ApiUrlMessageCertificate;
        DmsThingId = builder.DmsThingId;
        SecureElementFeature = builder.SecureElementFeature;
        EncryptMode = builder.EncryptMode;
        DMSType = builder.DMSType;
        CameraType = builder.CameraType;
        RequestTimeout = builder.RequestTimeout;
        LoginFeature = builder.LoginFeature;
        LoginMessageSubject = builder.LoginMessageSubject;
        SyncSignalFeature = builder.SyncSignalFeature;
        SyncSignalMessageSubject = builder.SyncSignalMessageSubject;
        HttpCodesExpected = builder.HttpCodesExpected;
    }

    public string BaseUrl { get; }
    public string ApiUrl { get; }
    public string ApiUrlThings { get; }
    public string ApiUrlSearchThings { get; }
    public string ApiUrlMessageThingsFeatures { get; }
    public string ApiUrlMessageCertificate { get; }
    public string DmsThingId { get; }
    public string SecureElementFeature { get; }
    public string EncryptMode { get; }
    public string DMSType { get; }
    public string CameraType { get; }
    /// <summary>
    /// Whole seconds as text; when set through WithRequestTimeout it is a number from 0 to 60, or
    /// "10" otherwise.
    /// </summary>
    public string RequestTimeout { get; }
    public string LoginFeature { get; }
    public string LoginMessageSubject { get; }
    public string SyncSignalFeature { get; }
    public string SyncSignalMessageSubject { get; }
    /// <summary>
    /// Accepted status codes keyed by upper-case HTTP verb, e.g. "DELETE" maps to 204 only; the
    /// default comparer is case-sensitive, so a lookup with "get" finds nothing.
    /// </summary>
    public Dictionary<string, IEnumerable<int>> HttpCodesExpected { get; }
    /// <summary>
    /// Joins the two parts with no separator added: BaseUrl "X" and ApiUrl "/Y" give "X/Y", so any
    /// slash must already be in one of them.
    /// </summary>
    public string FinalBaseUrl => $"{BaseUrl}{ApiUrl}";

    public static DMSConfig CreateDMSConfigConfiguration(IConfiguration configuration)
    {
        var result = new Dictionary<string, string>();
        foreach (var attributeName in new[]
                 {
                     DMSBASEURL,
                     DMSAPIURL,
                     DMSAPIURLTHINGS,
                     DMSAPIURLSEARCHTHINGS,
                     DMSAPIURLMESSAGETHINGSFEATURES,
                     DMSAPIURLMESSAGECERTIFICATE,
                     DMSTHINGID,
                     DMSFEATURESECUREELEMENT,
                     DMSENCRYPTMODE,
                     DMSTIMEOUTSECONDS,
                     DMSLOGINFEATURE,
                     DMSLOGINMESSAGESUBJECT,
                     DMSSYNCSIGNALFEATURE,
                     DMSSYNCSIGNALMESSAGESUBJECT,
                     DMSTYPE,
                     DMSCAMERATYPE
                 })
        {
            var section = configuration.GetSection(attributeName);
            // An absent, empty or whitespace-only key throws ArgumentNullException naming that
            // key; keys are checked in array order, so only the first gap is reported and nothing
            // is built.
            if (section == null || string.IsNullOrWhiteSpace(section.Value))
                throw new ArgumentNullException($"Missing {attributeName}  in configuration file section.");

            result.Add(attributeName, section.Value!);
        }
        
        // Each With call sets its own builder properties, so their order does not change the
        // result. The timeout key must still be non-blank above, even though WithRequestTimeout
        // would replace a non-numeric value with "10".
        return new DMSConfigImmutableBuilder()
            .WithFinalUrl(result[DMSBASEURL], result[DMSAPIURL])
            .WithThingsUrl(result[DMSAPIURLTHINGS], result[DMSAPIURLSEARCHTHINGS], result[DMSAPIURLMESSAGETHINGSFEATURES])
            .WithCertifcateUrl(result[DMSAPIURLMESSAGECERTIFICATE], result[DMSTHINGID])
            .WithSecureEncrypt(result[DMSFEATURESECUREELEMENT], result[DMSENCRYPTMODE])       
            .WithRequestTimeout(result[DMSTIMEOUTSECONDS])
            .WithLogin(result[DMSLOGINFEATURE], result[DMSLOGINMESSAGESUBJECT])
            .WithSyncSignal(result[DMSSYNCSIGNALFEATURE], result[DMSSYNCSIGNALMESSAGESUBJECT])
            .WithType(result[DMSTYPE], result[DMSCAMERATYPE])       
            .WithHttpCodesExpected()
            .Build();
    }
}
