namespace Ixdalin.Http.Akka.Services.Contract;

using System.Net.Http;

using Ixdalin.Http.Akka.Messages.Commands;

/// <summary>
/// <see cref="IHttpService"/> contract.
/// </summary>
public interface IHttpService
{
    /// <summary>
    /// Build a specific string content acording to the content.
    /// </summary>
    /// <param name="body">The object to build a specific string.</param>
    /// <returns><see cref="StringContent"/>.</returns>
    StringContent BuildRequestContent(string body);

    /// <summary>
    /// Build URL Request formated with parameters based on the message.
    /// </summary>
    /// <param name="msg">The message with all the information to build the URL.</param>
    /// <returns>URL Request.</returns>
    string BuildURLWithParameters(HttpRequest msg);
}
