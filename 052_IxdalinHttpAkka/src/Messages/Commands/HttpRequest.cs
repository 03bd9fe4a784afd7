/*
 * Carries one HTTP command: a verb, a URL, an optional body, query parameters and headers, tagged
 * with a Guid correlation id from the base record. The shorter constructors all pass through to
 * the full one, filling any missing part with an empty string or an empty immutable dictionary.
 * ToString builds a one-line log form that lists the parameters and adds the body only when it
 * contains no excluded keyword.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Http.Akka.Messages.Contract;

namespace Ixdalin.Http.Akka.Messages.Commands;

public record HttpRequest : MessageIdentifiable<Guid>
{
    public HttpRequest(
        Guid correlationId, 
        HttpRequestType request,
        string url, 
        string body,
        IReadOnlyDictionary<string, object> parameters, 
        IReadOnlyDictionary<string, string> headers) : base(correlationId)
    {
        // Only the verb and URL are checked, so body, parameters and headers may arrive null
        // through this constructor. ToString and the URL builder in HttpService both test for a
        // null value before using parameters.
        ArgumentNullException.ThrowIfNull(request, nameof(request));
        ArgumentNullException.ThrowIfNull(url, nameof(url));
        
        Request = request;
        URL = url;
        Body = body;
        Parameters = parameters;
        Headers = headers;
    }

    public HttpRequest(
        Guid correlationId,
        HttpRequestType request,
        string url,
        string body) :
        this(correlationId,
             request,
             url,
             body,
             ImmutableDictionary<string, object>.Empty,
             ImmutableDictionary<string, string>.Empty){}
    
    public HttpRequest(
        Guid correlationId, 
        HttpRequestType request,
        string url) :
        this(correlationId,
             request,
             url,
             string.Empty,
             ImmutableDictionary<string, object>.Empty,
             ImmutableDictionary<string, string>.Empty){}

    public HttpRequest(
        Guid correlationId,
        HttpRequestType request,
        string url,
        string body,
        IReadOnlyDictionary<string, string> headers) :
        this(correlationId,
             request,
             url,
             body,
             ImmutableDictionary<string, object>.Empty,
             headers){}
    
    public HttpRequest(
        Guid correlationId,
        HttpRequestType request,
        string url,
        IReadOnlyDictionary<string, string> headers) :
        this(correlationId,
             request,
             url,
             string.Empty,
             ImmutableDictionary<string, object>.Empty,
             headers){}
    
    public override string ToString()
    {
        StringBuilder logMessage = new StringBuilder();

        logMessage.Append($"Http Request: {Request.Name}, URL: {URL}");

        // Each parameter is appended as <key: value> with no separator, e.g. a=1 and b=2 give ",
        // Parameters: <a: 1><b: 2>".
        if (Parameters != null && Parameters.Any())
        {
            logMessage.Append(", Parameters: ");
            Parameters.ForEach(
                parameter => logMessage.Append('<').Append(parameter.Key).Append(": ").Append(parameter.Value).Append('>')
            );
        }
        
        if (ShouldLog(Body)) logMessage.Append($", Body: {Body}");

        return logMessage.ToString();
    }

    /// <summary>
    /// Returns false for null or empty text and for text that contains any excluded keyword in any
    /// letter case, so a body such as {"Password":"x"} is left out of the log entirely.
    /// </summary>
    private bool ShouldLog(string? message)
    {
        if (string.IsNullOrEmpty(message)) return false;
        if (_excludedLogKeywords.Any(keyword => message.Contains(keyword, StringComparison.InvariantCultureIgnoreCase)))
            return false;
        
        return true;
    }

    public HttpRequestType Request { get; }
    public string URL { get; }
    public string Body { get; }
    public IReadOnlyDictionary<string, object> Parameters { get; }
    public IReadOnlyDictionary<string, string> Headers { get; }

    /// <summary>
    /// Static fields such as this take no part in the record's generated equality.
    /// </summary>
    public static readonly Type TOPIC = typeof(HttpRequest);
    private readonly string[] _excludedLogKeywords = {"password"};
}
