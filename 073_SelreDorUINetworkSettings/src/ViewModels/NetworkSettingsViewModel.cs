/*
 * Holds the editable state of a network page: the computer name plus the IPv4 address, mask,
 * gateway and two DNS fields of the selected adapter, read from its IP properties and saved
 * through INetworkSettingsService. Selecting an adapter reloads those fields, reads whether it
 * uses automatic settings and persists the choice, while turning AutoSettings on reloads the
 * fields and applies them at once. ApplyNetworkSettings saves on a thread-pool task, then
 * refreshes the adapter list and maps validation errors onto field messages or an alert. A timer
 * rescans adapters and falls back to the first one when the selected adapter disappears.
 */
using Microsoft.Extensions.Options;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Components.Models;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;
using SelreDor.UI.Resources;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SelreDor.UI.NetworkSettings.ViewModels
{
    internal sealed class NetworkSettingsViewModel : INetworkSettingsViewModel, IDisposable
    {
        public FieldState<string> ComputerName { get; } = new();
        /// <summary>
        /// These fields are replaced with new instances by GetNetworkAdapterInfo, so a reference
        /// kept to an old FieldState no longer tracks the current adapter.
        /// </summary>
        public FieldState<string> IPAddress { get; set; } = new();
        public FieldState<string> SubnetMask { get; set; } = new();
        public FieldState<string> DefaultGateway { get; set; } = new();
        public FieldState<string> DNSPrefered { get; set; } = new();
        public FieldState<string> DNSAlternative { get; set; } = new();

        private NetworkInterface? _selectedNetworkAdapter;
        public NetworkInterface? SelectedNetworkAdapter
        {
            get => _selectedNetworkAdapter;
            set
            {
                // Stored first because GetNetworkAdapterInfo reads the property; with null it
                // returns early, leaving the previous field values, and null is still passed to
                // PersistSelectedNetworkInterface.
                _selectedNetworkAdapter = value;

                GetNetworkAdapterInfo(true);

                _settingsService.PersistSelectedNetworkInterface(value);

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedNetworkAdapter)));
            }
        }

        private bool _autoSettings;
        public bool AutoSettings
        {
            get => _autoSettings;
            set
            {
                // Setting false only stores the flag; setting true reloads with getAutoSettings
                // false so the service's stored flag does not overwrite the value just chosen,
                // then applies.
                _autoSettings = value;

                if (value)
                {
                    GetNetworkAdapterInfo(false);

                    ApplyNetworkSettings();
                }
            }
        }

        public HashSet<NetworkInterface> NetworkAdapters { get; private set; } = [];

        /// <summary>
        /// Evaluated on every read, so it follows the current selection; with no adapter, a null
        /// name is passed to the service.
        /// </summary>
        public bool IsLocalNetworkConnected => _settingsService.IsConnected(SelectedNetworkAdapter?.Name);

        /// <summary>
        /// Set only in the constructor, and true only when the configured default adapter was
        /// found.
        /// </summary>
        public bool NetworkAdapterDisabled { get; }

        public bool _loading;
        public bool Loading
        {
            get => _loading;
            private set
            {
                _loading = value;

                // Loading is set from the task in ApplyNetworkSettings, so this event can fire on
                // a thread-pool thread.
                PropertyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler PropertyChanged = default!;

        private readonly INetworkSettingsService _settingsService;
        private readonly IHostNameService _hostNameService;
        private readonly IAlertService _alertService;
        private readonly System.Timers.Timer _timer;

        public NetworkSettingsViewModel(
            IOptions<NetworkSettingsOptions> options,
            INetworkSettingsService settingsService,
            IHostNameService hostNameService,
            IAlertService alertService)
        {
            _settingsService = settingsService;
            _hostNameService = hostNameService;
            _alertService = alertService;

            // Subscribed before the first assignment of Value and removed again in Dispose.
            ComputerName.ValueChanged += OnComputerNameValueChanged;

            ComputerName.Value = _hostNameService.Name;

            HashSet<NetworkInterface> networkAdapters = [];
            foreach (NetworkInterface x in settingsService.GetNetworkInterfaces())
            {
                networkAdapters.Add(x);
            }

            NetworkAdapters = networkAdapters;

            //Try to set default adapter if exist
            if (!string.IsNullOrEmpty(options.Value.DefaultNetworkAdapter))
            {
                // The name match ignores case, so a configured "ethernet" selects an adapter named
                // "Ethernet".
                NetworkInterface? configAdapter = NetworkAdapters.FirstOrDefault(x => x.Name.Equals(options.Value.DefaultNetworkAdapter, StringComparison.OrdinalIgnoreCase));
                if (configAdapter != null)
                {
                    // The selection is still null at this point, so this always assigns and runs
                    // the setter, which loads the fields and persists the adapter.
                    SelectedNetworkAdapter ??= configAdapter;

                    NetworkAdapterDisabled = true;
                }
            }

            // When no adapter exists, null is assigned and the setter still runs, persisting null.
            SelectedNetworkAdapter ??= NetworkAdapters.FirstOrDefault(); //If default doesn't exist take first

            PropertyChanged?.Invoke(this, EventArgs.Empty);

            // System.Timers.Timer takes milliseconds and repeats; Elapsed runs on a thread-pool
            // thread, so the list and selection change off the UI thread.
            _timer = new System.Timers.Timer(options.Value.DefaultNetworkAdaptersScanPolling);
            _timer.Elapsed += (_, _) =>
            {
                HashSet<NetworkInterface> networkAdapters = [];
                foreach (NetworkInterface x in settingsService.GetNetworkInterfaces())
                {
                    networkAdapters.Add(x);
                }

                NetworkAdapters = networkAdapters;

                // Adapters are compared by Id because every scan returns new objects; for example,
                // if the selected Id is missing from the new scan, the first adapter in the set is
                // selected, or null when the set is empty.
                if (SelectedNetworkAdapter == null
                    || (SelectedNetworkAdapter != null
                        && !NetworkAdapters.Any(x => x.Id.Equals(SelectedNetworkAdapter.Id)))
                    )
                {
                    SelectedNetworkAdapter = NetworkAdapters.FirstOrDefault();
                }
            };
            _timer.Start();
        }

        private void OnComputerNameValueChanged(object? sender, string e)
        {
            // string.Equals is ordinal, so "PC1" against a host name "pc1" still shows the restart
            // message.
            if (!_hostNameService.Name.Equals(e))
            {
                ComputerName.InfoMessage = NetworkSettingsResource.COMPUTER_NAME_RESTART;
            }
            else
            {
                ComputerName.InfoMessage = null;
            }
        }

        private void GetNetworkAdapterInfo(bool getAutoSettings)
        {
            if (SelectedNetworkAdapter == null)
                return;

            // Every field is reset first so an adapter without an IPv4 address shows blanks
            // instead of the previous adapter's values.
            IPAddress = new(string.Empty);
            SubnetMask = new(string.Empty);
            DefaultGateway = new(string.Empty);
            DNSAlternative = new(string.Empty);
            DNSPrefered = new(string.Empty);

            // Only IPv4 addresses are considered; gateway and DNS are read only when the adapter
            // has an IPv4 unicast address.
            var x = SelectedNetworkAdapter.GetIPProperties()
                ?.UnicastAddresses.FirstOrDefault(x => AddressFamily.InterNetwork.Equals(x.Address.AddressFamily));
            if (x != null)
            {
                IPAddress = new(x?.Address?.ToString() ?? string.Empty);
                SubnetMask = new(x?.IPv4Mask?.ToString() ?? string.Empty);

                var gateway = SelectedNetworkAdapter.GetIPProperties()
                    ?.GatewayAddresses.FirstOrDefault(x => AddressFamily.InterNetwork.Equals(x.Address.AddressFamily));
                if (gateway != null)
                {
                    DefaultGateway = new(gateway?.Address?.ToString() ?? string.Empty);
                }

                var dnsAddresses = SelectedNetworkAdapter.GetIPProperties()
                    ?.DnsAddresses.Where(x => AddressFamily.InterNetwork.Equals(x.AddressFamily));

                if (dnsAddresses != null)
                {
                    DNSPrefered = new(dnsAddresses.FirstOrDefault()?.ToString() ?? string.Empty);
                    // With two IPv4 DNS servers the first becomes preferred and the second
                    // alternative; with one, the alternative stays empty.
                    DNSAlternative = new(dnsAddresses.ElementAtOrDefault(1)?.ToString() ?? string.Empty);
                }
            }

            if (getAutoSettings)
            {
                // The backing field is written directly because the AutoSettings setter would
                // apply settings again.
                _autoSettings = _settingsService.IsAutoSettingsEnabled(SelectedNetworkAdapter);
            }

            PropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ApplyNetworkSettings()
        {
            if (SelectedNetworkAdapter == null)
                return;

            // Errors are cleared on the caller's thread before the save starts, so old messages
            // disappear at once.
            ClearErrors();

            // The task is not awaited, so this method returns before saving ends and exceptions
            // inside it are not observed here.
            _ = Task.Run(() =>
            {
                _alertService.Hide();

                Loading = true;

                // The automatic path never fills this, so it always counts as having no validation
                // errors.
                IEnumerable<NetworkSettingsError> validationErrors = [];
                if (AutoSettings)
                {
                    _settingsService.SaveAutoSettings(SelectedNetworkAdapter);
                }
                else
                {
                    _settingsService.TrySaveSettings(
                    SelectedNetworkAdapter,
                    IPAddress.Value, SubnetMask.Value, DefaultGateway.Value, DNSPrefered.Value, DNSAlternative.Value,
                    out validationErrors);
                }

                if (!validationErrors.Any())
                {
                    HashSet<NetworkInterface> networkAdapters = [];
                    foreach (NetworkInterface x in _settingsService.GetNetworkInterfaces())
                    {
                        networkAdapters.Add(x);
                    }

                    NetworkAdapters = networkAdapters;

                    // Single requires exactly one adapter with the same Id in the new list;
                    // assigning through the setter reloads the fields and the auto flag from the
                    // fresh object.
                    SelectedNetworkAdapter = NetworkAdapters.Single(x => x.Id.Equals(SelectedNetworkAdapter.Id));
                }

                Loading = false;

                // The automatic path ends here, without an error mapping or a success alert.
                if (AutoSettings)
                {
                    return;
                }

                if (validationErrors.Any())
                {
                    MapErrors(validationErrors);
                }
                else
                {
                    _alertService.ShowTimedSuccess(NetworkSettingsResource.TESTING_COMPLETED);
                }
            });
        }

        public bool ChangeComputerName()
        {
            // TrimEnd removes only trailing whitespace; leading spaces reach TryRename unchanged.
            var success = _hostNameService.TryRename(ComputerName.Value.TrimEnd());

            // Success stores an empty string, not null, as the error message.
            ComputerName.ErrorMessage = !success
                ? NetworkSettingsResource.INVALID_COMPUTER_NAME
                : string.Empty;

            PropertyChanged?.Invoke(this, EventArgs.Empty);

            return success;
        }

        private void MapErrors(IEnumerable<NetworkSettingsError> errors)
        {
            _alertService.Hide();

            foreach (NetworkSettingsError x in errors)
            {
                MapError(x).Invoke();
            }

            PropertyChanged?.Invoke(this, EventArgs.Empty);

            // Errors with no field mapping are reported once through the generic message, with the
            // code of the unknown error reported by HasUnknown.
            if (errors.HasUnknown(out NetworkSettingsError? unknown))
            {
                _alertService.ShowError(
                    string.Format(NetworkSettingsResource.GENERIC_NETWORK_SETTINGS_ERROR, unknown?.ErrorCode?.ToString()));
            }

            // Each known error is mapped to an action that sets one field's message; any other
            // error gets a no-op, so it touches no field.
            Action MapError(NetworkSettingsError error)
            {
                if (NetworkSettingsError.INVALID_IP_ADDRESS.Equals(error))
                    return () =>
                    {
                        IPAddress.ErrorMessage = NetworkSettingsResource.INVALID_IP_ADDRESS;
                    };

                if (NetworkSettingsError.IP_ADDRESS_IN_USE.Equals(error))
                    return () =>
                    {
                        IPAddress.ErrorMessage = NetworkSettingsResource.IP_ADDRESS_IN_USE;
                    };

                if (NetworkSettingsError.INVALID_SUBNET_MASK.Equals(error))
                    return () =>
                    {
                        SubnetMask.ErrorMessage = NetworkSettingsResource.INVALID_SUBNET_MASK;
                    };

                if (NetworkSettingsError.INVALID_GATEWAY.Equals(error))
                    return () =>
                    {
                        DefaultGateway.ErrorMessage = NetworkSettingsResource.INVALID_GATEWAY;
                    };

                if (NetworkSettingsError.INVALID_DNS_ALTERNATE.Equals(error))
                    return () =>
                    {
                        // Both DNS fields share the same invalid-DNS message.
                        DNSAlternative.ErrorMessage = NetworkSettingsResource.INVALID_DNS;
                    };

                if (NetworkSettingsError.INVALID_DNS_PREFERED.Equals(error))
                    return () =>
                    {
                        DNSPrefered.ErrorMessage = NetworkSettingsResource.INVALID_DNS;
                    };

                return delegate { };
            }
        }

        private void ClearErrors()
        {
            IPAddress.ClearError();
            SubnetMask.ClearError();
            DefaultGateway.ClearError();
            DNSPrefered.ClearError();
            DNSAlternative.ClearError();

            PropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unhooks the name handler and stops the timer, so no rescan runs after disposal.
        /// </summary>
        public void Dispose()
        {
            ComputerName.ValueChanged -= OnComputerNameValueChanged;
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
