/*
 * An HTTP request with a Guid requester, an HttpRequestType, a string URL and body, and string
 * dictionary parameters. Its ToString builds a log line that hides any values tied to the keyword
 * password.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Ixdalin.Foundation.Collections.Generic;

namespace DMS.Akka.Messages.Commands;

public class HttpRequest : HttpRequest<Guid, HttpRequestType, string, string, IDictionary<string, string>>
{
    public HttpRequest(Guid requesterId, HttpRequestType request, string url, string body,
        IDictionary<string, string> parameters)
        : base(requesterId, request, url, body, parameters) { }

    /// <summary>
    /// The keyword is matched case-insensitively as a substring, so keys such as adminPassword or
    /// PASSWORD also count.
    /// </summary>
    private readonly string[] _excludedLogKeywords = new[] { "password" };

    public override string ToString()
    {
        StringBuilder logMessage = new();

        logMessage.Append($"Http Request: {Request.Name}, URL: {URL}");

        if (Parameters is not null && Parameters.Any())
        {
            logMessage.Append(", Parameters: ");
            // For example, parameters name=cam1 and adminPassword=x append ", Parameters: <name:
            // cam1><adminPassword: ***>".
            Parameters.ForEach(parameter =>
                logMessage.Append("<").Append(parameter.Key).Append(": ")
                    .Append(ContainsExcludedKeyword(parameter.Key) ? "***" : parameter.Value).Append(">")
            );
        }

        if (ShouldLog(Body))
        {
            logMessage.Append($", Body: {Body}");
        }

        return logMessage.ToString();
    }

    private bool ShouldLog(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return false;
        }

        // A body that mentions the keyword anywhere is left out entirely rather than masked, and
        // so is a null or empty body.
        if (_excludedLogKeywords.Any(keyword =>
                message.Contains(keyword, StringComparison.InvariantCultureIgnoreCase)))
        {
            return false;
        }

        return true;
    }

    private bool ContainsExcludedKeyword(string key) =>
        !string.IsNullOrEmpty(key) && _excludedLogKeywords.Any(keyword =>
            key.Contains(keyword, StringComparison.InvariantCultureIgnoreCase));
}
