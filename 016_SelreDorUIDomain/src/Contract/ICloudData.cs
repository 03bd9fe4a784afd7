/*
 * Declares a single request for a user's companies, taking a plain username and password.
 */
namespace SelreDor.UI.Domain.Contract
{
    public interface ICloudData
    {
        void RequestUserCompanies(string username, string password);
    }
}
