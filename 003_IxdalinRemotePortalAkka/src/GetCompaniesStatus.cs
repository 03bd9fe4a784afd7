/*
 * Maps a numeric response code to one of a fixed set of shared status instances. Each instance
 * carries a value, a name, a description and a Success flag, and that flag is true only for
 * SUCCESS.
 */
using Ixdalin.Foundation;

namespace Ixdalin.RemotePortal.Akka;

public class GetCompaniesStatus : EnumerationWithDescription
{
    /// <summary>
    /// The parameterless constructor leaves Success at false.
    /// </summary>
    public GetCompaniesStatus()
    {
    }

    private GetCompaniesStatus(int value, string name, bool success, string description) : base(value, name, description)
    {
        Success = success.ThrowIfNull();
    }

    public bool Success { get; }

    /// <summary>
    /// Only 200, 401 and 500 are recognised. Any other code, such as 404, falls through to UNKNOWN,
    /// and INVALID_URL is never returned from here.
    /// </summary>
    public static GetCompaniesStatus GetGetCompaniesStatus(int code)
    {
        switch (code)
        {
            case 200: return SUCCESS;
            case 401: return WRONG_CREDENTIALS;
            case 500: return SERVICE_UNAVAILABLE;
            default: return UNKNOWN;
        }
    }

    public static readonly GetCompaniesStatus SUCCESS = new(0, "SUCCESS", true, "Device provisioned created successfully.");

    public static readonly GetCompaniesStatus UNKNOWN = new(1, "UNKNOWN", false,
        "Current status of collecting companies in Remote Portal was not recognized.");

    public static readonly GetCompaniesStatus SERVICE_UNAVAILABLE = new(2, "SERVICE_UNAVAILABLE", false,
        "Something went wrong during collecting companies, please try again later.");

    public static readonly GetCompaniesStatus WRONG_CREDENTIALS = new(4, "WRONG_CREDENTIALS", false,
        "Invalid user credentials");

    public static readonly GetCompaniesStatus INVALID_URL = new(5, "INVALID_URL", false,
        "Remote portal URL is invalid");
}
