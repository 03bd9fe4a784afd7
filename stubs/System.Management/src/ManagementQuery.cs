// Stand-in for the WMI query and connection types of System.Management (ObjectQuery, SelectQuery, ManagementScope,
// ConnectionOptions), with the members the product calls.
namespace System.Management;

public class ObjectQuery
{
    public ObjectQuery(string query)
    {
        QueryString = query;
    }

    public virtual string QueryString { get; set; }
}

public class SelectQuery : ObjectQuery
{
    public SelectQuery(string queryOrClassName)
        : base(queryOrClassName.Contains(' ') ? queryOrClassName : "select * from " + queryOrClassName)
    {
    }
}

public class ConnectionOptions
{
    public bool EnablePrivileges { get; set; }
}

public class ManagementScope
{
    public ManagementScope() : this(@"root\cimv2")
    {
    }

    public ManagementScope(string path)
    {
        Path = path;
    }

    /// <summary>
    /// A namespace path such as \\.\ROOT\WMI or root\CIMV2; only this machine (".", localhost or its name) is served.
    /// </summary>
    public string Path { get; }

    public ConnectionOptions Options { get; set; } = new();

    internal string NamespaceName
    {
        get
        {
            var path = Path.Replace('/', '\\');
            if (path.StartsWith(@"\\", StringComparison.Ordinal))
            {
                var end = path.IndexOf('\\', 2);
                var server = end < 0 ? path.Substring(2) : path.Substring(2, end - 2);
                if (server != "." && !server.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                    && !server.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    throw new ManagementException(ManagementStatus.NotSupported, $"The stand-in serves only this machine, not {server}.");
                path = end < 0 ? string.Empty : path.Substring(end + 1);
            }
            return path.Trim('\\').ToUpperInvariant();
        }
    }
}
