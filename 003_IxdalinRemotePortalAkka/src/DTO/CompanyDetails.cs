namespace Ixdalin.RemotePortal.Akka.DTO;

/// <summary>
/// The record class for the company details.
/// </summary>
/// <param name="CompanyRemoteID">The company remote ID</param>
/// <param name="CompanyName">The company name</param>
/// <param name="UserRole">The user role</param>
/// <param name="Verified">The verified status</param>
public record CompanyDetails(string CompanyRemoteID, string CompanyName, string UserRole, bool Verified);
