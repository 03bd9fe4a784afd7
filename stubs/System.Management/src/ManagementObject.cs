// Stand-in for the WMI object types of System.Management (ManagementBaseObject, ManagementObject,
// ManagementObjectCollection, PropertyDataCollection, PropertyData), with the members the product calls. An object
// holds the properties the stand-in read for its class; of the WMI methods only the network configuration ones answer
// (see InvokeMethod), by recording the request.
using System.Collections;
using System.Text.RegularExpressions;

namespace System.Management;

public class ManagementBaseObject : IDisposable
{
    private protected IReadOnlyDictionary<string, object?>? _properties;

    internal ManagementBaseObject(string className, IReadOnlyDictionary<string, object?>? properties)
    {
        ClassName = className;
        _properties = properties;
    }

    internal string ClassName { get; }

    /// <summary>
    /// A name the class does not have throws "Not found", as WMI does.
    /// </summary>
    public object? this[string propertyName] => Properties[propertyName].Value;

    public PropertyDataCollection Properties => new(Bind());

    private protected virtual IReadOnlyDictionary<string, object?> Bind() => _properties!;

    public void Dispose()
    {
    }
}

public class ManagementObject : ManagementBaseObject
{
    private static readonly Regex PathPattern = new(
        @"^(?:(?<namespace>[^:]+):)?(?<class>\w+)\.(?<key>\w+)\s*=\s*(?<q>[""'])(?<value>.*)\k<q>$",
        RegexOptions.CultureInvariant);

    private readonly string? _path;

    internal ManagementObject(string className, IReadOnlyDictionary<string, object?> properties, ManagementScope scope)
        : base(className, properties)
    {
        Scope = scope;
    }

    /// <summary>
    /// A path such as Win32_ComputerSystem.Name='HOST', bound to its instance on first use.
    /// </summary>
    public ManagementObject(string path) : base(PathPattern.Match(path).Groups["class"].Value, null)
    {
        _path = path;
        var match = PathPattern.Match(path);
        Scope = match.Groups["namespace"].Success ? new ManagementScope(match.Groups["namespace"].Value) : new ManagementScope();
    }

    public ManagementScope Scope { get; set; }

    /// <summary>
    /// The instance is bound first, so a path that names none throws "Not found".
    /// The network configuration methods answer as WMI does for an address that does not parse (70: IP address,
    /// 66: subnet mask, 71: gateway); a request with good addresses is recorded in $WINDOWS_HOST/requests.log, as
    /// the program stand-ins record what would change this machine, and answers 0; so is renaming the machine. Other
    /// methods are not carried out.
    /// </summary>
    public object InvokeMethod(string methodName, object[]? args)
    {
        _ = Bind();
        if (string.Equals(ClassName, "Win32_NetworkAdapterConfiguration", StringComparison.OrdinalIgnoreCase))
        {
            int? code = methodName switch
            {
                "EnableStatic" => !AreAddresses(args, 0) ? 70 : !AreAddresses(args, 1) ? 66 : 0,
                "SetGateways" => !AreAddresses(args, 0) ? 71 : 0,
                "SetDNSServerSearchOrder" => !AreAddresses(args, 0) ? 70 : 0,
                "EnableDHCP" => 0,
                _ => null
            };
            if (code == 0)
                Record($"WMI {ClassName}.{methodName} {string.Join(" ", (args ?? new object[0]).Select(Text))}");
            if (code != null)
                return (uint)code.Value;
        }

        // Renaming the machine takes effect at the next start on Windows: the request is recorded; a name that is no
        // computer name (1 to 63 characters, none of \/:*?"<>|,~!@#$%^&'.(){} or a space) answers 1210.
        if (string.Equals(ClassName, "Win32_ComputerSystem", StringComparison.OrdinalIgnoreCase) && methodName == "Rename")
        {
            var name = args?.FirstOrDefault()?.ToString() ?? string.Empty;
            if (name.Length is < 1 or > 63 || name.Any(c => "\\/:*?\"<>|,~!@#$%^&'.(){} ".Contains(c)))
                return 1210u;
            Record($"WMI {ClassName}.Rename {name}");
            return 0u;
        }

