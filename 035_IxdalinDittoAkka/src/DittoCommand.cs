/*
 * Defines the fixed set of Ditto twin commands, each pairing an enumeration value and name with a
 * topic template that contains a {ThingID} placeholder.
 */
using Newtonsoft.Json;

using Ixdalin.Foundation;


namespace Ixdalin.Ditto.Akka;

public class DittoCommand : Enumeration
{
    public string Topic { get; }

    public static readonly DittoCommand MODIFY = new(1, nameof(MODIFY), "{ThingID}/things/twin/commands/modify");

    public static readonly DittoCommand MERGE = new(2, nameof(MERGE), "{ThingID}/things/twin/commands/merge");

    private DittoCommand(int value, string name, string topic) : base(value, name)
    { 
        Topic = topic.ThrowIfNullOrEmpty(nameof(topic));
    }
}
