/*
 * Turns the output of an executed process sequence into app details keyed by name: it takes the
 * first event, parses its standard output as a JSON array, flattens that to key/value pairs, and
 * splits each value into name, availability and architecture. A null message, null events, an
 * error result or unparseable output comes back as an error Result instead of an exception.
 */
namespace Scoop.Akka.Services;

using System;
using System.Collections.Generic;
using System.Linq;
using global::Akka.Util.Internal;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Foundation.Json;
using Newtonsoft.Json.Linq;
using Scoop.Akka.DTO;
using Scoop.Akka.DTO.Interface;

public class ScoopInfoService : IValidateProcessedInfo
{
    public Result<IDictionary<string, IAppDetails>, Exception> Validate(ProcessSequenceExecuted msg)
    {
        if (msg is null)
        {
            return Result
                .Error<IDictionary<string, IAppDetails>>(new Exception("No Output Found."));
        }

        if (msg.Events is null)
        {
            return Result
                .Error<IDictionary<string, IAppDetails>>(new Exception("No Output Found."));
        }

        // Only the first event is examined; any later events are ignored.
        var processResult = msg.Events.FirstOrDefault();

        if (processResult.IsError)
        {
            return Result
                .Error<IDictionary<string, IAppDetails>>(new Exception("Execution output does not exist."));
        }

        var jArray = processResult.Ok.StandardOut.ToJsonArray();

        if (jArray == (JArray)null! || jArray.IsNone)
        {
            return Result
                .Error<IDictionary<string, IAppDetails>>(new Exception("Output corrupted."));
        }

        var keyValuePair = jArray!.ValueOrDefault().ToKeyValuePair();

        // A duplicate key here makes ToDictionary throw.
        var dictionary = keyValuePair.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        var appDetails = new Dictionary<string, IAppDetails>();

        dictionary.ForEach(kvp =>
        {
            appDetails.Add(kvp.Key, this.ConvertToAppDetails(kvp.Value.ToString()));
        });

        return Result.Ok<IDictionary<string, IAppDetails>>(appDetails);
    }

    /// <summary>
    /// Expects at least three '*'-separated parts, name*availability*architecture, and strips the
    /// brackets; "git*(Global)*[64bit]" gives name git, availability Global and architecture 64bit.
    /// Fewer than three parts throws IndexOutOfRangeException.
    /// </summary>
    private IAppDetails ConvertToAppDetails(string data)
    {
        var parts = data.ToString().Split("*");
        var architecture = parts[2].Replace("[", string.Empty).Replace("]", string.Empty);
        var name = parts[0];
        var availability = parts[1].Replace("(", string.Empty).Replace(")", string.Empty);

        return new AppDetails(name, availability, architecture);
    }
}
