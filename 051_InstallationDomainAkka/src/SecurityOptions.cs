namespace InstallationDomain.Akka;

/// <summary>
/// Bound from the "Security" configuration section.
/// </summary>
public class SecurityOptions {
    public static string Options = "Security";

    /// <summary>
    /// Gets or sets the certificate to use signature JSON.
    /// </summary>
    /// <value>
    /// Certificate to use signature JSON.
    /// </value>
    public Certificate Certificate { get; set; }
}

/// <summary>
/// Subject name and thumbprint are kept as plain strings.
/// </summary>
public class Certificate {
    /// <summary>
    /// Certificate Subject Name.
    /// </summary>
    public string SubjectName { get; set; }

    /// <summary>
    /// Certificate Thumbprint.
    /// </summary>
    public string Thumbprint { get; set; }
}
