/*
 * Turns a request description into what is sent over HTTP: a JSON body and a final URL whose query
 * string is built from the request's parameters. Parameter values are converted to text using the
 * invariant culture. Enums, booleans, byte arrays and other arrays get special handling.
 */
using DMS.Akka.Messages.Commands;
using DMS.Akka.Services.Interfaces;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using DMS.Akka.Messages.Queries;
using Ixdalin.Foundation;
using System.Net.Http;

namespace DMS.Akka.Services
{
    public sealed class HttpService : IHttpService
    {
        public StringContent BuildRequestContent(string body)
        {
            // Replaces StringContent's default text/plain content type with application/json; the
            // parsed header carries no charset parameter.
            return new StringContent(body)
            {
                Headers = { ContentType = MediaTypeHeaderValue.Parse("application/json") }
            };
        }

        public string BuildFinalURL(HttpRequest msg)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append($"{msg.URL}?");
            if (msg.Parameters != null)
            {
                var count = msg.Parameters.Count();
                if (!count.Equals(0))
                {
                    foreach (var parameter in msg.Parameters)
                    {
                        // Keys and values are escaped with Uri.EscapeDataString, so reserved
                        // characters such as & or = inside a value cannot split the pair.
                        builder
                            .Append(Uri.EscapeDataString(parameter.Key) + "=")
                            .Append(Uri.EscapeDataString(ConvertToString(parameter.Value, System.Globalization.CultureInfo.InvariantCulture)))
                            .Append("&");
                    }
                }
            }
            builder.Length--;
            return builder.ToString();
        }
        private static string ConvertToString(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return "";
            }
            else if (value is System.Enum)
            {
                // Enum values are written as the EnumMember value when the member has that
                // attribute, otherwise as the underlying number; a member with value 2 and no
                // attribute gives "2". A value with no defined name falls to the general
                // conversion at the end.
                var name = System.Enum.GetName(value.GetType(), value);
                if (name != null)
                {
                    var field = System.Reflection.IntrospectionExtensions.GetTypeInfo(value.GetType()).GetDeclaredField(name);
                    if (field != null)
                    {
                        if (System.Reflection.CustomAttributeExtensions.GetCustomAttribute(field, typeof(System.Runtime.Serialization.EnumMemberAttribute))
                            is System.Runtime.Serialization.EnumMemberAttribute attribute)
                        {
                            // An EnumMember attribute with a null Value falls back to the member
                            // name.
                            return attribute.Value != null ? attribute.Value : name;
                        }
                    }

                    var converted = System.Convert.ToString(System.Convert.ChangeType(value, System.Enum.GetUnderlyingType(value.GetType()), cultureInfo));
                    return converted == null ? string.Empty : converted;
                }
            }
            else if (value is bool)
            {
                // Booleans become lowercase "true" or "false" instead of "True" or "False".
                return System.Convert.ToString((bool)value, cultureInfo).ToLowerInvariant();
            }
            else if (value is byte[])
            {
                return System.Convert.ToBase64String((byte[])value);
            }
            else if (value.GetType().IsArray)
            {
                // OfType drops null elements before the join, so [1, null, 3] gives "1,3". Each
                // remaining element goes back through this method, so enums and nested arrays
                // inside arrays follow the same rules.
                var array = System.Linq.Enumerable.OfType<object>((System.Array)value);
                return string.Join(",", System.Linq.Enumerable.Select(array, o => ConvertToString(o, cultureInfo)));
            }

            var result = System.Convert.ToString(value, cultureInfo);
            return result == null ? "" : result;
        }
    }
}
