/*
 * Contract the time settings component binds to: editable zone, DST, server, date and auto-time
 * settings, read-only loading and last-sync state, and one change event.
 */
namespace SelreDor.UI.TimeSettings.ViewModels;

public interface ITimeSettingsViewModel : IDisposable
{
    HashSet<TimeZoneInfo> TimeZones { get; }

    TimeZoneInfo? TimeZone { get; set; }

    bool DaylightSavingEnabled { get; set; }

    string TimeServer { get; set; }

    DateTime? DateAndTime { get; set; }

    string DateAndTimePlaceholder { get; }

    bool AutoDateTime { get; set; }

    bool Loading { get; }

    DateTime? LastSync { get; }

    event EventHandler PropertyChanged;

    void SyncDateTime();

    void ResetDateTime();
}
