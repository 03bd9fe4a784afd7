/*
 * Event for a completed system call that collects groups of named output variables, each group a
 * dictionary tagged with a Type.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Events;

using System;
using System.Collections.Generic;

using Contract;

public record ProcessedSystemCall : ProcessedEvent
{
    public IList<(Type, IDictionary<string, object?>)> OutputVariables => _OutputVariables;
    /// <summary>
    /// Starts empty with zero capacity, and the getter returns this same list, so callers can add
    /// to or change it directly.
    /// </summary>
    private readonly IList<(Type, IDictionary<string, object?>)> _OutputVariables = new List<(Type, IDictionary<string, object?>)>(0);
    public ProcessedSystemCall(Guid correlationId, Guid executionId) : base(correlationId, executionId)
    {
    }

    public ProcessedSystemCall(Guid correlationId, Guid executionId, string errorOutput) : base(correlationId, executionId, errorOutput)
    {
    }

    /// <summary>
    /// Create a new dictionary for additional output variables
    /// </summary>
    /// <param name="indexType">Type of the dictionary to add</param>
    /// <returns>The created dictionary</returns>
    internal Dictionary<string, object?> AddOutputIndex(Type indexType)
    {
        // The caller fills this dictionary after it is already in the list, which holds the same
        // reference. Adding the same Type twice makes a second entry, since nothing checks for
        // duplicates.
        Dictionary<string, object?> res = new Dictionary<string, object?>();
        OutputVariables.Add((indexType, res));
        return res;
    }
}
