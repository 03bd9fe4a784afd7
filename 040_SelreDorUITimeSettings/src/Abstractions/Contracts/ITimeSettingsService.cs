namespace SelreDor.UI.TimeSettings.Abstractions.Contracts;

/// <summary>
/// The device's time settings, as the time-settings view model reads and changes them.
/// </summary>
public interface ITimeSettingsService : IDisposable
{
    DateTime? LastSync { get; }

    event EventHandler LastSyncChanged;

    Task<bool> ChangeTimeServerAsync(string ntpServer);

    string GetTimeServer();

    void SetTimeZone(TimeZoneInfo timeZone);

    void SetTimeZone(TimeZoneInfo timeZone, bool autoDaylightSaving);

    void SetDateTime(DateTime dateTime);

    bool IsAutoDateTimeSettings();

    bool IsDaylightSavingEnabled();

    void SetDateTimeAutomatically(bool automatically);
}
