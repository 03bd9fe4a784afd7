/*
 * Turns an HttpRequest into parts of an HTTP call: a JSON string body, and a URL with the
 * request's parameters appended as an escaped query string. Parameter values become text with the
 * invariant culture through ConvertToString.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Http.Akka.Messages.Commands;

namespace Ixdalin.Http.Akka.Services;

internal class HttpService : Contract.IHttpService
{
    public StringContent BuildRequestContent(string body) =>
        new(body) { Headers = {ContentType = MediaTypeHeaderValue.Parse("application/json")}};
    
    public string BuildURLWithParameters(HttpRequest msg)
    {
        // The '?' is appended up front, and the later length decrement drops the last character.
        // Parameters a=1 and b=x give "url?a=1&b=x", and with no parameters only the '?' is
        // removed, so the URL comes back unchanged.
        var urlBuilder = new StringBuilder().Append($"{msg.URL}?");
        
        if (msg.Parameters != null && !msg.Parameters.Count().Equals(0))
            msg.Parameters.ForEach(
                kvp => urlBuilder
                    .Append(Uri.EscapeDataString(kvp.Key) + "=")
                    .Append(Uri.EscapeDataString(ConvertToString(kvp.Value, CultureInfo.InvariantCulture)))
                    .Append('&')
            );

        urlBuilder.Length--; //Remove last '&'
        return urlBuilder.ToString();
    }
    
    private static string ConvertToString(object value, CultureInfo cultureInfo)
    {
        switch (value)
        {
            case null:
                return string.Empty;
            case bool b:
                return Convert.ToString(b, cultureInfo).ToLowerInvariant();
            // Byte arrays become a single Base64 string; other arrays join their converted
            // elements with commas, e.g. new[]{1,2} gives "1,2".
            case byte[] array:
                return Convert.ToBase64String(array);
        }

        if (value.GetType().IsArray)
        {
            var valueArray = ((Array) value).OfType<object>();
            return string.Join(",", 
                valueArray.Select(o => ConvertToString(o, cultureInfo)));
        }

        if (!(value is Enum))
            return Convert.ToString(value, cultureInfo) ?? string.Empty;
        
        // An enum uses the EnumMember value of its field, or the member name when that attribute
        // has no value. A named member without the attribute is sent as its underlying number,
        // e.g. "0", and a value with no name goes through Convert.ToString.
        var name = Enum.GetName(value.GetType(), value);
        if (name == null) return Convert.ToString(value, cultureInfo) ?? string.Empty;
        var field = value.GetType().GetTypeInfo().GetDeclaredField(name);
        if (field != null)
            if (field.GetCustomAttributes(typeof(EnumMemberAttribute)).SingleOrDefault() is EnumMemberAttribute
                attribute)
            {
                if (attribute.Value != null) return attribute.Value;
                return name;
            }

        var converted = Convert.ToString(Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), cultureInfo));
        return converted ?? string.Empty;
    }
}
