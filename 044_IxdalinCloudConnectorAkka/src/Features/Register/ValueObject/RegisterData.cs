/*
 * Immutable value record grouping username, password and company remote id.
 */
namespace Ixdalin.CloudConnector.Akka.Features.Register.ValueObject;

public record RegisterData(string Username, string Password, string CompanyRemoteId);
