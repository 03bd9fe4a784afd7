/*
 * Declares cloud registration operations for the device; every method returns void, so no result
 * comes back through these calls.
 */
namespace SelreDor.UI.Domain.Contract
{
    public interface ICloudProvider
    {
        void RegisterDIP(string userId, string password, string companyId);
        void UnregisterDIP();
        void GetRemoteId();
        void GetProvisionStatus();
    }
}