        throw new ManagementException(ManagementStatus.NotSupported, $"Not supported: {ClassName}.{methodName} is not carried out on this host.");
    }

    private static bool AreAddresses(object[]? args, int index)
        => args == null || args.Length <= index || args[index] is not IEnumerable values || values is string
           || values.Cast<object?>().All(value => IsAddress(value?.ToString()));

    private static bool IsAddress(string? text)
    {
        var parts = (text ?? string.Empty).Split('.');
        return parts.Length == 4 && parts.All(part => byte.TryParse(part, out _));
    }

    private static string Text(object? value)
        => value is IEnumerable values and not string ? string.Join(",", values.Cast<object?>()) : value?.ToString() ?? string.Empty;

    private static void Record(string request)
    {
        var host = Environment.GetEnvironmentVariable("WINDOWS_HOST");
        if (string.IsNullOrEmpty(host))
            host = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".windows-host");
        Directory.CreateDirectory(host);
        File.AppendAllText(Path.Combine(host, "requests.log"), $"{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ} {request}\n");
    }

    private protected override IReadOnlyDictionary<string, object?> Bind()
    {
        if (_properties != null)
            return _properties;

        var match = PathPattern.Match(_path!);
        if (!match.Success)
            throw new ManagementException(ManagementStatus.InvalidParameter, "Invalid object path");
        var key = match.Groups["key"].Value;
        var value = match.Groups["value"].Value;
        _properties = WmiProvider.GetInstances(Scope.NamespaceName, ClassName)
            .FirstOrDefault(x => x.TryGetValue(key, out var v) && string.Equals(v?.ToString(), value, StringComparison.OrdinalIgnoreCase))
            ?? throw new ManagementException(ManagementStatus.NotFound, "Not found");
        return _properties;
    }
}

public class ManagementObjectCollection : IEnumerable, IDisposable
{
    private readonly IReadOnlyList<ManagementBaseObject> _objects;

    internal ManagementObjectCollection(IReadOnlyList<ManagementBaseObject> objects)
    {
        _objects = objects;
    }

    public int Count => _objects.Count;

    public ManagementObjectEnumerator GetEnumerator() => new(_objects.GetEnumerator());

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose()
    {
    }

    /// <summary>
    /// Gives each result typed as <see cref="ManagementBaseObject"/>, so <c>foreach (var x in searcher.Get())</c> reads
    /// its properties as with WMI.
    /// </summary>
    public class ManagementObjectEnumerator : IEnumerator, IDisposable
    {
        private readonly IEnumerator<ManagementBaseObject> _inner;

        internal ManagementObjectEnumerator(IEnumerator<ManagementBaseObject> inner)
        {
            _inner = inner;
        }

        public ManagementBaseObject Current => _inner.Current;

        object IEnumerator.Current => Current;

        public bool MoveNext() => _inner.MoveNext();

        public void Reset() => _inner.Reset();

        public void Dispose() => _inner.Dispose();
    }
}

public class PropertyDataCollection
{
    private readonly IReadOnlyDictionary<string, object?> _properties;

    internal PropertyDataCollection(IReadOnlyDictionary<string, object?> properties)
    {
        _properties = properties;
    }

    public PropertyData this[string propertyName] =>
        _properties.TryGetValue(propertyName, out var value)
            ? new PropertyData(_properties.Keys.First(x => x.Equals(propertyName, StringComparison.OrdinalIgnoreCase)), value)
            : throw new ManagementException(ManagementStatus.NotFound, "Not found");
}

public class PropertyData
{
    internal PropertyData(string name, object? value)
    {
        Name = name;
        Value = value;
    }

    public string Name { get; }

    public object? Value { get; set; }
}
