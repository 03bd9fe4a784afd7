namespace SelreDor.UI.NetworkSettings.Abstractions.Contracts;

/// <summary>
/// Represents the fail info from network operations.
/// </summary>
public sealed record NetworkSettingsError
{
    /// <summary>
    /// Null for every known error, so a non-null code marks an error built by UNKNOWN. Record
    /// equality compares all three fields, so two unknown errors with different codes are not
    /// equal.
    /// </summary>
    private readonly long? errorCode;
    /// <summary>
    /// Stays 0 for unknown errors; known errors use 1 to 6.
    /// </summary>
    private readonly int value;
    private readonly string? description;

    /// <summary>
    /// Chosen only when the first argument is typed long. An int literal such as 1 would bind to
    /// the int constructor below and land in Value instead.
    /// </summary>
    NetworkSettingsError(long errorCode, string description)
    {
        this.errorCode = errorCode;
        this.description = description;
    }

    /// <summary>
    /// Named arguments at the call sites pick this overload. errorCode stays null here, which keeps
    /// these errors out of HasUnknown.
    /// </summary>
    NetworkSettingsError(int value, string description)
    {
        this.value = value;
        this.description = description;
    }

    /// <summary>
    /// Creates new error with unknown error code and <c>Unknown error.</c> description.
    /// </summary>
    /// <param name="errorCode">An error code of unknown error.</param>
    /// <returns>A new <see cref="NetworkSettingsError"/> holding the given error code.</returns>
    public static NetworkSettingsError UNKNOWN(long errorCode) => new(errorCode, "Unknown error.");

    /// <summary>
    /// Retrieves the validation error <c>IP address is invalid.</c> with value <c>1</c>.
    /// </summary>
    public static NetworkSettingsError INVALID_IP_ADDRESS => new(value: 1, description: "IP address is invalid.");

    /// <summary>
    /// Retrieves the validation error <c>Subnet mask is invalid.</c> with value <c>2</c>.
    /// </summary>
    public static NetworkSettingsError INVALID_SUBNET_MASK => new(value: 2, description: "Subnet mask is invalid.");

    /// <summary>
    /// Retrieves the validation error <c>Gateway is invalid.</c> with value <c>3</c>.
    /// </summary>
    public static NetworkSettingsError INVALID_GATEWAY => new(value: 3, description: "Gateway is invalid.");

    /// <summary>
    /// Retrieves the validation error <c>DNS prefered is invalid.</c> with value <c>4</c>.
    /// </summary>
    public static NetworkSettingsError INVALID_DNS_PREFERED => new(value: 4, description: "DNS prefered is invalid.");

    /// <summary>
    /// Retrieves the validation error <c>DNS alternate is invalid.</c> with value <c>5</c>.
    /// </summary>
    public static NetworkSettingsError INVALID_DNS_ALTERNATE => new(value: 5, description: "DNS alternate is invalid.");

    /// <summary>
    /// Retrieves the execution error <c>IP address is already in use.</c> with value <c>6</c>.
    /// </summary>
    public static NetworkSettingsError IP_ADDRESS_IN_USE => new(value: 6, description: "IP address is already in use.");

    /// <summary>
    /// Gets the available network interface's error code retrieved by the <c>IP Helper API</c>.
    /// </summary>
    /// <remarks>
    /// This value is only used for execution errors retrieved by the <c>IP Helper API</c>.
    /// </remarks>
    /// <seealso cref="Value"/>
    /// <seealso cref="Description"/>
    public long? ErrorCode => errorCode;

    /// <summary>
    /// Gets the unique error code for validations and pre-defined execution errors.
    /// </summary>
    /// <remarks>
    /// This value is only used for validations and execution errors known by the application. Unknown
    /// execution errors have the value <c>0</c>.
    /// </remarks>
    /// <seealso cref="ErrorCode"/>
    /// <seealso cref="Description"/>
    public int Value => value;

    /// <summary>
    /// Gets the error description on validation and execution errors.
    /// </summary>
    /// <seealso cref="ErrorCode"/>
    /// <seealso cref="Value"/>
    public string? Description => description;
}
