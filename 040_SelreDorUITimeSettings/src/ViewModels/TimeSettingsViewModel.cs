/*
 * Holds the editable time settings, pushes changes to the time settings service and reports state
 * through one PropertyChanged event. The constructor seeds values from the service while
 * _initialized is still false, so during construction the setters only store values. After
 * construction, the zone, DST, date and auto-time setters call the service. A one-second timer and
 * the service's LastSyncChanged event both re-raise PropertyChanged, so the clock and last-sync
 * display refresh. Slow service calls run on thread-pool tasks, with Loading set around them.
 */
using System.Timers;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.TimeSettings.Abstractions.Contracts;

namespace SelreDor.UI.TimeSettings.ViewModels;

internal sealed class TimeSettingsViewModel : ITimeSettingsViewModel
{
    private TimeZoneInfo? _timeZone;
    private bool _daylightSavingEnabled;
    public DateTime? _dateAndTime;
    private bool _autoDateTime;
    private bool _loading;

    private readonly System.Timers.Timer _timer;
    private readonly bool _initialized;
    private readonly ITimeSettingsService _service;
    private readonly IAlertService _alertService;

    public event EventHandler? PropertyChanged;

    public TimeZoneInfo? TimeZone
    {
        get => _timeZone;
        set
        {
            _timeZone = value;
            // For DST-capable zones, the current DST flag is read back from the service into the
            // field, which bypasses the DaylightSavingEnabled setter and its UpdateTimeZone call.
            if (value?.SupportsDaylightSavingTime == true)
            {
                _daylightSavingEnabled = _service.IsDaylightSavingEnabled();
            }

            PropertyChanged?.Invoke(this, EventArgs.Empty);
            if (_initialized)
            {
                UpdateTimeZone();
            }
        }
    }

    public bool DaylightSavingEnabled
    {
        get => _daylightSavingEnabled;
        set
        {
            _daylightSavingEnabled = value;
            if (_initialized)
            {
                UpdateTimeZone();
            }
        }
    }

    public HashSet<TimeZoneInfo> TimeZones
    {
        get
        {
            // Built fresh from the system list on each access, so every read returns a new set.
            var timeZones = new HashSet<TimeZoneInfo>();
            foreach (var timeZone in TimeZoneInfo.GetSystemTimeZones())
            {
                timeZones.Add(timeZone);
            }

            return timeZones;
        }
    }

    public DateTime? DateAndTime
    {
        get => _dateAndTime;
        set
        {
            _dateAndTime = value;
            // Null values and values set during construction are only stored; any other value is
            // written to the system through SetDateTime.
            if (!_initialized || _dateAndTime == null)
            {
                return;
            }

            _service.SetDateTime(_dateAndTime.Value);
        }
    }

    public bool AutoDateTime
    {
        get => _autoDateTime;
        set
        {
            _autoDateTime = value;
            if (!_initialized)
            {
                return;
            }

            SetAutoDateTime();
        }
    }

    public string TimeServer { get; set; }

    public bool Loading
    {
        get => _loading;
        private set
        {
            // Every change of Loading hides any shown alert and triggers a re-render.
            _loading = value;
            _alertService.Hide();
            PropertyChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public string DateAndTimePlaceholder
        => DateTime.Now.ToString("F", System.Globalization.CultureInfo.CurrentUICulture);

    public DateTime? LastSync
        => _service.LastSync;

    public TimeSettingsViewModel(ITimeSettingsService service, IAlertService alertService)
    {
        _service = service;
        _alertService = alertService;
        TimeServer = _service.GetTimeServer();
        // First throws if no system zone has the local zone's Id.
        TimeZone = TimeZones.First(x => TimeZoneInfo.Local.Id.Equals(x.Id));
        _timer = new System.Timers.Timer(1000) { AutoReset = true };
        _timer.Elapsed += OnPropertyChanged;
        _timer.Start();
        AutoDateTime = _service.IsAutoDateTimeSettings();
        _service.LastSyncChanged += OnPropertyChanged;
        // Set last, after which the setters start calling the service.
        _initialized = true;
    }

    public void SyncDateTime() => ChangeTimeServer();

    public void ResetDateTime()
    {
        // Writes the field rather than the property, so the picker starts at the current time
        // without setting the system clock.
        _dateAndTime = DateTime.Now;
        PropertyChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnPropertyChanged(object? sender, EventArgs e)
        => PropertyChanged?.Invoke(this, EventArgs.Empty);

    private void UpdateTimeZone()
    {
        if (TimeZone == null)
        {
            return;
        }

        Task.Run(() =>
        {
            // DST-capable zones pass the user's DST choice. ClearCachedData then drops the cached
            // local zone, so later local-time lookups use the new one.
            if (TimeZone.SupportsDaylightSavingTime)
            {
                _service.SetTimeZone(TimeZone, DaylightSavingEnabled);
            }
            else
            {
                _service.SetTimeZone(TimeZone);
            }

            TimeZoneInfo.ClearCachedData();
        });
    }

    private void ChangeTimeServer()
    {
        // Skips a second sync while one is pending.
        if (Loading)
        {
            return;
        }

        Loading = true;
        Task.Run(() => _service.ChangeTimeServerAsync(TimeServer).ContinueWith(task =>
        {
            Loading = false;
            // A faulted or cancelled task and a false result both show the warning.
            if (task.IsCompletedSuccessfully && task.Result)
            {
                _alertService.ShowTimedSuccess(Resources.TimeSettingsResource.SYNC_SUCCESS);
            }
            else
            {
                _alertService.ShowTimedWarning(Resources.TimeSettingsResource.SYNC_ERROR);
            }
        }));
    }

    private void SetAutoDateTime()
    {
        Loading = true;
        Task.Run(() => _service.SetDateTimeAutomatically(AutoDateTime)).ContinueWith(_ =>
        {
            // Loading is cleared before ChangeTimeServer runs; otherwise its Loading guard would
            // return without syncing.
            Loading = false;
            if (AutoDateTime)
            {
                ChangeTimeServer();
            }
        });
    }

    public void Dispose()
    {
        _timer.Elapsed -= OnPropertyChanged;
        _service.LastSyncChanged -= OnPropertyChanged;
        _timer?.Stop();
        _timer?.Dispose();
        _service?.Dispose();
    }
}
