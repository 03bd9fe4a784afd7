/*
 * Stores TimeSpan values in JSON as strings in the invariant constant ("c") format, such as
 * "1.02:03:04", and reads them back with that same exact format.
 */
namespace SelreDor.UI.Converters;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

[ExcludeFromCodeCoverage]
public class JsonTimeSpanConverter : JsonConverter<TimeSpan>
{
    public override TimeSpan Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (typeToConvert != typeof(TimeSpan))
        {
            throw new ArgumentException("TypeToConvert should be TimeSpan");
        }

        // Any string not in "c" format makes ParseExact throw, so reads accept only what Write
        // produces.
        return TimeSpan.ParseExact(reader.GetString(), "c", CultureInfo.InvariantCulture);
    }

    public override void Write(Utf8JsonWriter writer, TimeSpan value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString("c", CultureInfo.InvariantCulture));
    }
}
