// Stand-in for System.Management.ManagementObjectSearcher (a WMI query): runs the WQL the product sends
// (SELECT * | properties FROM class [WHERE property = 'value']) against the classes the stand-in reads from this
// machine. An unknown class throws "Invalid class" and other WQL "Invalid query", as WMI does.
using System.Text.RegularExpressions;

namespace System.Management;

public class ManagementObjectSearcher : IDisposable
{
    private static readonly Regex WqlPattern = new(
        @"^\s*select\s+(?<properties>.+?)\s+from\s+(?<class>\w+)(?:\s+where\s+(?<key>\w+)\s*=\s*(?<q>[""'])(?<value>(?:\\.|(?!\k<q>).)*)\k<q>)?\s*$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);

    public ManagementObjectSearcher(string queryString) : this(new ManagementScope(), new ObjectQuery(queryString))
    {
    }

    public ManagementObjectSearcher(ObjectQuery query) : this(new ManagementScope(), query)
    {
    }

    public ManagementObjectSearcher(string scope, string queryString) : this(new ManagementScope(scope), new ObjectQuery(queryString))
    {
    }

    public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
    {
        Scope = scope;
        Query = query;
    }

    public ManagementScope Scope { get; set; }

    public ObjectQuery Query { get; set; }

    public ManagementObjectCollection Get()
    {
        var match = WqlPattern.Match(Query.QueryString ?? string.Empty);
        if (!match.Success)
            throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query");

        var className = match.Groups["class"].Value;
        var instances = WmiProvider.GetInstances(Scope.NamespaceName, className);

        if (match.Groups["key"].Success)
        {
            var key = match.Groups["key"].Value;
            var value = Regex.Replace(match.Groups["value"].Value, @"\\(.)", "$1");
            // A WHERE on a property the class lacks gives an empty result here, not the "Invalid
            // query" WMI raises; values compare as text, ignoring case.
            instances = instances.Where(x => x.TryGetValue(key, out var v) && string.Equals(v?.ToString(), value, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        var selected = match.Groups["properties"].Value.Trim();
        if (selected != "*")
        {
            var names = selected.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
            // Selected names the class lacks are dropped silently, where WMI answers "Invalid
            // query".
            instances = instances.Select(x => (IReadOnlyDictionary<string, object?>)x
                .Where(p => names.Contains(p.Key, StringComparer.OrdinalIgnoreCase))
                .ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase)).ToList();
        }

        return new ManagementObjectCollection(instances.Select(x => (ManagementBaseObject)new ManagementObject(className, x, Scope)).ToList());
    }

    public void Dispose()
    {
    }
}
