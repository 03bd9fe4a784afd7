/*
 * Checks the network settings error helpers: IsIn finds a known error in a list, and HasUnknown
 * hands back the first UNKNOWN entry.
 */
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;

namespace SelreDor.UI.Tests;

public class NetworkSettingsErrorTests
{
    [Fact]
    public void The_screen_finds_each_known_error_and_the_first_unknown_code()
    {
        var errors = new[]
        {
            NetworkSettingsError.INVALID_GATEWAY,
            NetworkSettingsError.UNKNOWN(1234L),
            NetworkSettingsError.IP_ADDRESS_IN_USE,
            NetworkSettingsError.UNKNOWN(99L),
        };

        Assert.True(NetworkSettingsError.INVALID_GATEWAY.IsIn(errors));
        Assert.False(NetworkSettingsError.INVALID_SUBNET_MASK.IsIn(errors));
        // The list holds two UNKNOWN entries, 1234 and 99, and only the first is expected back.
        Assert.True(errors.HasUnknown(out var unknown));
        Assert.Equal(1234L, unknown!.ErrorCode);
        // The unknown entry's Value is 0; its code, 1234, lives in ErrorCode.
        Assert.Equal(0, unknown.Value);
    }

    [Fact]
    public void Only_known_errors_report_no_unknown()
    {
        var errors = new[] { NetworkSettingsError.INVALID_IP_ADDRESS, NetworkSettingsError.IP_ADDRESS_IN_USE };

        // With no UNKNOWN entry, the out value must be null.
        Assert.False(errors.HasUnknown(out var unknown));
        Assert.Null(unknown);
        Assert.NotEqual(NetworkSettingsError.INVALID_IP_ADDRESS, NetworkSettingsError.IP_ADDRESS_IN_USE);
    }
}
